namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ECProperty class from ECObjects.
    /// </summary>
    internal interface IECPropertyProxy
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the display label.
        /// </summary>
        string DisplayLabel { get; }
    }
}
