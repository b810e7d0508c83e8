/*
 * Builds an NDAPI_ExtrusionSolid from a base profile and an extrusion vector. The extrusion path
 * is a two-point line from the profile's start point to that point plus the vector, scaled to
 * meters. The profile itself is converted through a world-to-local frame built from the normalized
 * vector and the same start point, so its rings come out relative to the extrusion origin. The
 * shell is either a parity region with holes or a single outer ring.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    internal class OpenRoadsExtrusionSolid : IOpenRoadsExtrusionSolid
    {
        
        private readonly Conversion _conversion;
        private readonly IMatrixOperations _matrixOperations;
        private readonly IOpenRoadsCurve _openRoadsCurve;
        private readonly IOpenRoadsCurveVector _openRoadsCurveVector;
        
        public OpenRoadsExtrusionSolid(Conversion conversion, IMatrixOperations matrixOperations, IOpenRoadsCurve openRoadsCurve, IOpenRoadsCurveVector openRoadsCurveVector)
        {
            _conversion = conversion;
            _matrixOperations = matrixOperations;
            _openRoadsCurve = openRoadsCurve;
            _openRoadsCurveVector = openRoadsCurveVector;
        }

        public NDAPI_ExtrusionSolid CreateExtrusionSolidFromEndCurves(ICurveVectorProxy baseCurve,
            IDVector3dProxy extrusionVector)
        {
            baseCurve.GetStartPoint(out var startPoint);
            extrusionVector.TryNormalize(out var normal);
            // The end point uses the raw vector, so its length is the extrusion depth. For
            // example, start (0, 0, 0), vector (0, 0, 5000) and UorToMeter 0.001 give a path from
            // (0, 0, 0) to (0, 0, 5).
            var endPointX = startPoint.X + extrusionVector.X;
            var endPointY = startPoint.Y + extrusionVector.Y;
            var endPointZ = startPoint.Z + extrusionVector.Z;
            baseCurve.WireCentroid(out var basePl);
            var ndapiExtrusionCurve = new NDAPI_LineString();
            ndapiExtrusionCurve.Points.Add(new NDAPI_Point(_conversion.UorToMeter*startPoint.X, _conversion.UorToMeter*startPoint.Y, _conversion.UorToMeter*startPoint.Z));
            ndapiExtrusionCurve.Points.Add(new NDAPI_Point(_conversion.UorToMeter*endPointX, _conversion.UorToMeter*endPointY, _conversion.UorToMeter*endPointZ));

            var wtl = _matrixOperations.GetWorldToLocalTransformation(normal, startPoint);
            var ndapiExtrusionSolid = new NDAPI_ExtrusionSolid
            {
                ExtrusionCurve = ndapiExtrusionCurve
            };
            // The wire centroid is mapped into the same local frame as the rings and scaled to
            // meters to serve as the representation point.
            var pl = wtl.Multiply(_conversion.UorToMeter).Multiply(basePl);
            if (baseCurve.IsParityRegionBoundary())
            {
                var boundedSurface = _openRoadsCurveVector.ProcessParityRegionCurveVector(baseCurve, wtl);
                boundedSurface.RepresentationPoint = new NDAPI_Point(pl.X,pl.Y,pl.Z);
                ndapiExtrusionSolid.AddShell(boundedSurface);
            }
            else
            {
                var boundedSurface = new NDAPI_BoundedSurface
                {
                    RepresentationPoint = new NDAPI_Point(pl.X, pl.Y, pl.Z),
                    OuterRing = _openRoadsCurve.CreateCurve(baseCurve, wtl)
                };
                ndapiExtrusionSolid.AddShell(boundedSurface);
            }
            // The reference point stays in world meters and equals the first path point.
            ndapiExtrusionSolid.ReferencePoint = new NDAPI_Point(_conversion.UorToMeter * startPoint.X, _conversion.UorToMeter * startPoint.Y, _conversion.UorToMeter * startPoint.Z);
            return ndapiExtrusionSolid;
        }
    }
}
