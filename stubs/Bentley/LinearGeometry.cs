// Stands in for the CAD host SDK (part 001): civil linear geometry (plan and profile elements), doing the real maths.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.GeometryNET;

namespace Bentley.CifNET.LinearGeometry
{
    public enum Hand { Left, Right }

    public enum SpiralType
    {
        Clothoid, Bloss, BlossCurve, HS, WisDOT1, WienerBogen, DIN12877AustralianLHT, NHS, NSWCUrbanArterial, ChineseNRRA70, Japanese
    }

    /// <summary>A point on an element: distance along it, distance beyond an end, and the unit tangent there.</summary>
    public class LinearPoint
    {
        internal LinearPoint(DPoint3d coordinates, double distanceAlong, double distanceOnExtension, DVector3d tangent)
        {
            Coordinates = coordinates;
            DistanceAlong = distanceAlong;
            DistanceOnExtension = distanceOnExtension;
            Tangent = tangent;
        }

        public DPoint3d Coordinates { get; }
        public double DistanceAlong { get; }
        public double DistanceOnExtension { get; }
        public DVector3d Tangent { get; }
    }

    /// <summary>
    /// A curve measured by distance along it in plan (profiles: in the station-elevation plane).
    /// Subclasses give the position and unit tangent at a distance.
    /// </summary>
    public abstract class LinearElement
    {
        internal LinearElement() { }

        public abstract double Length { get; }

        internal abstract DPoint3d PointAt(double distance);

        internal abstract DVector3d TangentAt(double distance);

        /// <summary>Distances where the curve may change abruptly, plus enough in between to search from.</summary>
        internal virtual IEnumerable<double> Samples() => Enumerable.Range(0, LinearMath.Samples + 1).Select(i => Length * i / LinearMath.Samples);

        public LinearPoint StartPoint => new LinearPoint(PointAt(0), 0, 0, TangentAt(0));

        public LinearPoint EndPoint => new LinearPoint(PointAt(Length), Length, 0, TangentAt(Length));

        public bool IsClosed => PointAt(0).Distance(PointAt(Length)) < 1e-9;

        /// <summary>The curve as host curves; curves without an exact form are stroked.</summary>
        public virtual CurveVector GetCurveVector() => LinearMath.Open(CurvePrimitive.CreateLineString(Samples().Select(PointAt)));

        /// <summary>
        /// Foot of the perpendicular from the point (in plan). Beyond an end the foot lies on the
        /// end tangent and DistanceOnExtension tells how far (negative before the start).
        /// </summary>
        public LinearPoint ProjectPointOnPerpendicular(DPoint3d point)
        {
            var samples = Samples().Distinct().OrderBy(s => s).ToList();
            var best = Enumerable.Range(0, samples.Count).OrderBy(i => LinearMath.PlanDistance(PointAt(samples[i]), point)).First();
            double low = samples[Math.Max(0, best - 1)], high = samples[Math.Min(samples.Count - 1, best + 1)];
            for (int i = 0; i < 100 && high - low > 1e-12; i++)
            {
                double a = low + (high - low) * 0.382, b = low + (high - low) * 0.618;
                if (LinearMath.PlanDistance(PointAt(a), point) < LinearMath.PlanDistance(PointAt(b), point)) high = b; else low = a;
            }
            var distance = (low + high) / 2;
            var extension = 0.0;
            if (distance < 1e-9 || distance > Length - 1e-9)
            {
                distance = distance < 1e-9 ? 0 : Length;
                var tangent = TangentAt(distance);
                var along = (point - PointAt(distance)).X * tangent.X + (point - PointAt(distance)).Y * tangent.Y;
                var planTangent = Math.Sqrt(tangent.X * tangent.X + tangent.Y * tangent.Y);
                if (planTangent > 0 && (distance == 0 ? along < 0 : along > 0)) extension = along / planTangent;
            }
            return new LinearPoint(PointAt(distance) + TangentAt(distance) * extension, distance, extension, TangentAt(distance));
        }
    }

    /// <summary>Straight segments through vertices; distance is measured in plan.</summary>
    internal sealed class Polyline
    {
        private readonly DPoint3d[] _vertices;
        private readonly double[] _distances;

        internal Polyline(DPoint3d[] vertices)
        {
            _vertices = vertices;
            _distances = new double[vertices.Length];
            for (int i = 1; i < vertices.Length; i++) _distances[i] = _distances[i - 1] + LinearMath.PlanDistance(vertices[i - 1], vertices[i]);
        }

        internal DPoint3d[] Vertices => _vertices;
        internal double Length => _distances[_distances.Length - 1];
        internal IEnumerable<double> Samples => _distances;

        private int Segment(double distance)
        {
            var i = 0;
            while (i < _vertices.Length - 2 && distance > _distances[i + 1]) i++;
            return i;
        }

        internal DPoint3d PointAt(double distance)
        {
            var i = Segment(distance);
            var length = _distances[i + 1] - _distances[i];
            return _vertices[i] + (_vertices[i + 1] - _vertices[i]) * (length > 0 ? (distance - _distances[i]) / length : 0);
        }

        internal DVector3d TangentAt(double distance)
        {
            var i = Segment(distance);
            (_vertices[i + 1] - _vertices[i]).TryNormalize(out var tangent);
            return tangent;
        }
    }

    /// <summary>A circle arc through two points in the XY plane (the start Z is kept).</summary>
    internal sealed class Arc
    {
        internal Arc(DPoint3d start, DPoint3d end, double radius, double sweepSign, bool major)
        {
            var chord = end - start;
            var half = Math.Sqrt(chord.X * chord.X + chord.Y * chord.Y) / 2;
            Radius = Math.Max(Math.Abs(radius), half);
            var offset = Math.Sqrt(Math.Max(0, Radius * Radius - half * half)) * (major ? -1 : 1) * sweepSign;
            var left = half > 0 ? new DVector3d(-chord.Y / (2 * half), chord.X / (2 * half), 0) : new DVector3d(0, 0, 0);
            Center = new DPoint3d((start.X + end.X) / 2, (start.Y + end.Y) / 2, start.Z) + left * offset;
            StartAngle = Math.Atan2(start.Y - Center.Y, start.X - Center.X);
            var turn = Math.Atan2(end.Y - Center.Y, end.X - Center.X) - StartAngle;
            while (turn * sweepSign <= 0) turn += 2 * Math.PI * sweepSign;
            while (Math.Abs(turn) > 2 * Math.PI) turn -= 2 * Math.PI * sweepSign;
            Sweep = turn;
        }

        internal DPoint3d Center { get; }
        internal double Radius { get; }
        internal double StartAngle { get; }
        internal double Sweep { get; }
        internal double Length => Radius * Math.Abs(Sweep);

        internal DPoint3d PointAt(double distance)
        {
            var angle = StartAngle + Math.Sign(Sweep) * distance / Radius;
            return new DPoint3d(Center.X + Radius * Math.Cos(angle), Center.Y + Radius * Math.Sin(angle), Center.Z);
        }

        internal DVector3d TangentAt(double distance)
        {
            var angle = StartAngle + Math.Sign(Sweep) * distance / Radius;
            return new DVector3d(-Math.Sin(angle), Math.Cos(angle), 0) * Math.Sign(Sweep);
        }

        internal CurveVector ToCurveVector() => LinearMath.Open(CurvePrimitive.CreateArc(new DEllipse3d(Center, DVector3d.UnitX * Radius, DVector3d.UnitY * Radius, Angle.FromRadians(StartAngle), Angle.FromRadians(Sweep))));
    }

    public class Line : LinearElement
    {
        private readonly Polyline _line;

        private Line(DPoint3d start, DPoint3d end) { _line = new Polyline(new[] { start, end }); }

        public static Line Create1(DPoint3d start, DPoint3d end) => new Line(start, end);

        public override double Length => _line.Length;
        internal override DPoint3d PointAt(double distance) => _line.PointAt(distance);
        internal override DVector3d TangentAt(double distance) => _line.TangentAt(distance);
        public override CurveVector GetCurveVector() => LinearMath.Open(CurvePrimitive.CreateLine(new DSegment3d(_line.Vertices[0], _line.Vertices[1])));
    }

    public class LineString : LinearElement
    {
        private readonly Polyline _line;

        public LineString(DPoint3d[] vertices) { _line = new Polyline(vertices); }

        public int VerticesCount => _line.Vertices.Length;
        public DPoint3d Vertex(int index) => _line.Vertices[index];
        public DPoint3d[] GetVertices() => _line.Vertices.ToArray();

        public override double Length => _line.Length;
        internal override DPoint3d PointAt(double distance) => _line.PointAt(distance);
        internal override DVector3d TangentAt(double distance) => _line.TangentAt(distance);
        internal override IEnumerable<double> Samples() => LinearMath.Densify(_line.Samples);
        public override CurveVector GetCurveVector() => LinearMath.Open(CurvePrimitive.CreateLineString(_line.Vertices));
    }

    public class CircularArc : LinearElement
    {
        private readonly Arc _arc;

        private CircularArc(Arc arc) { _arc = arc; }

        /// <summary>Arc from start to end of the radius, turning by the signed sweep (positive counter-clockwise).</summary>
        public static CircularArc Create2(DPoint3d start, DPoint3d end, double radius, double sweep) =>
            new CircularArc(new Arc(start, end, radius, Math.Sign(sweep), Math.Abs(sweep) > Math.PI));

        /// <summary>The shorter arc from start to end of the radius, turning to the given hand.</summary>
        public static CircularArc Create4(DPoint3d start, DPoint3d end, double radius, Hand hand) =>
            new CircularArc(new Arc(start, end, radius, hand == Hand.Left ? 1 : -1, false));

        public double Radius => _arc.Radius;
        public double SweepAngle => _arc.Sweep;

        public override double Length => _arc.Length;
        internal override DPoint3d PointAt(double distance) => _arc.PointAt(distance);
        internal override DVector3d TangentAt(double distance) => _arc.TangentAt(distance);
        public override CurveVector GetCurveVector() => _arc.ToCurveVector();
    }

    /// <summary>
    /// A transition curve whose curvature runs linearly with length from 1/StartRadius to
    /// 1/EndRadius (radius 0 = straight); every spiral type uses this law here.
    /// </summary>
    public class Spiral : LinearElement
    {
        private readonly DPoint3d _start;
        private readonly double _length;
        private readonly double _sign;

        public Spiral(DPoint3d start, double startRadius, double endRadius, double length, double startBearing, SpiralType spiralType, Hand hand)
        {
            _start = start;
            StartRadius = startRadius;
            EndRadius = endRadius;
            _length = length;
            StartDirection = startBearing;
            // SpiralType is only stored and handed back, and no calculation here reads it, so
            // Bloss, WienerBogen and the other non-clothoid types all get clothoid geometry; in
            // the host library the type selects each spiral's own curvature law.
            SpiralType = spiralType;
            _sign = hand == Hand.Left ? 1 : -1;
        }

        public SpiralType SpiralType { get; }
        public double StartRadius { get; }
        public double EndRadius { get; }
        public double StartDirection { get; }
        public override double Length => _length;

        /// <summary>Direction at the end.</summary>
        public double Direction => Bearing(_length);
        public double SweepAngle => Direction - StartDirection;
        public double Deflection => Math.Abs(SweepAngle);
        public double LongChord => LinearMath.PlanDistance(_start, PointAt(_length));
        public double LongTangent => TangentLengths().Item1;
        public double ShortTangent => TangentLengths().Item2;

        /// <summary>Shift of the circle at the curved end from the straight end's tangent.</summary>
        public double DeltaR
        {
            get
            {
                var radius = StartRadius == 0 ? EndRadius : EndRadius == 0 ? StartRadius : 0;
                if (radius == 0) return 0;
                var straightEnd = StartRadius == 0 ? 0 : _length;
                var curvedEnd = _length - straightEnd;
                var tangent = TangentAt(straightEnd);
                var offset = PointAt(curvedEnd) - PointAt(straightEnd);
                var across = Math.Abs(tangent.X * offset.Y - tangent.Y * offset.X);
                return across - Math.Abs(radius) * (1 - Math.Cos(Deflection));
            }
        }

        private double Curvature(double radius) => radius == 0 ? 0 : 1 / radius;

        private double Bearing(double s) => StartDirection + _sign * (Curvature(StartRadius) * s + (Curvature(EndRadius) - Curvature(StartRadius)) * s * s / (2 * _length));

        internal override DPoint3d PointAt(double distance) => distance <= 0 ? _start : new DPoint3d(
            _start.X + LinearMath.Integrate(t => Math.Cos(Bearing(t)), 0, distance),
            _start.Y + LinearMath.Integrate(t => Math.Sin(Bearing(t)), 0, distance),
            _start.Z);

        internal override DVector3d TangentAt(double distance) => new DVector3d(Math.Cos(Bearing(distance)), Math.Sin(Bearing(distance)), 0);

        private Tuple<double, double> TangentLengths()
        {
            DPoint3d a = PointAt(0), b = PointAt(_length);
            DVector3d ta = TangentAt(0), tb = TangentAt(_length);
            var cross = ta.X * tb.Y - ta.Y * tb.X;
            if (Math.Abs(cross) < 1e-15) return Tuple.Create(0.0, 0.0);
            var d = b - a;
            var longTangent = (d.X * tb.Y - d.Y * tb.X) / cross;
            var pi = a + ta * longTangent;
            return Tuple.Create(Math.Abs(longTangent), LinearMath.PlanDistance(pi, b));
        }
    }

    /// <summary>Elements joined end to end; distance runs through them in order.</summary>
    public class LinearComplex : LinearElement
    {
        private readonly LinearElement[] _elements;

        private LinearComplex(LinearElement[] elements) { _elements = elements; }

        public static LinearComplex Create1(LinearElement[] elements, bool reversed, bool closed, double gapTolerance) => new LinearComplex(elements);

        public LinearElement[] GetSubLinearElements() => _elements.ToArray();

        public LinearElement[] GetNestedSubLinearElements() => _elements.SelectMany(e => e is LinearComplex c ? c.GetNestedSubLinearElements() : new[] { e }).ToArray();

        public override double Length => _elements.Sum(e => e.Length);
        internal override DPoint3d PointAt(double distance) => LinearMath.Locate(_elements, distance, (e, s) => e.PointAt(s));
        internal override DVector3d TangentAt(double distance) => LinearMath.Locate(_elements, distance, (e, s) => e.TangentAt(s));
        internal override IEnumerable<double> Samples() => LinearMath.ChainSamples(_elements);

        public override CurveVector GetCurveVector()
        {
            var curves = new CurveVector(CurveVector.BoundaryType.Open);
            foreach (var primitive in _elements.SelectMany(e => e.GetCurveVector())) curves.Add(primitive);
            return curves;
        }
    }

    /// <summary>A 3D element: a plan curve with an elevation at each plan distance.</summary>
    public abstract class ProfiledElement : LinearElement
    {
        internal ProfiledElement(LinearElement planDefinition) { PlanDefinition = planDefinition; }

        public LinearElement PlanDefinition { get; }

        internal abstract double ElevationAt(double distance);

        public override double Length => PlanDefinition.Length;

        internal override DPoint3d PointAt(double distance)
        {
            var plan = PlanDefinition.PointAt(distance);
            return new DPoint3d(plan.X, plan.Y, ElevationAt(distance));
        }

        internal override DVector3d TangentAt(double distance)
        {
            var plan = PlanDefinition.TangentAt(distance);
            double step = Math.Max(Length, 1) * 1e-6, a = Math.Max(0, distance - step), b = Math.Min(Length, distance + step);
            var slope = b > a ? (ElevationAt(b) - ElevationAt(a)) / (b - a) : 0;
            new DVector3d(plan.X, plan.Y, slope).TryNormalize(out var tangent);
            return tangent;
        }

        internal override IEnumerable<double> Samples() => PlanDefinition.Samples();
    }

    public class Line3d : ProfiledElement
    {
        private readonly DPoint3d _start;
        private readonly DPoint3d _end;

        public Line3d(DPoint3d start, DPoint3d end) : base(Line.Create1(new DPoint3d(start.X, start.Y), new DPoint3d(end.X, end.Y)))
        {
            _start = start;
            _end = end;
        }

        internal override double ElevationAt(double distance) => Length > 0 ? _start.Z + (_end.Z - _start.Z) * distance / Length : _start.Z;

        public override CurveVector GetCurveVector() => LinearMath.Open(CurvePrimitive.CreateLine(new DSegment3d(_start, _end)));
    }

    public class LineString3d : ProfiledElement
    {
        private readonly Polyline _line;

        public LineString3d(DPoint3d[] vertices) : base(new LineString(vertices.Select(v => new DPoint3d(v.X, v.Y)).ToArray()))
        {
            _line = new Polyline(vertices);
        }

        public DPoint3d[] Vertices => _line.Vertices.ToArray();

        internal override double ElevationAt(double distance) => _line.PointAt(distance).Z;

        public override CurveVector GetCurveVector() => LinearMath.Open(CurvePrimitive.CreateLineString(_line.Vertices));
    }

    /// <summary>A plan curve with its elevations from a profile (profile X = plan distance).</summary>
    public class CompoundElement : ProfiledElement
    {
        private readonly ProfileElement _profile;

        public CompoundElement(LinearElement planDefinition, ProfileElement profile) : base(planDefinition) { _profile = profile; }

        internal override double ElevationAt(double distance) => _profile.ElevationAt(distance);
    }

    /// <summary>A profile curve in the (distance, elevation) plane: X is the station, Y the elevation.</summary>
    public abstract class ProfileElement : LinearElement
    {
        internal ProfileElement() { }

        /// <summary>Grade dY/dX where the element passes X.</summary>
        public double GetSlopeAtX(double x)
        {
            var tangent = TangentAt(DistanceAtX(x));
            return tangent.Y / tangent.X;
        }

        internal double ElevationAt(double x) => PointAt(DistanceAtX(x)).Y;

        private double DistanceAtX(double x)
        {
            double low = 0, high = Length;
            for (int i = 0; i < 100 && high - low > 1e-12; i++)
            {
                var mid = (low + high) / 2;
                if (PointAt(mid).X < x) low = mid; else high = mid;
            }
            return (low + high) / 2;
        }
    }

    public class ProfileLine : ProfileElement
    {
        private readonly Polyline _line;

        public ProfileLine(DPoint3d start, DPoint3d end) { _line = new Polyline(new[] { start, end }); }

        public override double Length => _line.Length;
        internal override DPoint3d PointAt(double distance) => _line.PointAt(distance);
        internal override DVector3d TangentAt(double distance) => _line.TangentAt(distance);
        public override CurveVector GetCurveVector() => LinearMath.Open(CurvePrimitive.CreateLine(new DSegment3d(_line.Vertices[0], _line.Vertices[1])));
    }

    public class ProfileLineString : ProfileElement
    {
        private readonly Polyline _line;

        public ProfileLineString(DPoint3d[] vertices) { _line = new Polyline(vertices); }

        public int VerticesCount => _line.Vertices.Length;
        public DPoint3d[] GetVertices() => _line.Vertices.ToArray();

        public override double Length => _line.Length;
        internal override DPoint3d PointAt(double distance) => _line.PointAt(distance);
        internal override DVector3d TangentAt(double distance) => _line.TangentAt(distance);
        internal override IEnumerable<double> Samples() => LinearMath.Densify(_line.Samples);
        public override CurveVector GetCurveVector() => LinearMath.Open(CurvePrimitive.CreateLineString(_line.Vertices));
    }

    /// <summary>Vertical curve arc; a positive radius is a crest (turning clockwise), a negative one a sag.</summary>
    public class ProfileCircularArc : ProfileElement
    {
        private readonly Arc _arc;

        public ProfileCircularArc(DPoint3d start, DPoint3d end, double radius, double sweep)
        {
            Radius = radius;
            _arc = new Arc(start, end, radius, Math.Sign(sweep), Math.Abs(sweep) > Math.PI);
        }

        public double Radius { get; }
        public double StartSlope => GetSlopeAtX(StartPoint.Coordinates.X);
        public double EndSlope => GetSlopeAtX(EndPoint.Coordinates.X);

        /// <summary>Where the start and end tangents meet.</summary>
        public DPoint3d VPIPoint
        {
            get
            {
                DPoint3d a = StartPoint.Coordinates, b = EndPoint.Coordinates;
                DVector3d ta = StartPoint.Tangent, tb = EndPoint.Tangent;
                var cross = ta.X * tb.Y - ta.Y * tb.X;
                if (Math.Abs(cross) < 1e-15) return new DPoint3d((a.X + b.X) / 2, (a.Y + b.Y) / 2);
                var d = b - a;
                return a + ta * ((d.X * tb.Y - d.Y * tb.X) / cross);
            }
        }

        public override double Length => _arc.Length;
        internal override DPoint3d PointAt(double distance) => _arc.PointAt(distance);
        internal override DVector3d TangentAt(double distance) => _arc.TangentAt(distance);
        public override CurveVector GetCurveVector() => _arc.ToCurveVector();
    }

    /// <summary>Parabolic vertical curve Y = Y0 + g·u + u²/(2·KValue) with u = X − X0.</summary>
    public class ProfileParabola : ProfileElement
    {
        private readonly DPoint3d _start;
        private readonly double _grade;
        private readonly double _span;
        private readonly double[] _lengths;

        internal ProfileParabola(DPoint3d start, DPoint3d end, double k)
        {
            _start = start;
            KValue = k;
            _span = end.X - start.X;
            _grade = (end.Y - start.Y) / _span - _span / (2 * k);
            _lengths = new double[LinearMath.Samples + 1];
            for (int i = 1; i <= LinearMath.Samples; i++)
                _lengths[i] = _lengths[i - 1] + LinearMath.Integrate(u => Math.Sqrt(1 + Math.Pow(Slope(u), 2)), _span * (i - 1) / LinearMath.Samples, _span * i / LinearMath.Samples, 2);
        }

        public double KValue { get; }

        private double Slope(double u) => _grade + u / KValue;

        private double OffsetAt(double distance)
        {
            var i = 1;
            while (i < LinearMath.Samples && _lengths[i] < distance) i++;
            var part = _lengths[i] - _lengths[i - 1];
            return _span * (i - 1 + (part > 0 ? (distance - _lengths[i - 1]) / part : 0)) / LinearMath.Samples;
        }

        public override double Length => _lengths[LinearMath.Samples];

        internal override DPoint3d PointAt(double distance)
        {
            var u = OffsetAt(distance);
            return new DPoint3d(_start.X + u, _start.Y + _grade * u + u * u / (2 * KValue), _start.Z);
        }

        internal override DVector3d TangentAt(double distance)
        {
            new DVector3d(1, Slope(OffsetAt(distance)), 0).TryNormalize(out var tangent);
            return tangent;
        }
    }

    public static class ProfileParabolaConstructor
    {
        /// <summary>The parabola through both end points whose "radius" (1 / Y'') is k.</summary>
        public static ProfileParabola CreateParabolaByEndPtsAndRadius(DPoint3d start, DPoint3d end, double k) => new ProfileParabola(start, end, k);
    }

    public static class ProfileCircularArcConstructor
    {
        /// <summary>The arc of the radius tangent to both legs that meet at the intersection point.</summary>
        public static ProfileCircularArc CreateCircularArcByTangents(DPoint3d intersection, DVector3d tangentIn, DVector3d tangentOut, double radius)
        {
            tangentIn.TryNormalize(out var unitIn);
            tangentOut.TryNormalize(out var unitOut);
            var deflection = Math.Atan2(unitIn.X * unitOut.Y - unitIn.Y * unitOut.X, unitIn.X * unitOut.X + unitIn.Y * unitOut.Y);
            var tangentLength = Math.Abs(radius) * Math.Tan(Math.Abs(deflection) / 2);
            var start = intersection + unitIn * -tangentLength;
            var end = intersection + unitOut * tangentLength;
            return new ProfileCircularArc(start, end, deflection < 0 ? Math.Abs(radius) : -Math.Abs(radius), deflection);
        }
    }

    public class ProfileComplex : ProfileElement
    {
        private readonly ProfileElement[] _elements;

        public ProfileComplex(ProfileElement[] elements) { _elements = elements; }

        public ProfileElement[] GetSubProfileElements() => _elements.ToArray();

        public override double Length => _elements.Sum(e => e.Length);
        internal override DPoint3d PointAt(double distance) => LinearMath.Locate(_elements, distance, (e, s) => e.PointAt(s));
        internal override DVector3d TangentAt(double distance) => LinearMath.Locate(_elements, distance, (e, s) => e.TangentAt(s));
        internal override IEnumerable<double> Samples() => LinearMath.ChainSamples(_elements);
    }

    internal static class LinearMath
    {
        internal const int Samples = 64;

        internal static double PlanDistance(DPoint3d a, DPoint3d b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        internal static double Integrate(Func<double, double> f, double a, double b, int intervals = 16)
        {
            double[] x = { 0, -0.5384693101056831, 0.5384693101056831, -0.9061798459386640, 0.9061798459386640 };
            double[] w = { 0.5688888888888889, 0.4786286704993665, 0.4786286704993665, 0.2369268850561891, 0.2369268850561891 };
            double h = (b - a) / intervals, sum = 0;
            for (int i = 0; i < intervals; i++)
            {
                var mid = a + (i + 0.5) * h;
                for (int k = 0; k < 5; k++) sum += w[k] * f(mid + 0.5 * h * x[k]);
            }
            return sum * 0.5 * h;
        }

        internal static CurveVector Open(CurvePrimitive primitive)
        {
            var curves = new CurveVector(CurveVector.BoundaryType.Open);
            curves.Add(primitive);
            return curves;
        }

        /// <summary>The break distances with a few points between each pair.</summary>
        internal static IEnumerable<double> Densify(IEnumerable<double> breaks)
        {
            var list = breaks.ToList();
            return list.Zip(list.Skip(1), (a, b) => Enumerable.Range(0, 8).Select(i => a + (b - a) * i / 8)).SelectMany(s => s).Concat(new[] { list.Last() });
        }

        internal static IEnumerable<double> ChainSamples<T>(IEnumerable<T> elements) where T : LinearElement
        {
            var offset = 0.0;
            var result = new List<double>();
            foreach (var element in elements)
            {
                var start = offset;
                result.AddRange(element.Samples().Select(s => start + s));
                offset += element.Length;
            }
            return result;
        }

        internal static TResult Locate<T, TResult>(IList<T> elements, double distance, Func<T, double, TResult> at) where T : LinearElement
        {
            var offset = 0.0;
            for (int i = 0; i < elements.Count - 1; i++)
            {
                if (distance <= offset + elements[i].Length) return at(elements[i], distance - offset);
                offset += elements[i].Length;
            }
            return at(elements[elements.Count - 1], distance - offset);
        }
    }
}
