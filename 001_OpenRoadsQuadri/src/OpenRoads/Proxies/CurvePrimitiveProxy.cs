/*
 * Adapts a geometry-library curve primitive to ICurvePrimitiveProxy, so callers can test its kind
 * and extract line, line string, arc, B-spline or child curve data as proxies. Each Is* check
 * compares GetCurvePrimitiveType against a single type. The TryGet* methods follow the library's
 * try pattern and return its boolean unchanged.
 */
using Bentley.GeometryNET;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class CurvePrimitiveProxy : ICurvePrimitiveProxy
    {
        public CurvePrimitive BackingCurvePrimitive { get; }

        public CurvePrimitiveProxy(CurvePrimitive curve)
        {
            BackingCurvePrimitive = curve;
        }

        public bool TryGetLine(out IDSegment3dProxy segment)
        {
            // The segment proxy below is created even when this returns false, so callers must
            // check the result before they read the segment.
            var returnValue = BackingCurvePrimitive.TryGetLine(out var segment3d);
            segment = new DSegment3dProxy(segment3d);

            return returnValue;
        }

        public bool TryGetLineString(out List<IDPoint3dProxy> points)
        {
            // The points list is never null. It holds one DPoint3dProxy for each point the library
            // added to the buffer, in the same order.
            points = new List<IDPoint3dProxy>();

            var listOfPoint3Ds = new List<DPoint3d>();

            var returnValue = BackingCurvePrimitive.TryGetLineString(listOfPoint3Ds);

            foreach (var point3d in listOfPoint3Ds)
            {
                points.Add(new DPoint3dProxy(point3d));
            }

            return returnValue;
        }

        public bool TryGetArc(out IDEllipse3dProxy arc)
        {
            // As with TryGetLine, the arc proxy is always built, and it is meaningful only when
            // the call returns true.
            var returnValue = BackingCurvePrimitive.TryGetArc(out var ellipse3D);
            arc = new DEllipse3dProxy(ellipse3D);

            return returnValue;
        }

        public ICurveVectorProxy GetChildCurveVector()
        {
            var returnValue = BackingCurvePrimitive.GetChildCurveVector();
            // A primitive without child curves gives null instead of a proxy around null.
            if (returnValue == null)
            {
                return null;
            }
            return new CurveVectorProxy(returnValue);
        }

        public bool GetStartEnd(out IDPoint3dProxy pointA, out IDPoint3dProxy pointB)
        {
            // Both point proxies are created whatever the library returns; the boolean tells
            // whether the ends were obtained.
            var returnValue = BackingCurvePrimitive.GetStartEnd(out var dPoint3DA, out var dPoint3DB);

            pointA = new DPoint3dProxy(dPoint3DA);
            pointB = new DPoint3dProxy(dPoint3DB);

            return returnValue;
        }

        public bool IsLine()
        {
            return BackingCurvePrimitive.GetCurvePrimitiveType()
                   == CurvePrimitive.CurvePrimitiveType.Line;
        }

        public bool IsLineString()
        {
            return BackingCurvePrimitive.GetCurvePrimitiveType()
                   == CurvePrimitive.CurvePrimitiveType.LineString;
        }

        public bool IsArc()
        {
            return BackingCurvePrimitive.GetCurvePrimitiveType()
                   == CurvePrimitive.CurvePrimitiveType.Arc;
        }

        public bool IsBSpline()
        {
            return BackingCurvePrimitive.GetCurvePrimitiveType()
                   == CurvePrimitive.CurvePrimitiveType.BsplineCurve;
        }

        public override string ToString()
        {
            // Gives the name of the primitive's type enum value, for example Line or Arc.
            return BackingCurvePrimitive.GetCurvePrimitiveType().ToString();
        }

        public IMSBsplineCurveProxy GetBSplineCurve()
        {
            // Wraps whatever the library returns with no type test of its own, so callers can
            // check IsBSpline first.
            return new MSBsplineCurveProxy(BackingCurvePrimitive.GetBsplineCurve());
        }
    }
}
