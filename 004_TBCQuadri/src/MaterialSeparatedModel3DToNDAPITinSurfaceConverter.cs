/*
 * Splits a Model3D's triangles into one NDAPI_TinSurface per material serial.
 * GroupTrianglesByMaterial walks every present triangle and buckets it by serial, renumbering
 * vertices per bucket through AddVertexToMaterial. ConvertToSeparateMaterialSurfaces then turns
 * each bucket except serial 0 into a surface, with an optional boundary from the basic converter.
 * The Surfaces and Materials lists in the result are filled together, so the same position in each
 * refers to the same material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Trimble.Quadri.ConnectorCommon;
using Trimble.Vce.Gem;
using Trimble.Vce.Geometry;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri

{
    public static class MaterialSeparatedModel3DToNDAPITinSurfaceConverter
    {
        /// <summary>
        /// Output of ConvertToSeparateMaterialSurfaces; callers pair Surfaces[i] with Materials[i]
        /// by position.
        /// </summary>
        public class ConversionResult
        {
            public string BaseSurfaceName { get; set; }
            /// <summary>
            /// Raw counts from the model, which the loops use as index bounds, so they can include
            /// slots that are not present.
            /// </summary>
            public int TotalTriangles { get; set; }
            public int TotalVertices { get; set; }
            public List<NDAPI_TinSurface> Surfaces { get; set; } = new List<NDAPI_TinSurface>();
            public List<string> Materials { get; set; } = new List<string>();
            public Dictionary<uint, string> MaterialNames { get; set; } = new Dictionary<uint, string>();
        }

        /// <summary>
        /// One material's triangles with vertices renumbered from 0, so the surface built from it
        /// holds only that material's points.
        /// </summary>
        public class MaterialSurfaceData
        {
            public uint MaterialSerial { get; set; }
            public string MaterialName { get; set; }
            public List<Point3D> Vertices { get; set; } = new List<Point3D>();
            public List<TriangleData> Triangles { get; set; } = new List<TriangleData>();
            /// <summary>
            /// Lets a vertex shared by several triangles of the same material be stored once; a
            /// vertex shared across materials gets its own copy in each bucket.
            /// </summary>
            public Dictionary<int, int> VertexMapping { get; set; } = new Dictionary<int, int>(); // original index -> new index

            // Add boundary polyline storage
            public List<List<Point3D>> BoundaryPolylines { get; set; } = new List<List<Point3D>>();
        }

        /// <summary>
        /// Holds both the remapped indices and the coordinates of one triangle; only the indices
        /// are written to the surface.
        /// </summary>
        public struct TriangleData
        {
            public int V1, V2, V3;
            public Point3D P1, P2, P3;

            public TriangleData(int v1, int v2, int v3, Point3D p1, Point3D p2, Point3D p3)
            {
                V1 = v1;
                V2 = v2;
                V3 = v3;
                P1 = p1;
                P2 = p2;
                P3 = p3;
            }
        }

        private struct EdgeKey : IEquatable<EdgeKey>
        {
            public Point3D P1 { get; }
            public Point3D P2 { get; }

            /// <summary>
            /// Orders the two points lexicographically by X, then Y, then Z so both directions of
            /// an edge give the same key; for (1,0,0) and (0,5,0), P1 becomes (0,5,0).
            /// </summary>
            public EdgeKey(Point3D p1, Point3D p2)
            {
                // Ensure consistent ordering for edge keys
                if (p1.X < p2.X || (p1.X == p2.X && p1.Y < p2.Y) || (p1.X == p2.X && p1.Y == p2.Y && p1.Z < p2.Z))
                {
                    P1 = p1;
                    P2 = p2;
                }
                else
                {
                    P1 = p2;
                    P2 = p1;
                }
            }

            public bool Equals(EdgeKey other)
            {
                // Compares points within PointsAreEqual's 1e-9 tolerance rather than exactly.
                return PointsAreEqual(P1, other.P1) && PointsAreEqual(P2, other.P2);
            }

            public override bool Equals(object obj)
            {
                return obj is EdgeKey other && Equals(other);
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(P1.GetHashCode(), P2.GetHashCode());
            }
        }

        /// <summary>
        /// Throws ArgumentException before the try block for a null model or Gem, so that case is
        /// not wrapped; any later failure is rethrown as InvalidOperationException with the
        /// original as inner exception.
        /// </summary>
        public static ConversionResult ConvertToSeparateMaterialSurfaces(Model3D model3D, bool includeBoundaries = true)
        {
            if (model3D?.Gem == null)
            {
                throw new ArgumentException("Model3D or its Gem is null");
            }

            var result = new ConversionResult
            {
                BaseSurfaceName = model3D.Name ?? "TTM_Surface",
                TotalTriangles = model3D.NumberOfTriangles,
                TotalVertices = model3D.NumberOfVertices
            };

            try
            {
                // Group triangles by material
                var materialGroups = GroupTrianglesByMaterial(model3D);
                foreach (var material in materialGroups.Values)
                {
                    // Serial 0 holds triangles with no material, or whose material maps to 0, and
                    // gets no surface.
                    if (material.MaterialSerial == 0) continue;

                    var ndapiSurface = CreateNdapiSurfaceFromMaterial(material, model3D, includeBoundaries);
                    // A null surface means the bucket was empty; skipping it keeps Surfaces and
                    // Materials the same length.
                    if (ndapiSurface != null)
                    {
                        result.Surfaces.Add(ndapiSurface);
                        result.Materials.Add(material.MaterialName);
                        result.MaterialNames[material.MaterialSerial] = material.MaterialName;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert Model3D to separate NDAPI surfaces: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// Serial 0 with the name "No Material" is used when a triangle has no material, so those
        /// triangles still get their own bucket.
        /// </summary>
        public static Dictionary<uint, MaterialSurfaceData> GroupTrianglesByMaterial(Model3D model3D)
        {
            var materialGroups = new Dictionary<uint, MaterialSurfaceData>();

            for (int i = 0; i < model3D.NumberOfTriangles; i++)
            {
                if (!model3D.IsTrianglePresent(i)) continue;

                // Get material serial for this triangle
                uint materialSerial = 0;
                string materialName = "No Material";

                if (model3D.IsTriangleMaterialPresent(i))
                {
                    int materialIndex = model3D.GetTriangleMaterial(i);
                    // The triangle stores a material index that is turned into a serial here;
                    // buckets are keyed by that serial, not by the index.
                    materialSerial = model3D.MaterialFromIndex(materialIndex);
                    materialName = GetMaterialName(materialSerial, model3D);
                }

                // Get or create material group
                if (!materialGroups.TryGetValue(materialSerial, out var materialData))
                {
                    materialData = new MaterialSurfaceData
                    {
                        MaterialSerial = materialSerial,
                        MaterialName = materialName
                    };
                    materialGroups[materialSerial] = materialData;
                }

                // Get triangle vertices
                int vertexIndex0, vertexIndex1, vertexIndex2;
                Point3D p0, p1, p2;

                model3D.GetTriangleVertex(i, 0, out vertexIndex0, out p0);
                model3D.GetTriangleVertex(i, 1, out vertexIndex1, out p1);
                model3D.GetTriangleVertex(i, 2, out vertexIndex2, out p2);

                // Add vertices to material-specific mapping
                int newIndex0 = AddVertexToMaterial(materialData, vertexIndex0, p0);
                int newIndex1 = AddVertexToMaterial(materialData, vertexIndex1, p1);
                int newIndex2 = AddVertexToMaterial(materialData, vertexIndex2, p2);

                // Add triangle with remapped indices
                materialData.Triangles.Add(new TriangleData(newIndex0, newIndex1, newIndex2, p0, p1, p2));
            }

            return materialGroups;
        }

        /// <summary>
        /// Returns the existing new index for an original vertex already in the bucket; otherwise
        /// the next free position, which equals Vertices.Count before the add.
        /// </summary>
        private static int AddVertexToMaterial(MaterialSurfaceData surfaceData, int originalIndex, Point3D point)
        {
            if (surfaceData.VertexMapping.TryGetValue(originalIndex, out int existingIndex))
            {
                return existingIndex;
            }

            int newIndex = surfaceData.Vertices.Count;
            surfaceData.Vertices.Add(point);
            surfaceData.VertexMapping[originalIndex] = newIndex;

            return newIndex;
        }

        private static NDAPI_TinSurface CreateNdapiSurfaceFromMaterial(MaterialSurfaceData materialData, Model3D originalModel3D, bool includeBoundaries)
        {
            if (materialData.Vertices.Count == 0 || materialData.Triangles.Count == 0)
            {
                return null;
            }

            // Vertices go in list order, so the position of each vertex on the surface equals the
            // remapped index the triangles refer to.
            var ndapiSurface = new NDAPI_TinSurface();

            // Add vertices
            for (int i = 0; i < materialData.Vertices.Count; i++)
            {
                var vertex = materialData.Vertices[i];
                ndapiSurface.AddVertex(vertex.X, vertex.Y, vertex.Z);
            }
            


            // Add triangles
            foreach (var triangle in materialData.Triangles)
            {
                // Indices are written as a flat list, three per triangle, in the winding order
                // read from the model.
                ndapiSurface.AddIndex((uint)triangle.V1);
                ndapiSurface.AddIndex((uint)triangle.V2);
                ndapiSurface.AddIndex((uint)triangle.V3);
            }

            // Add boundaries if requested
            if (includeBoundaries)
            {
                // The boundary is read from the whole original model, filtered by this bucket's
                // serial, not from the bucket's own triangles.
                Model3DToNDAPITinSurfaceConverterBasic.AddBoundaryFromModel3D(ndapiSurface, originalModel3D, materialData.MaterialSerial);
            }


            return ndapiSurface;
        }

        /// <summary>
        /// True only when all three axes differ by less than the tolerance.
        /// </summary>
        private static bool PointsAreEqual(Point3D p1, Point3D p2, double tolerance = 1e-9)
        {
            return Math.Abs(p1.X - p2.X) < tolerance &&
                   Math.Abs(p1.Y - p2.Y) < tolerance &&
                   Math.Abs(p1.Z - p2.Z) < tolerance;
        }

        /// <summary>
        /// Falls back to "Material_&lt;serial&gt;", e.g. "Material_42", when there is no
        /// concordance, when the lookup does not return an IName, when that name is null, or when
        /// the lookup throws.
        /// </summary>
        private static string GetMaterialName(uint materialSerial, Model3D model3D)
        {
            if (materialSerial == 0) return "No Material";

            try
            {
                var material = model3D.MyConcordance?.Lookup(materialSerial) as Trimble.Vce.Interfaces.SnapIn.IName;
                return material?.Name ?? $"Material_{materialSerial}";
            }
            catch
            {
                return $"Material_{materialSerial}";
            }
        }
    }
}
