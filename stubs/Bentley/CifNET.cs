// Stands in for the CAD host SDK (part 001): civil entities (alignments, profiles, corridors, terrain) that hold the data they are given.
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using Bentley.TerrainModelNET;
using Bentley.TerrainModelNET.Element;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Bentley.CifNET.GeometryModel.SDK.Edit.4.0")]

namespace Bentley.CifNET.SDK
{
    public class ConsensusItem
    {
        protected ConsensusItem(DgnModel dgnModel) { DgnModel = dgnModel; }

        /// <summary>The model holding the item; stationing and its equations take their alignment's.</summary>
        public DgnModel DgnModel { get; internal set; }
    }

    /// <summary>Reads the civil data of a model and of the other models of its file.</summary>
    public class ConsensusConnection : IDisposable
    {
        private DgnModelRef _modelRef;

        public ConsensusConnection(DgnModelRef modelRef) { _modelRef = modelRef; }

        public IEnumerable<GeometricModel> GetAllGeometricModels()
        {
            var file = Open().GetDgnFile();
            return file.GetModelIndexCollection().Select(i => file.FindLoadedModelById(i.Id).CivilModel as GeometricModel).Where(m => m != null).ToList();
        }

        public GeometricModel GetActiveGeometricModel() => (Open() as DgnModel)?.CivilModel as GeometricModel;

        public void Dispose() => _modelRef = null;

        private DgnModelRef Open() => _modelRef ?? throw new ObjectDisposedException(nameof(ConsensusConnection));
    }
}

namespace Bentley.CifNET.SDK.Edit
{
    /// <summary>Edits the civil data of the active model; edits are applied as they are made.</summary>
    public class ConsensusConnectionEdit
    {
        private ConsensusConnectionEdit(DgnModel model) { Model = model; }

        internal DgnModel Model { get; }

        public static ConsensusConnectionEdit GetActive() => new ConsensusConnectionEdit(Session.Instance.GetActiveDgnModel());

        /// <summary>
        /// Empty in this stub, so no edits are held back. In the host, transient mode keeps the
        /// edits that follow out of the file until they are persisted.
        /// </summary>
        public void StartTransientMode()
        {
        }

        /// <summary>
        /// Empty in this stub, because edits are already in place. In the host, this writes the
        /// edits held in transient mode.
        /// </summary>
        public void PersistTransients()
        {
        }
    }
}

namespace Bentley.CifNET.GeometryModel
{
    public enum SurfaceFeatureType { OutsideBoundary, Hole }

    public static class Helpers
    {
        public static DTMFeatureType ConvertFromSurfaceFeatureType(SurfaceFeatureType type) =>
            type == SurfaceFeatureType.Hole ? DTMFeatureType.Hole : DTMFeatureType.Hull;
    }
}

namespace Bentley.CifNET.Geometry
{
    /// <summary>Areas and volume of a mesh.</summary>
    public class MeshElement
    {
        private readonly List<DPoint3d[]> _faces;
        private readonly bool _closed;

        public MeshElement(PolyfaceHeader mesh)
        {
            var loops = new List<List<int>>();
            var loop = new List<int>();
            foreach (var index in mesh.PointIndex)
            {
                if (index != 0) { loop.Add(Math.Abs(index) - 1); continue; }
                if (loop.Count > 2) loops.Add(loop);
                loop = new List<int>();
            }
            if (loop.Count > 2) loops.Add(loop);
            _faces = loops.Select(l => l.Select(i => mesh.Point[i]).ToArray()).ToList();
            var edges = loops.SelectMany(l => l.Select((v, i) => (v, l[(i + 1) % l.Count]))).ToList();
            _closed = edges.Count > 0 && edges.All(e => edges.Count(o => o == (e.Item2, e.v)) == 1);
        }

        private static DVector3d AreaVector(DPoint3d[] face)
        {
            var sum = new DVector3d(0, 0, 0);
            for (int i = 1; i + 1 < face.Length; i++) sum = sum + (face[i] - face[0]).CrossProduct(face[i + 1] - face[0]);
            return sum * 0.5;
        }

        public double PolyfaceArea => _faces.Sum(f => AreaVector(f).Magnitude);

        public double SlopedArea => PolyfaceArea;

        public double PlanarArea => _faces.Sum(f => Math.Abs(AreaVector(f).Z));

        /// <summary>Enclosed volume; 0 unless every edge is shared by two faces.</summary>
        public double PolyfaceVolume => _closed ? VolumeNoToleranceCheck : 0;

        public double VolumeNoToleranceCheck => Math.Abs(_faces.Sum(f =>
            Enumerable.Range(1, f.Length - 2).Sum(i => new DVector3d(f[0]).DotProduct(new DVector3d(f[i]).CrossProduct(new DVector3d(f[i + 1]))) / 6)));
    }
}

namespace Bentley.CifNET.Formatting
{
    /// <summary>The civil unit system; the names that mean one system share a value.</summary>
    public enum UnitSystem
    {
        Metric = 0,
        Meter = 0,
        English = 1,
        InternationalFoot = 1,
        US_Survey = 2,
        USSurveyFoot = 2
    }

    /// <summary>Format settings of the active design file.</summary>
    public static class FormatSettingsConstants
    {
        /// <summary>The stand-in's design files are all drawn in metres.</summary>
        public static UnitSystem GetUnitSystem() => UnitSystem.Metric;

        /// <summary>Metres in one master unit: a metre, an international foot or a US survey foot.</summary>
        public static double GetMasterUnitsToMeters()
        {
            // GetUnitSystem gives Metric in this stub, so the result is always 1.0. The host reads
            // the active file's unit settings, so the two foot cases can be reached there.
            switch (GetUnitSystem())
            {
                case UnitSystem.English: return 0.3048;
                case UnitSystem.US_Survey: return 1200.0 / 3937.0;
                default: return 1.0;
            }
        }
    }
}

namespace Bentley.CifNET.GeometryModel.SDK
{
    /// <summary>A civil entity; its element (if any) is added to the element's model.</summary>
    public class ModelEntity : Bentley.CifNET.SDK.ConsensusItem
    {
        protected ModelEntity(Element element) : base(element?.DgnModel)
        {
            Element = element;
            if (element != null && element.ElementId == default(ElementId)) element.AddToModel();
        }

        public Element Element { get; internal set; }

        public string SyncId { get; set; } = System.Guid.NewGuid().ToString();
    }

    public class NamedModelEntity : ModelEntity
    {
        protected NamedModelEntity(Element element, string name) : base(element)
        {
            Name = name;
            if (element != null) element.FeaturizedEntityName = name;
        }

        public string Name { get; }
    }

    public class FeatureDefinition : NamedModelEntity
    {
        public FeatureDefinition(string name) : base(null, name) { }
    }

    public class FeaturizedModelEntity : NamedModelEntity
    {
        protected FeaturizedModelEntity(Element element, string name, FeatureDefinition featureDefinition) : base(element, name)
        {
            FeatureDefinition = featureDefinition;
        }

        public FeatureDefinition FeatureDefinition { get; private set; }

        public string FeatureName => FeatureDefinition?.Name ?? string.Empty;

        /// <summary>False for entities that only help build others.</summary>
        public bool IsFinalElement { get; set; } = true;

        public void SetFeatureDefinition(string name) => FeatureDefinition = new FeatureDefinition(name);
    }

    public class GeometricSpace : ModelEntity
    {
        protected GeometricSpace(Element element) : base(element) { }
    }

    /// <summary>The civil data of one design model.</summary>
    public class GeometricModel : GeometricSpace
    {
        public GeometricModel(DgnModel model) : base(new CivilDataElement(model))
        {
            model.CivilModel = this;
        }

        internal List<Alignment> AlignmentList { get; } = new List<Alignment>();
        internal List<LinearEntity3d> LinearEntityList { get; } = new List<LinearEntity3d>();
        internal List<Corridor> CorridorList { get; } = new List<Corridor>();
        internal List<CorridorSurface> CorridorSurfaceList { get; } = new List<CorridorSurface>();
        internal List<TerrainSurface> TerrainSurfaceList { get; } = new List<TerrainSurface>();
        internal List<PointEntity2d> PointList { get; } = new List<PointEntity2d>();

        public IEnumerable<Alignment> Alignments => AlignmentList.ToList();
        public IEnumerable<LinearEntity3d> LinearEntities3d => LinearEntityList.ToList();
        public IEnumerable<Corridor> Corridors => CorridorList.ToList();
        public IEnumerable<CorridorSurface> CorridorSurfaces => CorridorSurfaceList.ToList();
        public IEnumerable<TerrainSurface> TerrainSurfaces => TerrainSurfaceList.ToList();
        public IEnumerable<PointEntity2d> PointEntities2d => PointList.ToList();

        public SurfaceEntity ActiveSurface { get; set; }
    }

    /// <summary>The non-graphic element that carries civil data.</summary>
    internal sealed class CivilDataElement : Element
    {
        internal CivilDataElement(DgnModel model) : base(model, null, MSElementType.Extended, "Application Data") { }

        internal override bool IsGraphic => false;
    }

    /// <summary>A plan alignment, drawn as a complex string; its stationing and profiles are added to it.</summary>
    public class Alignment : FeaturizedModelEntity
    {
        private readonly List<Profile> _profiles = new List<Profile>();

        public Alignment(GeometricModel model, string name, FeatureDefinition featureDefinition, LinearElement linearGeometry)
            : base(new ComplexStringElement(model.DgnModel, null, linearGeometry.GetCurveVector()), name, featureDefinition)
        {
            LinearGeometry = linearGeometry;
            model.AlignmentList.Add(this);
        }

        internal GeometricModel Model => (DgnModel?.CivilModel) as GeometricModel;

        public LinearElement LinearGeometry { get; }
        public Stationing Stationing { get; private set; }
        public IEnumerable<Profile> Profiles => _profiles.ToList();
        public Profile ActiveProfile { get; private set; }

        /// <summary>The 3D entity of the plan geometry with the active profile.</summary>
        public LinearEntity3d ActiveLinearEntity3d { get; private set; }

        public void AddStationing(double startDistance, double startStation, bool byName) => Stationing = new Stationing(startDistance, startStation) { DgnModel = DgnModel };

        public Profile CreateProfileByProfileElement(ProfileElement profileElement, bool isActive, bool createRuleProfile)
        {
            var profile = new Profile(Name + " Profile " + (_profiles.Count + 1), profileElement);
            _profiles.Add(profile);
            if (isActive)
            {
                ActiveProfile = profile;
                ActiveLinearEntity3d = new LinearEntity3d(Model, Name, FeatureDefinition, this, new CompoundElement(LinearGeometry, profileElement)) { IsFinalElement = false };
            }
            return profile;
        }
    }

    public class Profile : FeaturizedModelEntity
    {
        public Profile(string name, ProfileElement profileGeometry) : base(null, name, null) { ProfileGeometry = profileGeometry; }

        public ProfileElement ProfileGeometry { get; }
    }

    public class Stationing : ModelEntity
    {
        private readonly List<StationEquation> _equations = new List<StationEquation>();

        public Stationing(double distanceAlong, double startStation) : base(null)
        {
            DistanceAlong = distanceAlong;
            StartStation = startStation;
        }

        public double DistanceAlong { get; }
        public double StartStation { get; }
        public IEnumerable<StationEquation> StationEquations => _equations.OrderBy(e => e.DistanceAlong).ToList();

        /// <summary>The equation is kept in its alignment's model as a data element.</summary>
        public void AddStationEquation(StationEquation equation)
        {
            equation.DgnModel = DgnModel;
            equation.Element = new CivilDataElement(DgnModel);
            equation.Element.AddToModel();
            _equations.Add(equation);
        }
    }

    public class StationEquation : ModelEntity
    {
        public StationEquation(string name, double distanceAlong, double equivalentStation) : base(null)
        {
            Name = name;
            DistanceAlong = distanceAlong;
            EquivalentStation = equivalentStation;
        }

        public string Name { get; }
        public double DistanceAlong { get; }
        public double EquivalentStation { get; }
    }

    /// <summary>A 3D linear feature, drawn as a complex string.</summary>
    public class LinearEntity3d : FeaturizedModelEntity
    {
        public LinearEntity3d(GeometricModel model, string name, FeatureDefinition featureDefinition, Alignment alignment, LinearElement linearGeometry)
            : base(new ComplexStringElement(model.DgnModel, null, linearGeometry.GetCurveVector()), name, featureDefinition)
        {
            Alignment = alignment;
            LinearGeometry = linearGeometry;
            model.LinearEntityList.Add(this);
        }

        public Alignment Alignment { get; }
        public LinearElement LinearGeometry { get; }
    }

    /// <summary>A plan point, drawn as a zero-length line.</summary>
    public class PointEntity2d : FeaturizedModelEntity
    {
        public PointEntity2d(GeometricModel model, string name, FeatureDefinition featureDefinition, DPoint3d coordinates)
            : base(new LineElement(model.DgnModel, null, new DSegment3d(coordinates, coordinates)), name, featureDefinition)
        {
            Coordinates = coordinates;
            model.PointList.Add(this);
        }

        public DPoint3d Coordinates { get; }
        public string Description { get; set; }

        public void SetDetails(string name, string description)
        {
            Element.FeaturizedEntityName = name;
            Description = description;
        }
    }

    public class SurfaceEntity : FeaturizedModelEntity
    {
        protected SurfaceEntity(Element element, string name, FeatureDefinition featureDefinition) : base(element, name, featureDefinition) { }
    }

    /// <summary>A terrain surface, drawn as its terrain model element.</summary>
    public class TerrainSurface : SurfaceEntity
    {
        public TerrainSurface(GeometricModel model, string name, FeatureDefinition featureDefinition, DTM dtm)
            : base(new DTMElement(model.DgnModel, null, dtm) { Name = name }, name, featureDefinition)
        {
            DTM = dtm;
            model.TerrainSurfaceList.Add(this);
        }

        public DTM DTM { get; }
    }

    public class Corridor : NamedModelEntity
    {
        private readonly List<CorridorSurface> _surfaces = new List<CorridorSurface>();

        public Corridor(GeometricModel model, string name, Alignment corridorAlignment) : base(new CivilDataElement(model.DgnModel), name)
        {
            CorridorAlignment = corridorAlignment;
            model.CorridorList.Add(this);
        }

        public Alignment CorridorAlignment { get; }
        public string DesignStage { get; set; }
        public IEnumerable<CorridorSurface> CorridorSurfaces => _surfaces.ToList();

        /// <summary>The surface belongs to the corridor: its element depends on the corridor's.</summary>
        public void AddCorridorSurface(CorridorSurface surface)
        {
            _surfaces.Add(surface);
            Element.AddDependant(surface.Element);
        }
    }

    /// <summary>A corridor mesh, drawn as a mesh element.</summary>
    public class CorridorSurface : FeaturizedModelEntity
    {
        public CorridorSurface(GeometricModel model, string name, FeatureDefinition featureDefinition, PolyfaceHeader mesh)
            : base(new MeshHeaderElement(model.DgnModel, null, mesh), name, featureDefinition)
        {
            model.CorridorSurfaceList.Add(this);
        }

        public string Type { get; set; }
        public bool IsTopMesh { get; set; }
        public bool IsBottomMesh { get; set; }
        public bool IsClosed { get; set; }
        public string Description { get; set; }
        public string StartStation { get; set; }
        public string EndStation { get; set; }
    }
}
