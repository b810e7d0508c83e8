/*
 * Adapts a geometry-library curve vector to ICurveVectorProxy. It exposes the vector's closure and
 * region flags, end points, wire centroid, boundary type tests and member primitives as proxies.
 * Methods with out points return the library's boolean and always wrap the returned point, so that
 * boolean decides whether the point can be used.
 */
using Bentley.GeometryNET;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class CurveVectorProxy : ICurveVectorProxy
    {
        public CurveVector BackingCurveVector { get; }

        public CurveVectorProxy(CurveVector curveVector)
        {
            BackingCurveVector = curveVector;
        }

        public bool IsClosedPath
        {
            get
            {
                return BackingCurveVector.IsClosedPath;
            }
        }
        public bool IsParityRegion
        {
            get
            {
                return BackingCurveVector.IsParityRegion;
            }
        }

        public bool GetStartPoint(out IDPoint3dProxy point)
        {
            var returnValue = BackingCurveVector.GetStartPoint(out var point3d);
            point = new DPoint3dProxy(point3d);

            return returnValue;
        }

        public bool GetStartEnd(out IDPoint3dProxy pointA, out IDPoint3dProxy pointB)
        {
            var returnValue = BackingCurveVector.GetStartEnd(out var dPoint3DA, out var dPoint3DB);

            pointA = new DPoint3dProxy(dPoint3DA);
            pointB = new DPoint3dProxy(dPoint3DB);

            return returnValue;
        }

        public bool WireCentroid(out IDPoint3dProxy centroid)
        {
            // The area that the library reports with the centroid is discarded; only the centroid
            // point is passed out.
            var returnValue = BackingCurveVector.WireCentroid(out var area, out var dPoint3D);
            centroid = new DPoint3dProxy(dPoint3D);

            return returnValue;
        }

        /// <summary>
        /// Compares the boundary type with ParityRegion, unlike the IsParityRegion property, which
        /// passes the library's own flag through.
        /// </summary>
        public bool IsParityRegionBoundary()
        {
            return BackingCurveVector.GetBoundaryType() == CurveVector.BoundaryType.ParityRegion;
        }

        public bool IsInnerBoundary()
        {
            return BackingCurveVector.GetBoundaryType() == CurveVector.BoundaryType.Inner;
        }

        public IEnumerable<ICurvePrimitiveProxy> GetCurvePrimitives()
        {
            // Enumerates the curve vector itself. The Select is deferred, so each enumeration
            // creates new primitive proxies.
            return BackingCurveVector.Select(curve => new CurvePrimitiveProxy(curve));
        }
    }
}
