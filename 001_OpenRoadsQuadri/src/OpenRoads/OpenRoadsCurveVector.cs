/*
 * Turns a parity region into an NDAPI_BoundedSurface. Each primitive holds a child curve vector,
 * which CreateCurve converts with the caller's transform. Inner boundaries are appended to
 * InnerRings, and every other child is assigned to OuterRing.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    internal class OpenRoadsCurveVector : IOpenRoadsCurveVector
    {
        private readonly IOpenRoadsCurve _openRoadsCurve;
        public OpenRoadsCurveVector(IOpenRoadsCurve openRoadsCurve)
        {
            _openRoadsCurve = openRoadsCurve;
        }
        
        public NDAPI_BoundedSurface ProcessParityRegionCurveVector(ICurveVectorProxy curveVector, IDTransform3dProxy transform)
        {
            var boundedSurface = new NDAPI_BoundedSurface();
            var curvePrimitiveCollection = curveVector.GetCurvePrimitives();
            foreach (var curvePrimitive in curvePrimitiveCollection)
            {
                var child = curvePrimitive.GetChildCurveVector();
                var bound = _openRoadsCurve.CreateCurve(child, transform);
                if (child.IsInnerBoundary())
                {
                    boundedSurface.InnerRings.Add(bound);
                }
                else
                {
                    // With several non-inner children the last one wins; with none, OuterRing
                    // keeps whatever the constructor set.
                    boundedSurface.OuterRing = bound;
                }
            }
            return boundedSurface;
        }
    }
}
