// Stand-in for the CAD host SDK of part 004: alignments, CAD objects, points, surfaces, corridors and utilities that hold what they are given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data.Construction.Materials;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.FeatureDefinitions;
using Trimble.Vce.Interfaces.Point;
using Trimble.Vce.Interfaces.SnapIn;

namespace Trimble.Vce.Alignment
{
    using Trimble.Vce.Alignment.Parameters;

    public abstract class AlignmentBase : ViewEntity { }

    public class HorizontalAlignment : AlignmentBase, IHorizontalPolyseg
    {
        private readonly PolySeg _polySeg;
        public HorizontalAlignment(PolySeg polySeg) { _polySeg = polySeg; }
        public PolySeg ComputePolySeg() => _polySeg;
        /// <summary>Station at the start of the alignment.</summary>
        public double ReferenceStation { get; set; }
        public StationEquationTable StationTable { get; set; } = new StationEquationTable(0);
    }

    /// <summary>A profile: X is the station, Y the elevation.</summary>
    public class VerticalAlignment : AlignmentBase
    {
        public VerticalAlignment(PolySeg profile) { Profile = profile; }
        public PolySeg Profile { get; }
    }

    /// <summary>An alignment as shown in plan and profile; its name is the horizontal alignment's.</summary>
    public class ProfileView : ViewEntity, IHorizontalPolyseg, IVerticalPolyseg, IName
    {
        private readonly VerticalAlignment _vertical;

        public ProfileView(PolySeg horizontal, PolySeg profile)
        {
            HorizontalAlignment = new HorizontalAlignment(horizontal);
            _vertical = profile == null ? null : new VerticalAlignment(profile);
        }

        public HorizontalAlignment HorizontalAlignment { get; }
        public new string Name { get => HorizontalAlignment.Name; set => HorizontalAlignment.Name = value; }
        string IName.Name => Name;
        public double ReferenceStation => HorizontalAlignment.ReferenceStation;
        public double StartStation => HorizontalAlignment.ReferenceStation;
        public VerticalAlignment FindVertical() => _vertical;
        public PolySeg ComputePolySeg() => HorizontalAlignment.ComputePolySeg();
        public PolySeg ComputeVerticalPolySeg() => _vertical?.Profile;
    }

    public static class PostProcessLinestrings
    {
        /// <summary>A copy of the polyseg without its segments of (nearly) zero plan length.</summary>
        public static PolySeg FilterZeroLengthElements(PolySeg polySeg)
        {
            var result = new PolySeg();
            for (var s = polySeg.FirstSegment; s != null; s = polySeg.Next(s))
            {
                if (s.EndStation - s.BeginStation > 1e-9) result.Add(s.Copy());
            }
            return result;
        }
    }
}

namespace Trimble.Vce.Alignment.Linestring
{
    using Trimble.Vce.Core.Features;

    /// <summary>A line with a plan polyseg and an optional profile (X = station from 0, Y = elevation).</summary>
    public class Linestring : AlignmentBase, IHorizontalPolyseg, IVerticalPolyseg, ILineFeatureHost
    {
        private readonly PolySeg _horizontal;
        private readonly PolySeg _profile;
        private IFeature _feature;

        public Linestring(PolySeg horizontal, PolySeg profile)
        {
            _horizontal = horizontal;
            _profile = profile;
        }

        public int VerticalElementCount => _profile?.Segments.Count ?? 0;
        public PolySeg ComputePolySeg() => _horizontal;
        public PolySeg ComputeVerticalPolySeg() => _profile;
        public bool IsHosting => _feature != null;
        public IFeature Provide() => _feature;
        public IFeature CreateAndHost(ILineFeatureDefinition definition, ILineDefinition lineDefinition) => _feature = HostedFeature.Create(this, definition);
    }
}

namespace Trimble.Vce.Alignment.Parameters
{
    public class StationEquation
    {
        public double Back { get; set; }
        public double Ahead { get; set; }
    }

    /// <summary>A station value in the zone that starts after equation Zone-1 (zone 0 before the first equation).</summary>
    public class Station
    {
        public Station(double value, int zone)
        {
            Value = value;
            Zone = zone;
        }

        public double Value { get; }
        public int Zone { get; }
    }

    /// <summary>Station equations along an alignment whose start has the reference station; stations increase.</summary>
    public class StationEquationTable : IEnumerable<StationEquation>
    {
        private readonly List<StationEquation> _equations = new List<StationEquation>();

        public StationEquationTable(double referenceStation) { ReferenceStation = referenceStation; }

        public double ReferenceStation { get; }
        public int Count => _equations.Count;
        public object this[int index] => _equations[index];
        public void AppendStationEquation(double back, double ahead) => _equations.Add(new StationEquation { Back = back, Ahead = ahead });

        /// <summary>Distance from the alignment start to equation i.</summary>
        public double DistanceToEquation(int index) => ZoneStartDistance(index) + _equations[index].Back - ZoneStartStation(index);

        public double StationToDistance(Station station) => ZoneStartDistance(station.Zone) + station.Value - ZoneStartStation(station.Zone);

        private double ZoneStartStation(int zone) => zone == 0 ? ReferenceStation : _equations[zone - 1].Ahead;
        private double ZoneStartDistance(int zone) => zone == 0 ? 0 : DistanceToEquation(zone - 1);

        public IEnumerator<StationEquation> GetEnumerator() => _equations.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Trimble.Vce.Alignment.RoadIntersection
{
    public class RoadIntersectionUpmostContainer : EntityContainerBase
    {
        private RoadIntersectionUpmostContainer(Project project) : base(project) { }
        public static RoadIntersectionUpmostContainer ProvideObject(IProject project) =>
            ((Project)project).Provide(() => new RoadIntersectionUpmostContainer((Project)project));
        internal IEnumerable<T> All<T>() => Members<T>();
    }
}

namespace Trimble.Vce.Quadri
{
    using Trimble.Vce.Alignment.RoadIntersection;

    /// <summary>Ties a project entity to the model-server feature (and task) it came from.</summary>
    public class QuadriInfo : Entity
    {
        public string FeatureGuid { get; set; }
        public string QuadriVariable1 { get; set; }
        public string QuadriVariable2 { get; set; }
        public uint EntitySerialNumber { get; set; }
        public Guid TaskGuid { get; set; }

        public static IEnumerable<QuadriInfo> GetQuadriInfos(Project project) =>
            RoadIntersectionUpmostContainer.ProvideObject(project).All<QuadriInfo>().ToList();
    }
}

namespace Trimble.Vce.ForeignCad
{
    public class PolyLine : PolySegEntity
    {
        public PolyLine(PolySeg polySeg) : base(polySeg) { }
    }

    public class Poly3D : PolySegEntity
    {
        public Poly3D(PolySeg polySeg) : base(polySeg) { }
    }

    public class Arc : PolySegEntity
    {
        public Arc(Trimble.Vce.Geometry.PolySeg.Segment.Arc arc) : base(new PolySeg()) { PolySeg.Add(arc); }
    }

    public class Circle : ViewEntity
    {
        public Circle(Point3D centerPoint, double radius)
        {
            CenterPoint = centerPoint;
            Radius = radius;
        }

        public Point3D CenterPoint { get; }
        public double Radius { get; }
        public Vector3D Normal { get; set; } = new Vector3D(0, 0, 1);
    }

    public class BlockReference : ViewEntity, IPointLocation
    {
        public Point3D Position { get; set; }
    }
}

namespace Trimble.Vce.Coordinates
{
    using Trimble.Vce.Core.Features;

    /// <summary>A coordinate point; its position is the last one added.</summary>
    public class Point : ViewEntity, IPointLocation, IPointFeatureHost
    {
        private readonly List<Point3D> _positions = new List<Point3D>();
        private IFeature _feature;

        public static Point CreatePoint(IProject project, string name) => ((Project)project).Add(new Point { Name = name });

        public string PointID { get; set; }
        public string FeatureCode { get; set; }
        public Point3D Position => _positions.Count == 0 ? Point3D.Undefined : _positions[_positions.Count - 1];
        public void AddPosition(Point3D position) => _positions.Add(position);
        public bool IsHosting => _feature != null;
        public IFeature Provide() => _feature;
        public IFeature CreateAndHost(IPointFeatureDefinition definition) => _feature = HostedFeature.Create(this, definition);
    }
}

namespace Trimble.Vce.Data.Construction
{
    public class Breakline : PolySegEntity
    {
        public Breakline(PolySeg polySeg) : base(polySeg) { }
    }

    public class Boundary : PolySegEntity
    {
        public Boundary(PolySeg polySeg) : base(polySeg) { }
    }
}

namespace Trimble.Vce.Gem
{
    public enum SurfaceClassification
    {
        Unclassified,
        AsBuilt,
        Depression,
        DesignedTerrain,
        Difference,
        ExistingStrata,
        MassEarthworkFinished,
        MassEarthworkPrepped,
        OriginalTerrain,
        StockPile,
        WorkInProgress
    }

    /// <summary>
    /// A triangulated surface: vertices, triangles of three vertex indices and a material index
    /// per triangle (0 = none, otherwise 1-based into the material serial numbers).
    /// </summary>
    public class Model3D : ViewEntity
    {
        private readonly List<Point3D> _vertices = new List<Point3D>();
        private readonly List<(int A, int B, int C, int Material)> _triangles = new List<(int, int, int, int)>();
        private readonly List<uint> _materials = new List<uint>();
        private Queue<(uint Material, bool Outer, Point3D[] Points)> _pendingBoundaries;

        public object Gem => _triangles;
        public SurfaceClassification Classification { get; set; }
        public double ContourLineTolerance { get; set; }
        /// <summary>Serial numbers of the breaklines and boundaries the surface is built with.</summary>
        public List<uint> Breaklines { get; } = new List<uint>();
        public List<uint> Boundaries { get; } = new List<uint>();

        public int AddVertex(Point3D point)
        {
            _vertices.Add(point);
            return _vertices.Count - 1;
        }

        public int AddMaterial(uint materialSerialNumber)
        {
            _materials.Add(materialSerialNumber);
            return _materials.Count;
        }

        public int AddTriangle(int a, int b, int c, int materialIndex = 0)
        {
            _triangles.Add((a, b, c, materialIndex));
            return _triangles.Count - 1;
        }

        public int NumberOfVertices => _vertices.Count;
        public int NumberOfTriangles => _triangles.Count;
        public bool IsVertexPresent(int index) => index >= 0 && index < _vertices.Count;
        public bool IsTrianglePresent(int index) => index >= 0 && index < _triangles.Count;
        public Point3D GetVertexPoint(int index) => _vertices[index];
        public int GetTriangleMaterial(int index) => _triangles[index].Material;
        public bool IsTriangleMaterialPresent(int index) => _triangles[index].Material > 0;
        public uint MaterialFromIndex(int materialIndex) => materialIndex > 0 && materialIndex <= _materials.Count ? _materials[materialIndex - 1] : 0;

        public void GetTriangleVertex(int triangle, int corner, out int vertexIndex, out Point3D point)
        {
            var t = _triangles[triangle];
            vertexIndex = corner == 0 ? t.A : corner == 1 ? t.B : t.C;
            point = _vertices[vertexIndex];
        }

        /// <summary>Vertex indices of the outer boundary of all triangles, in order.</summary>
        public int[] GetBoundaryAsPointIndex() =>
            BoundaryLoops(0).Where(l => l.Outer).Select(l => l.Loop).OrderByDescending(l => l.Count).FirstOrDefault()?.ToArray() ?? new int[0];

        /// <summary>
        /// Gives one boundary loop per call of the triangles with the material serial number (0 = all):
        /// its vertices and whether it is an outer contour, outer contours first. A call with a null
        /// array starts over; false when all loops have been given.
        /// </summary>
        public bool GetMaterialBoundary(uint materialSerialNumber, bool returnVertices, bool useIndices, bool includeExplicitBoundary,
            out uint materialOut, out bool isOuterContour, ref Point3D[] vertices)
        {
            if (vertices == null || _pendingBoundaries == null)
            {
                _pendingBoundaries = new Queue<(uint, bool, Point3D[])>(BoundaryLoops(materialSerialNumber).OrderBy(l => !l.Outer)
                    .Select(l => (materialSerialNumber, l.Outer, l.Loop.Select(i => _vertices[i]).ToArray())));
            }
            materialOut = 0;
            isOuterContour = false;
            if (_pendingBoundaries.Count == 0)
            {
                _pendingBoundaries = null;
                return false;
            }
            var next = _pendingBoundaries.Dequeue();
            materialOut = next.Material;
            isOuterContour = next.Outer;
            if (returnVertices) vertices = next.Points;
            return true;
        }

        private List<(List<int> Loop, bool Outer)> BoundaryLoops(uint materialSerialNumber)
        {
            var edges = new Dictionary<(int, int), int>();
            foreach (var t in _triangles.Where(t => materialSerialNumber == 0 || MaterialFromIndex(t.Material) == materialSerialNumber))
            {
                foreach (var (a, b) in new[] { (t.A, t.B), (t.B, t.C), (t.C, t.A) })
                {
                    var key = a < b ? (a, b) : (b, a);
                    edges[key] = edges.TryGetValue(key, out var n) ? n + 1 : 1;
                }
            }
            var adjacent = new Dictionary<int, List<int>>();
            void Link(int a, int b) => (adjacent.TryGetValue(a, out var l) ? l : adjacent[a] = new List<int>()).Add(b);
            void Unlink(int a, int b)
            {
                adjacent[a].Remove(b);
                if (adjacent[a].Count == 0) adjacent.Remove(a);
            }
            foreach (var (a, b) in edges.Where(e => e.Value == 1).Select(e => e.Key))
            {
                Link(a, b);
                Link(b, a);
            }
            var loops = new List<List<int>>();
            while (adjacent.Count > 0)
            {
                var start = adjacent.Keys.First();
                var loop = new List<int>();
                var current = start;
                do
                {
                    loop.Add(current);
                    var to = adjacent[current][0];
                    Unlink(current, to);
                    Unlink(to, current);
                    current = to;
                } while (current != start && adjacent.ContainsKey(current));
                loops.Add(loop);
            }
            return loops.Select(l => (l, !loops.Any(o => o != l && Contains(o, _vertices[l[0]])))).ToList();
        }

        private bool Contains(List<int> loop, Point3D p)
        {
            var inside = false;
            for (int i = 0, j = loop.Count - 1; i < loop.Count; j = i++)
            {
                var a = _vertices[loop[i]];
                var b = _vertices[loop[j]];
                if (a.Y > p.Y != b.Y > p.Y && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }
    }
}

namespace Trimble.Vce.Corridor
{
    using Trimble.Vce.Gem;

    public class Corridor : ViewEntity
    {
        public uint AlignmentSerialNumber { get; set; }
        public List<(string Name, double Station)> Templates { get; } = new List<(string, double)>();
        public List<uint> ReferenceSurfaces { get; } = new List<uint>();
        public List<uint> ReferenceLines { get; } = new List<uint>();
        public void AddTemplate(string name, double station) => Templates.Add((name, station));
    }

    public class CorridorSurface : Model3D
    {
        public uint ActiveLevelId { get; set; }
    }

    public class SubgradeSurface : Model3D
    {
        public uint MaterialSerialNumber { get; set; }
    }

    public static class CorridorSurfaceHelper
    {
        /// <summary>Adds the (still empty) surface of the corridor to the project.</summary>
        public static CorridorSurface CreateCorridorSurface(Project project, Corridor corridor) =>
            project.Add(new CorridorSurface { Name = corridor.Name, Layer = corridor.Layer, Color = corridor.Color });
    }

    public class Level : Entity, IName
    {
        public string Name { get; set; }
    }

    public class LevelContainer : EntityContainerBase, IEnumerable<Level>
    {
        private LevelContainer(Project project) : base(project) { }
        public static LevelContainer ProvideLevelContainer(Project project) => project.Provide(() => new LevelContainer(project));
        IEnumerator<Level> IEnumerable<Level>.GetEnumerator() => Members<Level>().GetEnumerator();
    }
}

namespace Trimble.Vce.Utility
{
    public enum UtilityNetworkType { Gravity, Pressure }
    public enum UtilityElevationType { Invert, Centerline, Top }
    public enum UtilityEndType { Node, Open }

    public class UtilityNetwork
    {
        public string Name { get; set; }
        public List<UtilityRun> Runs { get; } = new List<UtilityRun>();
        public List<UtilityRun> FindRunFromNode(UtilityNode node) => Runs.Where(r => r.Nodes.Contains(node)).ToList();
    }

    /// <summary>A run of a network: its nodes and the plan path they lie on.</summary>
    public class UtilityRun
    {
        public string Name { get; set; }
        public List<UtilityNode> Nodes { get; } = new List<UtilityNode>();
        public PolySeg Path { get; set; }

        /// <summary>Plan distance along the path to the point nearest to the given one (kept within the path when asked).</summary>
        public double Station(Point3D point, bool withinRun)
        {
            var samples = Path.Linearize(new Hashtable()).ToPoint3DArray();
            double best = double.MaxValue, station = double.NaN, along = 0;
            for (var i = 0; i + 1 < samples.Length; i++)
            {
                var a = samples[i];
                var b = samples[i + 1];
                var length = Point3D.Distance2D(ref a, ref b);
                var t = length == 0 ? 0 : ((point.X - a.X) * (b.X - a.X) + (point.Y - a.Y) * (b.Y - a.Y)) / (length * length);
                if (withinRun || (i > 0 && i + 2 < samples.Length)) t = Math.Max(0, Math.Min(1, t));
                else if (i > 0) t = Math.Max(0, t);
                else if (i + 2 < samples.Length) t = Math.Min(1, t);
                var foot = new Point3D(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y));
                var d = Point3D.Distance2D(ref foot, ref point);
                if (d < best)
                {
                    best = d;
                    station = along + t * length;
                }
                along += length;
            }
            return station;
        }
    }

    public class UtilityLine : ViewEntity
    {
        private readonly PolySeg _horizontal;
        private readonly PolySeg _profile;

        /// <summary>A pipe with its plan path and profile (X = station from 0, Y = elevation).</summary>
        public UtilityLine(PolySeg horizontal, PolySeg profile)
        {
            _horizontal = horizontal;
            _profile = profile;
        }

        public PolySeg ComputePolySeg() => _horizontal;
        public PolySeg ComputeVerticalPolySeg() => _profile;
        public UtilityNetwork UtilityNetwork { get; set; }
        public UtilityRun UtilityRun { get; set; }
        public string Description { get; set; }
        public bool Existing { get; set; }
        public SiteImprovement SiteImprovement { get; set; }
        public UtilityNetworkType NetworkType => SiteImprovement?.NetworkType ?? default;
        public UtilityNode StartNode { get; set; }
        public uint StartNodeSerialNo => StartNode?.SerialNumber ?? 0;
        public UtilityElevationType StartElevationType { get; set; }
        public double StartElevation { get; set; }
        public UtilityEndType StartEndType { get; set; }
        public double StartOffset { get; set; }
        public UtilityNode EndNode { get; set; }
        public uint EndNodeSerialNo => EndNode?.SerialNumber ?? 0;
        public UtilityElevationType EndElevationType { get; set; }
        public double EndElevation { get; set; }
        public UtilityEndType EndEndType { get; set; }
        public double EndOffset { get; set; }
    }

    /// <summary>A manhole, fitting, junction box or headwall at a point; Point0 is the same point as Position.</summary>
    public class UtilityNode : ViewEntity
    {
        public Point3D Position { get; set; }
        public Point3D Point0 => Position;
        public double FloorElevation { get; set; }
        public double RimElevation { get; set; }
        /// <summary>Radians.</summary>
        public double Orientation { get; set; }
        public string Description { get; set; }
        public bool Existing { get; set; }
        public SiteImprovement SiteImprovement { get; set; }
        public UtilityNetwork UtilityNetwork { get; set; }
    }
}

namespace Trimble.Vce.Data.Construction.Materials
{
    using Trimble.Vce.Geometry.Region;
    using Trimble.Vce.Utility;

    /// <summary>What a utility line or node is built as.</summary>
    public abstract class SiteImprovement
    {
        public string Name { get; set; }
        public UtilityNetworkType NetworkType { get; set; }
        public string Class { get; set; }
        public Color Color { get; set; }
        public double Cost { get; set; }
    }

    public class CircularPipeSiteI : SiteImprovement
    {
        public double Diameter { get; set; }
        public double Thickness { get; set; }
        public string Material { get; set; }
        public double WeightPerUnit { get; set; }
        public double UnitLength { get; set; }
    }

    public class RectangularShape : SiteImprovement
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Thickness { get; set; }
        public string Material { get; set; }
        public double WeightPerUnit { get; set; }
        public double UnitLength { get; set; }
    }

    public class UserDefinedUtilityShape : SiteImprovement
    {
        public double Height { get; set; }
        public double Thickness { get; set; }
        public RegionBuilder Shape { get; set; }
        public RegionBuilder GetShape() => Shape;
    }

    public class ManholeSiteI : SiteImprovement
    {
        public double Diameter { get; set; }
        public double Thickness { get; set; }
    }

    public class JunctionBox : SiteImprovement
    {
        public double Width { get; set; }
        public double Length { get; set; }
        public double Thickness { get; set; }
    }

    public class PressureFitting : SiteImprovement
    {
        public double Width { get; set; }
        public List<double> Diameter { get; } = new List<double>();
        public double BlockScale3D { get; set; } = 1;
        /// <summary>Serial number of the block (a block view) drawn for the fitting.</summary>
        public uint Block3D { get; set; }
    }

    public class HeadwallSiteI : SiteImprovement
    {
        public double Width { get; set; }
        public double BlockScale3D { get; set; } = 1;
        public uint Block3D { get; set; }
    }
}
