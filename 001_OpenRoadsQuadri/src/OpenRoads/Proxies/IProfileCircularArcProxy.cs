using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ProfileCircularArc object from OpenRoads.
    /// </summary>
    public interface IProfileCircularArcProxy : IProfileElementProxy, ILinearElementProxy
    {
        /// <summary>
        /// Gets the radius.
        /// </summary>
        double Radius { get; }

        /// <summary>
        /// Gets the start slope.
        /// </summary>
        double StartSlope { get; }

        /// <summary>
        /// Gets the end slope.
        /// </summary>
        double EndSlope { get; }

        /// <summary>
        /// Gets the vertical point of intersection.
        /// </summary>
        DPoint3d VPIPoint { get; }
    }
}
