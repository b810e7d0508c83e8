// Stand-in for the model server's client library: triangulation of surfaces and extrusion solids.
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service.Geometry;

namespace Novapoint.Service.TaskConnector
{
    public static class GeometryHelper
    {
        private const double ArcTolerance = 0.001;

        /// <summary>
        /// Sweeps the first shell (a profile in its own x/y) along the extrusion curve: the profile's
        /// x runs to the left of the curve and its y upwards (on a vertical curve x and y are the
        /// world's). Gives the side walls and both end caps. Shell sections are not applied.
        /// </summary>
        public static TriangleSet Tesselate(NDAPI_ExtrusionSolid solid, bool inUTMCoords, double tolerance)
        {
            var profile = solid.Shells.OfType<NDAPI_BoundedSurface>().FirstOrDefault()
                ?? throw new ArgumentException("The extrusion solid has no shell.");
            List<List<double[]>> rings = Rings(profile, tolerance);
            List<double[]> path = Points(solid.ExtrusionCurve, tolerance);
            if (path.Count < 2)
                throw new ArgumentException("The extrusion curve has fewer than two points.");

            var flat = rings.SelectMany(r => r).ToList();
            var set = new TriangleSet();
            for (int i = 0; i < path.Count; i++)
            {
                double[] t = Unit(Add(Direction(path, i - 1), Direction(path, i)));
                double[] u = Math.Abs(t[2]) > 0.999 ? Unit(Sub(new double[] { 1, 0, 0 }, Scale(t, t[0]))) : Unit(Cross(new double[] { 0, 0, 1 }, t));
                double[] v = Cross(t, u);
                foreach (double[] p in flat)
                    set.Vertices.Add(ToPoint(Add(path[i], Add(Scale(u, p[0]), Scale(v, p[1])))));
            }

            int m = flat.Count, last = (path.Count - 1) * m, start = 0;
            List<int> cap = EarClip(flat, rings);
            for (int k = 0; k < cap.Count; k += 3)
            {
                Add(set, cap[k + 2], cap[k + 1], cap[k]);
                Add(set, last + cap[k], last + cap[k + 1], last + cap[k + 2]);
            }
            foreach (List<double[]> ring in rings)
            {
                for (int i = 0; i + 1 < path.Count; i++)
                {
                    for (int j = 0; j < ring.Count; j++)
                    {
                        int a = i * m + start + j, b = i * m + start + (j + 1) % ring.Count;
                        Add(set, a, b, b + m);
                        Add(set, a, b + m, a + m);
                    }
                }
                start += ring.Count;
            }
            return set;
        }

        /// <summary>
        /// Triangulates the surface in its own plane, holes left open; the triangles index the
        /// outer ring's points and then each inner ring's.
        /// </summary>
        public static TriangleSet Triangulate(NDAPI_BoundedSurface surface)
        {
            List<List<double[]>> rings = Rings(surface, ArcTolerance);
            var flat = rings.SelectMany(r => r).ToList();
            // Newell's normal of the outer ring gives the plane.
            double[] n = { 0, 0, 0 };
            List<double[]> outer = rings[0];
            for (int i = 0; i < outer.Count; i++)
            {
                double[] a = outer[i], b = outer[(i + 1) % outer.Count];
                n = Add(n, new[] { (a[1] - b[1]) * (a[2] + b[2]), (a[2] - b[2]) * (a[0] + b[0]), (a[0] - b[0]) * (a[1] + b[1]) });
            }
            n = Unit(n);
            double[] u = Unit(Math.Abs(n[0]) < 0.9 ? Cross(n, new double[] { 1, 0, 0 }) : Cross(n, new double[] { 0, 1, 0 }));
            double[] v = Cross(n, u);
            var planar = rings.Select(r => r.Select(p => new[] { Dot(p, u), Dot(p, v) }).ToList()).ToList();

            var set = new TriangleSet();
            set.Vertices.AddRange(flat.Select(ToPoint));
            List<int> triangles = EarClip(planar.SelectMany(r => r).ToList(), planar);
            for (int k = 0; k < triangles.Count; k += 3)
                Add(set, triangles[k], triangles[k + 1], triangles[k + 2]);
            return set;
        }

        private static void Add(TriangleSet set, int a, int b, int c) => set.Indexes.AddRange(new[] { (uint)a, (uint)b, (uint)c });

        private static List<List<double[]>> Rings(NDAPI_BoundedSurface surface, double tolerance)
        {
            var rings = new[] { surface.OuterRing }.Concat(surface.InnerRings).Select(r => Points(r, tolerance)).ToList();
            foreach (List<double[]> ring in rings)
            {
                if (ring.Count > 1 && Distance(ring[0], ring[ring.Count - 1]) < 1e-9)
                    ring.RemoveAt(ring.Count - 1);
                if (ring.Count < 3)
                    throw new ArgumentException("A ring of the surface has fewer than three points.");
            }
            return rings;
        }

        /// <summary>The points along a curve; arcs become chords no farther than the tolerance from them.</summary>
        private static List<double[]> Points(NDAPI_Curve curve, double tolerance)
        {
            tolerance = tolerance > 0 ? tolerance : ArcTolerance;
            var points = new List<double[]>();
            switch (curve)
            {
                case NDAPI_LineString line:
                    points.AddRange(line.Points.Select(p => new[] { p.X, p.Y, p.Z }));
                    break;
                case NDAPI_Polyline polyline:
                    List<PolylineVertex> vs = polyline.Vertices;
                    for (int i = 0; i < vs.Count; i++)
                    {
                        double[] p0 = { vs[i].X, vs[i].Y, vs[i].Z };
                        points.Add(p0);
                        bool hasNext = i + 1 < vs.Count || polyline.IsClosed;
                        if (Math.Abs(vs[i].Bulge) < 1e-9 || !hasNext)
                            continue;
                        // The bulge is tan(sweep / 4); a positive sweep turns counter-clockwise.
                        PolylineVertex next = vs[(i + 1) % vs.Count];
                        double[] p1 = { next.X, next.Y, next.Z };
                        double sweep = 4 * Math.Atan(vs[i].Bulge), chord = Distance(p0, p1);
                        double radius = chord / (2 * Math.Sin(Math.Abs(sweep) / 2));
                        double[] mid = Scale(Add(p0, p1), 0.5), left = { -(p1[1] - p0[1]) / chord, (p1[0] - p0[0]) / chord, 0 };
                        double[] centre = Add(mid, Scale(left, chord / 2 / Math.Tan(sweep / 2)));
                        int steps = Steps(radius, Math.Abs(sweep), tolerance);
                        for (int k = 1; k < steps; k++)
                        {
                            double a = sweep * k / steps, dx = p0[0] - centre[0], dy = p0[1] - centre[1];
                            points.Add(new[] { centre[0] + dx * Math.Cos(a) - dy * Math.Sin(a), centre[1] + dx * Math.Sin(a) + dy * Math.Cos(a), p0[2] + (p1[2] - p0[2]) * k / steps });
                        }
                    }
                    break;
                case NDAPI_Circle circle:
                    int n = Steps(circle.Radius, 2 * Math.PI, tolerance);
                    for (int k = 0; k < n; k++)
                        points.Add(new[] { circle.Center.X + circle.Radius * Math.Cos(2 * Math.PI * k / n), circle.Center.Y + circle.Radius * Math.Sin(2 * Math.PI * k / n), circle.Center.Z });
                    break;
                case NDAPI_Arc3P arc:
                    double[] s = { arc.StartPoint.X, arc.StartPoint.Y, arc.StartPoint.Z };
                    double[] q = Sub(new[] { arc.MiddlePoint.X, arc.MiddlePoint.Y, arc.MiddlePoint.Z }, s);
                    double[] r = Sub(new[] { arc.EndPoint.X, arc.EndPoint.Y, arc.EndPoint.Z }, s);
                    double[] normal = Cross(q, r);
                    double nn = Dot(normal, normal);
                    if (nn < 1e-18)
                    {
                        points.Add(s);
                        points.Add(Add(s, r));
                        break;
                    }
                    // The circle through the three points, walked from the start past the middle.
                    double[] c = Add(s, Scale(Cross(Sub(Scale(r, Dot(q, q)), Scale(q, Dot(r, r))), normal), 1 / (2 * nn)));
                    double rad = Distance(c, s);
                    double[] ux = Scale(Sub(s, c), 1 / rad), uy = Cross(Unit(normal), ux);
                    double[] e = Sub(Add(s, r), c);
                    double end = Math.Atan2(Dot(e, uy), Dot(e, ux));
                    end = end <= 0 ? end + 2 * Math.PI : end;
                    int m = Steps(rad, end, tolerance);
                    for (int k = 0; k <= m; k++)
                        points.Add(Add(c, Add(Scale(ux, rad * Math.Cos(end * k / m)), Scale(uy, rad * Math.Sin(end * k / m)))));
                    break;
                case NDAPI_CompositeCurve composite:
                    foreach (NDAPI_Curve segment in composite.Segments)
                        points.AddRange(Points(segment, tolerance).Where(p => points.Count == 0 || Distance(p, points[points.Count - 1]) > 1e-9));
                    break;
                default:
                    throw new NotSupportedException($"{curve?.GetType().Name ?? "A missing curve"} cannot be turned into points.");
            }
            return points;
        }

        private static int Steps(double radius, double sweep, double tolerance)
        {
            double step = Math.Abs(radius) > tolerance ? 2 * Math.Acos(1 - tolerance / Math.Abs(radius)) : Math.PI / 2;
            return Math.Min(Math.Max((int)Math.Ceiling(sweep / step), Math.Max(1, (int)Math.Ceiling(sweep / (Math.PI / 4)))), 1024);
        }

        /// <summary>
        /// Ear clipping of a polygon with holes. Each hole is joined to the outer ring by a bridge from
        /// its right-most point to the nearest outer point it can see; the points are 2D and numbered
        /// as the rings list them one after the other.
        /// </summary>
        private static List<int> EarClip(List<double[]> pts, List<List<double[]>> rings)
        {
            var indexed = new List<List<int>>();
            int offset = 0;
            foreach (List<double[]> ring in rings)
            {
                List<int> ids = Enumerable.Range(offset, ring.Count).ToList();
                offset += ring.Count;
                // The outer ring runs counter-clockwise, the holes clockwise.
                if ((Area(pts, ids) > 0) != (indexed.Count == 0))
                    ids.Reverse();
                indexed.Add(ids);
            }
            List<int> poly = indexed[0];
            foreach (List<int> hole in indexed.Skip(1).OrderByDescending(h => h.Max(i => pts[i][0])))
            {
                int h = hole.OrderByDescending(i => pts[i][0]).First();
                int best = -1;
                for (int k = 0; k < poly.Count; k++)
                {
                    if (indexed.Skip(1).Append(poly).Any(ring => Crosses(pts, ring, h, poly[k])))
                        continue;
                    if (best < 0 || Flat(pts[poly[k]], pts[h]) < Flat(pts[poly[best]], pts[h]))
                        best = k;
                }
                if (best < 0)
                    continue;
                int at = hole.IndexOf(h);
                var loop = hole.Skip(at).Concat(hole.Take(at)).Concat(new[] { h, poly[best] });
                poly = poly.Take(best + 1).Concat(loop).Concat(poly.Skip(best + 1)).ToList();
            }

            var triangles = new List<int>();
            var left = new List<int>(poly);
            while (left.Count > 3)
            {
                int ear = -1;
                for (int i = 0; i < left.Count && ear < 0; i++)
                {
                    int a = left[(i + left.Count - 1) % left.Count], b = left[i], c = left[(i + 1) % left.Count];
                    if (Turn(pts[a], pts[b], pts[c]) > 1e-12 && !left.Any(p => p != a && p != b && p != c && Inside(pts[p], pts[a], pts[b], pts[c])))
                        ear = i;
                }
                if (ear < 0)
                {
                    // Only straight or folded corners are left: drop one and go on.
                    int flat = Enumerable.Range(0, left.Count).FirstOrDefault(i => Math.Abs(Turn(pts[left[(i + left.Count - 1) % left.Count]], pts[left[i]], pts[left[(i + 1) % left.Count]])) <= 1e-12);
                    left.RemoveAt(flat);
                    continue;
                }
                triangles.AddRange(new[] { left[(ear + left.Count - 1) % left.Count], left[ear], left[(ear + 1) % left.Count] });
                left.RemoveAt(ear);
            }
            if (left.Count == 3 && Turn(pts[left[0]], pts[left[1]], pts[left[2]]) > 1e-12)
                triangles.AddRange(left);
            return triangles;
        }

        private static double Area(List<double[]> pts, List<int> ring) =>
            ring.Select((p, i) => pts[p][0] * pts[ring[(i + 1) % ring.Count]][1] - pts[ring[(i + 1) % ring.Count]][0] * pts[p][1]).Sum() / 2;

        private static double Flat(double[] a, double[] b) => Math.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[1] - b[1]) * (a[1] - b[1]));

        private static double Turn(double[] a, double[] b, double[] c) => (b[0] - a[0]) * (c[1] - a[1]) - (b[1] - a[1]) * (c[0] - a[0]);

        private static bool Inside(double[] p, double[] a, double[] b, double[] c) => Turn(a, b, p) > 1e-12 && Turn(b, c, p) > 1e-12 && Turn(c, a, p) > 1e-12;

        // Whether the segment from p to q passes through an edge of the ring (touching its own ends aside).
        private static bool Crosses(List<double[]> pts, List<int> ring, int p, int q)
        {
            for (int i = 0; i < ring.Count; i++)
            {
                int a = ring[i], b = ring[(i + 1) % ring.Count];
                if (a == p || a == q || b == p || b == q)
                    continue;
                if (Turn(pts[p], pts[q], pts[a]) * Turn(pts[p], pts[q], pts[b]) < 0 && Turn(pts[a], pts[b], pts[p]) * Turn(pts[a], pts[b], pts[q]) < 0)
                    return true;
            }
            return false;
        }

        private static double[] Direction(List<double[]> path, int i) =>
            i < 0 || i + 1 >= path.Count ? new double[3] : Unit(Sub(path[i + 1], path[i]));

        private static NDAPI_Point ToPoint(double[] p) => new NDAPI_Point(p[0], p[1], p[2]);
        private static double[] Add(double[] a, double[] b) => new[] { a[0] + b[0], a[1] + b[1], a[2] + b[2] };
        private static double[] Sub(double[] a, double[] b) => new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
        private static double[] Scale(double[] a, double f) => new[] { a[0] * f, a[1] * f, a[2] * f };
        private static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        private static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        private static double Distance(double[] a, double[] b) => Math.Sqrt(Dot(Sub(a, b), Sub(a, b)));
        private static double[] Unit(double[] a) => Scale(a, 1 / Math.Max(Math.Sqrt(Dot(a, a)), 1e-300));
    }
}
