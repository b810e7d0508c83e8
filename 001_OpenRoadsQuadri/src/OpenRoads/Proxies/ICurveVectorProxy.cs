using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the CurveVector class.
    /// </summary>
    public interface ICurveVectorProxy
    {
        /// <summary>
        /// Gets a value indicating whether the curve vector is a closed path.
        /// </summary>
        bool IsClosedPath { get; }

        /// <summary>
        /// Gets a value indicating whether the curve vector is a parity region.
        /// </summary>
        bool IsParityRegion { get; }

        /// <summary>
        /// Gets the start point.
        /// </summary>
        bool GetStartPoint(out IDPoint3dProxy point);

        /// <summary>
        /// Gets the start and end points.
        /// </summary>
        bool GetStartEnd(out IDPoint3dProxy pointA, out IDPoint3dProxy pointB);

        /// <summary>
        /// Gets the wire centroid.
        /// </summary>
        bool WireCentroid(out IDPoint3dProxy centroid);

        /// <summary>
        /// Gets a value indicating whether the curve vector is a parity region boundary.
        /// </summary>
        bool IsParityRegionBoundary();

        /// <summary>
        /// Gets a value indicating whether the curve vector is an inner boundary.
        /// </summary>
        bool IsInnerBoundary();

        /// <summary>
        /// Gets the curve primitives.
        /// </summary>
        IEnumerable<ICurvePrimitiveProxy> GetCurvePrimitives();
    }
}
