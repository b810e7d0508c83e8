/*
 * Converts OpenRoads mesh, polyface, DTM and B-spline surface data into Novapoint export geometry
 * (TIN surfaces, bounded solids and NURBS surfaces), and wraps mesh and corridor surfaces into
 * export features with attributes. Feature conversion first gathers attributes from the providers,
 * then picks TIN or solid geometry and attaches an external id. TIN conversion reads the vertices
 * while tracking a bounding box, builds zero-based triangle indices, and gives the surface a
 * placeholder ring made from that box. The ring's point count decides whether a TIN or null is
 * returned. Polyface, DTM and NURBS coordinates are scaled by UorToMeter; plain mesh coordinates
 * are not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.GeometryNET;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using Trimble.Quadri.ConnectorCommon.Logging;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.OpenRoads
{
    class OpenRoadsSurface : IOpenRoadsSurface
    {
        /// <summary>
        /// Supplies UorToMeter, the factor that multiplies raw coordinates and NURBS transforms in
        /// the polyface, DTM and NURBS paths.
        /// </summary>
        private readonly Conversion _conversion;
        private readonly ILogger _logger;
        private readonly IUtilityProxy _utility;
        private readonly IMeshSurfaceAttributesProvider _meshSurfaceAttributesProvider;
        private readonly IEntityAttributesProvider _entityAttributesProvider;
        /// <summary>
        /// Numbers the debug OBJ file names; DumpGeometryDebug advances it and
        /// ResetDebugNameCounter sets it back to zero.
        /// </summary>
        private int _debugNameCounter = 0;
        /// <summary>
        /// Supplies the identity transform used by the public CreateNurbsSurface overload.
        /// </summary>
        private readonly IDTransform3dProvider _transform3dProvider;

        public OpenRoadsSurface(ILogger logger, Conversion conversion, IMeshSurfaceAttributesProvider meshSurfaceAttributesProvider, IUtilityProxy utility, IEntityAttributesProvider entityAttributesProvider, IDTransform3dProvider transform3dProvider)
        {
            _logger = logger;
            _conversion = conversion;
            _meshSurfaceAttributesProvider = meshSurfaceAttributesProvider;
            _utility = utility;
            _entityAttributesProvider = entityAttributesProvider;
            _transform3dProvider = transform3dProvider;
        }

        /// <summary>
        /// The attribute list holds the given attributes, then the mesh surface attributes, then
        /// the user-defined EC property attributes, in that order. Because it is a list, duplicate
        /// keys are kept side by side rather than merged.
        /// </summary>
        public ExportFeature ConvertMeshToFeature(Dictionary<string, string> attributes, IMeshHeaderElementProxy meshElement, ECPropertySettings ecPropertySettings)
        {
            var surfaceFeature = new Novapoint.Service.TaskConnector.Feature
            {
                Attributes = attributes.ToList()
            };
            surfaceFeature.Attributes.AddRange(_meshSurfaceAttributesProvider.GetMeshSurfaceAttributes(meshElement));
            
            // Handle user defined attributes
            var elementECAttributes = _entityAttributesProvider.GetElementECPropertyAttributes(meshElement, ecPropertySettings);
            surfaceFeature.Attributes.AddRange(elementECAttributes);

            var meshData = meshElement.GetMeshData();
            // The TIN conversion returns null when there are no usable vertices, so the feature's
            // Geometry can be null.
            surfaceFeature.Geometry = ConvertToTinSurface(meshData);

            var exportFeature = new ExportFeature()
            {
                Feature = surfaceFeature,
                ExternalId = OpenRoadsUtilities.GetExternalId(meshElement),
            };

            return exportFeature;
        }
        /// <summary>
        /// Assembles attributes like ConvertMeshToFeature, with corridor and alignment attributes
        /// in place of the plain mesh ones. The geometry is a solid or a TIN depending on closure
        /// and volume.
        /// </summary>
        public ExportFeature ConvertCorridorSurfaceToFeature(Dictionary<string, string> attributesSimple, ICorridorSurfaceProxy surface, string corridorName,
                                                             IAlignmentProxy corridorAlignment, ExportEntityInformation exportEntityInfo, ECPropertySettings ecPropertySettings)
        {
            var surfaceFeature = new Novapoint.Service.TaskConnector.Feature
            {
                Attributes = attributesSimple.ToList()
            };
            surfaceFeature.Attributes.AddRange(GetCorridorSurfaceAttributes(corridorAlignment, surface, corridorName));
            
            // Handle user defined attributes
            var elementECAttributes = _entityAttributesProvider.GetElementECPropertyAttributes(surface.Element, ecPropertySettings);
            surfaceFeature.Attributes.AddRange(elementECAttributes);

            // The volume test lets a surface reported as open still become a solid when its mesh
            // encloses a nonzero volume.
            var hasVolume = HasVolume(surface);
            var meshData = ((IMeshHeaderElementProxy)surface.Element).GetMeshData();

            // Only an open surface with zero volume becomes a TIN. An open mesh with volume 0
            // gives a TIN; a closed mesh, or one with volume 12.5, gives a solid.
            if (!surface.IsClosed && !hasVolume)
            {
                surfaceFeature.Geometry = ConvertToTinSurface(meshData);
            }
            else
            {
                surfaceFeature.Geometry = ConvertToSolid(meshData);
            }
            
            var exportFeature = new ExportFeature()
            {
                Feature = surfaceFeature,
                ExternalId = exportEntityInfo.Id,
            };

            return exportFeature;
        }

        /// <summary>
        /// Returns true when the provider's mesh volume is not equal to 0.0 under the comparison
        /// that GeometryHelper.AreVolumesEqual makes.
        /// </summary>
        public bool HasVolume(ICorridorSurfaceProxy surface)
        {
            var meshSurfaceVolume = _meshSurfaceAttributesProvider.GetMeshSurfaceVolume((IMeshHeaderElementProxy)surface.Element);
            return !GeometryHelper.AreVolumesEqual(meshSurfaceVolume, 0.0);
        }

        /// <summary>
        /// Converts the polyface only when it is stored as indexed face loops; any other style is
        /// logged as an error and yields null.
        /// </summary>
        public NDAPI_TinSurface ConvertToTinSurface(IPolyfaceHeaderProxy polyface)
        {
            NDAPI_TinSurface tin = new NDAPI_TinSurface
            {
                Boundary = new NDAPI_BoundedSurface()
            };

            int numberBoundaries;

            if (polyface.IsMeshStyleIndexedFaceLoops())
            {
                numberBoundaries = ConvertIndexedFaceLoops(polyface, tin);
            }
            else
            {
                numberBoundaries = 0;
                _logger.Log($"Unable to handle surface style", LogEntryType.Error);
            }


            // The value compared is the number of boundary ring points. FakeTinBoundaryUsingBBox
            // sets it to 7 when any vertex was read and to 0 otherwise, so null comes back only
            // for an empty polyface or an unsupported style.
            const int minimumPoints = 3;
            if (numberBoundaries > minimumPoints)
            {
                return tin;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works the same way as ConvertDtmElementToTinSurface, except that the coordinates are
        /// used as stored, without UorToMeter scaling.
        /// </summary>
        public NDAPI_TinSurface ConvertToTinSurface(IMeshProxy mesh)
        {
            var (vertices, bbmin, bbmax) = GetSurfacePointAndBBox(mesh, needConversion: false);
            var indexes = GetSurfacePointIndex(mesh);

            var tinSurface = CreateNdapiTinSurface(vertices, indexes);
            int numberBoundaries = FakeTinBoundaryUsingBBox(ref tinSurface, bbmin, bbmax);

            const int minimumPoints = 3;
            if (numberBoundaries > minimumPoints)
            {
                return tinSurface;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Copies every mesh point into the vertex list, scaled by UorToMeter when needConversion
        /// is set, and tracks the axis-aligned box. The box starts inverted (+infinity minimum,
        /// -infinity maximum) so that the first point sets both corners. With no points it stays
        /// inverted, and FakeTinBoundaryUsingBBox treats an inverted box as empty.
        /// </summary>
        private (List<NDAPI_Point> Vertices, DPoint3d BBoxMin, DPoint3d BBoxMax) GetSurfacePointAndBBox(IMeshProxy mesh, bool needConversion)
        {
            DPoint3d bbmin = new DPoint3d(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
            DPoint3d bbmax = new DPoint3d(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);

            List<NDAPI_Point> verticesNew = new List<NDAPI_Point>();

            for (var i = 0; i < mesh.PointCount; i++)
            {
                IDPoint3dProxy meshPoint = mesh.GetPoint(i);
                DPoint3d p = needConversion ? new DPoint3d(meshPoint.X * _conversion.UorToMeter, meshPoint.Y * _conversion.UorToMeter, meshPoint.Z * _conversion.UorToMeter) : new DPoint3d(meshPoint.X, meshPoint.Y, meshPoint.Z);
                verticesNew.Add(new NDAPI_Point(p.X, p.Y, p.Z));

                UpdateBBox(ref bbmin, ref bbmax, new DPoint3dProxy(p));
            }

            return (verticesNew, bbmin, bbmax);
        }

        /// <summary>
        /// Reads three one-based point indices per face, makes them zero-based and stores them in
        /// reverse order, which flips the winding. For example, face (1,2,3) is stored as 2,1,0.
        /// Only FaceCount / 3 faces are read, using integer division.
        /// </summary>
        private static List<uint> GetSurfacePointIndex(IMeshProxy mesh)
        {
            var indexes = new List<uint>();

            for (var i = 0; i < mesh.FaceCount / 3; i++)
            {
                IMeshFaceProxy face = mesh.GetFace(i);

                var p1 = face.GetMeshPointIndex(0); // Starts from 1 (index of point in the vertices array)
                var p2 = face.GetMeshPointIndex(1);
                var p3 = face.GetMeshPointIndex(2);

                // The below can happen when there is a weird group of triangles at the end of the surface
                if (p1 > mesh.PointCount || p1 == 0 ||
                    p2 > mesh.PointCount || p2 == 0 ||
                    p3 > mesh.PointCount || p3 == 0)
                {
                    // The first face with a zero or out-of-range index ends the loop. That face
                    // and every later face are dropped, and the indices already collected are
                    // kept.
                    break;
                }

                indexes.Add((uint)(p3 - 1));
                indexes.Add((uint)(p2 - 1));
                indexes.Add((uint)(p1 - 1));
            }

            return indexes;
        }

#pragma warning disable IDE0060 // Remove unused parameter, results in HEM-7904 and HEM-7905
        /// <summary>
        /// Stores the given lists directly in the TIN. Boundary starts empty, and
        /// FakeTinBoundaryUsingBBox fills its outer ring afterwards.
        /// </summary>
        private static NDAPI_TinSurface CreateNdapiTinSurface(List<NDAPI_Point> verticesNew, List<uint> indexesNew)
        {

            return new NDAPI_TinSurface
            {
                Indexes = indexesNew,
                Vertexes = verticesNew,
                Boundary = new NDAPI_BoundedSurface()
            };
        }

        /// <summary>
        /// Converts a DTM mesh with coordinates scaled to meters. It returns null when the mesh has
        /// no points, because the ring count is then 0.
        /// </summary>
        public NDAPI_TinSurface ConvertDtmElementToTinSurface(IMeshProxy mesh)
        {
            var (vertices, bbmin, bbmax) = GetSurfacePointAndBBox(mesh, needConversion: true);
            var indexes = GetSurfacePointIndex(mesh);

            var tinSurface = CreateNdapiTinSurface(vertices, indexes);
            int numberBoundaries = FakeTinBoundaryUsingBBox(ref tinSurface, bbmin, bbmax);

            const int minimumPoints = 3;
            if (numberBoundaries > minimumPoints)
            {
                return tinSurface;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Because the transform is the identity, the poles are only scaled by UorToMeter.
        /// </summary>
        public NDAPI_NurbsSurface CreateNurbsSurface(IMicroStationBSplineSurfaceProxy bSplineSurface)
        {
            return CreateNurbsSurface(bSplineSurface, _transform3dProvider.CreateIdentity());
        }


        /// <summary>
        /// Scales the transform by UorToMeter, applies it to each pole and divides the result by
        /// that pole's weight. Weights must hold at least as many entries as Poles. Knots, pole
        /// counts and orders are copied from the B-spline unchanged.
        /// </summary>
        private NDAPI_NurbsSurface CreateNurbsSurface(IMicroStationBSplineSurfaceProxy bSplineSurface, IDTransform3dProxy transform)
        {
            var nurbs = new NDAPI_NurbsSurface();
            var customTrans = transform.Multiply(_conversion.UorToMeter);

            nurbs.ControlPoints = new List<NDAPI_Point>();
            nurbs.Weights = bSplineSurface.Weights.ToList();

            for (var i = 0; i < bSplineSurface.Poles.Count; i++)
            {
                var ctrlPoint = bSplineSurface.Poles[i];

                var transformedPole = customTrans.Multiply(ctrlPoint);
                // For example, a transformed pole (20, 40, 0) with weight 2 becomes control point
                // (10, 20, 0); a weight of 1 leaves the point unchanged.
                var controlPointInMeters = new NDAPI_Point(transformedPole.X / nurbs.Weights[i], transformedPole.Y / nurbs.Weights[i], transformedPole.Z / nurbs.Weights[i]);
                
                nurbs.ControlPoints.Add(controlPointInMeters);
            }
            // The boundary is a placeholder built from the bounding box of the converted control
            // points.
            var boundary = FakeNurbsSurfaceBoundaryUsingBBox(nurbs.ControlPoints);
            nurbs.Boundary = boundary;
            nurbs.KnotsU = bSplineSurface.UKnots.ToList();
            nurbs.KnotsV = bSplineSurface.VKnots.ToList();

            nurbs.NumControlPointsU = bSplineSurface.UPoleCount;
            nurbs.NumControlPointsV = bSplineSurface.VPoleCount;
            nurbs.OrderU = bSplineSurface.UOrder;
            nurbs.OrderV = bSplineSurface.VOrder;
            nurbs.Weights = bSplineSurface.Weights.ToList();
            
            return nurbs;
        }

        /// <summary>
        /// Returns null when there are no control points. Otherwise it takes the minimum and
        /// maximum on each axis over all points and builds a closed 28-point path through the
        /// corners of that box.
        /// </summary>
        private NDAPI_BoundedSurface FakeNurbsSurfaceBoundaryUsingBBox(List<NDAPI_Point> ctrlPoints)
        {
            NDAPI_BoundedSurface boundary = null;

            if (ctrlPoints.Count > 0)
            {
                double minx = ctrlPoints[0].X;
                double maxx = ctrlPoints[0].X;
                double miny = ctrlPoints[0].Y;
                double maxy = ctrlPoints[0].Y;
                double minz = ctrlPoints[0].Z;
                double maxz = ctrlPoints[0].Z;

                for (var i = 1; i < ctrlPoints.Count; i++)
                {
                    var point = ctrlPoints[i];
                    minx = Math.Min(minx, point.X);
                    maxx = Math.Max(maxx, point.X);
                    miny = Math.Min(miny, point.Y);
                    maxy = Math.Max(maxy, point.Y);
                    minz = Math.Min(minz, point.Z);
                    maxz = Math.Max(maxz, point.Z);
                }
                // A marginal box only

                var tempBoundaryPoints = new List<NDAPI_Point>()
                {
                    new NDAPI_Point(minx,miny,minz),
                    new NDAPI_Point(minx,maxy,maxz),
                    new NDAPI_Point(maxx,miny,maxz),
                    new NDAPI_Point(maxx,miny,minz),

                    new NDAPI_Point(minx,miny,minz),
                    new NDAPI_Point(minx,maxy,minz),
                    new NDAPI_Point(maxx,maxy,minz),
                    new NDAPI_Point(maxx,miny,minz),
                    new NDAPI_Point(minx,miny,minz),
                    new NDAPI_Point(minx,miny,maxz),
                    new NDAPI_Point(minx,maxy,maxz),
                    new NDAPI_Point(minx,maxy,minz),
                    new NDAPI_Point(minx,miny,minz),
                    new NDAPI_Point(maxx,miny,minz),
                    new NDAPI_Point(maxx,miny,maxz),
                    new NDAPI_Point(maxx,maxy,maxz),
                    new NDAPI_Point(maxx,maxy,minz),
                    new NDAPI_Point(maxx,miny,minz),
                    new NDAPI_Point(maxx,maxy,minz),
                    new NDAPI_Point(maxx,maxy,maxz),
                    new NDAPI_Point(minx,maxy,maxz),
                    new NDAPI_Point(minx,maxy,minz),
                    new NDAPI_Point(maxx,maxy,minz),
                    new NDAPI_Point(maxx,maxy,maxz),
                    new NDAPI_Point(minx,maxy,maxz),
                    new NDAPI_Point(minx,miny,maxz),
                    new NDAPI_Point(maxx,miny,maxz),
                    new NDAPI_Point(maxx,maxy,maxz)
                };

                boundary = new NDAPI_BoundedSurface
                {
                    OuterRing = new NDAPI_LineString
                    {
                        Points = tempBoundaryPoints
                    }
                };
                boundary.OuterRing.IsClosed = true;
            }
            return boundary;
        }

        /// <summary>
        /// Copies the given points in order into a closed outer ring, and returns null for an empty
        /// list.
        /// </summary>
        public NDAPI_BoundedSurface GetTinBoundary(List<IDPoint3dProxy> list)
        {
            NDAPI_BoundedSurface boundary = null;
            List<NDAPI_Point> points = new List<NDAPI_Point>();

            foreach (var point in list)
            {
                points.Add(new NDAPI_Point(point.X, point.Y, point.Z));

            }

            if (points.Count > 0)
            {
                boundary = new NDAPI_BoundedSurface
                {
                    OuterRing = new NDAPI_LineString
                    {
                        Points = points
                    }
                };
                boundary.OuterRing.IsClosed = true;
            }
            return boundary;
        }

        /// <summary>
        /// Writes the top and bottom flags under two key spellings and the corridor name under two
        /// keys, merges in the mesh surface attributes, and adds alignment mapping entries only
        /// when an alignment is given.
        /// </summary>
        private Dictionary<string, string> GetCorridorSurfaceAttributes(IAlignmentProxy corridorAlignment, ICorridorSurfaceProxy surface, string corridorName)
        {
            var attributes = new Dictionary<string, string>
            {
                { "ISTOPMESH", surface.IsTopMesh.ToString() },
                { "ISBOTTOMMESH", surface.IsBottomMesh.ToString() },
                { "Is Top Mesh", surface.IsTopMesh.ToString() },
                { "Is Bottom Mesh", surface.IsBottomMesh.ToString() },
                { "Corridor Name", corridorName},
                { "Corridor", corridorName}
            };

            attributes = CollectionUtilities.Merge(attributes, _meshSurfaceAttributesProvider.GetMeshSurfaceAttributes((IMeshHeaderElementProxy)surface.Element));

            if (corridorAlignment != null)
            {
                // TryParse uses the current culture and leaves 0 when parsing fails, so an
                // unparsable station maps to position 0.
                double.TryParse(surface.StartStation, out var startStat);
                double.TryParse(surface.EndStation, out var endStat);

                var endPoint = corridorAlignment.LinearGeometry.EndPoint;
                var endOnAlignment = corridorAlignment.LinearGeometry.ProjectPointOnPerpendicular(endPoint.Coordinates);
                // The station length comes from projecting the alignment's own end point: the
                // distance along the alignment plus the distance on its extension.
                var stationLength = endOnAlignment.DistanceOnExtension + endOnAlignment.DistanceAlong;
                
                // The mapping value is the alignment's SyncId when set, and its external id
                // otherwise. Add throws if the merged mesh attributes already contain this key.
                if (string.IsNullOrEmpty(corridorAlignment.SyncId))
                {
                    attributes.Add("__ALIGNMENTMAPPING__", OpenRoadsUtilities.GetExternalId((IFeaturizedModelEntityProxy)corridorAlignment));
                }
                else
                {
                    attributes.Add("__ALIGNMENTMAPPING__", corridorAlignment.SyncId);
                }

                // Positions are fractions of the station length. For example, a converted start of
                // 100 with a stationLength of 400 gives STARTPOS 0.25. ToString formats the value
                // with the current culture.
                attributes.Add("__ALIGNMENTMAPPING_STARTPOS__", (GeometryHelper.ConvertUsFtToMeter(startStat) / stationLength).ToString());
                attributes.Add("__ALIGNMENTMAPPING_ENDPOS__", (GeometryHelper.ConvertUsFtToMeter(endStat) / stationLength).ToString());
            }


            return attributes;
        }

        /// <summary>
        /// Restarts the numbering used in the debug OBJ file names.
        /// </summary>
        public void ResetDebugNameCounter()
        {
            _debugNameCounter = 0;
        }

        /// <summary>
        /// Appends each polyface point, scaled to meters, to tin.Vertexes while tracking the box,
        /// then triangulates and reads PointIndex. In PointIndex a zero ends a face loop, and every
        /// other entry is a one-based index whose sign is dropped. Each loop of n indices with n at
        /// least 3 becomes n-2 fan triangles around its first index. Returns the boundary ring
        /// point count.
        /// </summary>
        private int ConvertIndexedFaceLoops(IPolyfaceHeaderProxy polyface, NDAPI_TinSurface tin)
        {
            DPoint3d bbmin = new DPoint3d(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
            DPoint3d bbmax = new DPoint3d(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);

            foreach (var point in polyface.Point)
            {
                DPoint3d p = new DPoint3d(point.X * _conversion.UorToMeter, point.Y * _conversion.UorToMeter, point.Z * _conversion.UorToMeter);
                tin.Vertexes.Add(new NDAPI_Point(p.X, p.Y, p.Z));

                UpdateBBox(ref bbmin, ref bbmax, new DPoint3dProxy(p));
            }
            // Vertices are copied before Triangulate runs and PointIndex is read after it, so the
            // loops read are those left by triangulation.
            polyface.Triangulate();

            var loopPointIndexes = new List<uint>();
            var negativeIndexes = new List<int>();
            foreach (var pointIndex in polyface.PointIndex)
            {
                if (pointIndex == 0)
                {
                    // Loops with fewer than three indices are cleared without producing any
                    // triangles.
                    if (loopPointIndexes.Count > 2)
                    {
                        // As a fan example, loop [4,7,9,2] gives triangles (4,7,9) and (4,9,2).
                        for (var i = 0; i < loopPointIndexes.Count - 2; i++)
                        {
                            tin.AddIndex(loopPointIndexes[0]);
                            tin.AddIndex(loopPointIndexes[i + 1]);
                            tin.AddIndex(loopPointIndexes[i + 2]);
                        }

                        // Loops of more than four indices are logged with their zero-based
                        // indices.
                        if (loopPointIndexes.Count > 4)
                        {
                            var asString = "Face has indices: ";
                            foreach (var ix in loopPointIndexes)
                            {
                                asString += " " + ix;
                            }

                            _logger.Log(asString);
                        }
                    }

                    // The loop is cleared at each zero so the next face starts empty. Indices
                    // after the final zero never form triangles.
                    loopPointIndexes.Clear();
                }
                else
                {
                    // The below is here while we figure out what the -3 means in stencil_find_centerline_elevation.ORD
#pragma warning disable IDE0059 // Unnecessary assignment of a value, may be relevant information though
                    if (pointIndex < 0)
                    {
                        negativeIndexes.Add(pointIndex);
                    }
#pragma warning restore IDE0059 // Unnecessary assignment of a value

                    // The sign is discarded, so -3 and 3 both become vertex position 2.
                    var pointIndexZeroBased = Math.Abs(pointIndex) - 1;
                    loopPointIndexes.Add((uint)pointIndexZeroBased);
                }
            }

            return FakeTinBoundaryUsingBBox(ref tin, bbmin, bbmax);
        }

        /// <summary>
        /// Builds a solid whose single boundary is the triangulated polyface. It returns null when
        /// the style is unsupported or there are no vertices.
        /// </summary>
        public NDAPI_BoundedSolid ConvertToSolid(IPolyfaceHeaderProxy polyface)
        {
            var solid = new NDAPI_BoundedSolid();

            var tin = new NDAPI_TinSurface
            {
                Boundary = new NDAPI_BoundedSurface()
            };

            if (polyface.IsMeshStyleIndexedFaceLoops())
            {
                var boundaries = ConvertIndexedFaceLoops(polyface, tin);

                // ConvertIndexedFaceLoops returns 7 when any vertex was read and 0 otherwise, so
                // this check tests only for vertices.
                if (boundaries > 0)
                {
                    solid.AddBoundary(tin);
                }
            }
            else
            {
                _logger.Log($"Unable to handle surface style", LogEntryType.Error);
            }
            return solid.Boundaries.Count <= 0 ? null : solid;
        }

        /// <summary>
        /// Writes the TIN's boundary ring and its triangles as two Wavefront OBJ files named from
        /// the corridor name, debug_filename and the counter. A null tin still advances the
        /// counter, so later file numbers stay in step with the calls.
        /// </summary>
        private void DumpGeometryDebug(NDAPI_TinSurface tin, string corridorName, string debug_filename)
        {
            if (tin == null)
            {
                _debugNameCounter++;
                return;
            }

#pragma warning disable S2228 // Console logging should not be used
            string filename;

            filename = "U:\\" + corridorName + debug_filename + "_boundaries" +
                       _debugNameCounter.ToString() + ".obj";
            using (var writer = new StreamWriter(Path.Combine(filename)))
            {
                var totalPointsWritten = 0;
                var ln = tin.Boundary.OuterRing as NDAPI_LineString;
                // The boundary file holds one vertex line per ring point, then one face line that
                // refers to all of them.
                foreach (var p in ln.Points)
                {
                    writer.WriteLine("v " + p.X.ToString(NumberFormatInfo.InvariantInfo) + " " + p.Y.ToString(NumberFormatInfo.InvariantInfo) + " " + p.Z.ToString(NumberFormatInfo.InvariantInfo));
                }

                writer.Write("f");
                for (var i = 0; i < ln.Points.Count; i++)
                {
                    // OBJ indices are one-based, so ring point i is written as i + 1.
                    writer.Write(" " + (i + 1 + totalPointsWritten).ToString());
                }
                writer.Write("\n");
            }

            filename = "U:\\" + corridorName + debug_filename + "_tin_" + _debugNameCounter.ToString() + ".obj";
            using (var writer = new StreamWriter(Path.Combine(filename)))
            {
                foreach (var p in tin.Vertexes)
                {
                    writer.WriteLine("v " + p.X.ToString(NumberFormatInfo.InvariantInfo) + " " + p.Y.ToString(NumberFormatInfo.InvariantInfo) + " " + p.Z.ToString(NumberFormatInfo.InvariantInfo));
                }

                // Each consecutive triple of indices becomes one face; the Count - 2 bound skips a
                // trailing partial triple.
                for (var i = 0; i < tin.Indexes.Count - 2; i += 3)
                {
                    var pointIndexes = tin.Indexes.GetRange(i, 3);
                    writer.Write("f");
                    foreach (var pointIndex in pointIndexes)
                    {
                        // Adding 1 turns the stored zero-based index into OBJ's one-based
                        // numbering.
                        writer.Write(" " + (pointIndex + 1).ToString());
                    }
                    writer.Write("\n");
                }
            }

            _debugNameCounter++;
#pragma warning restore S2228 // Console logging should not be used
        }

        /// <summary>
        /// Replaces the tin's outer ring with a closed placeholder ring at the box's minimum Z. The
        /// ring holds the rectangle's corners plus the midpoints of its two edges parallel to X,
        /// and starts and ends at the minimum corner. An inverted box leaves the ring empty.
        /// Returns the point count, which is 7 or 0.
        /// </summary>
        private int FakeTinBoundaryUsingBBox(ref NDAPI_TinSurface tin, DPoint3d bbmin, DPoint3d bbmax)
        {
            var tempBoundaryPoints = new NDAPI_LineString { IsClosed = true };
            tin.Boundary.OuterRing = tempBoundaryPoints;

            // For a box with X from 0 to 10 and Y from 0 to 4, the ring is (0,0), (0,4), (5,4),
            // (10,4), (10,0), (5,0), (0,0), all at the minimum Z.
            if (bbmin.X <= bbmax.X && bbmin.Y <= bbmax.Y && bbmin.Z <= bbmax.Z)
            {
                tempBoundaryPoints.Points.Add(new NDAPI_Point(bbmin.X, bbmin.Y, bbmin.Z));
                tempBoundaryPoints.Points.Add(new NDAPI_Point(bbmin.X, bbmax.Y, bbmin.Z));
                tempBoundaryPoints.Points.Add(new NDAPI_Point((bbmin.X + bbmax.X) / 2, bbmax.Y, bbmin.Z));
                tempBoundaryPoints.Points.Add(new NDAPI_Point(bbmax.X, bbmax.Y, bbmin.Z));
                tempBoundaryPoints.Points.Add(new NDAPI_Point(bbmax.X, bbmin.Y, bbmin.Z));
                tempBoundaryPoints.Points.Add(new NDAPI_Point((bbmin.X + bbmax.X) / 2, bbmin.Y, bbmin.Z));
                tempBoundaryPoints.Points.Add(new NDAPI_Point(bbmin.X, bbmin.Y, bbmin.Z));
            }

            return tempBoundaryPoints.Points.Count;
        }

        /// <summary>
        /// Widens the minimum and maximum on each axis to include the point. The comparisons are
        /// independent, so the first point after an inverted start sets both the minimum and the
        /// maximum.
        /// </summary>
        private void UpdateBBox(ref DPoint3d min, ref DPoint3d max, IDPoint3dProxy point)
        {
            if (min.X > point.X)
            {
                min.X = point.X;
            }

            if (max.X < point.X)
            {
                max.X = point.X;
            }

            if (min.Y > point.Y)
            {
                min.Y = point.Y;
            }

            if (max.Y < point.Y)
            {
                max.Y = point.Y;
            }

            if (min.Z > point.Z)
            {
                min.Z = point.Z;
            }

            if (max.Z < point.Z)
            {
                max.Z = point.Z;
            }
        }

    }
}
