// Stands in for the CAD host SDK (part 001): geometry value types and curves, doing the real maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.GeometryNET
{
    public struct Angle
    {
        public double Radians { get; }

        private Angle(double radians) { Radians = radians; }

        public static Angle FromRadians(double radians) => new Angle(radians);
    }

    public struct DPoint3d : IEquatable<DPoint3d>
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public DPoint3d(double x, double y) : this(x, y, 0) { }

        public DPoint3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double MagnitudeXY => Math.Sqrt(X * X + Y * Y);

        public double Distance(DPoint3d other) => (other - this).Magnitude;

        public static DPoint3d operator -(DPoint3d p) => new DPoint3d(-p.X, -p.Y, -p.Z);
        public static DVector3d operator -(DPoint3d a, DPoint3d b) => new DVector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static DPoint3d operator +(DPoint3d p, DVector3d v) => new DPoint3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static DPoint3d operator *(DPoint3d p, double f) => new DPoint3d(p.X * f, p.Y * f, p.Z * f);
        public static bool operator ==(DPoint3d a, DPoint3d b) => a.Equals(b);
        public static bool operator !=(DPoint3d a, DPoint3d b) => !a.Equals(b);

        public bool Equals(DPoint3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is DPoint3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public struct DPoint4d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double W { get; set; }

        public DPoint4d(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct DVector3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public DVector3d(double x, double y, double z) { X = x; Y = y; Z = z; }

        public DVector3d(DPoint3d point) : this(point.X, point.Y, point.Z) { }

        public static DVector3d UnitX => new DVector3d(1, 0, 0);
        public static DVector3d UnitY => new DVector3d(0, 1, 0);
        public static DVector3d UnitZ => new DVector3d(0, 0, 1);

        public double Magnitude => Math.Sqrt(X * X + Y * Y + Z * Z);

        /// <summary>Angle of the XY projection from the X axis.</summary>
        public Angle AngleXY => Angle.FromRadians(Math.Atan2(Y, X));

        /// <summary>Elevation angle: from the XY plane towards Z.</summary>
        public Angle AngleXYPlaneTowardsZ => Angle.FromRadians(Math.Atan2(Z, Math.Sqrt(X * X + Y * Y)));

        public double DotProduct(DVector3d other) => X * other.X + Y * other.Y + Z * other.Z;

        public DVector3d CrossProduct(DVector3d o) => new DVector3d(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);

        /// <summary>Scales this vector to unit length and returns its former length.</summary>
        public double NormalizeInPlace()
        {
            var magnitude = Magnitude;
            if (magnitude > 0)
            {
                X /= magnitude; Y /= magnitude; Z /= magnitude;
            }
            return magnitude;
        }

        public bool TryNormalize(out DVector3d result)
        {
            var magnitude = Magnitude;
            if (magnitude < GeometryMath.ZeroLength)
            {
                result = new DVector3d(0, 0, 0);
                return false;
            }
            result = this * (1 / magnitude);
            return true;
        }

        public bool TryNormalizedCrossProduct(DVector3d other, out DVector3d result) => CrossProduct(other).TryNormalize(out result);

        public static bool TryNormalizeToTarget(DPoint3d origin, DPoint3d target, out DVector3d result) => (target - origin).TryNormalize(out result);

        public static DVector3d operator *(DVector3d v, double f) => new DVector3d(v.X * f, v.Y * f, v.Z * f);
        public static DVector3d operator +(DVector3d a, DVector3d b) => new DVector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static DVector3d operator -(DVector3d a, DVector3d b) => new DVector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public override string ToString() => $"[{X}, {Y}, {Z}]";
    }

    /// <summary>3x3 matrix, stored by rows.</summary>
    public struct DMatrix3d
    {
        private readonly double[] _m;

        private DMatrix3d(double[] m) { _m = m; }

        /// <summary>
        /// A default DMatrix3d, whose array is null, reads as the identity in this stub, unlike the
        /// real struct, whose default value is the zero matrix; a default DTransform3d therefore
        /// also acts as the identity here.
        /// </summary>
        private double this[int row, int col] => _m == null ? (row == col ? 1 : 0) : _m[row * 3 + col];

        public static DMatrix3d Identity => new DMatrix3d(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 });

        public static DMatrix3d FromRows(DVector3d row0, DVector3d row1, DVector3d row2) =>
            new DMatrix3d(new[] { row0.X, row0.Y, row0.Z, row1.X, row1.Y, row1.Z, row2.X, row2.Y, row2.Z });

        internal DVector3d Column(int col) => new DVector3d(this[0, col], this[1, col], this[2, col]);

        internal double Determinant => Column(0).DotProduct(Column(1).CrossProduct(Column(2)));

        internal DMatrix3d Scaled(double f)
        {
            var m = new double[9];
            for (int i = 0; i < 9; i++) m[i] = this[i / 3, i % 3] * f;
            return new DMatrix3d(m);
        }

        /// <summary>
        /// True when the columns are perpendicular and of one length; that length (negative for a
        /// mirror) is the scale and the matrix divided by it is the rigid part.
        /// </summary>
        public bool IsRigidWithScale(out DMatrix3d rigid, out double scale)
        {
            var c0 = Column(0); var c1 = Column(1); var c2 = Column(2);
            scale = c0.Magnitude;
            rigid = Identity;
            var tolerance = GeometryMath.RelativeTolerance * Math.Max(1, scale * scale);
            if (scale < GeometryMath.ZeroLength
                || Math.Abs(c1.Magnitude - scale) > GeometryMath.RelativeTolerance * Math.Max(1, scale)
                || Math.Abs(c2.Magnitude - scale) > GeometryMath.RelativeTolerance * Math.Max(1, scale)
                || Math.Abs(c0.DotProduct(c1)) > tolerance || Math.Abs(c0.DotProduct(c2)) > tolerance || Math.Abs(c1.DotProduct(c2)) > tolerance)
            {
                scale = 0;
                return false;
            }
            if (Determinant < 0) scale = -scale;
            rigid = Scaled(1 / scale);
            return true;
        }

        public static DVector3d operator *(DMatrix3d m, DVector3d v) => new DVector3d(
            m[0, 0] * v.X + m[0, 1] * v.Y + m[0, 2] * v.Z,
            m[1, 0] * v.X + m[1, 1] * v.Y + m[1, 2] * v.Z,
            m[2, 0] * v.X + m[2, 1] * v.Y + m[2, 2] * v.Z);
    }

    /// <summary>Affine transform x' = Matrix·x + Translation.</summary>
    public struct DTransform3d
    {
        private DMatrix3d _matrix;

        public DTransform3d(DMatrix3d matrix)
        {
            _matrix = matrix;
            TranslationAsDVector3d = new DVector3d(0, 0, 0);
        }

        public static DTransform3d Identity => new DTransform3d(DMatrix3d.Identity);

        public DMatrix3d Matrix => _matrix;

        public DVector3d TranslationAsDVector3d { get; set; }

        public DPoint3d Translation => new DPoint3d(TranslationAsDVector3d.X, TranslationAsDVector3d.Y, TranslationAsDVector3d.Z);

        internal double Determinant => _matrix.Determinant;

        /// <summary>Scales the whole transform, so (T*f)*x = f·(T*x).</summary>
        public static DTransform3d operator *(DTransform3d t, double f) => new DTransform3d(t._matrix.Scaled(f)) { TranslationAsDVector3d = t.TranslationAsDVector3d * f };

        public static DPoint3d operator *(DTransform3d t, DPoint3d p) => new DPoint3d(0, 0, 0) + (t._matrix * new DVector3d(p) + t.TranslationAsDVector3d);

        public static DVector3d operator *(DTransform3d t, DVector3d v) => t._matrix * v;
    }

    /// <summary>4x4 matrix, stored by rows.</summary>
    public struct DMatrix4d
    {
        private readonly double[] _m;

        public DMatrix4d(double m00, double m01, double m02, double m03,
                         double m10, double m11, double m12, double m13,
                         double m20, double m21, double m22, double m23,
                         double m30, double m31, double m32, double m33)
        {
            _m = new[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
        }

        private DMatrix4d(double[] m) { _m = m; }

        /// <summary>
        /// As with DMatrix3d, a default DMatrix4d with a null array reads as the identity in this
        /// stub, whereas the real struct's default value is all zeros.
        /// </summary>
        private double this[int row, int col] => _m == null ? (row == col ? 1 : 0) : _m[row * 4 + col];

        public static DMatrix4d FromTranslation(double x, double y, double z) =>
            new DMatrix4d(1, 0, 0, x, 0, 1, 0, y, 0, 0, 1, z, 0, 0, 0, 1);

        public static DMatrix4d FromProductOf(DMatrix4d a, DMatrix4d b)
        {
            var m = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    for (int k = 0; k < 4; k++)
                        m[r * 4 + c] += a[r, k] * b[k, c];
            return new DMatrix4d(m);
        }

        public static DPoint4d Multiply(DMatrix4d m, DPoint4d p) => new DPoint4d(
            m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3] * p.W,
            m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3] * p.W,
            m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3] * p.W,
            m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3] * p.W);
    }

    public struct DSegment3d
    {
        public DSegment3d(DPoint3d start, DPoint3d end) { StartPoint = start; EndPoint = end; }

        public DPoint3d StartPoint { get; }
        public DPoint3d EndPoint { get; }
    }

    public struct DRange3d
    {
        public DRange3d(DPoint3d low, DPoint3d high) { Low = low; High = high; }

        public DPoint3d Low { get; }
        public DPoint3d High { get; }
        public double XSize => High.X - Low.X;
        public double YSize => High.Y - Low.Y;
        public double ZSize => High.Z - Low.Z;

        internal static DRange3d From(IEnumerable<DPoint3d> points)
        {
            var list = points.ToList();
            if (list.Count == 0) return new DRange3d();
            return new DRange3d(new DPoint3d(list.Min(p => p.X), list.Min(p => p.Y), list.Min(p => p.Z)),
                                new DPoint3d(list.Max(p => p.X), list.Max(p => p.Y), list.Max(p => p.Z)));
        }
    }

    /// <summary>Elliptic arc: Center + Vector0·cos θ + Vector90·sin θ for θ from StartAngle over SweepAngle.</summary>
    public struct DEllipse3d
    {
        public DEllipse3d(DPoint3d center, DVector3d vector0, DVector3d vector90, Angle startAngle, Angle sweepAngle)
        {
            Center = center; Vector0 = vector0; Vector90 = vector90; StartAngle = startAngle; SweepAngle = sweepAngle;
        }

        public DPoint3d Center { get; }
        public DVector3d Vector0 { get; }
        public DVector3d Vector90 { get; }
        public Angle StartAngle { get; }
        public Angle SweepAngle { get; }
        public Angle EndAngle => Angle.FromRadians(StartAngle.Radians + SweepAngle.Radians);

        public DVector3d UnitNormal
        {
            get
            {
                Vector0.TryNormalizedCrossProduct(Vector90, out var normal);
                return normal;
            }
        }

        /// <summary>Full circle in the plane perpendicular to the normal.</summary>
        public static DEllipse3d FromCenterRadiusNormal(DPoint3d center, double radius, DVector3d normal)
        {
            normal.TryNormalize(out var unitNormal);
            var axis = Math.Abs(unitNormal.Z) < 0.9 ? DVector3d.UnitZ : DVector3d.UnitX;
            axis.TryNormalizedCrossProduct(unitNormal, out var vector0);
            var vector90 = unitNormal.CrossProduct(vector0);
            return new DEllipse3d(center, vector0 * radius, vector90 * radius, Angle.FromRadians(0), Angle.FromRadians(2 * Math.PI));
        }

        public DPoint3d PointAtAngle(Angle angle) => Center + (Vector0 * Math.Cos(angle.Radians) + Vector90 * Math.Sin(angle.Radians));

        public DPoint3d PointAtFraction(double fraction) => PointAtAngle(Angle.FromRadians(StartAngle.Radians + fraction * SweepAngle.Radians));

        internal DVector3d TangentAtAngle(double theta) => Vector90 * Math.Cos(theta) - Vector0 * Math.Sin(theta);

        public bool IsCircular() => IsCircular(out _, out _);

        public bool IsCircular(out double radius, out DVector3d normal)
        {
            radius = Vector0.Magnitude;
            normal = UnitNormal;
            var scale = Math.Max(1, radius);
            return Math.Abs(Vector90.Magnitude - radius) <= GeometryMath.RelativeTolerance * scale
                   && Math.Abs(Vector0.DotProduct(Vector90)) <= GeometryMath.RelativeTolerance * scale * scale;
        }

        public bool IsFull() => Math.Abs(SweepAngle.Radians) >= 2 * Math.PI - GeometryMath.AngleTolerance;

        public double ArcLength()
        {
            var self = this;
            return GeometryMath.Integrate(t => self.TangentAtAngle(t).Magnitude, StartAngle.Radians, EndAngle.Radians) * Math.Sign(SweepAngle.Radians);
        }

        /// <summary>The two foci, on the major axis at ±sqrt(a² − b²) from the centre.</summary>
        public void FocalPoints(out DPoint3d focus0, out DPoint3d focus1)
        {
            var uu = Vector0.DotProduct(Vector0);
            var vv = Vector90.DotProduct(Vector90);
            var uv = Vector0.DotProduct(Vector90);
            var theta = 0.5 * Math.Atan2(2 * uv, uu - vv);
            var axisA = Vector0 * Math.Cos(theta) + Vector90 * Math.Sin(theta);
            var axisB = Vector90 * Math.Cos(theta) - Vector0 * Math.Sin(theta);
            if (axisB.Magnitude > axisA.Magnitude)
            {
                var swap = axisA; axisA = axisB; axisB = swap;
            }
            var a = axisA.Magnitude;
            var b = axisB.Magnitude;
            var c = Math.Sqrt(Math.Max(0, a * a - b * b));
            axisA.TryNormalize(out var unitMajor);
            focus0 = Center + unitMajor * c;
            focus1 = Center + unitMajor * -c;
        }
    }

    public class CurveVector : IEnumerable<CurvePrimitive>
    {
        public enum BoundaryType { None, Open, Outer, Inner, ParityRegion, UnionRegion }

        private readonly List<CurvePrimitive> _primitives = new List<CurvePrimitive>();
        private readonly BoundaryType _boundaryType;

        public CurveVector(BoundaryType boundaryType) { _boundaryType = boundaryType; }

        public void Add(CurvePrimitive primitive) => _primitives.Add(primitive);

        public static CurveVector CreateDisk(DEllipse3d ellipse, BoundaryType boundaryType)
        {
            var disk = new CurveVector(boundaryType);
            disk.Add(CurvePrimitive.CreateArc(ellipse));
            return disk;
        }

        public BoundaryType GetBoundaryType() => _boundaryType;

        public bool IsClosedPath => _boundaryType == BoundaryType.Outer || _boundaryType == BoundaryType.Inner;

        public bool IsParityRegion => _boundaryType == BoundaryType.ParityRegion;

        public bool GetStartPoint(out DPoint3d point)
        {
            point = default;
            return _primitives.Count > 0 && _primitives[0].GetStartEnd(out point, out _);
        }

        public bool GetStartEnd(out DPoint3d start, out DPoint3d end)
        {
            start = end = default;
            return _primitives.Count > 0 && _primitives[0].GetStartEnd(out start, out _) && _primitives[_primitives.Count - 1].GetStartEnd(out _, out end);
        }

        /// <summary>Length and length-weighted centroid of all curves (arcs and splines stroked finely).</summary>
        public bool WireCentroid(out double length, out DPoint3d centroid)
        {
            length = 0;
            var sum = new DVector3d(0, 0, 0);
            foreach (var stroke in Strokes())
            {
                for (int i = 1; i < stroke.Count; i++)
                {
                    var segment = stroke[i].Distance(stroke[i - 1]);
                    length += segment;
                    sum = sum + (new DVector3d(stroke[i]) + new DVector3d(stroke[i - 1])) * (segment / 2);
                }
            }
            centroid = length > 0 ? new DPoint3d(0, 0, 0) + sum * (1 / length) : default;
            return length > 0;
        }

        internal IEnumerable<List<DPoint3d>> Strokes() => _primitives.SelectMany(p => p.Strokes());

        public IEnumerator<CurvePrimitive> GetEnumerator() => _primitives.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CurvePrimitive
    {
        public enum CurvePrimitiveType { Line, LineString, Arc, BsplineCurve, CurveVector }

        private readonly CurvePrimitiveType _type;
        private readonly DSegment3d _segment;
        private readonly List<DPoint3d> _points;
        private readonly DEllipse3d _arc;
        private readonly MSBsplineCurve _bspline;
        private readonly CurveVector _child;

        private CurvePrimitive(CurvePrimitiveType type, DSegment3d segment = default, List<DPoint3d> points = null, DEllipse3d arc = default, MSBsplineCurve bspline = null, CurveVector child = null)
        {
            _type = type; _segment = segment; _points = points; _arc = arc; _bspline = bspline; _child = child;
        }

        public static CurvePrimitive CreateLine(DSegment3d segment) => new CurvePrimitive(CurvePrimitiveType.Line, segment: segment);
        public static CurvePrimitive CreateLineString(IEnumerable<DPoint3d> points) => new CurvePrimitive(CurvePrimitiveType.LineString, points: points.ToList());
        public static CurvePrimitive CreateArc(DEllipse3d arc) => new CurvePrimitive(CurvePrimitiveType.Arc, arc: arc);
        public static CurvePrimitive CreateBsplineCurve(MSBsplineCurve curve) => new CurvePrimitive(CurvePrimitiveType.BsplineCurve, bspline: curve);

        public CurvePrimitiveType GetCurvePrimitiveType() => _type;

        public bool TryGetLine(out DSegment3d segment)
        {
            segment = _segment;
            return _type == CurvePrimitiveType.Line;
        }

        public bool TryGetLineString(List<DPoint3d> points)
        {
            if (_type != CurvePrimitiveType.LineString) return false;
            points.AddRange(_points);
            return true;
        }

        public bool TryGetArc(out DEllipse3d arc)
        {
            arc = _arc;
            return _type == CurvePrimitiveType.Arc;
        }

        public MSBsplineCurve GetBsplineCurve() => _bspline;

        public CurveVector GetChildCurveVector() => _child;

        public bool GetStartEnd(out DPoint3d start, out DPoint3d end)
        {
            if (_type == CurvePrimitiveType.CurveVector) return _child.GetStartEnd(out start, out end);
            var stroke = Strokes().FirstOrDefault();
            start = end = default;
            if (stroke == null || stroke.Count == 0) return false;
            start = stroke[0];
            end = stroke[stroke.Count - 1];
            return true;
        }

        internal IEnumerable<List<DPoint3d>> Strokes()
        {
            switch (_type)
            {
                case CurvePrimitiveType.Line:
                    return new[] { new List<DPoint3d> { _segment.StartPoint, _segment.EndPoint } };
                case CurvePrimitiveType.LineString:
                    return new[] { _points };
                case CurvePrimitiveType.Arc:
                    var arc = _arc;
                    return new[] { Enumerable.Range(0, GeometryMath.StrokeCount + 1).Select(i => arc.PointAtFraction((double)i / GeometryMath.StrokeCount)).ToList() };
                case CurvePrimitiveType.BsplineCurve:
                    return new[] { _bspline.Stroke(GeometryMath.StrokeCount) };
                default:
                    return _child.Strokes();
            }
        }
    }

    public class MSBsplineCurve
    {
        public MSBsplineCurve(int order, IList<DPoint3d> poles, IList<double> knots, IList<double> weights, bool isClosed)
        {
            Order = order; Poles = poles; Knots = knots; Weights = weights; IsClosed = isClosed;
        }

        public int Order { get; }
        public IList<DPoint3d> Poles { get; }
        public IList<double> Knots { get; }
        /// <summary>Null for a non-rational curve.</summary>
        public IList<double> Weights { get; }
        public bool IsClosed { get; }

        /// <summary>Points on the curve (de Boor, rational when weighted) at equal knot steps.</summary>
        internal List<DPoint3d> Stroke(int count)
        {
            var degree = Order - 1;
            double start = Knots[degree], end = Knots[Poles.Count];
            var result = new List<DPoint3d>();
            for (int i = 0; i <= count; i++)
            {
                var u = start + (end - start) * i / count;
                var span = degree;
                while (span < Poles.Count - 1 && u >= Knots[span + 1]) span++;
                var d = new double[Order][];
                for (int j = 0; j < Order; j++)
                {
                    var pole = Poles[span - degree + j];
                    var w = Weights?[span - degree + j] ?? 1;
                    d[j] = new[] { pole.X * w, pole.Y * w, pole.Z * w, w };
                }
                for (int r = 1; r <= degree; r++)
                    for (int j = degree; j >= r; j--)
                    {
                        var k = span - degree + j;
                        var denominator = Knots[k + Order - r] - Knots[k];
                        var alpha = denominator == 0 ? 0 : (u - Knots[k]) / denominator;
                        for (int c = 0; c < 4; c++) d[j][c] = (1 - alpha) * d[j - 1][c] + alpha * d[j][c];
                    }
                var h = d[degree];
                result.Add(new DPoint3d(h[0] / h[3], h[1] / h[3], h[2] / h[3]));
            }
            return result;
        }
    }

    public class MSBsplineSurface
    {
        private readonly IList<DPoint3d> _poles;
        private readonly IList<double> _uKnots;
        private readonly IList<double> _vKnots;
        private readonly IList<double> _weights;

        /// <summary>Poles run along U first: pole (i, j) is at j·uPoleCount + i.</summary>
        public MSBsplineSurface(int uOrder, int vOrder, int uPoleCount, int vPoleCount, IList<DPoint3d> poles, IList<double> uKnots, IList<double> vKnots, IList<double> weights)
        {
            UOrder = uOrder; VOrder = vOrder; UPoleCount = uPoleCount; VPoleCount = vPoleCount;
            _poles = poles; _uKnots = uKnots; _vKnots = vKnots; _weights = weights;
        }

        public int UOrder { get; }
        public int VOrder { get; }
        public int UPoleCount { get; }
        public int VPoleCount { get; }
        public uint PoleCount => (uint)_poles.Count;
        public uint UKnotCount => (uint)_uKnots.Count;
        public uint VKnotCount => (uint)_vKnots.Count;

        public DPoint3d get_PoleAt(uint index) => _poles[(int)index];
        public double get_UKnotAt(uint index) => _uKnots[(int)index];
        public double get_VKnotAt(uint index) => _vKnots[(int)index];
        public double get_WeightAt(uint index) => _weights?[(int)index] ?? 1.0;

        internal IEnumerable<DPoint3d> Poles => _poles;
    }

    public enum SolidPrimitiveType { DgnCone, DgnBox, DgnSphere, DgnExtrusion, DgnRuledSweep }

    public class SolidPrimitive
    {
        private readonly object _detail;

        private SolidPrimitive(SolidPrimitiveType type, object detail) { PrimitiveType = type; _detail = detail; }

        public static SolidPrimitive CreateDgnBox(DgnBoxDetail detail) => new SolidPrimitive(SolidPrimitiveType.DgnBox, detail);
        public static SolidPrimitive CreateDgnCone(DgnConeDetail detail) => new SolidPrimitive(SolidPrimitiveType.DgnCone, detail);
        public static SolidPrimitive CreateDgnSphere(DgnSphereDetail detail) => new SolidPrimitive(SolidPrimitiveType.DgnSphere, detail);

        public SolidPrimitiveType PrimitiveType { get; }

        public DgnBoxDetail TryGetDgnBoxDetail() => _detail as DgnBoxDetail;
        public DgnConeDetail TryGetDgnConeDetail() => _detail as DgnConeDetail;
        public DgnExtrusionDetail TryGetDgnExtrusionDetail() => _detail as DgnExtrusionDetail;
        public DgnRuledSweepDetail TryGetDgnRuledSweepDetail() => _detail as DgnRuledSweepDetail;
        public DgnSphereDetail TryGetDgnSphereDetail() => _detail as DgnSphereDetail;

        /// <summary>Points that bound the solid, for ranges.</summary>
        internal IEnumerable<DPoint3d> KeyPoints()
        {
            switch (_detail)
            {
                case DgnBoxDetail box:
                    return new[]
                    {
                        box.BaseOrigin, box.BaseOrigin + box.VectorX * box.BaseX, box.BaseOrigin + box.VectorY * box.BaseY, box.BaseOrigin + box.VectorX * box.BaseX + box.VectorY * box.BaseY,
                        box.TopOrigin, box.TopOrigin + box.VectorX * box.TopX, box.TopOrigin + box.VectorY * box.TopY, box.TopOrigin + box.VectorX * box.TopX + box.VectorY * box.TopY
                    };
                case DgnConeDetail cone:
                    var axis = cone.CenterB - cone.CenterA;
                    var a = DEllipse3d.FromCenterRadiusNormal(cone.CenterA, cone.RadiusA, axis);
                    var b = DEllipse3d.FromCenterRadiusNormal(cone.CenterB, cone.RadiusB, axis);
                    return Enumerable.Range(0, GeometryMath.StrokeCount).SelectMany(i => new[] { a.PointAtFraction((double)i / GeometryMath.StrokeCount), b.PointAtFraction((double)i / GeometryMath.StrokeCount) });
                case DgnExtrusionDetail extrusion:
                    var basePoints = extrusion.BaseCurve.Strokes().SelectMany(s => s).ToList();
                    return basePoints.Concat(basePoints.Select(p => p + extrusion.ExtrusionVector));
                case DgnRuledSweepDetail ruled:
                    return ruled.Curves.SelectMany(c => c.Strokes()).SelectMany(s => s);
                case DgnSphereDetail sphere:
                    var t = sphere.LocalToWorld;
                    return new[] { -1, 1 }.SelectMany(x => new[] { -1, 1 }.SelectMany(y => new[] { -1, 1 }.Select(z => t * new DPoint3d(x, y, z))));
            }
            return Enumerable.Empty<DPoint3d>();
        }
    }

    public class DgnBoxDetail
    {
        public DgnBoxDetail(DPoint3d baseOrigin, DPoint3d topOrigin, DVector3d vectorX, DVector3d vectorY, double baseX, double baseY, double topX, double topY)
        {
            BaseOrigin = baseOrigin; TopOrigin = topOrigin; VectorX = vectorX; VectorY = vectorY; BaseX = baseX; BaseY = baseY; TopX = topX; TopY = topY;
        }

        public DPoint3d BaseOrigin { get; }
        public DPoint3d TopOrigin { get; }
        public DVector3d VectorX { get; }
        public DVector3d VectorY { get; }
        public double BaseX { get; }
        public double BaseY { get; }
        public double TopX { get; }
        public double TopY { get; }
    }

    public class DgnConeDetail
    {
        public DgnConeDetail(DPoint3d centerA, DPoint3d centerB, double radiusA, double radiusB)
        {
            CenterA = centerA; CenterB = centerB; RadiusA = radiusA; RadiusB = radiusB;
        }

        public DPoint3d CenterA { get; }
        public DPoint3d CenterB { get; }
        public double RadiusA { get; }
        public double RadiusB { get; }
    }

    public class DgnExtrusionDetail
    {
        public DgnExtrusionDetail(CurveVector baseCurve, DVector3d extrusionVector)
        {
            BaseCurve = baseCurve; ExtrusionVector = extrusionVector;
        }

        public CurveVector BaseCurve { get; }
        public DVector3d ExtrusionVector { get; }
    }

    public class DgnRuledSweepDetail
    {
        public DgnRuledSweepDetail(IList<CurveVector> curves) { Curves = curves; }

        public IList<CurveVector> Curves { get; }
    }

    public class DgnSphereDetail
    {
        /// <summary>The unit sphere mapped by localToWorld; latitudes in radians.</summary>
        public DgnSphereDetail(DTransform3d localToWorld, double startLatitude, double latitudeSweep)
        {
            LocalToWorld = localToWorld; StartLatitude = startLatitude; LatitudeSweep = latitudeSweep;
        }

        public DTransform3d LocalToWorld { get; }
        public double StartLatitude { get; }
        public double LatitudeSweep { get; }
    }

    public enum MeshStyle { IndexedFaceLoops }

    /// <summary>
    /// Mesh as indexed face loops: PointIndex holds 1-based indices into Point (negative for a
    /// hidden edge), each loop closed by a 0.
    /// </summary>
    public class PolyfaceHeader
    {
        public List<DPoint3d> Point { get; } = new List<DPoint3d>();
        public List<int> PointIndex { get; } = new List<int>();

        /// <summary>
        /// This stub always reports IndexedFaceLoops whatever the mesh holds, unlike the real
        /// PolyfaceHeader, which reports the style the mesh was built with.
        /// </summary>
        public MeshStyle GetMeshStyle() => MeshStyle.IndexedFaceLoops;

        internal PolyfaceHeader Copy()
        {
            var copy = new PolyfaceHeader();
            copy.Point.AddRange(Point);
            copy.PointIndex.AddRange(PointIndex);
            return copy;
        }

        public bool IsTriangulated => Loops().All(loop => loop.Count == 3);

        /// <summary>Splits every loop of more than three points into triangles (ear clipping).</summary>
        public bool Triangulate()
        {
            var triangulated = new List<int>();
            foreach (var loop in Loops())
            {
                foreach (var triangle in loop.Count == 3 ? new List<List<int>> { loop } : GeometryMath.EarClip(loop, loop.Select(i => Point[Math.Abs(i) - 1]).ToList()))
                {
                    triangulated.AddRange(triangle);
                    triangulated.Add(0);
                }
            }
            PointIndex.Clear();
            PointIndex.AddRange(triangulated);
            return true;
        }

        /// <summary>Transforms every point; a mirroring transform reverses the loops when asked.</summary>
        public void Transform(ref DTransform3d transform, bool reverseIndexesIfMirrored)
        {
            for (int i = 0; i < Point.Count; i++) Point[i] = transform * Point[i];
            if (reverseIndexesIfMirrored && transform.Determinant < 0)
            {
                var reversed = Loops().SelectMany(loop => Enumerable.Reverse(loop).Concat(new[] { 0 })).ToList();
                PointIndex.Clear();
                PointIndex.AddRange(reversed);
            }
        }

        private List<List<int>> Loops()
        {
            var loops = new List<List<int>>();
            var current = new List<int>();
            foreach (var index in PointIndex)
            {
                if (index != 0)
                {
                    current.Add(index);
                    continue;
                }
                if (current.Count > 0) loops.Add(current);
                current = new List<int>();
            }
            if (current.Count > 0) loops.Add(current);
            return loops;
        }
    }

    public class FacetOptions
    {
        public bool NormalsRequired { get; set; }
        public bool ParamsRequired { get; set; }

        /// <summary>
        /// This stub resets only the two flags it holds, while the real FacetOptions.SetDefaults
        /// also resets its tolerances and the other faceting options.
        /// </summary>
        public void SetDefaults()
        {
            NormalsRequired = false;
            ParamsRequired = false;
        }

        /// <summary>Curves are stroked at fixed counts here, so there is nothing more to set.</summary>
        public void SetCurveDefaultsDefaults()
        {
        }
    }

    /// <summary>Shared numeric helpers of the stand-in.</summary>
    internal static class GeometryMath
    {
        internal const double ZeroLength = 1e-14;
        internal const double RelativeTolerance = 1e-10;
        internal const double AngleTolerance = 1e-10;
        internal const int StrokeCount = 64;

        /// <summary>Composite 5-point Gauss-Legendre quadrature.</summary>
        internal static double Integrate(Func<double, double> f, double a, double b, int intervals = 32)
        {
            double[] x = { 0, -0.5384693101056831, 0.5384693101056831, -0.9061798459386640, 0.9061798459386640 };
            double[] w = { 0.5688888888888889, 0.4786286704993665, 0.4786286704993665, 0.2369268850561891, 0.2369268850561891 };
            double h = (b - a) / intervals, sum = 0;
            for (int i = 0; i < intervals; i++)
            {
                var mid = a + (i + 0.5) * h;
                for (int k = 0; k < 5; k++) sum += w[k] * f(mid + 0.5 * h * x[k]);
            }
            return Math.Abs(sum * 0.5 * h);
        }

        /// <summary>Ear clipping of one planar polygon; returns index triples of the given loop.</summary>
        internal static List<List<int>> EarClip(List<int> indices, List<DPoint3d> points)
        {
            var normal = new DVector3d(0, 0, 0);
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i]; var q = points[(i + 1) % points.Count];
                normal = normal + new DVector3d((p.Y - q.Y) * (p.Z + q.Z), (p.Z - q.Z) * (p.X + q.X), (p.X - q.X) * (p.Y + q.Y));
            }
            var remaining = Enumerable.Range(0, points.Count).ToList();
            var result = new List<List<int>>();
            while (remaining.Count > 3)
            {
                var clipped = false;
                for (int i = 0; i < remaining.Count && !clipped; i++)
                {
                    int a = remaining[(i + remaining.Count - 1) % remaining.Count], b = remaining[i], c = remaining[(i + 1) % remaining.Count];
                    if ((points[b] - points[a]).CrossProduct(points[c] - points[b]).DotProduct(normal) <= 0) continue;
                    if (remaining.Any(r => r != a && r != b && r != c && Inside(points[r], points[a], points[b], points[c], normal))) continue;
                    result.Add(new List<int> { indices[a], indices[b], indices[c] });
                    remaining.RemoveAt(i);
                    clipped = true;
                }
                if (!clipped) break;
            }
            for (int i = 1; i + 1 < remaining.Count; i++)
                result.Add(new List<int> { indices[remaining[0]], indices[remaining[i]], indices[remaining[i + 1]] });
            return result;
        }

        private static bool Inside(DPoint3d p, DPoint3d a, DPoint3d b, DPoint3d c, DVector3d normal) =>
            (b - a).CrossProduct(p - a).DotProduct(normal) >= 0 && (c - b).CrossProduct(p - b).DotProduct(normal) >= 0 && (a - c).CrossProduct(p - c).DotProduct(normal) >= 0;
    }
}
