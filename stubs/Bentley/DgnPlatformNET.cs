// Stands in for the CAD host SDK (part 001): design files, models, levels, colours, text, selection and element graphics output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace Bentley.DgnPlatformNET
{
    public enum BentleyStatus { Success, Error }

    public enum StatusInt { Success, Error }

    public enum ColorSource { Element = 0, ByLevel = 1, ByCell = 2 }

    public enum LevelCacheErrorCode { None, LevelNotFound }

    public struct ModelId : IEquatable<ModelId>
    {
        private readonly int _id;

        public ModelId(int id) { _id = id; }

        public static implicit operator int(ModelId id) => id._id;
        public static bool operator ==(ModelId a, ModelId b) => a._id == b._id;
        public static bool operator !=(ModelId a, ModelId b) => a._id != b._id;
        public bool Equals(ModelId other) => _id == other._id;
        public override bool Equals(object obj) => obj is ModelId other && Equals(other);
        public override int GetHashCode() => _id;
        public override string ToString() => _id.ToString();
    }

    public struct ElementId : IEquatable<ElementId>
    {
        private readonly long _id;

        public ElementId(long id) { _id = id; }

        public static bool operator ==(ElementId a, ElementId b) => a._id == b._id;
        public static bool operator !=(ElementId a, ElementId b) => a._id != b._id;
        public bool Equals(ElementId other) => _id == other._id;
        public override bool Equals(object obj) => obj is ElementId other && Equals(other);
        public override int GetHashCode() => _id.GetHashCode();
        public override string ToString() => _id.ToString();
    }

    public struct LevelId : IEquatable<LevelId>
    {
        private readonly int _id;

        public LevelId(int id) { _id = id; }

        public static explicit operator LevelId(int id) => new LevelId(id);
        public static bool operator ==(LevelId a, LevelId b) => a._id == b._id;
        public static bool operator !=(LevelId a, LevelId b) => a._id != b._id;
        public bool Equals(LevelId other) => _id == other._id;
        public override bool Equals(object obj) => obj is LevelId other && Equals(other);
        public override int GetHashCode() => _id;
        public override string ToString() => _id.ToString();
    }

    public class ModelInfo
    {
        public ModelInfo(double uorPerMeter) { UorPerMeter = uorPerMeter; }

        public double UorPerMeter { get; }
    }

    public class ModelIndex
    {
        internal ModelIndex(int id) { Id = id; }

        public int Id { get; }
    }

    /// <summary>A design file: its models and levels.</summary>
    public class DgnFile
    {
        private readonly string _fileName;
        private readonly List<DgnModel> _models = new List<DgnModel>();
        private long _nextElementId = 1;

        public DgnFile(string fileName)
        {
            _fileName = fileName;
            LevelCache = new LevelCache();
        }

        public string GetFileName() => _fileName;

        public ModelId DefaultModelId => _models.Count > 0 ? _models[0].GetModelId() : new ModelId(-1);

        internal LevelCache LevelCache { get; }

        public DgnModel CreateModel(string name, bool is3d, double uorPerMeter)
        {
            var model = new DgnModel(this, new ModelId(_models.Count), name, is3d, new ModelInfo(uorPerMeter));
            _models.Add(model);
            return model;
        }

        public DgnModel FindLoadedModelById(int modelId) => _models.FirstOrDefault(m => m.GetModelId() == modelId);

        public IEnumerable<ModelIndex> GetModelIndexCollection() => _models.Select(m => new ModelIndex(m.GetModelId()));

        /// <summary>Adds a level; its id is returned.</summary>
        public LevelId AddLevel(string name, int levelCode, uint color) => LevelCache.Add(name, levelCode, color);

        /// <summary>The stand-in file's colour table is empty, so every index shows black.</summary>
        internal Color GetColor(uint colorIndex) => Color.Black;

        internal ElementId NextElementId() => new ElementId(_nextElementId++);
    }

    public class DgnModelRef
    {
        private readonly DgnFile _file;
        private readonly ModelInfo _modelInfo;

        internal DgnModelRef(DgnFile file, ModelInfo modelInfo)
        {
            _file = file;
            _modelInfo = modelInfo;
        }

        public DgnFile GetDgnFile() => _file;

        public ModelInfo GetModelInfo() => _modelInfo;

        public LevelCache GetLevelCache() => _file?.LevelCache;
    }

    public class DgnModel : DgnModelRef
    {
        private readonly ModelId _id;
        private readonly List<Element> _elements = new List<Element>();

        internal DgnModel(DgnFile file, ModelId id, string name, bool is3d, ModelInfo info) : base(file, info)
        {
            _id = id;
            ModelName = name;
            Is3d = is3d;
        }

        public string ModelName { get; }

        public bool Is3d { get; }

        public bool IsReadOnly { get; set; }

        /// <summary>The civil geometric model kept in this model, if any.</summary>
        internal object CivilModel { get; set; }

        public ModelId GetModelId() => _id;

        public IEnumerable<Element> GetGraphicElements() => _elements.Where(e => e.IsGraphic).ToList();

        public BentleyStatus GetRange(out DRange3d range)
        {
            range = DRange3d.From(_elements.SelectMany(e => e.RangePoints()));
            return _elements.Count > 0 ? BentleyStatus.Success : BentleyStatus.Error;
        }

        internal void Add(Element element) => _elements.Add(element);
    }

    public class LevelDefinitionColor
    {
        internal LevelDefinitionColor(uint color) { Color = color; }

        public uint Color { get; }
    }

    public class LevelHandle
    {
        private readonly uint _color;

        internal LevelHandle(string name, int levelCode, uint color, LevelCacheErrorCode status)
        {
            Name = name;
            LevelCode = levelCode;
            _color = color;
            Status = status;
        }

        public string Name { get; }
        public int LevelCode { get; }
        public LevelCacheErrorCode Status { get; }
        public bool IsValid => Status == LevelCacheErrorCode.None;

        public LevelDefinitionColor GetByLevelColor() => new LevelDefinitionColor(_color);
    }

    public class LevelCache
    {
        private readonly Dictionary<LevelId, LevelHandle> _levels = new Dictionary<LevelId, LevelHandle>();

        internal LevelId Add(string name, int levelCode, uint color)
        {
            var id = new LevelId(_levels.Count + 1);
            _levels[id] = new LevelHandle(name, levelCode, color, LevelCacheErrorCode.None);
            return id;
        }

        /// <summary>An unknown id gives an invalid handle.</summary>
        public LevelHandle GetLevel(LevelId levelId) =>
            _levels.TryGetValue(levelId, out var level) ? level : new LevelHandle(null, 0, 0, LevelCacheErrorCode.LevelNotFound);
    }

    public class ColorDefinition
    {
        internal ColorDefinition(Color color) { SystemColor = color; }

        public Color SystemColor { get; }
    }

    public class ColorInformation
    {
        internal ColorInformation(Color color) { ColorDefinition = new ColorDefinition(color); }

        public ColorDefinition ColorDefinition { get; }
    }

    public static class DgnColorMap
    {
        /// <summary>Looks a colour index up in the file's colour table.</summary>
        public static ColorInformation ExtractElementColorInfo(uint color, DgnFile file) => new ColorInformation(file.GetColor(color));
    }

    /// <summary>The colour an element shows: its own, its level's or its cell's.</summary>
    public class ElementColor
    {
        public ElementColor(Element element)
        {
            Source = element.ColorSource;
            var index = element.Color;
            if (Source == ColorSource.ByLevel)
            {
                index = element.DgnModelRef?.GetLevelCache()?.GetLevel(element.LevelId).GetByLevelColor().Color ?? index;
            }
            // GetColor gives black for every index in this stub, whereas the host looks the index
            // up in the file's colour table, so Rgb here never depends on the element's own colour
            // or its level's.
            Rgb = element.DgnModelRef?.GetDgnFile()?.GetColor(index) ?? Color.Black;
        }

        public ColorSource Source { get; }

        public Color Rgb { get; }
    }

    public class TextQueryOptions
    {
    }

    public class TextPartId
    {
        internal TextPartId(int index) { Index = index; }

        internal int Index { get; }
    }

    public sealed class TextPartIdCollection : IEnumerable<TextPartId>, IDisposable
    {
        private readonly List<TextPartId> _ids;

        internal TextPartIdCollection(IEnumerable<TextPartId> ids) { _ids = ids.ToList(); }

        public IEnumerator<TextPartId> GetEnumerator() => _ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() => _ids.Clear();
    }

    /// <summary>One run of text placed at an origin with an orientation.</summary>
    public class TextBlock
    {
        private readonly string _text;
        private readonly DPoint3d _origin;
        private readonly DMatrix3d _orientation;

        public TextBlock(string text, DPoint3d userOrigin, DMatrix3d orientation)
        {
            _text = text;
            _origin = userOrigin;
            _orientation = orientation;
        }

        public DPoint3d GetUserOrigin() => _origin;

        public DMatrix3d GetOrientation() => _orientation;

        public override string ToString() => _text;
    }

    /// <summary>Body of a B-rep cell, kept as its facets.</summary>
    public class SolidKernelEntity
    {
        public SolidKernelEntity(PolyfaceHeader facets) { Facets = facets; }

        internal PolyfaceHeader Facets { get; }
    }

    /// <summary>The host's selection set.</summary>
    public static class SelectionSetManager
    {
        private static readonly List<(Element Element, DgnModelRef ModelRef)> Selected = new List<(Element, DgnModelRef)>();

        public static BentleyStatus AddElement(Element element, DgnModelRef modelRef)
        {
            if (element == null || Selected.Any(s => ReferenceEquals(s.Element, element))) return BentleyStatus.Error;
            Selected.Add((element, modelRef));
            return BentleyStatus.Success;
        }

        public static StatusInt GetElement(uint index, ref Element element, ref DgnModelRef modelRef)
        {
            if (index >= Selected.Count) return StatusInt.Error;
            element = Selected[(int)index].Element;
            modelRef = Selected[(int)index].ModelRef;
            return StatusInt.Success;
        }

        public static uint NumSelected() => (uint)Selected.Count;

        public static void EmptyAll() => Selected.Clear();
    }

    /// <summary>Receives an element's geometry from <see cref="ElementGraphicsOutput"/>; every hook declines by default.</summary>
    public abstract class ElementGraphicsProcessor
    {
        public virtual FacetOptions GetFacetOptions() => null;
        public virtual void AnnounceTransform(DTransform3d transform) { }
        public virtual void AnnounceIdentityTransform() { }
        public virtual bool ProcessAsFacets(bool isPolyface) => false;
        public virtual bool ProcessAsBody(bool isCurved) => false;
        public virtual BentleyStatus ProcessCurveVector(CurveVector curves, bool isFilled) => BentleyStatus.Error;
        public virtual BentleyStatus ProcessCurvePrimitive(CurvePrimitive curve, bool isClosed, bool isFilled) => BentleyStatus.Error;
        public virtual BentleyStatus ProcessSolidPrimitive(SolidPrimitive primitive) => BentleyStatus.Error;
        public virtual BentleyStatus ProcessSurface(MSBsplineSurface surface) => BentleyStatus.Error;
        public virtual BentleyStatus ProcessFacets(PolyfaceHeader meshData, bool filled) => BentleyStatus.Error;
    }

    public static class ElementGraphicsOutput
    {
        /// <summary>
        /// Hands every piece of the element's geometry to the processor. Cell definitions placed by
        /// a transform are announced with it; meshes are handed over as copies.
        /// </summary>
        public static void Process(Element element, ElementGraphicsProcessor processor)
        {
            // This stub never calls the processor's GetFacetOptions, ProcessAsFacets or
            // ProcessAsBody, and it ignores every returned status. The host uses those hooks to
            // choose the form of output, and it treats an Error return as a request to hand the
            // geometry over in another form.
            foreach (var graphic in element.Graphics())
            {
                Output(graphic, processor);
            }
        }

        private static void Output(object graphic, ElementGraphicsProcessor processor)
        {
            switch (graphic)
            {
                case CurveVector curves:
                    // Curves always go as one whole vector with isFilled false.
                    // ProcessCurvePrimitive is never reached here, even when ProcessCurveVector
                    // returns Error.
                    processor.ProcessCurveVector(curves, false);
                    break;
                case SolidPrimitive solid:
                    processor.ProcessSolidPrimitive(solid);
                    break;
                case MSBsplineSurface surface:
                    processor.ProcessSurface(surface);
                    break;
                case PolyfaceHeader mesh:
                    processor.ProcessFacets(mesh.Copy(), true);
                    break;
                case PlacedGraphics placed:
                    processor.AnnounceTransform(placed.Transform);
                    foreach (var part in placed.Elements.SelectMany(e => e.Graphics()))
                    {
                        Output(part, processor);
                    }
                    processor.AnnounceIdentityTransform();
                    break;
            }
        }
    }

    /// <summary>A cell definition's elements placed by a transform.</summary>
    internal class PlacedGraphics
    {
        internal PlacedGraphics(DTransform3d transform, IEnumerable<Element> elements)
        {
            Transform = transform;
            Elements = elements.ToList();
        }

        internal DTransform3d Transform { get; }
        internal List<Element> Elements { get; }
    }
}
