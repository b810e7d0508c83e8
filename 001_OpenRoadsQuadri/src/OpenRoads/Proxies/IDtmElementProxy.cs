namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a DTM element.
    /// </summary>
    public interface IDtmElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the DTM of the element.
        /// </summary>
        IDtmProxy GetDTM();
    }
}
