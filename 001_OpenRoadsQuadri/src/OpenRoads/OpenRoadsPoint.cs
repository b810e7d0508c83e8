/*
 * Recognizes a curve vector whose first primitive is a zero-length line as a point, and converts
 * that line's start into an NDAPI_Point in meters via an identity transform scaled by UorToMeter.
 */
using System;
using System.Linq;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    internal class OpenRoadsPoint : IOpenRoadsPoint
    {
        private readonly Conversion _conversion;
        private readonly IDTransform3dProvider _transform3dProvider;

        public OpenRoadsPoint(Conversion conversion, IDTransform3dProvider transform3dProvider)
        {
            _conversion = conversion;
            _transform3dProvider = transform3dProvider;
        }

        public bool IsPoint(ICurveVectorProxy curve)
        {
            // Only the first primitive is inspected; an empty curve vector makes First throw
            // InvalidOperationException.
            var curvePrimitive = curve.GetCurvePrimitives().ToList().First();
            return curvePrimitive.IsLine() && IsPoint(curvePrimitive);
        }

        public NDAPI_Point CreatePoint(ICurveVectorProxy curve)
        {
            var newTransform = _transform3dProvider.CreateIdentity();
            var curvePrimitive = curve.GetCurvePrimitives().ToList().First();
            curvePrimitive.TryGetLine(out var segment);
            
            var matrix = newTransform.Multiply(_conversion.UorToMeter);
            var startPoint = matrix.Multiply(segment.StartPoint);
            return new NDAPI_Point(startPoint.X, startPoint.Y, startPoint.Z);
        }
        
        private bool IsPoint(ICurvePrimitiveProxy curve)
        {
            curve.TryGetLine(out var segment);
            // Exact equality of start and end, with no distance tolerance, decides whether the
            // line counts as a point.
            return segment.StartPoint.Equals(segment.EndPoint);
        }
    }
}
