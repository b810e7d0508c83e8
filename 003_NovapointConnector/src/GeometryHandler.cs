/*
 * Converts Tekla faces, solids and rebar into Novapoint geometry and wraps the results as
 * features. Each face becomes a bounded surface through ConvertTeklaFaceToBoundarySurface, with
 * every vertex shifted relative to a base point by PointConverter. A solid's faces are returned
 * either as a list of those surfaces or triangulated and concatenated into one TIN surface by
 * MergeBoundedSurfaces and MergeTriangleSet. Rebar entry points collect rebar geometries and pass
 * them to ConvertMyRebar, which turns each into a point path extruded along a circular profile.
 * The class holds no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Teklsol = Tekla.Structures.Solid;
using Tekla.Structures.Geometry3d;
using Point = Tekla.Structures.Geometry3d.Point;
using TeklaModel = Tekla.Structures.Model;
using Novapoint.Service.TaskConnector;
using NovapointConnector.StaticHandlers;

namespace NovapointConnector
{
    public static class GeometryHandler
    {

        /// ----------------------------- NDAPI_BoundedSurface creation -------------------------------
        public static bool ConvertTeklaFaceToBoundarySurface(Teklsol.Face inputFace, TeklaModel.BasePoint inputBasepoint, ref Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface outputSurface)
        {
            // The surface is built locally and handed to the ref parameter only at the end, and
            // the method returns true on every path, so callers that test the result keep every
            // face.
            Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface nbs = new Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface();

            // The first loop the enumerator yields is taken as the outer ring and every later loop
            // as an inner ring.
            Teklsol.LoopEnumerator loopEnumer = inputFace.GetLoopEnumerator();

            // Only tells the first loop from the rest: it is 0 for the first pass and nonzero
            // after.
            int loopCount = 0;
            while (loopEnumer.MoveNext())
            {
                Teklsol.Loop loop = loopEnumer.Current;

                if (loopCount == 0)
                {
                    List<Cyvovo.Novapoint.Service.Geometry.NDAPI_Point> outerRingPoints = new List<Cyvovo.Novapoint.Service.Geometry.NDAPI_Point>();

                    Teklsol.VertexEnumerator vertexEnumer = loop.GetVertexEnumerator();
                    while (vertexEnumer.MoveNext())
                    {
                        // Each vertex is moved into Novapoint coordinates relative to the base
                        // point before its X, Y and Z are copied into a new point.
                        Point conv = PointConverter.ConvertIntoNovapoint(vertexEnumer.Current, inputBasepoint);
                        outerRingPoints.Add(new Cyvovo.Novapoint.Service.Geometry.NDAPI_Point(conv.X, conv.Y, conv.Z));
                    }
                    // The outer ring keeps the vertices exactly as enumerated, without repeating
                    // the first point at the end as the inner-ring branch does.
                    Cyvovo.Novapoint.Service.Geometry.NDAPI_LineString newOuterRing = new Cyvovo.Novapoint.Service.Geometry.NDAPI_LineString
                    {
                        Points = outerRingPoints
                    };

                    nbs.OuterRing = newOuterRing;
                    loopCount++;

                }
                else
                {
                    Teklsol.VertexEnumerator vertexEnumer = loop.GetVertexEnumerator();
                    List<Cyvovo.Novapoint.Service.Geometry.NDAPI_Point> innerRingPoints = new List<Cyvovo.Novapoint.Service.Geometry.NDAPI_Point>();
                    while (vertexEnumer.MoveNext())
                    {
                        Point conv = PointConverter.ConvertIntoNovapoint(vertexEnumer.Current, inputBasepoint);

                        innerRingPoints.Add(new Cyvovo.Novapoint.Service.Geometry.NDAPI_Point(conv.X, conv.Y, conv.Z));
                    }
                    // Repeating the first vertex at the end closes the ring, so vertices A, B, C
                    // become A, B, C, A. ElementAt(0) throws if the loop yields no vertices.
                    Cyvovo.Novapoint.Service.Geometry.NDAPI_Point prev = innerRingPoints.ElementAt(0);
                    innerRingPoints.Add(prev);

                    //Changes the rotation of the innerrings to be the same 
                    List<Cyvovo.Novapoint.Service.Geometry.NDAPI_Point> fixedInnerRingPoints = PointConverter.InvertPointList(innerRingPoints);

                    Cyvovo.Novapoint.Service.Geometry.NDAPI_LineString newInnerRing = new Cyvovo.Novapoint.Service.Geometry.NDAPI_LineString
                    {
                        Points = fixedInnerRingPoints
                    };
                    // Inner rings are appended in the order the loops were enumerated.
                    nbs.AddInnerRing(newInnerRing);

                    loopCount++;
                }
            }
            outputSurface = nbs;
            return true;
        }

        /// -------------------------- NDAPI_TinSurface Methods ---------------------------
        public static bool GetSolidBoundaryAsTinSurfaces(TeklaModel.Solid inputSolid, TeklaModel.BasePoint inputBasepoint, out Cyvovo.Novapoint.Service.Geometry.NDAPI_TinSurface outputList)
        {
            // Every face of the solid goes through the same face-to-surface conversion, and all
            // results are then merged into a single TIN.
            Teklsol.FaceEnumerator faceEnumer = inputSolid.GetFaceEnumerator();

            List<NDAPI_BoundedSurface> bsBoundaries = new List<NDAPI_BoundedSurface>();

            // The out parameter gets an empty TIN first, so a caller still receives an object when
            // the method returns false.
            outputList = new Cyvovo.Novapoint.Service.Geometry.NDAPI_TinSurface();

            while (faceEnumer.MoveNext())
            {
                Teklsol.Face currentFace = faceEnumer.Current;

                Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface nbs = new Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface();

                if (ConvertTeklaFaceToBoundarySurface(currentFace, inputBasepoint, ref nbs))
                {
                    bsBoundaries.Add(nbs);
                }

            }
            // False is returned only when the solid yields no faces at all.
            if(bsBoundaries.Count == 0)
            {
                return false;
            }
            Cyvovo.Novapoint.Service.Geometry.NDAPI_TinSurface fullTin = MergeBoundedSurfaces(bsBoundaries);

            outputList = fullTin;

            return true;
        }

        /// <summary>
        /// Same face walk as the TIN variant, but it keeps one bounded surface per face instead of
        /// triangulating them.
        /// </summary>
        public static bool GetSolidBoundaryAsBoundedSurfaces(TeklaModel.Solid inputSolid, TeklaModel.BasePoint inputBasepoint, out List<Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface> outputList)
        {
            Teklsol.FaceEnumerator faceEnumer = inputSolid.GetFaceEnumerator();

            List<NDAPI_BoundedSurface> nBoundaries = new List<NDAPI_BoundedSurface>();
            while (faceEnumer.MoveNext())
            {
                Teklsol.Face currentFace = faceEnumer.Current;

                Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface nbs = new Cyvovo.Novapoint.Service.Geometry.NDAPI_BoundedSurface();

                if (ConvertTeklaFaceToBoundarySurface(currentFace, inputBasepoint, ref nbs))
                {
                    nBoundaries.Add(nbs);
                }

            }
            // The list is assigned before the count check, so a false result still comes with an
            // empty, non-null list.
            outputList = nBoundaries;
            if (nBoundaries.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each surface is triangulated separately and the sets are concatenated, with nothing
        /// shared between triangles of different faces.
        /// </summary>
        public static Cyvovo.Novapoint.Service.Geometry.NDAPI_TinSurface MergeBoundedSurfaces(List<NDAPI_BoundedSurface> inputList)
        {
            //Triangulation of surfaces
            List<TriangleSet> triangles = new List<TriangleSet>();

            foreach (NDAPI_BoundedSurface surf in inputList)
            {
                triangles.Add(GeometryHelper.Triangulate(surf));
            }
            //Triangle Merge
            TriangleSet mergedTriangles = new TriangleSet();
            if (triangles.Count > 0)
            {
                // The first triangulation is used as the accumulator itself, so later merges add
                // to that set's own vertex and index lists.
                mergedTriangles = triangles[0];

                for (int i = 1; i < triangles.Count; i++)
                {
                    MergeTriangleSet(triangles[i], ref mergedTriangles);
                }
            }

            NDAPI_LineString boundary = new NDAPI_LineString();
            // The boundary ring gets the merged vertex list only when the build check returns
            // false. Otherwise the outer ring is a line string with no points set.
            if (!QuadriVersionCheck.QuadriBuildCheck(QuadriVersionCheck.TriangulationEmptyBoundaryValidBuild))
            {
                boundary.Points = mergedTriangles.Vertices;
            }

            // When set, the boundary and the TIN's Vertexes refer to the same vertex list object.
            NDAPI_BoundedSurface partBoundary = new NDAPI_BoundedSurface()
            {
                OuterRing = boundary
            };

            //Creates the Novapoint type to return
            NDAPI_TinSurface returnSurf = new NDAPI_TinSurface()
            {
                Vertexes = mergedTriangles.Vertices,
                Indexes = mergedTriangles.Indexes,
                Boundary = partBoundary,
            };

            return returnSurf;
        }

        /// ------------------------ NDAPI_TriangleSet Methods -----------------------
        public static void MergeTriangleSet(TriangleSet toBeAppended, ref TriangleSet source)
        {
            // The offset is the source vertex count taken before anything is appended. For
            // example, with 4 source vertices (indexes 0 to 3), appended indexes 0, 1, 2 become 4,
            // 5, 6 and still point at the right vertices.
            uint indexOffset = (uint)source.Vertices.Count;

            for (int i = 0; i < toBeAppended.Indexes.Count; i++)
            {
                // The appended set's own index list is modified in place, so it holds the shifted
                // values after the call.
                toBeAppended.Indexes[i] += indexOffset;
            }
            // Vertices are appended in their original order, which keeps the offset indexes
            // pointing at the right points.
            foreach (NDAPI_Point v in toBeAppended.Vertices)
            {
                source.Vertices.Add(v);
            }
            foreach (uint ind in toBeAppended.Indexes)
            {
                source.Indexes.Add(ind);
            }
        }

        /// <summary>
        /// Starts at the start point and moves along the segment's direction vector, scaled by half
        /// the segment length.
        /// </summary>
        public static Point GetMidPoint(Point start, Point end)
        {
            LineSegment ls = new LineSegment(start, end);
            Vector vec = ls.GetDirectionVector();
            double halfLength = ls.Length() / 2;
            return (start + new Point(halfLength * vec.X, halfLength * vec.Y, halfLength * vec.Z));
        }

        /// --------------------------------- Feature Methods -------------------------------
        public static Feature CreateNTCFeature(ConvertedBoundedSolid inputPartSolid, List<KeyValuePair<string, string>> additionalProperties)
        {
            //Creates and applies information to feature to be sent to Admin
            Feature feat = new Feature();
            // Caller-supplied attributes are appended to the feature's attribute list, and its
            // geometry is the converted solid.
            feat.Attributes.AddRange(additionalProperties);
            feat.Geometry = inputPartSolid.QuadriSolid;
            return feat;
        }

        /// <summary>
        /// Same as the solid overload, but the geometry comes from the converted multi-geometry.
        /// </summary>
        public static Feature CreateNTCFeature(ConvertedMultiGeometry inputMultiGeometry, List<KeyValuePair<string, string>> additionalProperties)
        {
            //Creates and applies information to feature to be sent to Admin
            Feature feat = new Feature();
            feat.Attributes.AddRange(additionalProperties);
            feat.Geometry = inputMultiGeometry.QuadriMultiGeometry;
            return feat;
        }

        /// <summary>
        /// The collection initializer adds one fixed NAME attribute to the feature's existing
        /// attribute list.
        /// </summary>
        public static Feature CreateNTCFeatureFromPoint(Class_Feature.QuadriPoint inputPoint)
        {
            Feature feat = new Feature()
            {
                Geometry = inputPoint.NDAPI_Point,
                Attributes = { new KeyValuePair<string, string>("NAME", "TEKLAPOINT") }
            };
            return feat;
        }

        /// <summary>
        /// Produces one feature per extrusion solid, and each feature gets its own copy of the same
        /// attribute pairs.
        /// </summary>
        public static List<Feature> CreateNTCFeatureFromRebar(List<ConvertedExtrusionSolid> inputExtrusionSolids, List<KeyValuePair<string, string>> inputAttributes)
        {
            //Creates and applies information to feature to be sent to Admin
            List<Feature> myReturn = new List<Feature>();
            foreach (ConvertedExtrusionSolid cSolid in inputExtrusionSolids)
            {
                Feature feat = new Feature
                {
                    Geometry = cSolid.NovaSolid
                };
                feat.Attributes.AddRange(inputAttributes);
                myReturn.Add(feat);
            }

            return myReturn;
        }

        /// ------------------------------ Rebar Geometry Methods --------------------------------
        public static List<ConvertedExtrusionSolid> ConvertMyRebarMesh(TeklaModel.RebarMesh inputMesh, TeklaModel.BasePoint inputBasepoint)
        {
            // Every entry point passes GetRebarGeometries(true) to ConvertMyRebar. Circle and
            // curved groups pass false for includeBends, and the mesh, group, set, single rebar
            // and strand paths pass true.
            return ConvertMyRebar(inputMesh.GetRebarGeometries(true), inputMesh, inputBasepoint, true);
        }

        public static List<ConvertedExtrusionSolid> ConvertMyRebarGroup(TeklaModel.RebarGroup inputGroup, TeklaModel.BasePoint inputBasepoint)
        {
            return ConvertMyRebar(inputGroup.GetRebarGeometries(true), inputGroup, inputBasepoint, true);
        }
        public static List<ConvertedExtrusionSolid> ConvertMyRebarSet(TeklaModel.RebarSet inputSet, TeklaModel.BasePoint inputBasepoint)

        {
            // Only members that are SingleRebar are converted, and any other reinforcement type in
            // the set is skipped.
            TeklaModel.ModelObjectEnumerator mEnum = inputSet.GetReinforcements();
            List<ConvertedExtrusionSolid> myReturn = new List<ConvertedExtrusionSolid>();
            foreach (object reinf in mEnum)

            {
                if (reinf is TeklaModel.SingleRebar singleRebar)

                {
                    ArrayList rGeom = singleRebar.GetRebarGeometries(true);

                    // Each resulting solid is paired with the whole set rather than with the
                    // single rebar it came from.
                    myReturn.AddRange(ConvertMyRebar(rGeom, inputSet, inputBasepoint, true));
                }
            }
            return myReturn;
        }

        public static List<ConvertedExtrusionSolid> ConvertMySingleRebar(TeklaModel.SingleRebar inputSingleRebar, TeklaModel.BasePoint inputBasepoint)
        {
            return ConvertMyRebar(inputSingleRebar.GetRebarGeometries(true), inputSingleRebar, inputBasepoint, true);
        }
        public static List<ConvertedExtrusionSolid> ConvertMyCircleRebarGroup(TeklaModel.CircleRebarGroup inputCircleRebar, TeklaModel.BasePoint inputBasepoint)
        {
            return ConvertMyRebar(inputCircleRebar.GetRebarGeometries(true), inputCircleRebar, inputBasepoint, false);
        }

        public static List<ConvertedExtrusionSolid> ConvertMyCurvedRebarGroup(TeklaModel.CurvedRebarGroup inputCurvedRebar, TeklaModel.BasePoint inputBasepoint)
        {
            return ConvertMyRebar(inputCurvedRebar.GetRebarGeometries(true), inputCurvedRebar, inputBasepoint, false);
        }
        public static List<ConvertedExtrusionSolid> ConvertMyRebarStrand(TeklaModel.RebarStrand inputRebarStrand, TeklaModel.BasePoint inputBasepoint)
        {
            return ConvertMyRebar(inputRebarStrand.GetRebarGeometries(true), inputRebarStrand, inputBasepoint, true);

        }
        /// <summary>
        /// Turns each RebarGeometry in the list into one extrusion solid: a circular profile swept
        /// along the rebar's point path. Items of any other type are ignored.
        /// </summary>
        private static List<ConvertedExtrusionSolid> ConvertMyRebar(ArrayList inputGeom, TeklaModel.ModelObject inputReinforcement, TeklaModel.BasePoint inputBasepoint, bool includeBends)
        {
            NDAPI_LineString closedPath;
            List<ConvertedExtrusionSolid> returnGeom = new List<ConvertedExtrusionSolid>();

            Version verBuildQuadri = new Version();
            Version verBuildNTC = new Version();

            TaskConnectionManager.VersionNumber(out verBuildQuadri, out verBuildNTC);

            foreach (object geometryItem in inputGeom)
            {
                if (geometryItem is TeklaModel.RebarGeometry rGeom)
                {
                    // includeBends is passed on to RebarGeometryHandler and affects which points
                    // make up the path.
                    List<Point> rCoordinates = RebarGeometryHandler.GetPoints(RebarGeometryHandler.ConvertRebarGeometry(rGeom, includeBends));

                    closedPath = new NDAPI_LineString();

                    foreach (Point pointReinf in rCoordinates)
                    {
                        // Path points are shifted relative to the base point in the same way as
                        // face vertices, so rebar and faces share one coordinate frame.
                        Point conv = PointConverter.ConvertIntoNovapoint(pointReinf, inputBasepoint);

                        NDAPI_Point np = new NDAPI_Point(conv.X, conv.Y, conv.Z);

                        closedPath.Points.Add(np);
                    }

                    // The radius is the diameter divided by 2000, that is, halved and divided by
                    // 1000. A diameter of 20 gives a radius of 0.01.
                    NDAPI_Circle outerRing = new NDAPI_Circle(0.0, 0.0, rGeom.Diameter/2000);
                    NDAPI_ExtrusionSolid extrusionSolid = CreateExtrusionSolid(outerRing);
                    extrusionSolid.ExtrusionCurve = closedPath;

                    // Every solid is tagged with the reinforcement object passed in, which later
                    // feature creation reads.
                    returnGeom.Add(new ConvertedExtrusionSolid(inputReinforcement, extrusionSolid));
                }
            }
            return returnGeom;
        }

        /// <summary>
        /// Each overload sets the given curve as the extrusion path and returns the same instance
        /// it was given.
        /// </summary>
        private static Cyvovo.Novapoint.Service.Geometry.NDAPI_ExtrusionSolid SetExtrusionSolid(NDAPI_ExtrusionSolid inputSolid, NDAPI_CompositeCurve inputPath)
        {
            inputSolid.ExtrusionCurve = inputPath;
            return inputSolid;
        }
        private static NDAPI_ExtrusionSolid SetExtrusionSolid(NDAPI_ExtrusionSolid inputSolid, NDAPI_Arc3P inputPath)
        {
            inputSolid.ExtrusionCurve = inputPath;
            return inputSolid;
        }
        private static NDAPI_ExtrusionSolid SetExtrusionSolid(NDAPI_ExtrusionSolid inputSolid, NDAPI_LineString inputPath)
        {
            inputSolid.ExtrusionCurve = inputPath;
            return inputSolid;
        }
        /// <summary>
        /// Builds a solid with a single shell whose outer ring is the given circle, and puts its
        /// representation point at the origin.
        /// </summary>
        private static Cyvovo.Novapoint.Service.Geometry.NDAPI_ExtrusionSolid CreateExtrusionSolid(NDAPI_Circle outerRing)
        {
            NDAPI_ExtrusionSolid solid = new NDAPI_ExtrusionSolid();
            NDAPI_BoundedSurface firstBound = new NDAPI_BoundedSurface();

            firstBound.OuterRing = outerRing;
            firstBound.RepresentationPoint = new NDAPI_Point(0.0, 0.0, 0.0);

            solid.AddShell(firstBound);
            return solid;
        }
    }
}
