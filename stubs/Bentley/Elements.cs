// Stands in for the CAD host SDK (part 001): graphic elements that hold the geometry and symbology they are given.
using System.Collections.Generic;
using System.Linq;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;

namespace Bentley.DgnPlatformNET
{
    public enum MSElementType
    {
        CellHeader, Line, LineString, Shape, TextNode, ComplexString, ComplexShape, Ellipse, Arc, Text,
        Surface, Solid, BsplineCurve, BsplineSurface, SharedCell, MeshHeader, Extended, BrepCellHeader, GroupedHole
    }
}

namespace Bentley.DgnPlatformNET.Elements
{
    /// <summary>
    /// An element of a model. A template element, when given, lends its level, colour and
    /// visibility. The element belongs to the model once added.
    /// </summary>
    public class Element
    {
        private readonly List<Element> _dependants = new List<Element>();

        protected Element(DgnModel model, Element template, MSElementType type, string typeName)
        {
            DgnModel = model;
            ElementType = type;
            TypeName = typeName;
            ColorSource = ColorSource.Element;
            if (template != null)
            {
                LevelId = template.LevelId;
                Color = template.Color;
                ColorSource = template.ColorSource;
                IsInvisible = template.IsInvisible;
            }
        }

        public DgnModel DgnModel { get; }
        public DgnModelRef DgnModelRef => DgnModel;
        public MSElementType ElementType { get; }
        public string TypeName { get; }
        public ElementId ElementId { get; private set; }
        public LevelId LevelId { get; set; }
        public uint Color { get; set; }
        public ColorSource ColorSource { get; set; }
        public bool IsInvisible { get; set; }

        private string _description;
        public string Description
        {
            get => _description ?? TypeName;
            set => _description = value;
        }

        /// <summary>EC instances attached to the element; related ones are only returned on request.</summary>
        internal List<(IDgnECInstance Instance, bool Related)> ECInstances { get; } = new List<(IDgnECInstance, bool)>();

        /// <summary>Name of the civil entity this element shows, if any.</summary>
        internal string FeaturizedEntityName { get; set; }

        public StatusInt AddToModel()
        {
            if (DgnModel == null) return StatusInt.Error;
            ElementId = DgnModel.GetDgnFile().NextElementId();
            DgnModel.Add(this);
            AddIn.RaiseElementChanged(this);
            return StatusInt.Success;
        }

        public void AddDependant(Element dependant) => _dependants.Add(dependant);

        public IEnumerable<Element> GetDependants() => _dependants.ToList();

        public virtual IEnumerable<Element> GetChildren() => Enumerable.Empty<Element>();

        public string GetFeaturizedEntityName() => FeaturizedEntityName;

        /// <summary>False for elements that carry data but are not drawn.</summary>
        internal virtual bool IsGraphic => true;

        /// <summary>The geometry handed out by ElementGraphicsOutput.</summary>
        internal virtual IEnumerable<object> Graphics() => Enumerable.Empty<object>();

        internal IEnumerable<DPoint3d> RangePoints() => Graphics().SelectMany(Points);

        private static IEnumerable<DPoint3d> Points(object graphic)
        {
            switch (graphic)
            {
                case CurveVector curves: return curves.Strokes().SelectMany(s => s);
                case SolidPrimitive solid: return solid.KeyPoints();
                case PolyfaceHeader mesh: return mesh.Point;
                case MSBsplineSurface surface: return surface.Poles;
                case PlacedGraphics placed: return placed.Elements.SelectMany(e => e.RangePoints()).Select(p => placed.Transform * p);
            }
            return Enumerable.Empty<DPoint3d>();
        }
    }

    public class LineElement : Element
    {
        private readonly DSegment3d _segment;

        public LineElement(DgnModel model, Element template, DSegment3d segment) : base(model, template, MSElementType.Line, "Line") { _segment = segment; }

        public CurveVector GetCurveVector()
        {
            var curves = new CurveVector(CurveVector.BoundaryType.Open);
            curves.Add(CurvePrimitive.CreateLine(_segment));
            return curves;
        }

        internal override IEnumerable<object> Graphics() => new[] { GetCurveVector() };
    }

    public class LineStringBaseElement : Element
    {
        private readonly DPoint3d[] _points;
        private readonly CurveVector.BoundaryType _boundary;

        internal LineStringBaseElement(DgnModel model, Element template, DPoint3d[] points, CurveVector.BoundaryType boundary, MSElementType type, string typeName)
            : base(model, template, type, typeName)
        {
            _points = points;
            _boundary = boundary;
        }

        public CurveVector GetCurveVector()
        {
            var curves = new CurveVector(_boundary);
            curves.Add(CurvePrimitive.CreateLineString(_points));
            return curves;
        }

        internal override IEnumerable<object> Graphics() => new[] { GetCurveVector() };
    }

    public class LineStringElement : LineStringBaseElement
    {
        public LineStringElement(DgnModel model, Element template, DPoint3d[] points)
            : base(model, template, points, CurveVector.BoundaryType.Open, MSElementType.LineString, "Line String") { }
    }

    /// <summary>A closed shape; its last point repeats the first.</summary>
    public class ShapeElement : LineStringBaseElement
    {
        public ShapeElement(DgnModel model, Element template, DPoint3d[] points)
            : base(model, template, points, CurveVector.BoundaryType.Outer, MSElementType.Shape, "Shape") { }
    }

    public class ChainHeaderElement : Element
    {
        private readonly CurveVector _curves;

        internal ChainHeaderElement(DgnModel model, Element template, CurveVector curves, MSElementType type, string typeName)
            : base(model, template, type, typeName)
        {
            _curves = curves;
        }

        public CurveVector GetCurveVector() => _curves;

        internal override IEnumerable<object> Graphics() => new[] { _curves };
    }

    public class ComplexStringElement : ChainHeaderElement
    {
        public ComplexStringElement(DgnModel model, Element template, CurveVector curves)
            : base(model, template, curves, MSElementType.ComplexString, "Complex Chain") { }
    }

    public class ComplexShapeElement : ChainHeaderElement
    {
        public ComplexShapeElement(DgnModel model, Element template, CurveVector curves)
            : base(model, template, curves, MSElementType.ComplexShape, "Complex Shape") { }
    }

    public class EllipticArcBaseElement : Element
    {
        private readonly DEllipse3d _ellipse;
        private readonly CurveVector.BoundaryType _boundary;

        internal EllipticArcBaseElement(DgnModel model, Element template, DEllipse3d ellipse, CurveVector.BoundaryType boundary, MSElementType type, string typeName)
            : base(model, template, type, typeName)
        {
            _ellipse = ellipse;
            _boundary = boundary;
        }

        public CurveVector GetCurveVector()
        {
            var curves = new CurveVector(_boundary);
            curves.Add(CurvePrimitive.CreateArc(_ellipse));
            return curves;
        }

        internal override IEnumerable<object> Graphics() => new[] { GetCurveVector() };
    }

    public class ArcElement : EllipticArcBaseElement
    {
        public ArcElement(DgnModel model, Element template, DEllipse3d arc)
            : base(model, template, arc, CurveVector.BoundaryType.Open, MSElementType.Arc, "Arc") { }
    }

    /// <summary>A full ellipse, closed.</summary>
    public class EllipseElement : EllipticArcBaseElement
    {
        public EllipseElement(DgnModel model, Element template, DEllipse3d ellipse)
            : base(model, template, ellipse, CurveVector.BoundaryType.Outer, MSElementType.Ellipse, "Ellipse") { }
    }

    public class BSplineCurveElement : Element
    {
        private readonly MSBsplineCurve _curve;

        public BSplineCurveElement(DgnModel model, Element template, MSBsplineCurve curve) : base(model, template, MSElementType.BsplineCurve, "B-spline Curve") { _curve = curve; }

        public CurveVector GetCurveVector()
        {
            var curves = new CurveVector(_curve.IsClosed ? CurveVector.BoundaryType.Outer : CurveVector.BoundaryType.Open);
            curves.Add(CurvePrimitive.CreateBsplineCurve(_curve));
            return curves;
        }

        internal override IEnumerable<object> Graphics() => new[] { GetCurveVector() };
    }

    public class BSplineSurfaceElement : Element
    {
        private readonly MSBsplineSurface _surface;

        public BSplineSurfaceElement(DgnModel model, Element template, MSBsplineSurface surface) : base(model, template, MSElementType.BsplineSurface, "B-spline Surface") { _surface = surface; }

        public MSBsplineSurface GetBsplineSurface() => _surface;

        internal override IEnumerable<object> Graphics() => new[] { _surface };
    }

    public class SurfaceOrSolidElement : Element
    {
        private readonly SolidPrimitive _primitive;

        internal SurfaceOrSolidElement(DgnModel model, Element template, SolidPrimitive primitive, MSElementType type, string typeName)
            : base(model, template, type, typeName)
        {
            _primitive = primitive;
        }

        public SolidPrimitive GetSolidPrimitive() => _primitive;

        internal override IEnumerable<object> Graphics() => new[] { _primitive };
    }

    public class SolidElement : SurfaceOrSolidElement
    {
        public SolidElement(DgnModel model, Element template, SolidPrimitive primitive)
            : base(model, template, primitive, MSElementType.Solid, "Solid") { }
    }

    public class SurfaceElement : SurfaceOrSolidElement
    {
        public SurfaceElement(DgnModel model, Element template, SolidPrimitive primitive)
            : base(model, template, primitive, MSElementType.Surface, "Surface") { }
    }

    public class ConeElement : Element
    {
        private readonly SolidPrimitive _primitive;

        /// <summary>
        /// The element type reads as Solid in this stub, unlike the SDK, where cone elements have
        /// their own Cone element type.
        /// </summary>
        public ConeElement(DgnModel model, Element template, DgnConeDetail cone) : base(model, template, MSElementType.Solid, "Cone")
        {
            _primitive = SolidPrimitive.CreateDgnCone(cone);
        }

        public SolidPrimitive GetSolidPrimitive() => _primitive;

        internal override IEnumerable<object> Graphics() => new[] { _primitive };
    }

    /// <summary>A named group of elements, kept in place.</summary>
    public class CellHeaderElement : Element
    {
        private readonly List<Element> _children;

        /// <summary>
        /// The cell name is ignored in this stub, so the header keeps only copies of its children,
        /// unlike the SDK's cell header, which stores its name.
        /// </summary>
        public CellHeaderElement(DgnModel model, Element template, string cellName, IEnumerable<Element> children) : base(model, template, MSElementType.CellHeader, "Cell")
        {
            _children = children.ToList();
        }

        public override IEnumerable<Element> GetChildren() => _children.ToList();

        internal override IEnumerable<object> Graphics() => _children.SelectMany(c => c.Graphics());
    }

    /// <summary>An instance of a shared cell definition, placed by a transform.</summary>
    public class SharedCellElement : Element
    {
        private readonly PlacedGraphics _placed;

        public SharedCellElement(DgnModel model, Element template, IEnumerable<Element> definition, DTransform3d placement) : base(model, template, MSElementType.SharedCell, "Shared Cell")
        {
            _placed = new PlacedGraphics(placement, definition);
        }

        internal override IEnumerable<object> Graphics() => new[] { _placed };
    }

    /// <summary>An instance of a parametric cell definition, placed by a transform.</summary>
    public class ParametricCellElement : Element
    {
        private readonly PlacedGraphics _placed;

        public ParametricCellElement(DgnModel model, Element template, IEnumerable<Element> definition, DTransform3d placement) : base(model, template, MSElementType.CellHeader, "Parametric Cell")
        {
            _placed = new PlacedGraphics(placement, definition);
        }

        internal override IEnumerable<object> Graphics() => new[] { _placed };
    }

    /// <summary>A solid area with holes, as one parity region.</summary>
    public class GroupedHoleElement : Element
    {
        private readonly CurveVector _region;

        public GroupedHoleElement(DgnModel model, Element template, CurveVector parityRegion) : base(model, template, MSElementType.GroupedHole, "Grouped Hole") { _region = parityRegion; }

        internal override IEnumerable<object> Graphics() => new[] { _region };
    }

    /// <summary>An element of any geometry: curve vectors, solid primitives, meshes or surfaces.</summary>
    public class ExtendedElementElement : Element
    {
        private readonly List<object> _graphics;

        public ExtendedElementElement(DgnModel model, Element template, params object[] geometry) : base(model, template, MSElementType.Extended, "Extended Element") { _graphics = geometry.ToList(); }

        internal override IEnumerable<object> Graphics() => _graphics;
    }

    public class BrepCellHeaderElement : Element
    {
        private readonly SolidKernelEntity _body;

        public BrepCellHeaderElement(DgnModel model, Element template, SolidKernelEntity body) : base(model, template, MSElementType.BrepCellHeader, "Smart Solid") { _body = body; }

        public SolidKernelEntity GetBRepDataEntity() => _body;

        internal override IEnumerable<object> Graphics() => new[] { _body.Facets };
    }

    public class MeshHeaderElement : Element
    {
        private readonly PolyfaceHeader _mesh;

        public MeshHeaderElement(DgnModel model, Element template, PolyfaceHeader mesh) : base(model, template, MSElementType.MeshHeader, "Mesh") { _mesh = mesh; }

        public PolyfaceHeader GetMeshData() => _mesh;

        internal override IEnumerable<object> Graphics() => new[] { _mesh };
    }

    public class TextHandlerBase : Element
    {
        private readonly List<TextBlock> _parts;

        internal TextHandlerBase(DgnModel model, Element template, IEnumerable<TextBlock> parts, MSElementType type, string typeName) : base(model, template, type, typeName)
        {
            _parts = parts.ToList();
        }

        /// <summary>
        /// The query options are ignored in this stub, so every part is listed in its stored order
        /// with its index as its id, unlike the SDK, which uses the options to choose which parts
        /// of the text are returned.
        /// </summary>
        public TextPartIdCollection GetTextPartIds(TextQueryOptions options) => new TextPartIdCollection(_parts.Select((part, index) => new TextPartId(index)));

        public TextBlock GetTextPart(TextPartId id) => _parts[id.Index];
    }

    public class TextElement : TextHandlerBase
    {
        public TextElement(DgnModel model, Element template, TextBlock text) : base(model, template, new[] { text }, MSElementType.Text, "Text") { }
    }

    public class TextNodeElement : TextHandlerBase
    {
        public TextNodeElement(DgnModel model, Element template, IEnumerable<TextBlock> texts) : base(model, template, texts, MSElementType.TextNode, "Text Node") { }
    }
}
