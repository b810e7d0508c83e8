namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnECManager class.
    /// </summary>
    internal interface IDgnECManagerProxy
    {
        /// <summary>
        /// Gets the properties of an element.
        /// </summary>
        IDgnECInstanceCollectionProxy GetElementProperties(IElementProxy element, bool allProperties);
    }
}
