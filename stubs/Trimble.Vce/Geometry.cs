// Stand-in for the CAD host SDK of part 004: geometry value types, arc/clothoid/parabola helpers (real maths).
using System;
using System.Collections.Generic;

namespace Trimble.Vce.Geometry
{
    /// <summary>A point; a NaN Z marks a 2D point, a NaN X or Y an undefined one.</summary>
    public struct Point3D
    {
        public Point3D(double x, double y) : this(x, y, double.NaN) { }
        public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3D(Point3D other) : this(other.X, other.Y, other.Z) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        internal static Point3D Undefined => new Point3D(double.NaN, double.NaN, double.NaN);
        public bool IsUndefined => double.IsNaN(X) || double.IsNaN(Y);
        public bool Is2D => !IsUndefined && double.IsNaN(Z);
        public bool Is3D => !IsUndefined && !double.IsNaN(Z);

        public static double Distance2D(ref Point3D a, ref Point3D b) => Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
        public static Point3D operator *(double s, Point3D p) => new Point3D(s * p.X, s * p.Y, s * p.Z);
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public override bool Equals(object obj) => obj is Point3D p && p.X.Equals(X) && p.Y.Equals(Y) && p.Z.Equals(Z);
        public override int GetHashCode() => (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
        public override string ToString() => $"({X}, {Y}, {Z})";

        internal static Point3D Lerp(Point3D a, Point3D b, double t) =>
            new Point3D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y), a.Z + t * (b.Z - a.Z));
    }

    public struct Vector3D
    {
        public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public UnitVector3D Direction => new UnitVector3D(X, Y, Z);
        /// <summary>Direction angle in the XY plane, radians counter-clockwise from +X.</summary>
        public double Angle => Math.Atan2(Y, X);

        /// <summary>Signed angle in the XY plane from <paramref name="from"/> to <paramref name="to"/>, radians in (-pi, pi].</summary>
        public static double HzAngleBetween(Vector3D from, Vector3D to)
        {
            var a = Math.Atan2(to.Y, to.X) - Math.Atan2(from.Y, from.X);
            while (a <= -Math.PI) a += 2 * Math.PI;
            while (a > Math.PI) a -= 2 * Math.PI;
            return a;
        }
    }

    public struct UnitVector3D
    {
        /// <summary>Normalises (x, y, z); a NaN Z counts as 0.</summary>
        public UnitVector3D(double x, double y, double z)
        {
            if (double.IsNaN(z)) z = 0;
            var l = Math.Sqrt(x * x + y * y + z * z);
            if (l == 0) l = 1;
            X = x / l; Y = y / l; Z = z / l;
        }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    /// <summary>Rows of a rotation into a plane's own frame: 0 = X axis, 1 = Y axis, 2 = normal.</summary>
    public class Matrix3D
    {
        private readonly Vector3D[] _rows;
        internal Matrix3D(Vector3D x, Vector3D y, Vector3D z) { _rows = new[] { x, y, z }; }
        public Vector3D Row(int index) => _rows[index];
    }

    public static class Plane3D
    {
        /// <summary>Frame of the plane with the given normal, axes chosen by the arbitrary-axis rule.</summary>
        public static Matrix3D GetTransformMatrix(Vector3D normal)
        {
            var n = new UnitVector3D(normal.X, normal.Y, normal.Z);
            // Arbitrary-axis rule: world Y is crossed with a normal close to Z, world Z otherwise.
            var (wx, wy, wz) = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64 ? (0.0, 1.0, 0.0) : (0.0, 0.0, 1.0);
            var ax = new UnitVector3D(wy * n.Z - wz * n.Y, wz * n.X - wx * n.Z, wx * n.Y - wy * n.X);
            var ay = new UnitVector3D(n.Y * ax.Z - n.Z * ax.Y, n.Z * ax.X - n.X * ax.Z, n.X * ax.Y - n.Y * ax.X);
            return new Matrix3D(new Vector3D(ax.X, ax.Y, ax.Z), new Vector3D(ay.X, ay.Y, ay.Z), new Vector3D(n.X, n.Y, n.Z));
        }
    }

    /// <summary>Turning direction of a curve: Left is counter-clockwise, Right (also RightSide) clockwise.</summary>
    public enum Side
    {
        None,
        Left,
        Right,
        RightSide = Right
    }

    public enum SpiralSubType
    {
        Normal,
        Clothoid,
        Bloss,
        Cosinusoidal,
        Cubic,
        CubicParabola,
        HalfSine,
        NswCubicParabola,
        RailRoad
    }

    /// <summary>
    /// Arc, bulge and clothoid helpers. A positive radius or bulge turns left (counter-clockwise),
    /// a negative one right. A bulge here is the arc height over the chord length (half the
    /// tangent of a quarter of the sweep), so a half circle has bulge 0.5.
    /// </summary>
    public static class SegmentFittingHelper
    {
        public static double RadiusToBulge(double x1, double y1, double x2, double y2, double radius, bool largeArc)
        {
            if (radius == 0) return 0;
            var chord = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            var half = chord / 2;
            var r = Math.Abs(radius);
            if (r < half - 1e-6 || chord == 0) return 0;
            var apothem = r > half ? Math.Sqrt(r * r - half * half) : 0;
            var height = largeArc ? r + apothem : r - apothem;
            return Math.Sign(radius) * height / chord;
        }

        public static double BulgeToRadius(double x1, double y1, double x2, double y2, double bulge, out bool largeArc)
        {
            largeArc = Math.Abs(bulge) > 0.5001;
            if (Math.Abs(bulge) <= 1e-6) return 0;
            var chord = Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
            return 0.5 * chord * (bulge + 1 / (4 * bulge));
        }

        /// <summary>Middle point of the arc of the given signed radius between the two points.</summary>
        public static void ArcMiddlePoint(double x1, double y1, double x2, double y2, double radius, bool largeArc, out double x, out double y)
        {
            var f = RadiusToBulge(x1, y1, x2, y2, radius, largeArc);
            x = (x1 + x2) / 2 + f * (y2 - y1);
            y = (y1 + y2) / 2 - f * (x2 - x1);
        }

        /// <summary>Clothoid length between two radii (0 = straight) for the parameter A: |A²/R2 - A²/R1|.</summary>
        public static double ClothoidLength(double radius1, double radius2, double parameter)
        {
            var a2 = parameter * parameter;
            return Math.Abs((radius2 != 0 ? Math.Abs(a2 / radius2) : 0) - (radius1 != 0 ? Math.Abs(a2 / radius1) : 0));
        }

        /// <summary>Clothoid parameter A from A² = L·R1·R2/(R1-R2); 0 when the radii are equal.</summary>
        public static double ClothoidParameterByLength(double radius1, double radius2, double length)
        {
            if (radius1 == 0) return Math.Sqrt(Math.Abs(radius2 * length));
            if (radius2 == 0) return Math.Sqrt(Math.Abs(radius1 * length));
            return radius1 == radius2 ? 0 : Math.Sqrt(Math.Abs(length * radius1 * radius2 / (radius1 - radius2)));
        }

        /// <summary>
        /// Point of intersection of the end tangents of the clothoid from <paramref name="begin"/> to
        /// <paramref name="end"/> with the signed radii (0 = straight) and parameter A. False when the
        /// clothoid has no length or its end tangents are parallel.
        /// </summary>
        public static bool ClothoidPI(Point3D begin, Point3D end, double radius1, double radius2, double parameter, out Point3D pointOfIntersection)
        {
            pointOfIntersection = Point3D.Undefined;
            var length = ClothoidLength(radius1, radius2, parameter);
            var k1 = radius1 == 0 ? 0 : 1 / radius1;
            var k2 = radius2 == 0 ? 0 : 1 / radius2;
            var chordX = end.X - begin.X;
            var chordY = end.Y - begin.Y;
            if (length <= 0 || chordX * chordX + chordY * chordY == 0) return false;
            Clothoid.Local(k1, k2, length, length, out var lx, out var ly, out var turn);
            var startHeading = Math.Atan2(chordY, chordX) - Math.Atan2(ly, lx);
            return Lines.Intersect(begin, startHeading, end, startHeading + turn, out pointOfIntersection);
        }

        /// <summary>
        /// Radius of the vertical parabola (X = station, Y = elevation) given by its begin point,
        /// tangent intersection and end point: R = L / (g2 - g1), negative for a crest.
        /// </summary>
        public static bool GetRadiusOfParabola(Point3D begin, Point3D pointOfIntersection, Point3D end, out double radius)
        {
            radius = 0;
            var dx1 = pointOfIntersection.X - begin.X;
            var dx2 = end.X - pointOfIntersection.X;
            if (Math.Abs(dx1) < 1e-12 || Math.Abs(dx2) < 1e-12) return false;
            var g1 = (pointOfIntersection.Y - begin.Y) / dx1;
            var g2 = (end.Y - pointOfIntersection.Y) / dx2;
            if (Math.Abs(g2 - g1) < 1e-12) return false;
            radius = (end.X - begin.X) / (g2 - g1);
            return true;
        }
    }

    public static class Arc
    {
        /// <summary>Circle through three points; the centre is undefined when they are collinear.</summary>
        public static void GetThreePointArcProperties(ref Point3D begin, ref Point3D middle, ref Point3D end, out Point3D centerPoint,
            out double sweepAngle, out bool isClockwise, out bool isLargeArc, out double radius)
        {
            var d = 2 * (begin.X * (middle.Y - end.Y) + middle.X * (end.Y - begin.Y) + end.X * (begin.Y - middle.Y));
            isClockwise = (middle.X - begin.X) * (end.Y - middle.Y) - (middle.Y - begin.Y) * (end.X - middle.X) < 0;
            if (Math.Abs(d) < 1e-12)
            {
                centerPoint = Point3D.Undefined;
                sweepAngle = radius = 0;
                isLargeArc = false;
                return;
            }
            double Sq(Point3D p) => p.X * p.X + p.Y * p.Y;
            var cx = (Sq(begin) * (middle.Y - end.Y) + Sq(middle) * (end.Y - begin.Y) + Sq(end) * (begin.Y - middle.Y)) / d;
            var cy = (Sq(begin) * (end.X - middle.X) + Sq(middle) * (begin.X - end.X) + Sq(end) * (middle.X - begin.X)) / d;
            centerPoint = new Point3D(cx, cy, begin.Z);
            radius = Point3D.Distance2D(ref begin, ref centerPoint);
            var a0 = Math.Atan2(begin.Y - cy, begin.X - cx);
            var a1 = Math.Atan2(end.Y - cy, end.X - cx);
            sweepAngle = Angles.Sweep(a0, a1, isClockwise);
            isLargeArc = sweepAngle > Math.PI;
        }
    }

    public static class Parabola
    {
        /// <summary>
        /// Tangent intersection of the vertical parabola (X = station, Y = elevation) through the two
        /// points with the radius of curvature R (negative for a crest); undefined for R = 0.
        /// </summary>
        public static void PointOfIntersection(Point3D begin, Point3D end, double radius, out Point3D pointOfIntersection)
        {
            var length = end.X - begin.X;
            if (radius == 0 || Math.Abs(length) < 1e-12)
            {
                pointOfIntersection = Point3D.Undefined;
                return;
            }
            var startGrade = (end.Y - begin.Y) / length - length / (2 * radius);
            pointOfIntersection = new Point3D(begin.X + length / 2, begin.Y + startGrade * length / 2);
        }
    }

    internal static class Angles
    {
        /// <summary>Sweep in (0, 2pi] from angle a0 to a1 in the given direction.</summary>
        internal static double Sweep(double a0, double a1, bool clockwise)
        {
            var s = clockwise ? a0 - a1 : a1 - a0;
            while (s <= 1e-12) s += 2 * Math.PI;
            while (s > 2 * Math.PI + 1e-12) s -= 2 * Math.PI;
            return s;
        }
    }

    internal static class Lines
    {
        /// <summary>Intersection of the lines through p with heading a and through q with heading b (XY plane).</summary>
        internal static bool Intersect(Point3D p, double a, Point3D q, double b, out Point3D result)
        {
            result = Point3D.Undefined;
            var den = Math.Cos(a) * Math.Sin(b) - Math.Sin(a) * Math.Cos(b);
            if (Math.Abs(den) < 1e-12) return false;
            var t = ((q.X - p.X) * Math.Sin(b) - (q.Y - p.Y) * Math.Cos(b)) / den;
            result = new Point3D(p.X + t * Math.Cos(a), p.Y + t * Math.Sin(a));
            return true;
        }
    }

    /// <summary>Clothoid in its own frame: heading 0 at the start, curvature linear from k1 to k2 over the length.</summary>
    internal static class Clothoid
    {
        internal static void Local(double k1, double k2, double length, double s, out double x, out double y, out double heading)
        {
            const int steps = 64;
            x = y = 0;
            if (s <= 0)
            {
                heading = 0;
                return;
            }
            double Heading(double u) => k1 * u + (k2 - k1) * u * u / (2 * length);
            var h = s / steps;
            for (var i = 0; i <= steps; i++)
            {
                var w = i == 0 || i == steps ? 1 : i % 2 == 1 ? 4 : 2;
                var th = Heading(i * h);
                x += w * Math.Cos(th);
                y += w * Math.Sin(th);
            }
            x *= h / 3;
            y *= h / 3;
            heading = Heading(s);
        }
    }
}
