namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the CircularArc object from OpenRoads.
    /// </summary>
    public interface ICircularArcProxy : ILinearElementProxy
    {
        /// <summary>
        /// Gets the radius of the arc.
        /// </summary>
        double Radius { get; }

        /// <summary>
        /// Gets the sweep angle of the arc.
        /// </summary>
        double SweepAngle { get; }
    }
}
