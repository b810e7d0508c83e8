namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnConeDetail structure.
    /// </summary>
    public interface IDgnConeDetailProxy
    {
        /// <summary>
        /// Gets the first center.
        /// </summary>
        IDPoint3dProxy CenterA { get; }

        /// <summary>
        /// Gets the second center.
        /// </summary>
        IDPoint3dProxy CenterB { get; }

        /// <summary>
        /// Gets the first radius.
        /// </summary>
        double RadiusA { get; }

        /// <summary>
        /// Gets the second radius.
        /// </summary>
        double RadiusB { get; }
    }
}
