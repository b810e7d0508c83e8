/*
 * Converts Bentley curve vectors, seen through proxies, into NDAPI curve objects in meters.
 * CreateCurve dispatches on the primitives: more than one becomes a polyline, and a single one
 * becomes a line string, circle, three-point arc, conic or NURBS curve by its kind. Every builder
 * first combines the caller's transform with the UorToMeter factor and pushes each point through
 * that combined transform, while radii and lengths are scaled by UorToMeter alone. Unsupported
 * primitive kinds throw NotImplementedException rather than producing partial output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.GeometryNET;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    internal class OpenRoadsCurve : IOpenRoadsCurve
    {
        /// <summary>
        /// Supplies UorToMeter, used both as a transform multiplier for points and as a plain scale
        /// factor for radii and arc lengths.
        /// </summary>
        private readonly Conversion _conversion;
        private readonly IDTransform3dProvider _transform3dProvider;
        private readonly IDVector3dProvider _vector3dProvider;
        
        public OpenRoadsCurve(Conversion conversion, IDVector3dProvider vector3dProvider, IDTransform3dProvider transform3dProvider)
        {
            _conversion = conversion;
            _vector3dProvider = vector3dProvider;
            _transform3dProvider = transform3dProvider;
        }
        public NDAPI_Curve CreateCurve(ICurveVectorProxy curve)
        {
            // With the identity transform, output points differ from the input only by the
            // UorToMeter scaling.
            return CreateCurve(curve, _transform3dProvider.CreateIdentity());
        }
        
        public NDAPI_Curve CreateCurve(ICurveVectorProxy curve, IDTransform3dProxy transform)
        {
            // The list is materialized once for the count check; an empty curve vector makes First
            // below throw InvalidOperationException.
            var curvePrimitives = curve.GetCurvePrimitives().ToList();
            if (curvePrimitives.Count > 1)
            {
                return CreatePolyline(curve, transform);
            }
            var curvePrimitive = curvePrimitives.First();
            if (curvePrimitive.IsLine())
            {
                return CreateLine(curvePrimitive, transform);
            }
            if (curvePrimitive.IsLineString())
            {
                return CreateLineString(curvePrimitive, curve.IsClosedPath, transform);
            }
            if (curvePrimitive.IsArc())
            {
                return CreateCircularArcOrEllipse(curvePrimitive, transform);
            }
            if (curvePrimitive.IsBSpline())
            {
                return CreateBSplineCurve(curvePrimitive, transform);
            }
            throw new NotImplementedException($"Curve vector primitive {curvePrimitive} is not supported.");
        }

        private NDAPI_LineString CreateLine(ICurvePrimitiveProxy curve, IDTransform3dProxy transform)
        {
            // This relies on the caller's IsLine check, so the boolean returned by TryGetLine is
            // not consulted.
            curve.TryGetLine(out var segment);
            var l = new NDAPI_LineString();
            var matrix = transform.Multiply(_conversion.UorToMeter);
            var sp = matrix.Multiply(segment.StartPoint);
            var ep = matrix.Multiply(segment.EndPoint);
            l.Points.Add(new NDAPI_Point(sp.X, sp.Y, sp.Z));
            l.Points.Add(new NDAPI_Point(ep.X, ep.Y, ep.Z));
            return l;
        }

        private NDAPI_LineString CreateLineString(ICurvePrimitiveProxy curve, bool isClosedPath, IDTransform3dProxy transform)
        {
            curve.TryGetLineString(out List<IDPoint3dProxy> points);
            var linestring = new NDAPI_LineString {IsClosed = isClosedPath};
            var matrix = transform.Multiply(_conversion.UorToMeter);
            // when creating a linestring from a linestring, the end point and start point are same.
            // so we are looping one less than the size of the points collection.
            for (var i = 0; i < points.Count - 1; i++)
            {
                var point = points[i];
                var transformedPoint = matrix.Multiply(point);
                linestring.Points.Add(new NDAPI_Point(transformedPoint.X, transformedPoint.Y, transformedPoint.Z));
            }
            // in case of open path linestring the end and start point are different, so add the end point.
            if (!isClosedPath)
            {
                // The end point comes from the primitive rather than from points[Count - 1]; for
                // an open line string A, B, C the loop adds A and B, and this step adds C.
                curve.GetStartEnd(out _, out var endPointOfPath);
                var transformedEndPoint = matrix.Multiply(endPointOfPath);
                linestring.Points.Add(new NDAPI_Point(transformedEndPoint.X, transformedEndPoint.Y, transformedEndPoint.Z));
            }
            return linestring;
        }

        private NDAPI_NurbsCurve CreateBSplineCurve(ICurvePrimitiveProxy curve, IDTransform3dProxy transform)
        {
            var newTransform = transform.Multiply(_conversion.UorToMeter);
            
            var nurbelConverted = new NDAPI_NurbsCurve();
            var msBsplineCurve = curve.GetBSplineCurve();
            // Only the poles are transformed. Weights and knots are copied unchanged because they
            // are parameters, not positions, and a null array leaves an empty list.
            foreach (var point in msBsplineCurve.Poles)
            {
                var transformedPoint = newTransform.Multiply(point);
                var convertedPoint = new NDAPI_Point(transformedPoint.X, transformedPoint.Y, transformedPoint.Z);
                nurbelConverted.ControlPoints.Add(convertedPoint);
            }
            nurbelConverted.Weights = new List<double>();
            if (msBsplineCurve.Weights != null)
            {
                nurbelConverted.Weights.AddRange(msBsplineCurve.Weights);
            }
            nurbelConverted.Knots = new List<double>();
            if (msBsplineCurve.Knots != null)
            {
                nurbelConverted.Knots.AddRange(msBsplineCurve.Knots);
            }
            nurbelConverted.Order = msBsplineCurve.Order;
            nurbelConverted.IsClosed = msBsplineCurve.IsClosed;
            return nurbelConverted;
        }

        private NDAPI_Curve CreateCircularArcOrEllipse(ICurvePrimitiveProxy curvePrimitive, IDTransform3dProxy transform)
        {
            var newTransform = transform.Multiply(_conversion.UorToMeter);
            curvePrimitive.TryGetArc(out var ellipse);
            // The out radius is in source units and is multiplied by UorToMeter alone, while the
            // center goes through the full combined transform.
            if (ellipse.IsCircular(out var radius))
            {
                if (ellipse.IsFull())
                {
                    var center = newTransform.Multiply(ellipse.Center);
                    var centerPoint = new NDAPI_Point(center.X, center.Y, center.Z);
                    return new NDAPI_Circle(centerPoint.X, centerPoint.Y, centerPoint.Z, radius * _conversion.UorToMeter);
                }
                // A partial circular arc is sent as three points at parameter fractions 0, 0.5 and
                // 1, which fixes both its extent and its sweep direction.
                var startPoint = newTransform.Multiply(ellipse.PointAtFraction(0.0));
                var middlePoint = newTransform.Multiply(ellipse.PointAtFraction(0.5));
                var endPoint = newTransform.Multiply(ellipse.PointAtFraction(1.0));
                return new NDAPI_Arc3P
                {
                    StartPoint = new NDAPI_Point(startPoint.X, startPoint.Y, startPoint.Z),
                    MiddlePoint = new NDAPI_Point(middlePoint.X, middlePoint.Y, middlePoint.Z),
                    EndPoint = new NDAPI_Point(endPoint.X, endPoint.Y, endPoint.Z)
                };
            }
            
            // Non-circular arcs become an NDAPI_Conic. The foci are taken in transformed space, so
            // their distance is in meters when the transform is rigid.
            ellipse.FocalPoints(out var focus1, out var focus2);
            focus1 = newTransform.Multiply(focus1);
            focus2 = newTransform.Multiply(focus2);
            
            var minorRadius = ellipse.Vector0.Magnitude * _conversion.UorToMeter;
            var majorRadius = ellipse.Vector90.Magnitude * _conversion.UorToMeter;
            NDAPI_Point vector0;
            NDAPI_Point vector90;
            double ma;
            double mi;
            var vec0 = newTransform.Multiply(ellipse.Vector0);
            var vec90 = newTransform.Multiply(ellipse.Vector90);
            // Whichever of Vector0 and Vector90 is longer becomes the major axis, regardless of
            // the variable names. For lengths 3 m and 2 m, ma = 3 and mi = 2; when Vector90 is the
            // longer one, the two direction vectors are swapped.
            if (Math.Abs(minorRadius) > Math.Abs(majorRadius))
            {
                ma = minorRadius;
                mi = majorRadius;
                vector0 = new NDAPI_Point(vec0.X, vec0.Y, vec0.Z);
                vector90 = new NDAPI_Point(vec90.X, vec90.Y, vec90.Z);
            }
            else
            {
                ma = majorRadius;
                mi = minorRadius;
                vector0 = new NDAPI_Point(vec90.X, vec90.Y, vec90.Z);
                vector90 = new NDAPI_Point(vec0.X, vec0.Y, vec0.Z);
            }
            // Half the focal distance is the linear eccentricity c, and dividing it by ma gives
            // the ratio. For a = 3 and b = 2: c = √5 ≈ 2.236, Eccentricity ≈ 0.745, and
            // SemiLatusRectum = 4/3 ≈ 1.333.
            var eccentricity = focus1.Distance(focus2) / 2;
            var startPointOfEllipse = newTransform.Multiply(ellipse.PointAtAngle(ellipse.StartAngle));
            var endPointOfEllipse = newTransform.Multiply(ellipse.PointAtAngle(ellipse.EndAngle));
            var centerOfEllipse = newTransform.Multiply(ellipse.Center);
            // The start and end parameters are the source sweep angles in radians, and Length is
            // the source arc length scaled by UorToMeter.
            var boundedCurveEllipse = new NDAPI_Conic
            {
                Eccentricity = eccentricity / ma,
                SemiLatusRectum = mi * mi / ma,
                Center = new NDAPI_Point(centerOfEllipse.X,centerOfEllipse.Y,centerOfEllipse.Z),
                StartConstrParam = ellipse.StartAngle.Radians,
                EndConstrParam = ellipse.EndAngle.Radians,
                IsClosed = ellipse.IsFull(),
                MajorAxis = vector0,
                MinorAxis = vector90,
                Length = _conversion.UorToMeter * ellipse.ArcLength(),
                StartPoint = new NDAPI_Point(startPointOfEllipse.X, startPointOfEllipse.Y, startPointOfEllipse.Z),
                EndPoint = new NDAPI_Point(endPointOfEllipse.X, endPointOfEllipse.Y, endPointOfEllipse.Z)
            };
            return boundedCurveEllipse;
        }

        /// <summary>
        /// Builds one vertex list from all primitives. Each child contributes only its start
        /// vertices, so the next child's start closes the gap. The final end point is appended only
        /// for open paths, because a closed polyline relies on IsClosed.
        /// </summary>
        private NDAPI_Polyline CreatePolyline(ICurveVectorProxy curve, IDTransform3dProxy transform)
        {

            var polyLine = new NDAPI_Polyline
            {
                IsClosed = curve.IsClosedPath
            };

            var newTransform = transform.Multiply(_conversion.UorToMeter);
            
            foreach (var child in curve.GetCurvePrimitives())
            {
                if (child.IsLineString())
                {
                    child.TryGetLineString(out List<IDPoint3dProxy> points);
                    // The last point of each line string is skipped, because it equals the start
                    // of the following child or, on an open path, the end point added at the end.
                    for (var j = 0; j < points.Count - 1; j++)
                    {
                        var bentleyPoint = points[j];
                        var point = newTransform.Multiply(bentleyPoint);
                        polyLine.AppendVertex(point.X, point.Y, point.Z, 0);
                    }
                }
                else if (child.IsArc())
                {
                    if (child.TryGetArc(out IDEllipse3dProxy arc) && arc.IsCircular())
                    {
                        // The bulge is tan(|sweep|/4): for example, 0.414 for a quarter circle and
                        // 1 for a semicircle. Its sign comes from whether the arc normal, flipped
                        // for a negative sweep and mapped by the transform, points toward +Z. A
                        // zero sweep, or a normal perpendicular to Z, yields 0. Only the sign is
                        // used, so the unscaled transform suffices here.
                        var bulge = Math.Sign(transform.Multiply(Math.Sign(arc.SweepAngleInRadians)).Multiply(arc.UnitNormal).DotProduct(_vector3dProvider.UnitZ)) * Math.Tan(Math.Abs(0.25 * arc.SweepAngleInRadians));
                        var startPoint = arc.PointAtFraction(0);
                        var newVertex = newTransform.Multiply(startPoint);
                        polyLine.AppendVertex(newVertex.X, newVertex.Y, newVertex.Z, bulge);
                    }
                    else
                    {
                        throw new NotImplementedException("Invalid arc geometry for NDAPI_Polyline. Only circular arcs are supported.");
                    }
                }
                else if (child.IsLine())
                {
                    // A line adds just its start vertex; when TryGetLine fails, nothing is
                    // appended for this child.
                    if (child.TryGetLine(out IDSegment3dProxy segment))
                    {
                        var startPoint = newTransform.Multiply(segment.StartPoint);
                        polyLine.AppendVertex(startPoint.X, startPoint.Y, startPoint.Z, 0);
                    }
                }
                else if (child.IsBSpline())
                {
                    // The unscaled transform is passed because CreateBSplineCurve applies
                    // UorToMeter itself. The control points, not points on the curve, are appended
                    // as straight vertices.
                    var bSplineCurve = CreateBSplineCurve(child, transform);
                    foreach (var point in bSplineCurve.ControlPoints)
                    {
                        polyLine.AppendVertex(point.X, point.Y, point.Z, 0);
                    }
                }
                else
                {
                    throw new NotImplementedException($"Curve type {child} is not supported.");
                }
            }
            if (!curve.IsClosedPath)
            {
                curve.GetStartEnd(out var _, out var endPointOfPath);
                var transformedEndPoint = newTransform.Multiply(endPointOfPath);
                polyLine.AppendVertex(transformedEndPoint.X, transformedEndPoint.Y, transformedEndPoint.Z, 0);
            }

            return polyLine;
        }
    }
}
