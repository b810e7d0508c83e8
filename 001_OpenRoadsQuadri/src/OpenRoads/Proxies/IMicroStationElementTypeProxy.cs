namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the element type.
    /// </summary>
    public interface IMicroStationElementTypeProxy
    {
        /// <summary>
        /// Gets the string representation of the type.
        /// </summary>
        string ToString();
    }
}
