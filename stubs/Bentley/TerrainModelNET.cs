// Stands in for the CAD host SDK (part 001): terrain models, triangulated for real, and their elements.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.TerrainModelNET
{
    public enum DTMFeatureType { Hull, Hole }

    /// <summary>A terrain model: points and boundary features, triangulated (Delaunay in plan) on request.</summary>
    public class DTM
    {
        private readonly List<DPoint3d> _points = new List<DPoint3d>();
        private readonly List<(List<DPoint3d> Points, DTMFeatureType Type, int UserTag)> _features = new List<(List<DPoint3d>, DTMFeatureType, int)>();
        private List<DPoint3d> _vertices = new List<DPoint3d>();
        private List<int[]> _triangles = new List<int[]>();
        private int _nextMeshTriangle;

        public void AddPoints(IEnumerable<DPoint3d> points) => _points.AddRange(points);

        public void AddLinearFeature(IEnumerable<DPoint3d> points, DTMFeatureType featureType, int userTag) => _features.Add((points.ToList(), featureType, userTag));

        public long VerticesCount => _vertices.Count;

        public int TrianglesCount => _triangles.Count;

        /// <summary>
        /// Triangulates all points and feature vertices, then keeps the triangles inside the hull
        /// feature (when there is one) and outside every hole.
        /// </summary>
        public void Triangulate()
        {
            _vertices = new List<DPoint3d>();
            foreach (var point in _points.Concat(_features.SelectMany(f => f.Points)))
            {
                if (!_vertices.Any(v => Math.Abs(v.X - point.X) < 1e-9 && Math.Abs(v.Y - point.Y) < 1e-9)) _vertices.Add(point);
            }
            var hulls = _features.Where(f => f.Type == DTMFeatureType.Hull).Select(f => f.Points).ToList();
            var holes = _features.Where(f => f.Type == DTMFeatureType.Hole).Select(f => f.Points).ToList();
            _triangles = Delaunay(_vertices).Where(t =>
            {
                var c = new DPoint3d((_vertices[t[0]].X + _vertices[t[1]].X + _vertices[t[2]].X) / 3, (_vertices[t[0]].Y + _vertices[t[1]].Y + _vertices[t[2]].Y) / 3);
                return (hulls.Count == 0 || hulls.Any(h => Inside(c, h))) && !holes.Any(h => Inside(c, h));
            }).ToList();
            _nextMeshTriangle = 0;
        }

        /// <summary>The outer edge of the triangles as a closed ring (first point repeated at the end).</summary>
        public DPoint3d[] GetBoundary()
        {
            var edges = _triangles.SelectMany(t => new[] { (t[0], t[1]), (t[1], t[2]), (t[2], t[0]) }).ToList();
            var outer = edges.Where(e => !edges.Contains((e.Item2, e.Item1))).ToDictionary(e => e.Item1, e => e.Item2);
            if (outer.Count == 0) return new DPoint3d[0];
            var start = outer.Keys.First();
            var ring = new List<DPoint3d> { _vertices[start] };
            for (var next = outer[start]; ring.Count <= outer.Count; next = outer[next])
            {
                ring.Add(_vertices[next]);
                if (next == start || !outer.ContainsKey(next)) break;
            }
            return ring.ToArray();
        }

        /// <summary>
        /// Hands the triangles out in meshes of at most maxMeshSize triangles: the first call starts
        /// over, later calls continue; null once all are handed out.
        /// </summary>
        public Mesh GetMesh(bool firstCall, int maxMeshSize)
        {
            if (firstCall) _nextMeshTriangle = 0;
            if (_nextMeshTriangle >= _triangles.Count || maxMeshSize <= 0) return null;
            var part = _triangles.Skip(_nextMeshTriangle).Take(maxMeshSize).ToList();
            _nextMeshTriangle += part.Count;
            return new Mesh(_vertices, part);
        }

        internal PolyfaceHeader ToPolyface()
        {
            var mesh = new PolyfaceHeader();
            mesh.Point.AddRange(_vertices);
            foreach (var t in _triangles) mesh.PointIndex.AddRange(new[] { t[0] + 1, t[1] + 1, t[2] + 1, 0 });
            return mesh;
        }

        private static bool Inside(DPoint3d p, List<DPoint3d> ring)
        {
            var inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
            {
                if ((ring[i].Y > p.Y) != (ring[j].Y > p.Y) && p.X < (ring[j].X - ring[i].X) * (p.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X) inside = !inside;
            }
            return inside;
        }

        /// <summary>Bowyer-Watson in plan; triangles come out counter-clockwise.</summary>
        private static List<int[]> Delaunay(List<DPoint3d> points)
        {
            if (points.Count < 3) return new List<int[]>();
            double minX = points.Min(p => p.X), minY = points.Min(p => p.Y), maxX = points.Max(p => p.X), maxY = points.Max(p => p.Y);
            var size = Math.Max(maxX - minX, maxY - minY) * 20 + 1;
            var all = points.ToList();
            all.Add(new DPoint3d(minX - size, minY - size));
            all.Add(new DPoint3d(maxX + size, minY - size));
            all.Add(new DPoint3d((minX + maxX) / 2, maxY + size));
            var n = points.Count;
            var triangles = new List<int[]> { new[] { n, n + 1, n + 2 } };
            for (int i = 0; i < n; i++)
            {
                var bad = triangles.Where(t => InCircle(all[t[0]], all[t[1]], all[t[2]], all[i])).ToList();
                var edges = bad.SelectMany(t => new[] { (t[0], t[1]), (t[1], t[2]), (t[2], t[0]) }).ToList();
                var border = edges.Where(e => !edges.Contains((e.Item2, e.Item1))).ToList();
                triangles.RemoveAll(bad.Contains);
                triangles.AddRange(border.Select(e => new[] { e.Item1, e.Item2, i }));
            }
            return triangles.Where(t => t.All(v => v < n) && Cross(points[t[0]], points[t[1]], points[t[2]]) > 1e-12).ToList();
        }

        private static double Cross(DPoint3d a, DPoint3d b, DPoint3d c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);

        private static bool InCircle(DPoint3d a, DPoint3d b, DPoint3d c, DPoint3d d)
        {
            double ax = a.X - d.X, ay = a.Y - d.Y, bx = b.X - d.X, by = b.Y - d.Y, cx = c.X - d.X, cy = c.Y - d.Y;
            var det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
            return Cross(a, b, c) > 0 ? det > 0 : det < 0;
        }
    }

    /// <summary>Triangles over the terrain's points; face point indices are 1-based.</summary>
    public class Mesh
    {
        private readonly List<DPoint3d> _points;
        private readonly List<int[]> _triangles;

        internal Mesh(List<DPoint3d> points, List<int[]> triangles)
        {
            _points = points;
            _triangles = triangles;
        }

        public int PointCount => _points.Count;

        /// <summary>Number of face point indices: three per triangle.</summary>
        public int FaceCount => _triangles.Count * 3;

        public int EdgeCount => _triangles.SelectMany(t => new[] { (Math.Min(t[0], t[1]), Math.Max(t[0], t[1])), (Math.Min(t[1], t[2]), Math.Max(t[1], t[2])), (Math.Min(t[2], t[0]), Math.Max(t[2], t[0])) }).Distinct().Count();

        public DPoint3d GetPoint(int index) => _points[index];

        public MeshFace GetFace(int index) => index < _triangles.Count ? new MeshFace(_triangles[index]) : null;
    }

    public class MeshFace
    {
        private readonly int[] _indices;

        internal MeshFace(int[] indices) { _indices = indices; }

        public int GetMeshPointIndex(int index) => _indices[index] + 1;
    }
}

namespace Bentley.TerrainModelNET.Element
{
    public class DTMElement : Bentley.DgnPlatformNET.Elements.Element
    {
        private readonly DTM _dtm;

        public DTMElement(DgnModel model, Bentley.DgnPlatformNET.Elements.Element template, DTM dtm) : base(model, template, MSElementType.Extended, "Terrain Model")
        {
            _dtm = dtm;
        }

        public string Name { get; set; }

        public DTM GetDTM() => _dtm;

        internal override IEnumerable<object> Graphics() => new[] { _dtm.ToPolyface() };
    }
}
