/*
 * Converts a whole Model3D into one NDAPI_TinSurface and provides the boundary helpers the
 * material-separated converter reuses. ExtractVertices and ExtractTriangles read the model
 * separately but walk vertex slots in the same order, so the compacted positions from one match
 * the remapped indices from the other. AddBoundaryFromModel3D sets a closed outer ring from
 * GetVisibleBoundaryPointsFromModel3D, and any failure while reading boundaries leaves the surface
 * without one instead of raising an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trimble.Vce.Gem;
using Trimble.Vce.Geometry;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri
{
    public static class Model3DToNDAPITinSurfaceConverterBasic
    {
        /// <summary>
        /// Rejects a null model or Gem with ArgumentException outside the try; any later failure is
        /// wrapped in InvalidOperationException.
        /// </summary>
        public static NDAPI_TinSurface ConvertToNdapiTinSurface(Model3D model3D, bool includeBoundary = true)
        {
            if (model3D?.Gem == null)
            {
                throw new ArgumentException("Model3D or its Gem is null");
            }

            try
            {
                // Vertices whose index is absent are skipped, and triangle indices are renumbered
                // to match the compacted list.
                var vertices = ExtractVertices(model3D);
                var triangles = ExtractTriangles(model3D);

                // Create the NDAPI surface
                NDAPI_TinSurface ndapiSurface = new NDAPI_TinSurface();

                // Add vertices
                var ndapiVertices = new List<NDAPI_Point>();
                foreach (var vertex in vertices)
                {
                    ndapiVertices.Add(new NDAPI_Point(vertex.X, vertex.Y, vertex.Z));
                }
                ndapiSurface.Vertexes = ndapiVertices;

                // The flat index list holds three entries per triangle and refers to positions in
                // the vertex list assigned just above.
                ndapiSurface.Indexes = triangles;

                // Add boundary if requested
                if (includeBoundary)
                {
                    AddBoundaryFromModel3D(ndapiSurface, model3D);
                }


                return ndapiSurface;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert Model3D to NDAPI TinSurface: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Keeps only present vertex slots, in ascending slot order; ExtractTriangles relies on
        /// that order for its remap.
        /// </summary>
        private static List<Point3D> ExtractVertices(Model3D model3D)
        {
            var vertices = new List<Point3D>();

            for (int i = 0; i < model3D.NumberOfVertices; i++)
            {
                if (model3D.IsVertexPresent(i))
                {
                    Point3D vertexPoint = model3D.GetVertexPoint(i);

                    vertices.Add(vertexPoint);
                }
            }

            return vertices;
        }

        /// <summary>
        /// Only triangles that are present and also have a material are written, so a triangle
        /// without a material is left out of the surface.
        /// </summary>
        private static List<uint> ExtractTriangles(Model3D model3D)
        {
            var triangles = new List<uint>();

            // Map original vertex numbering to positions in the compacted vertex list.
            var remap = new int[model3D.NumberOfVertices];
            int next = 0;
            for (int v = 0; v < model3D.NumberOfVertices; v++)
            {
                // Example: slots 0 present, 1 absent, 2 present give remap [0, -1, 1], so a
                // triangle on slots 0 and 2 gets indices 0 and 1.
                remap[v] = model3D.IsVertexPresent(v) ? next++ : -1;
            }

            for (int i = 0; i < model3D.NumberOfTriangles; i++)
            {
                if (model3D.IsTrianglePresent(i) && model3D.IsTriangleMaterialPresent(i))
                {
                    // Get triangle vertex indices
                    int vertexIndex1, vertexIndex3, vertexIndex2;
                    Point3D discard;
                    model3D.GetTriangleVertex(i, 0, out vertexIndex1, out discard);
                    model3D.GetTriangleVertex(i, 1, out vertexIndex2, out discard);
                    model3D.GetTriangleVertex(i, 2, out vertexIndex3, out discard);

                    // Add triangle indices
                    triangles.Add((uint)remap[vertexIndex1]);
                    triangles.Add((uint)remap[vertexIndex2]);
                    triangles.Add((uint)remap[vertexIndex3]);
                }
            }

            return triangles;
        }

        private struct TriangleIndices
        {
            public int Vertex1 { get; }
            public int Vertex2 { get; }
            public int Vertex3 { get; }

            public TriangleIndices(int v1, int v2, int v3)
            {
                Vertex1 = v1;
                Vertex2 = v2;
                Vertex3 = v3;
            }
        }

        /// <summary>
        /// The material argument goes straight through as the boundary filter. The boundary is set
        /// only when at least three points come back; otherwise, or on any exception, the surface
        /// keeps whatever Boundary it already had.
        /// </summary>
        public static void AddBoundaryFromModel3D(NDAPI_TinSurface surface, Model3D model3D, uint material = 0)
        {
            try
            {
                // Try to get the visible boundary
                var boundaryPoints = GetVisibleBoundaryPointsFromModel3D(model3D, material);

                if (boundaryPoints.Count >= 3)
                {
                    var linestring = new NDAPI_LineString
                    {
                        Points = boundaryPoints
                    };
                    ((NDAPI_Curve)linestring).IsClosed = true;
                    var ndapiBoundary = new NDAPI_BoundedSurface
                    {
                        OuterRing = linestring
                    };

                    // Add to surface
                    surface.Boundary = ndapiBoundary;
                }
            }
            catch (Exception)
            {
                // Boundary is optional
            }
        }

        /// <summary>
        /// Builds a ring from the model's boundary vertex indices and skips indices whose vertex is
        /// not present. An exception partway returns the points gathered so far.
        /// </summary>
        public static List<NDAPI_Point> GetBoundaryPointsFromIndices(Model3D model3D)
        {
            var boundaryPoints = new List<NDAPI_Point>();

            try
            {
                int[] boundaryIndices = model3D.GetBoundaryAsPointIndex();

                if (boundaryIndices != null && boundaryIndices.Length > 0)
                {
                    // Collect the boundary points
                    foreach (int vertexIndex in boundaryIndices)
                    {
                        if (model3D.IsVertexPresent(vertexIndex))
                        {
                            Point3D vertexPoint = model3D.GetVertexPoint(vertexIndex);

                            boundaryPoints.Add(new NDAPI_Point(
                                vertexPoint.X,
                                vertexPoint.Y,
                                vertexPoint.Z));
                        }
                    }

                    // Ensure the boundary is closed by adding the first point at the end if needed
                    if (boundaryPoints.Count > 2)
                    {
                        var firstPoint = boundaryPoints[0];
                        var lastPoint = boundaryPoints[boundaryPoints.Count - 1];

                        if (!ArePoint3DsEqual(firstPoint, lastPoint))
                        {
                            boundaryPoints.Add(new NDAPI_Point(firstPoint.X, firstPoint.Y, firstPoint.Z));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return boundaryPoints;
        }
        /// <summary>
        /// True only when all three axes differ by less than the tolerance.
        /// </summary>
        private static bool ArePoint3DsEqual(NDAPI_Point p1, NDAPI_Point p2, double tolerance = 1e-9)
        {
            return Math.Abs(p1.X - p2.X) < tolerance &&
                   Math.Abs(p1.Y - p2.Y) < tolerance &&
                   Math.Abs(p1.Z - p2.Z) < tolerance;
        }

        /// <summary>
        /// Calls GetMaterialBoundary repeatedly until it returns false, ignoring inner contours and
        /// empty results, and keeps only the first contour marked outer. If none is found, or a
        /// call throws, the list comes back empty or partly filled.
        /// </summary>
        public static List<NDAPI_Point> GetVisibleBoundaryPointsFromModel3D(Model3D model3D, uint materialFilter = 0)
        {
            var boundaryPoints = new List<NDAPI_Point>();

            try
            {
                // Passed by ref and reused on every call, so each pass may overwrite the previous
                // contour's array.
                Point3D[] boundaryVertices = null;
                bool success = true;
                bool isOuterContour = false;
                uint pOutMatSerial = 0;

                // The first OUTER contour is the actual boundary.
                while (success)
                {
                    success = model3D.GetMaterialBoundary(
                        materialFilter,
                        true,      // return vertices
                        false,     // don't rely on indices 
                        true,      // include explicit boundary
                        out pOutMatSerial,
                        out isOuterContour,
                        ref boundaryVertices);

                    // Add vertices from the boundary polyline if successful
                    if (success && boundaryVertices != null && boundaryVertices.Length > 0)
                    {
                        if (isOuterContour)
                        {
                            foreach (Point3D vertex in boundaryVertices)
                            {
                                boundaryPoints.Add(new NDAPI_Point(vertex.X, vertex.Y, vertex.Z));
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Boundary is optional
            }
            return boundaryPoints;
        }
    }
}
