// Stand-in for the CAD host SDK of part 004: polysegs and their line, arc, spiral and parabola segments (real maths).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Trimble.Vce.Geometry.PolySeg.Segment
{
    /// <summary>
    /// One element of a polyseg. Points are computed at a parameter from 0 (begin) to 1 (end);
    /// stations are plan lengths along the owning polyseg, starting at 0.
    /// </summary>
    public abstract class Segment
    {
        protected Segment(Point3D begin, Point3D end)
        {
            BeginPoint = begin;
            EndPoint = end;
        }

        public Point3D BeginPoint { get; }
        public Point3D EndPoint { get; }
        public double BeginStation { get; internal set; }
        public double EndStation { get; internal set; }
        public virtual Side Side => Side.None;

        public void ComputePoint(double parameter, out Point3D point) => point = PointAt(parameter);

        /// <summary>Unit tangent at the parameter; a NaN Z counts as 0.</summary>
        public void Slope(double parameter, out Vector3D slope)
        {
            var t0 = Math.Max(0, parameter - 1e-6);
            var t1 = Math.Min(1, parameter + 1e-6);
            var d = PointAt(t1) - PointAt(t0);
            var u = new UnitVector3D(d.X, d.Y, d.Z);
            slope = new Vector3D(u.X, u.Y, u.Z);
        }

        internal abstract double PlanLength { get; }
        internal abstract Point3D PointAt(double parameter);
        internal abstract Node.Type NodeType { get; }
        internal Segment Copy() => (Segment)MemberwiseClone();

        /// <summary>Elevation of the point with the given plan X, for profiles (X = station, Y = elevation).</summary>
        internal bool TryProfileHeight(double x, out double height)
        {
            height = double.NaN;
            double lo = 0, hi = 1;
            var ascending = EndPoint.X >= BeginPoint.X;
            if (x < Math.Min(BeginPoint.X, EndPoint.X) - 1e-9 || x > Math.Max(BeginPoint.X, EndPoint.X) + 1e-9) return false;
            for (var i = 0; i < 60; i++)
            {
                var mid = (lo + hi) / 2;
                if (PointAt(mid).X < x == ascending) lo = mid; else hi = mid;
            }
            height = PointAt((lo + hi) / 2).Y;
            return true;
        }

        protected Point3D WithZ(double x, double y, double parameter) =>
            new Point3D(x, y, BeginPoint.Z + parameter * (EndPoint.Z - BeginPoint.Z));
    }

    public class Line : Segment
    {
        public Line(Point3D begin, Point3D end) : base(begin, end) { }
        internal override double PlanLength => Math.Sqrt(Math.Pow(EndPoint.X - BeginPoint.X, 2) + Math.Pow(EndPoint.Y - BeginPoint.Y, 2));
        internal override Point3D PointAt(double parameter) => Point3D.Lerp(BeginPoint, EndPoint, parameter);
        internal override Node.Type NodeType => Node.Type.Line;
    }

    /// <summary>Circular arc; Delta is its sweep in radians.</summary>
    public class Arc : Segment
    {
        private readonly Point3D _center;
        private readonly Side _side;

        /// <summary>Arc from begin to end around the centre, turning to the given side.</summary>
        public Arc(Point3D begin, Point3D center, Point3D end, Side side) : base(begin, end)
        {
            _center = center;
            _side = side == Side.Left ? Side.Left : Side.Right;
            Radius = Point3D.Distance2D(ref begin, ref center);
            Delta = Angles.Sweep(Math.Atan2(begin.Y - center.Y, begin.X - center.X), Math.Atan2(end.Y - center.Y, end.X - center.X), _side == Side.Right);
        }

        /// <summary>Arc from a bulge, the tangent of a quarter of the sweep (positive = left). The flag is not needed here.</summary>
        public Arc(Point3D begin, Point3D end, double bulge, bool largeArc)
            : this(begin, end, 4 * Math.Atan(Math.Abs(bulge)), bulge >= 0 ? Side.Left : Side.Right) { }

        /// <summary>Minor arc of the signed radius between the two points (positive = left).</summary>
        public Arc(Point3D begin, Point3D end, double radius)
            : this(begin, end, 2 * Math.Asin(Math.Min(1, Point3D.Distance2D(ref begin, ref end) / (2 * Math.Abs(radius)))), radius >= 0 ? Side.Left : Side.Right) { }

        private Arc(Point3D begin, Point3D end, double sweep, Side side)
            : this(begin, CenterOf(begin, end, sweep, side), end, side) { }

        public double Radius { get; }
        public double Delta { get; }
        public override Side Side => _side;

        /// <summary>Intersection of the tangents at begin and end; undefined for a half circle or more.</summary>
        public Point3D PointOfIntersection
        {
            get
            {
                if (Delta >= Math.PI - 1e-12) return Point3D.Undefined;
                var heading = Math.Atan2(BeginPoint.Y - _center.Y, BeginPoint.X - _center.X) + (_side == Side.Left ? 1 : -1) * Math.PI / 2;
                var l = Radius * Math.Tan(Delta / 2);
                return new Point3D(BeginPoint.X + l * Math.Cos(heading), BeginPoint.Y + l * Math.Sin(heading), BeginPoint.Z);
            }
        }

        internal override double PlanLength => Radius * Delta;
        internal override Node.Type NodeType => Node.Type.Arc;

        internal override Point3D PointAt(double parameter)
        {
            var a = Math.Atan2(BeginPoint.Y - _center.Y, BeginPoint.X - _center.X) + (_side == Side.Left ? 1 : -1) * parameter * Delta;
            return WithZ(_center.X + Radius * Math.Cos(a), _center.Y + Radius * Math.Sin(a), parameter);
        }

        private static Point3D CenterOf(Point3D begin, Point3D end, double sweep, Side side)
        {
            var chord = Point3D.Distance2D(ref begin, ref end);
            var radius = chord / (2 * Math.Sin(sweep / 2));
            var toCenter = radius * Math.Cos(sweep / 2) * (side == Side.Left ? 1 : -1) / chord;
            return new Point3D((begin.X + end.X) / 2 - (end.Y - begin.Y) * toCenter, (begin.Y + end.Y) / 2 + (end.X - begin.X) * toCenter, begin.Z);
        }
    }

    /// <summary>
    /// Transition curve between two radii (infinite = straight) over its plan length, laid through
    /// the begin point, the tangent intersection and the end point. Curvature runs linearly
    /// (a clothoid) for every sub type.
    /// </summary>
    public class Spiral : Segment
    {
        private readonly double _k1, _k2, _rotation, _scale;
        private readonly Side _side;

        public Spiral(Point3D begin, Point3D pointOfIntersection, Point3D end, double beginRadius, double endRadius, double length, SpiralSubType subType)
            : base(begin, end)
        {
            BeginRadius = beginRadius;
            EndRadius = endRadius;
            Length2D = length;
            SubType = subType;
            var cross = (end.X - begin.X) * (pointOfIntersection.Y - begin.Y) - (end.Y - begin.Y) * (pointOfIntersection.X - begin.X);
            _side = cross < 0 ? Side.Left : Side.Right;
            var sign = _side == Side.Left ? 1 : -1;
            _k1 = double.IsInfinity(beginRadius) || beginRadius == 0 ? 0 : sign / beginRadius;
            _k2 = double.IsInfinity(endRadius) || endRadius == 0 ? 0 : sign / endRadius;
            Clothoid.Local(_k1, _k2, length, length, out var lx, out var ly, out _);
            _rotation = Math.Atan2(end.Y - begin.Y, end.X - begin.X) - Math.Atan2(ly, lx);
            var localChord = Math.Sqrt(lx * lx + ly * ly);
            _scale = localChord > 0 ? Point3D.Distance2D(ref begin, ref end) / localChord : 1;
        }

        public double BeginRadius { get; }
        public double EndRadius { get; }
        public double Length2D { get; }
        public SpiralSubType SubType { get; }
        public override Side Side => _side;

        internal override double PlanLength => Length2D;
        internal override Node.Type NodeType =>
            SubType == SpiralSubType.Bloss ? Node.Type.Bloss : SubType == SpiralSubType.CubicParabola ? Node.Type.CubicParabola : Node.Type.Spiral;

        internal override Point3D PointAt(double parameter)
        {
            Clothoid.Local(_k1, _k2, Length2D, parameter * Length2D, out var x, out var y, out _);
            var c = Math.Cos(_rotation) * _scale;
            var s = Math.Sin(_rotation) * _scale;
            return WithZ(BeginPoint.X + c * x - s * y, BeginPoint.Y + s * x + c * y, parameter);
        }
    }

    /// <summary>Quadratic parabola from begin to end with the tangent intersection as control point.</summary>
    public class Parabola : Segment
    {
        public Parabola(Point3D begin, Point3D controlPoint, Point3D end) : base(begin, end)
        {
            ControlPoint = controlPoint;
        }

        public Point3D ControlPoint { get; }

        public override Side Side =>
            (ControlPoint.X - BeginPoint.X) * (EndPoint.Y - ControlPoint.Y) - (ControlPoint.Y - BeginPoint.Y) * (EndPoint.X - ControlPoint.X) > 0 ? Side.Left : Side.Right;

        internal override double PlanLength
        {
            get
            {
                double length = 0;
                var previous = BeginPoint;
                for (var i = 1; i <= 64; i++)
                {
                    var p = PointAt(i / 64.0);
                    length += Point3D.Distance2D(ref previous, ref p);
                    previous = p;
                }
                return length;
            }
        }

        internal override Node.Type NodeType => Node.Type.Parabola;

        internal override Point3D PointAt(double t)
        {
            double B(double b, double c, double e) => (1 - t) * (1 - t) * b + 2 * t * (1 - t) * c + t * t * e;
            return WithZ(B(BeginPoint.X, ControlPoint.X, EndPoint.X), B(BeginPoint.Y, ControlPoint.Y, EndPoint.Y), t);
        }
    }
}

namespace Trimble.Vce.Geometry.PolySeg
{
    using Seg = Trimble.Vce.Geometry.PolySeg.Segment.Segment;
    using Line = Trimble.Vce.Geometry.PolySeg.Segment.Line;
    using Parabola = Trimble.Vce.Geometry.PolySeg.Segment.Parabola;

    public class Node
    {
        internal Node(Point3D point) { Point = point; }
        public Point3D Point { get; }

        /// <summary>Kinds of elements, used as keys of linearisation tables.</summary>
        public enum Type { Line, Arc, Spiral, Parabola, CubicParabola, Bloss, Chain, CurveByPoints, Ellipse }
    }

    /// <summary>A chain of segments joined end to begin, with plan stations from 0. Coordinates are world coordinates.</summary>
    public class PolySeg
    {
        private readonly List<Point3D> _nodes = new List<Point3D>();
        private readonly List<Seg> _segments = new List<Seg>();

        public void Add(Seg segment)
        {
            if (_nodes.Count == 0) _nodes.Add(segment.BeginPoint);
            segment.BeginStation = _segments.Count == 0 ? 0 : _segments[_segments.Count - 1].EndStation;
            segment.EndStation = segment.BeginStation + segment.PlanLength;
            _segments.Add(segment);
            _nodes.Add(segment.EndPoint);
        }

        /// <summary>Adds the points as nodes joined by lines.</summary>
        public void Add(IEnumerable<Point3D> points)
        {
            foreach (var p in points)
            {
                if (_nodes.Count == 0) _nodes.Add(p);
                else Add(new Line(_nodes[_nodes.Count - 1], p));
            }
        }

        public double Length() => _segments.Count == 0 ? 0 : _segments[_segments.Count - 1].EndStation;
        public Point3D[] ToPoint3DArray() => _nodes.ToArray();
        public int NumberOfNodes => _nodes.Count;
        public Node FirstNode => _nodes.Count == 0 ? null : new Node(_nodes[0]);
        public Seg FirstSegment => _segments.FirstOrDefault();
        public Seg LastSegment => _segments.LastOrDefault();
        internal IReadOnlyList<Seg> Segments => _segments;

        public Seg Next(Seg segment)
        {
            var i = _segments.IndexOf(segment);
            return i >= 0 && i + 1 < _segments.Count ? _segments[i + 1] : null;
        }

        public Seg Previous(Seg segment)
        {
            var i = _segments.IndexOf(segment);
            return i > 0 ? _segments[i - 1] : null;
        }

        public void ComputeStationing()
        {
            double station = 0;
            foreach (var s in _segments)
            {
                s.BeginStation = station;
                station = s.EndStation = station + s.PlanLength;
            }
        }

        /// <summary>This stand-in keeps polysegs in world coordinates, so the point is left as it is.</summary>
        public void ConvertToWCS(ref Point3D point) { }

        public bool FindPointFromStation(double station, out Point3D point)
        {
            point = Point3D.Undefined;
            foreach (var s in _segments)
            {
                if (station < s.BeginStation - 1e-9 || station > s.EndStation + 1e-9) continue;
                var length = s.EndStation - s.BeginStation;
                point = s.PointAt(length > 0 ? Math.Max(0, Math.Min(1, (station - s.BeginStation) / length)) : 0);
                return true;
            }
            return false;
        }

        /// <summary>Lines through each curve split into the number of chords the table gives for its node type (16 if absent).</summary>
        public PolySeg Linearize(Hashtable chordsPerElementType)
        {
            var result = new PolySeg();
            result.Add(Sample(s => s is Line ? 1 : chordsPerElementType.ContainsKey(s.NodeType) ? Math.Max(1, Convert.ToInt32(chordsPerElementType[s.NodeType])) : 16)
                .Select(p => p.Point));
            return result;
        }

        /// <summary>
        /// 3D lines along this plan polyseg: curves of both the plan and the profile (X = station,
        /// Y = elevation) are split until no chord is further than the chord tolerance from the curve
        /// (at most the given number of chords per element); elevations come from the profile, where
        /// the plan start lies at the given station. The profile's nodes are added as points when
        /// asked. This stand-in samples by chord tolerance only; normal epsilon and tolerance factor
        /// are not used.
        /// </summary>
        public PolySeg Linearize(double chordTolerance, double normalEpsilon, int chordToleranceFactor, int greatestNumberOfPoints,
            PolySeg profile, bool addProfileNodes, int startStation)
        {
            var most = Math.Max(1, greatestNumberOfPoints);
            var samples = Sample(s => ChordsFor(s, chordTolerance, most));
            var hasProfile = profile != null && profile._segments.Count > 0;
            if (hasProfile)
            {
                var stations = new List<double>();
                foreach (var s in profile._segments.Where(s => !(s is Line)))
                {
                    var n = ChordsFor(s, chordTolerance, most);
                    for (var i = 1; i < n; i++) stations.Add(s.PointAt((double)i / n).X);
                }
                if (addProfileNodes) stations.AddRange(profile._nodes.Select(n => n.X));
                foreach (var station in stations.Select(x => x - startStation))
                {
                    if (station > 0 && station < Length() && samples.All(x => Math.Abs(x.Station - station) > 1e-9) && FindPointFromStation(station, out var p)) samples.Add((station, p));
                }
                samples = samples.OrderBy(x => x.Station).ToList();
            }
            var result = new PolySeg();
            result.Add(samples.Select(x => hasProfile ? new Point3D(x.Point.X, x.Point.Y, profile.HeightAt(startStation + x.Station)) : x.Point));
            return result;
        }

        internal double HeightAt(double station)
        {
            foreach (var s in _segments)
            {
                if (s.TryProfileHeight(station, out var h)) return h;
            }
            return double.NaN;
        }

        private List<(double Station, Point3D Point)> Sample(Func<Seg, int> chords)
        {
            var list = new List<(double, Point3D)>();
            if (_segments.Count == 0)
            {
                list.AddRange(_nodes.Select(n => (0.0, n)));
                return list;
            }
            list.Add((0.0, _nodes[0]));
            foreach (var s in _segments)
            {
                var n = chords(s);
                for (var i = 1; i <= n; i++)
                {
                    list.Add((s.BeginStation + (s.EndStation - s.BeginStation) * i / n, i == n ? s.EndPoint : s.PointAt((double)i / n)));
                }
            }
            return list;
        }

        private static int ChordsFor(Seg s, double tolerance, int most)
        {
            if (s is Line) return 1;
            var n = 1;
            while (n < most && Deviation(s, n) > tolerance) n *= 2;
            return Math.Min(n, most);
        }

        private static double Deviation(Seg s, int chords)
        {
            double worst = 0;
            for (var i = 0; i < chords; i++)
            {
                var a = s.PointAt((double)i / chords);
                var b = s.PointAt((i + 1.0) / chords);
                var m = s.PointAt((i + 0.5) / chords);
                var c = new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2);
                worst = Math.Max(worst, Point3D.Distance2D(ref m, ref c));
            }
            return worst;
        }
    }

    public static class PolysegHelpers
    {
        public static bool ContainsParabola(PolySeg polySeg) => polySeg.Segments.Any(s => s is Parabola);
    }

    /// <summary>Profiles (X = station, Y = elevation) built from tangent intersection points and the radius at each.</summary>
    public static class AlignmentPolysegHelpers
    {
        /// <summary>Tangents through the points with a circular arc of the given radius at each inner point (0 = none).</summary>
        public static PolySeg CreateVerticalArcsPoly(List<Point3D> pointsOfIntersection, List<double> radii) => Create(pointsOfIntersection, radii, false);

        /// <summary>Tangents through the points with a parabola of length R·|g2 - g1| at each inner point (0 = none).</summary>
        public static PolySeg CreateVerticalParabolasPoly(List<Point3D> pointsOfIntersection, List<double> radii) => Create(pointsOfIntersection, radii, true);

        private static PolySeg Create(List<Point3D> pis, List<double> radii, bool parabolas)
        {
            var poly = new PolySeg();
            if (pis.Count == 0) return poly;
            var from = pis[0];
            for (var i = 1; i < pis.Count - 1; i++)
            {
                var pi = pis[i];
                var radius = Math.Abs(i < radii.Count ? radii[i] : 0);
                var inAngle = Math.Atan2(pi.Y - pis[i - 1].Y, pi.X - pis[i - 1].X);
                var outAngle = Math.Atan2(pis[i + 1].Y - pi.Y, pis[i + 1].X - pi.X);
                var turn = Vector3D.HzAngleBetween(new Vector3D(Math.Cos(inAngle), Math.Sin(inAngle), 0), new Vector3D(Math.Cos(outAngle), Math.Sin(outAngle), 0));
                if (radius == 0 || Math.Abs(turn) < 1e-12)
                {
                    // No curve here: the tangents meet at the point itself.
                    if (Point3D.Distance2D(ref from, ref pi) > 1e-9) poly.Add(new Line(from, pi));
                    from = pi;
                    continue;
                }
                Point3D begin, end;
                if (parabolas)
                {
                    var half = radius * Math.Abs(Math.Tan(outAngle) - Math.Tan(inAngle)) / 2;
                    begin = new Point3D(pi.X - half, pi.Y - half * Math.Tan(inAngle));
                    end = new Point3D(pi.X + half, pi.Y + half * Math.Tan(outAngle));
                }
                else
                {
                    var tangent = radius * Math.Tan(Math.Abs(turn) / 2);
                    begin = new Point3D(pi.X - tangent * Math.Cos(inAngle), pi.Y - tangent * Math.Sin(inAngle));
                    end = new Point3D(pi.X + tangent * Math.Cos(outAngle), pi.Y + tangent * Math.Sin(outAngle));
                }
                if (Point3D.Distance2D(ref from, ref begin) > 1e-9) poly.Add(new Line(from, begin));
                if (parabolas)
                {
                    poly.Add(new Parabola(begin, pi, end));
                }
                else
                {
                    var side = turn > 0 ? Side.Left : Side.Right;
                    var sign = turn > 0 ? 1 : -1;
                    var center = new Point3D(begin.X - sign * radius * Math.Sin(inAngle), begin.Y + sign * radius * Math.Cos(inAngle));
                    poly.Add(new Trimble.Vce.Geometry.PolySeg.Segment.Arc(begin, center, end, side));
                }
                from = end;
            }
            var last = pis[pis.Count - 1];
            if (pis.Count > 1 && Point3D.Distance2D(ref from, ref last) > 1e-9) poly.Add(new Line(from, last));
            return poly;
        }
    }
}

namespace Trimble.Vce.Geometry.Region
{
    using Trimble.Vce.Geometry.PolySeg;

    /// <summary>Holds the outlines it is given.</summary>
    public class RegionBuilder
    {
        public RegionBuilder(params PolySeg[] outlines) { GetOriginalPolysegs = outlines.ToList(); }
        public IList<PolySeg> GetOriginalPolysegs { get; }
    }
}
