// Stand-in for the structural CAD host SDK: 3D geometry value types (points, vectors, segments, frames, matrices, faceted breps).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public double X;
        public double Y;
        public double Z;

        public Point() { }
        public Point(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point(Point point) : this(point.X, point.Y, point.Z) { }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static bool operator ==(Point a, Point b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }
        public static bool operator !=(Point a, Point b) => !(a == b);
        public override bool Equals(object obj) => obj is Point p && this == p;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class Vector : Point
    {
        public Vector() { }
        public Vector(double x, double y, double z) : base(x, y, z) { }
        public Vector(Point point) : base(point) { }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>Unit vector in the same direction; a zero vector stays zero.</summary>
        public Vector GetNormal()
        {
            double length = GetLength();
            return length == 0 ? new Vector() : new Vector(X / length, Y / length, Z / length);
        }

        public double Dot(Vector other) => Dot(this, other);
        public Vector Cross(Vector other) => Cross(this, other);
        public static double Dot(Vector a, Vector b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector Cross(Vector a, Vector b) =>
            new Vector(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        public static Vector operator *(Vector v, double s) => new Vector(v.X * s, v.Y * s, v.Z * s);
        public static Vector operator *(double s, Vector v) => v * s;
    }

    public class LineSegment
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        public LineSegment(Point start, Point end) { StartPoint = start; EndPoint = end; }

        public double Length() => Distance.PointToPoint(StartPoint, EndPoint);

        /// <summary>Unit vector from the start point to the end point.</summary>
        public Vector GetDirectionVector() => new Vector(EndPoint - StartPoint).GetNormal();
    }

    public class PolyLine
    {
        /// <summary>The vertices, as <see cref="Point"/> objects.</summary>
        public ArrayList Points { get; set; } = new ArrayList();

        public PolyLine(IEnumerable points)
        {
            foreach (object p in points) Points.Add(p);
        }
    }

    public static class Distance
    {
        public static double PointToPoint(Point a, Point b) => new Vector(b - a).GetLength();
    }

    /// <summary>A frame: origin plus the directions of its local X and Y axes; Z is X x Y.</summary>
    public class CoordinateSystem
    {
        public Point Origin { get; set; }
        public Vector AxisX { get; set; }
        public Vector AxisY { get; set; }

        public CoordinateSystem(Point origin, Vector axisX, Vector axisY) { Origin = origin; AxisX = axisX; AxisY = axisY; }
    }

    /// <summary>An affine transform: a 3x3 rotation/scale part and a translation.</summary>
    public class Matrix
    {
        private readonly double[,] m = new double[3, 4];

        internal double this[int row, int column]
        {
            get => m[row, column];
            set => m[row, column] = value;
        }

        private Point Transform(Point p) => new Point(
            m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
            m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
            m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);

        public static Point operator *(Matrix matrix, Point point) => matrix.Transform(point);
    }

    public static class MatrixFactory
    {
        /// <summary>Orthonormal axes of a frame: X, Y made square to X, and Z = X x Y.</summary>
        private static Vector[] Axes(CoordinateSystem cs)
        {
            Vector x = cs.AxisX.GetNormal();
            Vector y = new Vector(cs.AxisY - (Point)(x * Vector.Dot(x, cs.AxisY))).GetNormal();
            return new[] { x, y, Vector.Cross(x, y) };
        }

        /// <summary>Transforms global coordinates into the local coordinates of the given frame.</summary>
        public static Matrix ToCoordinateSystem(CoordinateSystem cs)
        {
            Vector[] axes = Axes(cs);
            Matrix result = new Matrix();
            for (int row = 0; row < 3; row++)
            {
                result[row, 0] = axes[row].X;
                result[row, 1] = axes[row].Y;
                result[row, 2] = axes[row].Z;
                result[row, 3] = -Vector.Dot(axes[row], new Vector(cs.Origin));
            }
            return result;
        }

        /// <summary>Transforms local coordinates of the given frame into global coordinates.</summary>
        public static Matrix FromCoordinateSystem(CoordinateSystem cs)
        {
            Vector[] axes = Axes(cs);
            Matrix result = new Matrix();
            for (int row = 0; row < 3; row++)
            {
                result[row, 0] = PointIndex.Get(axes[0], row);
                result[row, 1] = PointIndex.Get(axes[1], row);
                result[row, 2] = PointIndex.Get(axes[2], row);
            }
            result[0, 3] = cs.Origin.X;
            result[1, 3] = cs.Origin.Y;
            result[2, 3] = cs.Origin.Z;
            return result;
        }

        /// <summary>
        /// Coordinates in a frame turned by the angle (radians) about the axis through the origin,
        /// like the frame transforms above: a point is carried by minus the angle.
        /// </summary>
        public static Matrix Rotate(double angle, Vector axis)
        {
            Vector u = axis.GetNormal();
            double c = Math.Cos(angle), s = -Math.Sin(angle), t = 1 - c;
            Matrix result = new Matrix();
            result[0, 0] = t * u.X * u.X + c; result[0, 1] = t * u.X * u.Y - s * u.Z; result[0, 2] = t * u.X * u.Z + s * u.Y;
            result[1, 0] = t * u.X * u.Y + s * u.Z; result[1, 1] = t * u.Y * u.Y + c; result[1, 2] = t * u.Y * u.Z - s * u.X;
            result[2, 0] = t * u.X * u.Z - s * u.Y; result[2, 1] = t * u.Y * u.Z + s * u.X; result[2, 2] = t * u.Z * u.Z + c;
            return result;
        }
    }

    internal static class PointIndex
    {
        internal static double Get(Point p, int i) => i == 0 ? p.X : i == 1 ? p.Y : p.Z;
    }

    /// <summary>
    /// A solid given as faces over a shared vertex list: one outer loop per face, and the inner
    /// loops (holes) of a face keyed by the face's index.
    /// </summary>
    public class FacetedBrep
    {
        public Vector[] Vertices { get; }
        public int[][] OuterLoops { get; }
        public IDictionary<int, int[][]> InnerLoops { get; }

        public FacetedBrep(Vector[] vertices, int[][] outerLoops, IDictionary<int, int[][]> innerLoops)
        {
            Vertices = vertices;
            OuterLoops = outerLoops;
            InnerLoops = innerLoops ?? new Dictionary<int, int[][]>();
        }
    }
}
