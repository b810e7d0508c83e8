namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the color of an element.
    /// </summary>
    public interface IElementColorProxy
    {
        /// <summary>
        /// Gets the source of the color.
        /// </summary>
        ColorSource Source { get; }

        /// <summary>
        /// Gets the color.
        /// </summary>
        int Color { get; }
    }
}
