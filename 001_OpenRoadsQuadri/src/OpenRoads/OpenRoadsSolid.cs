/*
 * Converts a solid primitive proxy into an NDAPI solid, choosing the conversion by primitive kind.
 * Ruled sweeps, extrusions and cones are reduced to a base curve plus an extrusion vector and
 * passed to the extrusion-solid builder. Boxes and spheres are meshed here into a triangulated TIN
 * surface, which becomes the boundary of a bounded solid. Only the cone, box and sphere paths
 * apply the placement transform, and only the box and sphere paths scale coordinates by the
 * conversion's UorToMeter factor.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using System;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads;

internal class OpenRoadsSolid : IOpenRoadsSolid
{
    private readonly Conversion _conversion;
    private readonly IDTransform3dProvider _transform3dProvider;
    private readonly IDEllipse3dProvider _ellipse3dProvider;
    private readonly ICurveVectorProvider _curveVectorProvider;
    private readonly IOpenRoadsExtrusionSolid _openRoadsExtrusionSolid;

    public OpenRoadsSolid(Conversion conversion, IDTransform3dProvider transform3dProvider, IDEllipse3dProvider ellipse3dProvider, ICurveVectorProvider curveVectorProvider, IOpenRoadsExtrusionSolid openRoadsExtrusionSolid)
    {
        _conversion = conversion;
        _transform3dProvider = transform3dProvider;
        _ellipse3dProvider = ellipse3dProvider;
        _curveVectorProvider = curveVectorProvider;
        _openRoadsExtrusionSolid = openRoadsExtrusionSolid;
    }

    /// <summary>
    /// Places the primitive with an identity transform, so its stored coordinates are used
    /// unchanged.
    /// </summary>
    public NDAPI_Solid CreateSolid(ISolidPrimitiveProxy solidPrimitive)
    {
        return CreateSolid(solidPrimitive, _transform3dProvider.CreateIdentity());
    }

    /// <summary>
    /// Type checks run in this order and the first match wins; a primitive that matches none throws
    /// NotImplementedException, whose message uses the proxy's string form. The ruled sweep and
    /// extrusion paths ignore the transform.
    /// </summary>
    public NDAPI_Solid CreateSolid(ISolidPrimitiveProxy solidPrimitive, IDTransform3dProxy transform)
    {
        if (solidPrimitive.IsDgnRuledSweep())
            return CreateSolidFromDgnRuledSweep(solidPrimitive);
        if (solidPrimitive.IsDgnCone())
            return CreateSolidFromConePrimitive(solidPrimitive, transform);
        if (solidPrimitive.IsDgnExtrusion())
            return CreateSolidFromDgnExtrusion(solidPrimitive);
        if (solidPrimitive.IsDgnBox())
            return CreateSolidFromBoxPrimitive(solidPrimitive, transform);
        if (solidPrimitive.IsDgnSphere())
            return CreateSolidFromSpherePrimitive(solidPrimitive, transform);

        throw new NotImplementedException($"Solid primitive type {solidPrimitive} is not supported.");
    }

    private NDAPI_ExtrusionSolid CreateSolidFromDgnExtrusion(ISolidPrimitiveProxy solidPrimitive)
    {
        IDgnExtrusionDetailProxy dgnExtrusionDetail = solidPrimitive.TryGetDgnExtrusionDetail();
        // A missing detail yields null rather than an exception, so a caller of CreateSolid can
        // receive null for an extrusion.
        if (dgnExtrusionDetail == null)
            return null;

        return _openRoadsExtrusionSolid.CreateExtrusionSolidFromEndCurves(dgnExtrusionDetail.BaseCurve, dgnExtrusionDetail.ExtrusionVector);
    }

    private NDAPI_ExtrusionSolid CreateSolidFromDgnRuledSweep(ISolidPrimitiveProxy solidPrimitive)
    {
        IDgnRuledSweepDetailProxy dgnRuledSweepDetail = solidPrimitive.TryGetDgnRuledSweepDetail();
        // Only the first two curves of the sweep are read, as base and top; any further curves are
        // ignored.
        ICurveVectorProxy baseCurve = dgnRuledSweepDetail.Curves[0];
        ICurveVectorProxy topCurve = dgnRuledSweepDetail.Curves[1];
        // HACK: Difference in direction determined from the first points in the base and offset curves.
        baseCurve.GetStartPoint(out IDPoint3dProxy basePosition);
        topCurve.GetStartPoint(out IDPoint3dProxy topPosition);
        // Example: start points (0,0,0) on the base and (0,0,5) on the top give an extrusion
        // vector of (0,0,5).
        IDVector3dProxy extrusionVector = topPosition.Subtract(basePosition);

        return _openRoadsExtrusionSolid.CreateExtrusionSolidFromEndCurves(baseCurve, extrusionVector);
    }

    private NDAPI_Solid CreateSolidFromConePrimitive(ISolidPrimitiveProxy primitive, IDTransform3dProxy transform)
    {
        IDgnConeDetailProxy dgnConeDetail = primitive.TryGetDgnConeDetail();

        // Both centers are placed through the transform before the axis is derived, so the disk
        // normal and the extrusion follow the placement.
        IDPoint3dProxy coneCenterA = transform.Multiply(dgnConeDetail.CenterA);
        IDPoint3dProxy coneCenterB = transform.Multiply(dgnConeDetail.CenterB);
        // Normalized because it is used only as the disk normal; the actual height comes from the
        // center difference below.
        IDVector3dProxy heightVector = coneCenterB.Subtract(coneCenterA);
        heightVector.NormalizeInPlace();

        // The base disk sits at center A with radius A, perpendicular to the cone axis.
        IDEllipse3dProxy baseEllipse = _ellipse3dProvider.FromCenterRadiusNormal(coneCenterA, dgnConeDetail.RadiusA, heightVector);

        ICurveVectorProxy baseCurve = _curveVectorProvider.CreateOuterDisk(baseEllipse);

        // Centers are compared so the extrusion lands the base disk on the top disk's center
        // along the axis; with unequal radii the top disk's size is not reproduced.
        IDVector3dProxy extrusionVector = coneCenterB.Subtract(coneCenterA);

        return _openRoadsExtrusionSolid.CreateExtrusionSolidFromEndCurves(baseCurve, extrusionVector);
    }

    /// <summary>
    /// Builds the box as a closed mesh of twelve triangles over eight vertexes: indices 0-3 are the
    /// base rectangle and 4-7 the top rectangle, with corners in matching order.
    /// </summary>
    private NDAPI_BoundedSolid CreateSolidFromBoxPrimitive(ISolidPrimitiveProxy primitive, IDTransform3dProxy transform)
    {
        var result = new NDAPI_BoundedSolid();
        var tin = new NDAPI_TinSurface { Boundary = new NDAPI_BoundedSurface() };

        IDgnBoxDetailProxy dgnBoxDetail = primitive.TryGetDgnBoxDetail();
        
        IDPoint3dProxy basePosition = transform.Multiply(dgnBoxDetail.BaseOrigin);
        IDPoint3dProxy topPosition = transform.Multiply(dgnBoxDetail.TopOrigin);

        // Every box coordinate below is multiplied by this factor, so the mesh comes out in the
        // converted unit while the detail stays in model units.
        double scaleToLocal = _conversion.UorToMeter;

        IDVector3dProxy baseVectorX = dgnBoxDetail.VectorX.Multiply(scaleToLocal);
        IDVector3dProxy baseVectorY = dgnBoxDetail.VectorY.Multiply(scaleToLocal);

        // Corners walk the base rectangle: origin, origin+X·BaseX, origin+X·BaseX+Y·BaseY,
        // origin+Y·BaseY; with unit axes, a factor of 1, BaseX 2 and BaseY 3 from the origin this
        // gives (0,0), (2,0), (2,3), (0,3) in the base plane.
        IDPoint3dProxy point0 = basePosition.Multiply(scaleToLocal);
        IDPoint3dProxy point1 = point0.Add(baseVectorX.Multiply(dgnBoxDetail.BaseX));
        IDPoint3dProxy point2 = point1.Add(baseVectorY.Multiply(dgnBoxDetail.BaseY));
        IDPoint3dProxy point3 = point0.Add(baseVectorY.Multiply(dgnBoxDetail.BaseY));

        // Top corners repeat the pattern from the top origin with TopX and TopY on the same axes,
        // so a top that differs in size from the base yields a tapered box.
        IDPoint3dProxy point4 = topPosition.Multiply(scaleToLocal);
        IDPoint3dProxy point5 = point4.Add(baseVectorX.Multiply(dgnBoxDetail.TopX));
        IDPoint3dProxy point6 = point5.Add(baseVectorY.Multiply(dgnBoxDetail.TopY));
        IDPoint3dProxy point7 = point4.Add(baseVectorY.Multiply(dgnBoxDetail.TopY));

        IDPoint3dProxy[] allPoints = new[] { point0, point1, point2, point3, point4, point5, point6, point7 };

        // The boundary ring holds the same point objects as the first four vertexes, that is, the
        // base rectangle.
        var basePolygon = new NDAPI_LineString { IsClosed = true };
        tin.Boundary.OuterRing = basePolygon;

        for (int index = 0; index < allPoints.Length; index++)
        {
            IDPoint3dProxy point = allPoints[index];
            var newPoint = new NDAPI_Point(point.X, point.Y, point.Z);

            tin.Vertexes.Add(newPoint);

            if (index < 4)
                basePolygon.Points.Add(newPoint);
        }

        // Each group of three indices is one triangle: 0-1-5/0-5-4, 1-2-6/1-6-5, 2-3-7/2-7-6 and
        // 3-0-4/3-4-7 are the four sides, 4-5-6/4-6-7 the top, and 0-3-2/0-2-1 the base, whose
        // reversed order makes it face away from the top.
        tin.AddIndex(0);
        tin.AddIndex(1);
        tin.AddIndex(5);
        tin.AddIndex(0);
        tin.AddIndex(5);
        tin.AddIndex(4);
        tin.AddIndex(1);
        tin.AddIndex(2);
        tin.AddIndex(6);
        tin.AddIndex(1);
        tin.AddIndex(6);
        tin.AddIndex(5);
        tin.AddIndex(2);
        tin.AddIndex(3);
        tin.AddIndex(7);
        tin.AddIndex(2);
        tin.AddIndex(7);
        tin.AddIndex(6);
        tin.AddIndex(3);
        tin.AddIndex(0);
        tin.AddIndex(4);
        tin.AddIndex(3);
        tin.AddIndex(4);
        tin.AddIndex(7);
        tin.AddIndex(4);
        tin.AddIndex(5);
        tin.AddIndex(6);
        tin.AddIndex(4);
        tin.AddIndex(6);
        tin.AddIndex(7);
        tin.AddIndex(0);
        tin.AddIndex(3);
        tin.AddIndex(2);
        tin.AddIndex(0);
        tin.AddIndex(2);
        tin.AddIndex(1);

        result.AddBoundary(tin);

        return result;
    }

    private NDAPI_Solid CreateSolidFromSpherePrimitive(ISolidPrimitiveProxy primitive, IDTransform3dProxy transform)
    {
        IDgnSphereDetailProxy dgnSphereDetail = primitive.TryGetDgnSphereDetail();
        
        // For a rigid-with-scale matrix the scale is the sphere radius in model units, and the
        // placement's scale enlarges it; a skewed or unevenly scaled ellipsoid throws.
        bool isRigidWithScale = dgnSphereDetail.LocalToWorld.Matrix.IsRigidWithScale(out IDMatrix3dProxy _, out double scale);
        bool isPlacementRigidWithScale = transform.Matrix.IsRigidWithScale(out IDMatrix3dProxy _, out double placementScale);
        
        if (!isRigidWithScale || !isPlacementRigidWithScale)
            throw new Exception("Sphere is not rigid with scale.");

        double scaleToLocal = _conversion.UorToMeter;
        // Example: a sphere scale of 2, a placement scale of 1.5 and a factor of 0.001 give a
        // radius of 0.003.
        double radius = scale * placementScale * scaleToLocal;
        double meridionalCircumference = 2 * radius;
        double parallelCircumference = 2 * Math.PI * radius;
        // Facet counts are the ceiling of each length divided by this side, e.g. radius 1 gives
        // 200 parallel bands (2 / 0.01) and 629 meridional segments (6.283 / 0.01 rounded up), so
        // the mesh size grows with the square of the radius.
        double maxFacetSide = 0.01;
        uint parallelFacetCount = (uint)Math.Ceiling(meridionalCircumference / maxFacetSide);
        uint meridionalFacetCount = (uint)Math.Ceiling(parallelCircumference / maxFacetSide);

        // Only the sphere's translation goes through the transform; the center is then scaled like
        // the radius so both share one unit.
        IDPoint3dProxy center = transform.Multiply(dgnSphereDetail.LocalToWorld.Translation);
        var sphereCenter = new NDAPI_Point(center.X * scaleToLocal, center.Y * scaleToLocal, center.Z * scaleToLocal);
        
        // Extremes start at opposite limits, so the first vertex sets both corners.
        var minPoint = new NDAPI_Point(double.MaxValue, double.MaxValue, double.MaxValue);
        var maxPoint = new NDAPI_Point(double.MinValue, double.MinValue, double.MinValue);

        var result = new NDAPI_BoundedSolid();
        var tin = new NDAPI_TinSurface { Boundary = new NDAPI_BoundedSurface() };

        // Both loops include their end value, giving
        // (parallelFacetCount+1)×(meridionalFacetCount+1) vertexes, e.g. 201×630 = 126,630 for
        // radius 1; the first and last rows each collapse to a pole, and the first and last column
        // of a row coincide at phi 0 and 2π, so seam points are repeated rather than shared.
        for (int i = 0; i <= parallelFacetCount; ++i)
        {
            double theta = Math.PI * i / parallelFacetCount; // 0 to PI

            for (int j = 0; j <= meridionalFacetCount; ++j)
            {
                double phi = 2 * Math.PI * j / meridionalFacetCount; // 0 to 2PI

                double x = sphereCenter.X + (radius * Math.Sin(theta) * Math.Cos(phi));
                double y = sphereCenter.Y + (radius * Math.Sin(theta) * Math.Sin(phi));
                double z = sphereCenter.Z + (radius * Math.Cos(theta));

                var point = new NDAPI_Point(x, y, z);

                tin.Vertexes.Add(point);

                UpdateBBoxPoint(point, ref minPoint, ref maxPoint);
            }
        }

        for (uint parallelIndex = 0; parallelIndex < parallelFacetCount; parallelIndex++)
        {
            for (uint meridionalIndex = 0; meridionalIndex < meridionalFacetCount; ++meridionalIndex)
            {
                // A row holds meridionalFacetCount+1 vertexes, so parallelIndex1 is the current
                // vertex and parallelIndex2 the one beneath it in the next row; with 4 segments,
                // row 1 column 2 gives 7 and 12, and triangles 7-12-8 and 8-12-13 fill that quad.
                uint parallelIndex1 = (parallelIndex * (meridionalFacetCount + 1)) + meridionalIndex;
                uint parallelIndex2 = parallelIndex1 + meridionalFacetCount + 1;

                tin.AddIndex(parallelIndex1);
                tin.AddIndex(parallelIndex2);
                tin.AddIndex(parallelIndex1 + 1);

                tin.AddIndex(parallelIndex1 + 1);
                tin.AddIndex(parallelIndex2);
                tin.AddIndex(parallelIndex2 + 1);
            }
        }

        // The outer ring lists the eight corners of the mesh's axis-aligned bounding box, four at
        // minimum Z then four at maximum Z, rather than a planar outline.
        var baseBorder = new NDAPI_LineString { IsClosed = true };
        tin.Boundary.OuterRing = baseBorder;
        baseBorder.Points.Add(new NDAPI_Point(minPoint.X, minPoint.Y, minPoint.Z));
        baseBorder.Points.Add(new NDAPI_Point(maxPoint.X, minPoint.Y, minPoint.Z));
        baseBorder.Points.Add(new NDAPI_Point(maxPoint.X, maxPoint.Y, minPoint.Z));
        baseBorder.Points.Add(new NDAPI_Point(minPoint.X, maxPoint.Y, minPoint.Z));
        baseBorder.Points.Add(new NDAPI_Point(minPoint.X, minPoint.Y, maxPoint.Z));
        baseBorder.Points.Add(new NDAPI_Point(maxPoint.X, minPoint.Y, maxPoint.Z));
        baseBorder.Points.Add(new NDAPI_Point(maxPoint.X, maxPoint.Y, maxPoint.Z));
        baseBorder.Points.Add(new NDAPI_Point(minPoint.X, maxPoint.Y, maxPoint.Z));

        // The sphere is a single TIN boundary holding every band, including the degenerate
        // triangles at the poles.
        result.AddBoundary(tin);

        return result;
    }

    /// <summary>
    /// Widens the running extremes per axis in place; the six checks are independent, so one point
    /// can move both min and max on an axis, as the first vertex does.
    /// </summary>
    private void UpdateBBoxPoint(NDAPI_Point point, ref NDAPI_Point minPoint, ref NDAPI_Point maxPoint)
    {
        if (point.X < minPoint.X)
            minPoint.X = point.X;

        if (point.Y < minPoint.Y)
            minPoint.Y = point.Y;

        if (point.Z < minPoint.Z)
            minPoint.Z = point.Z;

        if (point.X > maxPoint.X)
            maxPoint.X = point.X;

        if (point.Y > maxPoint.Y)
            maxPoint.Y = point.Y;

        if (point.Z > maxPoint.Z)
            maxPoint.Z = point.Z;
    }
}
