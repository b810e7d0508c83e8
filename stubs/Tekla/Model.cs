// Stand-in for the structural CAD host SDK: the open model and the model objects it holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using SolidFace = Tekla.Structures.Solid.Face;
using SolidLoop = Tekla.Structures.Solid.Loop;

namespace Tekla.Structures.Model
{
    /// <summary>What one open model holds: its objects, its catalog and the view's selection.</summary>
    internal class OpenModel
    {
        internal string Path;
        internal readonly List<ModelObject> Objects = new List<ModelObject>();
        internal readonly List<ShapeItem> Shapes = new List<ShapeItem>();
        internal readonly List<UserPropertyItem> UserPropertyItems = new List<UserPropertyItem>();
        internal readonly List<ModelObject> Selection = new List<ModelObject>();
    }

    /// <summary>
    /// The model open in the host. The stand-in's open model is the folder named by the
    /// environment variable STRUCTURAL_MODEL_DIR; with it unset no model is open. Objects live in
    /// memory, one store per model folder, for as long as the process runs.
    /// </summary>
    public class Model
    {
        private static readonly Dictionary<string, OpenModel> models = new Dictionary<string, OpenModel>();

        internal static OpenModel Open
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("STRUCTURAL_MODEL_DIR");
                if (string.IsNullOrEmpty(path)) return null;
                lock (models)
                {
                    if (!models.TryGetValue(path, out OpenModel model))
                        models[path] = model = new OpenModel { Path = path };
                    return model;
                }
            }
        }

        public bool GetConnectionStatus() => Open != null;

        public bool CommitChanges() => CommitChanges("");

        public bool CommitChanges(string message) => Open != null;

        public ModelInfo GetInfo() => new ModelInfo { ModelPath = Open?.Path ?? "" };

        public ModelObjectSelector GetModelObjectSelector() => new ModelObjectSelector();
    }

    public class ModelInfo
    {
        public string ModelPath { get; set; }
    }

    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetAllObjectsWithType(ModelObject.ModelObjectEnum type)
        {
            IEnumerable<ModelObject> all = Model.Open?.Objects ?? new List<ModelObject>();
            return new ModelObjectEnumerator(type == ModelObject.ModelObjectEnum.BREP ? all.OfType<Brep>() : Enumerable.Empty<ModelObject>());
        }
    }

    /// <summary>A cursor over a snapshot of model objects; Current is null off the list.</summary>
    public class ModelObjectEnumerator : IEnumerator, IEnumerable
    {
        private readonly List<ModelObject> items;
        private int index = -1;

        internal ModelObjectEnumerator(IEnumerable<ModelObject> objects)
        {
            items = objects.ToList();
        }

        /// <summary>The stand-in's model has no instance/assembly split, so this changes nothing.</summary>
        public bool SelectInstances { get; set; } = true;

        public ModelObject Current => index >= 0 && index < items.Count ? items[index] : null;
        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            if (index < items.Count) index++;
            return index < items.Count;
        }

        public void Reset() => index = -1;

        public int GetSize() => items.Count;

        public IEnumerator GetEnumerator() => this;
    }

    public abstract class ModelObject
    {
        public enum ModelObjectEnum
        {
            BREP
        }

        private readonly Dictionary<string, object> userProperties = new Dictionary<string, object>();
        private readonly Dictionary<string, string> dynamicStrings = new Dictionary<string, string>();

        public Identifier Identifier { get; set; } = new Identifier();

        /// <summary>Stand-in data: the objects a component or a rebar set is made of.</summary>
        public List<ModelObject> Children { get; } = new List<ModelObject>();

        /// <summary>Stand-in data: report property values the host would compute for this object.</summary>
        public Dictionary<string, object> ReportProperties { get; } = new Dictionary<string, object>();

        /// <summary>Adds the object to the open model and gives it a GUID; false when no model is open or it is already in.</summary>
        public virtual bool Insert()
        {
            OpenModel model = Model.Open;
            if (model == null || model.Objects.Contains(this)) return false;
            Identifier.GUID = Guid.NewGuid();
            model.Objects.Add(this);
            return true;
        }

        public virtual bool Modify() => Model.Open?.Objects.Contains(this) == true;

        public bool Delete() => Model.Open?.Objects.Remove(this) == true;

        public ModelObjectEnumerator GetChildren() => new ModelObjectEnumerator(Children);

        public bool SetUserProperty(string name, string value) => SetProperty(name, value);
        public bool SetUserProperty(string name, double value) => SetProperty(name, value);
        public bool SetUserProperty(string name, int value) => SetProperty(name, value);

        private bool SetProperty(string name, object value)
        {
            userProperties[name] = value;
            return true;
        }

        public bool GetUserProperty(string name, ref string value)
        {
            if (!(userProperties.TryGetValue(name, out object stored) && stored is string text)) return false;
            value = text;
            return true;
        }

        public bool GetStringUserProperties(ref Hashtable values) => CollectUserProperties<string>(values);
        public bool GetDoubleUserProperties(ref Hashtable values) => CollectUserProperties<double>(values);
        public bool GetIntegerUserProperties(ref Hashtable values) => CollectUserProperties<int>(values);

        private bool CollectUserProperties<T>(Hashtable values)
        {
            foreach (var pair in userProperties.Where(p => p.Value is T)) values[pair.Key] = pair.Value;
            return true;
        }

        public bool GetStringReportProperties(ArrayList names, ref Hashtable values) => CollectReportProperties<string>(names, values);
        public bool GetDoubleReportProperties(ArrayList names, ref Hashtable values) => CollectReportProperties<double>(names, values);
        public bool GetIntegerReportProperties(ArrayList names, ref Hashtable values) => CollectReportProperties<int>(names, values);

        private bool CollectReportProperties<T>(ArrayList names, Hashtable values)
        {
            foreach (string name in names)
            {
                if (ReportValue(name) is T value) values[name] = value;
            }
            return true;
        }

        internal virtual object ReportValue(string name) => ReportProperties.TryGetValue(name, out object value) ? value : null;

        public bool SetDynamicStringProperty(string name, string value)
        {
            dynamicStrings[name] = value;
            return true;
        }

        public bool GetDynamicStringProperty(string name, ref string value)
        {
            if (!dynamicStrings.TryGetValue(name, out string stored)) return false;
            value = stored;
            return true;
        }
    }

    public class Profile
    {
        public string ProfileString { get; set; } = "";
    }

    public class Material
    {
        public string MaterialString { get; set; } = "";
    }

    public class Position
    {
        public enum DepthEnum { MIDDLE }
        public enum PlaneEnum { MIDDLE }

        public DepthEnum Depth { get; set; }
        public PlaneEnum Plane { get; set; }
    }

    public abstract class Part : ModelObject
    {
        public string Name { get; set; } = "";
        public Profile Profile { get; set; } = new Profile();
        public string Class { get; set; } = "";
        public Material Material { get; set; } = new Material();
        public Position Position { get; set; } = new Position();

        /// <summary>The part's shape as faces in model coordinates.</summary>
        public Solid GetSolid() => new Solid(Faces());

        internal abstract List<SolidFace> Faces();

        internal override object ReportValue(string name)
        {
            switch (name)
            {
                case "NAME": return Name;
                case "PROFILE": return Profile?.ProfileString;
                case "MATERIAL": return Material?.MaterialString;
                case "CLASS": return Class;
                default: return base.ReportValue(name);
            }
        }

        /// <summary>
        /// Local to model coordinates for a part on the axis start to end: local X along the axis,
        /// local Y horizontal (global Y for a vertical axis), local Z = X x Y, origin at the start.
        /// </summary>
        internal static Matrix Placement(Point start, Point end)
        {
            Vector x = new Vector(end - start).GetNormal();
            Vector y = Vector.Cross(new Vector(0, 0, 1), x);
            if (y.GetLength() < 1e-9) y = new Vector(0, 1, 0);
            return MatrixFactory.FromCoordinateSystem(new CoordinateSystem(start, x, y));
        }

        internal static SolidFace Face(Matrix placement, IEnumerable<IEnumerable<Point>> loops) =>
            new SolidFace(loops.Select(loop => new SolidLoop(loop.Select(p => placement * p))));
    }

    /// <summary>A straight part: the stand-in sweeps a rectangular section, height*width read
    /// from the numbers in the profile string (one number gives a square), centred on the axis.</summary>
    public class Beam : Part
    {
        public Point StartPoint { get; set; } = new Point();
        public Point EndPoint { get; set; } = new Point();

        internal override List<SolidFace> Faces()
        {
            var numbers = Regex.Matches(Profile?.ProfileString ?? "", @"\d+(\.\d+)?").Cast<Match>()
                .Select(m => double.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            double length = Distance.PointToPoint(StartPoint, EndPoint);
            if (numbers.Count == 0 || length == 0) return new List<SolidFace>();
            double height = numbers[0], width = numbers.Count > 1 ? numbers[1] : numbers[0];

            Point Corner(int i, int j, int k) => new Point(i * length, (j - 0.5) * width, (k - 0.5) * height);
            int[][] quads =
            {
                new[] { 0, 0, 0, 0, 0, 1, 0, 1, 1, 0, 1, 0 }, new[] { 1, 0, 0, 1, 1, 0, 1, 1, 1, 1, 0, 1 },
                new[] { 0, 0, 0, 1, 0, 0, 1, 0, 1, 0, 0, 1 }, new[] { 0, 1, 0, 0, 1, 1, 1, 1, 1, 1, 1, 0 },
                new[] { 0, 0, 0, 0, 1, 0, 1, 1, 0, 1, 0, 0 }, new[] { 0, 0, 1, 1, 0, 1, 1, 1, 1, 0, 1, 1 }
            };
            Matrix placement = Placement(StartPoint, EndPoint);
            return quads.Select(q => Face(placement, new[] { Enumerable.Range(0, 4).Select(c => Corner(q[3 * c], q[3 * c + 1], q[3 * c + 2])) })).ToList();
        }
    }

    /// <summary>A part along a polyline; the stand-in's poly beams carry no contour, so no faces.</summary>
    public class PolyBeam : Part
    {
        internal override List<SolidFace> Faces() => new List<SolidFace>();
    }

    /// <summary>A part whose shape is the catalog shape its profile names, placed on its axis.</summary>
    public class Brep : Part
    {
        public Point StartPoint { get; set; } = new Point();
        public Point EndPoint { get; set; } = new Point();

        private ShapeItem Shape() => Model.Open?.Shapes.FirstOrDefault(s => s.Name == Profile?.ProfileString);

        /// <summary>False also when the catalog has no shape of the profile's name.</summary>
        public override bool Insert() => Shape() != null && base.Insert();

        public override bool Modify() => Shape() != null && base.Modify();

        internal override List<SolidFace> Faces()
        {
            FacetedBrep brep = Shape()?.ShapeFacetedBrep;
            if (brep == null) return new List<SolidFace>();
            Matrix placement = Placement(StartPoint, EndPoint);
            return brep.OuterLoops.Select((outer, face) =>
            {
                var loops = new List<int[]> { outer };
                if (brep.InnerLoops.TryGetValue(face, out int[][] inner)) loops.AddRange(inner);
                return Face(placement, loops.Select(loop => loop.Select(i => (Point)brep.Vertices[i])));
            }).ToList();
        }
    }

    public class ControlPoint : ModelObject
    {
        public Point Point { get; set; } = new Point();

        public ControlPoint() { }
        public ControlPoint(Point point) { Point = point; }
    }

    public class BoltGroup : ModelObject
    {
        public bool Bolt { get; set; } = true;

        /// <summary>Stand-in data: the faces of the bolts' solid as the host would compute it, each one loop of model points.</summary>
        public List<Point[]> Faces { get; } = new List<Point[]>();

        public Solid GetSolid(bool withHoles) => new Solid(Faces.Select(face => new SolidFace(new[] { new SolidLoop(face) })).ToList());
    }

    public class CustomPart : ModelObject
    {
        public string Name { get; set; } = "";
    }

    public class Detail : ModelObject
    {
        public string Name { get; set; } = "";
    }

    /// <summary>The shape of one bar: centre line, radii at its interior points, diameter.</summary>
    public class RebarGeometry
    {
        public PolyLine Shape { get; set; } = new PolyLine(new Point[0]);
        public ArrayList BendingRadiuses { get; set; } = new ArrayList();
        public double Diameter { get; set; }
    }

    public abstract class Reinforcement : ModelObject
    {
        /// <summary>Stand-in data: the bars' geometry as the host would compute it.</summary>
        public List<RebarGeometry> Geometries { get; } = new List<RebarGeometry>();

        public ArrayList GetRebarGeometries(bool withHooks) => new ArrayList(Geometries);
    }

    public class SingleRebar : Reinforcement { }
    public class RebarGroup : Reinforcement { }
    public class RebarMesh : Reinforcement { }
    public class CircleRebarGroup : Reinforcement { }
    public class CurvedRebarGroup : Reinforcement { }
    public class RebarStrand : Reinforcement { }

    /// <summary>A set of bars; its reinforcements are its children that are bars.</summary>
    public class RebarSet : ModelObject
    {
        public ModelObjectEnumerator GetReinforcements() => new ModelObjectEnumerator(Children.OfType<Reinforcement>());
    }

    public class Solid
    {
        private readonly List<SolidFace> faces;

        internal Solid(List<SolidFace> faces)
        {
            this.faces = faces;
        }

        public Tekla.Structures.Solid.FaceEnumerator GetFaceEnumerator() => new Tekla.Structures.Solid.FaceEnumerator(faces);
    }

    /// <summary>A survey base point: its offsets (model units) and its rotation to north (radians).</summary>
    public class BasePoint : ModelObject
    {
        public string Name { get; set; } = "";
        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double AngleToNorth { get; set; }

        public BasePoint() { }
        public BasePoint(string name) { Name = name; }
    }

    public static class ProjectInfo
    {
        public static List<BasePoint> GetBasePoints() => Model.Open?.Objects.OfType<BasePoint>().ToList() ?? new List<BasePoint>();
    }
}
