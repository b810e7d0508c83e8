namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ECType class from ECObjects.
    /// </summary>
    internal interface IECTypeProxy
    {
        /// <summary>
        /// Gets the display label.
        /// </summary>
        string DisplayLabel { get; }
    }
}
