namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the Angle structure.
    /// </summary>
    public interface IAngleProxy
    {
        /// <summary>
        /// Gets the angle in radians.
        /// </summary>
        double Radians { get; }
    }
}
