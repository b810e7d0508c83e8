using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the LinearPoint object from OpenRoads.
    /// </summary>
    public interface ILinearPointProxy
    {
        /// <summary>
        /// Gets the coordinates.
        /// </summary>
        DPoint3d Coordinates { get; }

        /// <summary>
        /// Gets the distance along the element.
        /// </summary>
        double DistanceAlong { get; }

        /// <summary>
        /// Gets the distance on the extension.
        /// </summary>
        double DistanceOnExtension { get; }
    }
}
