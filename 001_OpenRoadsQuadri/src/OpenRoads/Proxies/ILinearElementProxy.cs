using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the LinearElement object from OpenRoads.
    /// </summary>
    public interface ILinearElementProxy
    {
        /// <summary>
        /// Gets the end point.
        /// </summary>
        ILinearPointProxy EndPoint { get; }

        /// <summary>
        /// Gets the start point.
        /// </summary>
        ILinearPointProxy StartPoint { get; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        double Length { get; }

        /// <summary>
        /// Gets a value indicating whether the element is closed.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// Gets the curve vector.
        /// </summary>
        ICurveVectorProxy CurveVector { get; }

        /// <summary>
        /// Projects a point perpendicular onto the element.
        /// </summary>
        ILinearPointProxy ProjectPointOnPerpendicular(DPoint3d point);
    }
}
