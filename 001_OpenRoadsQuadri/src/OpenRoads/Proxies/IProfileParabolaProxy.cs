namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ProfileParabola object from OpenRoads.
    /// </summary>
    public interface IProfileParabolaProxy : IProfileElementProxy, ILinearElementProxy
    {
        /// <summary>
        /// Gets the K value.
        /// </summary>
        double KValue { get; }
    }
}
