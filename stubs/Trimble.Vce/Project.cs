// Stand-in for the CAD host SDK of part 004: project, concordance, layers, containers, transactions and files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Core;
using Trimble.Vce.Interfaces.Data;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Interfaces.Transactions;

namespace Trimble.Vce.Interfaces.Client
{
    public enum MandatoryContainers { Layers }

    public interface IProject
    {
        Concordance Concordance { get; }
        TransactionManager TransactionManager { get; }
        object GetMemberContainer(MandatoryContainers container);
    }

    public interface ILayer
    {
        uint SerialNumber { get; }
        string Name { get; }
    }
}

namespace Trimble.Vce.Interfaces.Core
{
    public interface IProjectInternals
    {
        Concordance Concordance { get; }
        ITransactionCollector TransactionCollector { get; }
    }

    public interface ITransactionCollector { }
}

namespace Trimble.Vce.Interfaces.Transactions
{
    public enum CommandGranularity { CommandLevel, CommandSubStepLevel }
}

namespace Trimble.Vce.Interfaces.SnapIn
{
    public interface ISnapIn
    {
        uint SerialNumber { get; }
    }

    public interface IUnique
    {
        uint SerialNumber { get; }
    }

    public interface IName
    {
        string Name { get; }
    }

    public interface IViewMember
    {
        uint Layer { get; }
        Color Color { get; }
    }

    public interface IPolyseg
    {
        Trimble.Vce.Geometry.PolySeg.PolySeg ComputePolySeg();
    }

    public interface IHorizontalPolyseg : IPolyseg { }

    public interface IVerticalPolyseg : IPolyseg
    {
        Trimble.Vce.Geometry.PolySeg.PolySeg ComputeVerticalPolySeg();
    }

    /// <summary>A block that can be inserted (placed) elsewhere.</summary>
    public interface IInsertionSupport { }

    public interface ICollectionOfEntities : IEnumerable<ISnapIn> { }

    public interface ISelectionOfEntities : IEnumerable<uint>
    {
        void Add(uint serialNumber);
    }

    public interface IMemberManagement
    {
        void Remove(uint serialNumber);
    }

    public static class ISnapInHelpers
    {
        /// <summary>The member management of the project that holds the entity (null when it is in none).</summary>
        public static void GetMemberManagement(ISnapIn entity, out IMemberManagement memberManagement) =>
            memberManagement = (entity as Entity)?.Project;
    }
}

namespace Trimble.Vce.Interfaces.Data
{
    public interface IFileProperties
    {
        string FullName { get; set; }
        string CreationTimeString { get; set; }
        string ComputeFileHashCode();
    }

    public interface IFilePropertiesSnapIn : ISnapIn
    {
        IFileProperties FileProperties { get; }
    }
}

namespace Trimble.Vce.Interfaces.Point
{
    public interface IPointLocation
    {
        Point3D Position { get; }
    }
}

namespace Trimble.Vce.Core
{
    public static class Helper
    {
        public static IProject GetHostProject(ISnapIn entity) => (entity as Entity)?.Project;
    }

    /// <summary>A method call in the undo record; the stand-in keeps no undo record, so it does nothing.</summary>
    public sealed class TransactMethodCall : IDisposable
    {
        public TransactMethodCall(ITransactionCollector collector) { }
        public void Commit() { }
        public void Dispose() { }
    }
}

namespace Trimble.Vce.Core.Components
{
    /// <summary>Anything a project holds; it gets its serial number when added to a project.</summary>
    public abstract class Entity : ISnapIn, IUnique
    {
        public uint SerialNumber { get; internal set; }
        public Project Project { get; internal set; }
        public IProject MyProject() => Project;
        public Concordance MyConcordance => Project?.Concordance;
    }

    /// <summary>A visible entity with a name, a layer serial number and a colour.</summary>
    public abstract class ViewEntity : Entity, IViewMember, IName
    {
        public string Name { get; set; }
        public uint Layer { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>An entity that holds a plan polyseg and, for 3D ones, derives its profile from the node elevations.</summary>
    public abstract class PolySegEntity : ViewEntity, IHorizontalPolyseg, IVerticalPolyseg
    {
        protected PolySegEntity(Trimble.Vce.Geometry.PolySeg.PolySeg polySeg) { PolySeg = polySeg; }
        public Trimble.Vce.Geometry.PolySeg.PolySeg PolySeg { get; }
        public Trimble.Vce.Geometry.PolySeg.PolySeg ComputePolySeg() => PolySeg;

        public Trimble.Vce.Geometry.PolySeg.PolySeg ComputeVerticalPolySeg()
        {
            var nodes = PolySeg?.ToPoint3DArray();
            if (nodes == null || nodes.Length < 2 || nodes.Any(n => !n.Is3D)) return null;
            var profile = new Trimble.Vce.Geometry.PolySeg.PolySeg();
            var station = 0.0;
            var points = new List<Point3D> { new Point3D(0, nodes[0].Z) };
            for (var i = 1; i < nodes.Length; i++)
            {
                station += Point3D.Distance2D(ref nodes[i - 1], ref nodes[i]);
                points.Add(new Point3D(station, nodes[i].Z));
            }
            profile.Add(points);
            return profile;
        }
    }

    /// <summary>Serial number lookup of everything in a project, and who observes whom.</summary>
    public class Concordance
    {
        private readonly Dictionary<uint, ISnapIn> _members = new Dictionary<uint, ISnapIn>();
        private readonly List<(uint Observed, uint Observer)> _observations = new List<(uint, uint)>();

        public ISnapIn this[uint serialNumber] => Lookup(serialNumber);
        public ISnapIn Lookup(uint serialNumber) => _members.TryGetValue(serialNumber, out var m) ? m : null;
        public void AddObserver(uint observed, uint observer) => _observations.Add((observed, observer));
        public IEnumerable<ISnapIn> GetObserversOf(uint serialNumber) =>
            _observations.Where(o => o.Observed == serialNumber).Select(o => Lookup(o.Observer)).Where(m => m != null).ToList();
        /// <summary>The objects the given one is observed by, the same as its observers.</summary>
        public IEnumerable<ISnapIn> GetIsObservedBy(uint serialNumber) => GetObserversOf(serialNumber);
        internal IEnumerable<ISnapIn> Members => _members.Values;
        internal void Register(uint serialNumber, ISnapIn member) => _members[serialNumber] = member;
        internal void Unregister(uint serialNumber)
        {
            _members.Remove(serialNumber);
            _observations.RemoveAll(o => o.Observed == serialNumber || o.Observer == serialNumber);
        }
    }

    /// <summary>Command marks and transactions: the stand-in keeps no undo record, so they do nothing.</summary>
    public class TransactionManager : ITransactionCollector
    {
        public void AddBeginMark(CommandGranularity granularity, params string[] texts) { }
        public void AddEndMark(CommandGranularity granularity, params string[] texts) { }
        public Transaction StartTransaction() => new Transaction();
    }

    public sealed class Transaction : IDisposable
    {
        internal Transaction() { }
        public void Commit() { }
        public void Dispose() { }
    }

    /// <summary>
    /// A project: it holds the entities added to it, gives them serial numbers and keeps the
    /// feature settings at the fixed serial number 18.
    /// </summary>
    public class Project : IProject, IProjectInternals, IMemberManagement
    {
        public const uint FeatureSettingsSerialNumber = 18;
        private uint _nextSerialNumber = 100;
        private readonly Dictionary<Type, object> _containers = new Dictionary<Type, object>();

        public Project(string fileName, string projectName)
        {
            FileName = fileName;
            ProjectName = projectName;
            var settings = new Trimble.Vce.Core.Features.FeatureSettings { Project = this, SerialNumber = FeatureSettingsSerialNumber };
            Concordance.Register(FeatureSettingsSerialNumber, settings);
        }

        public string FileName { get; set; }
        public string ProjectName { get; set; }
        public Concordance Concordance { get; } = new Concordance();
        public TransactionManager TransactionManager { get; } = new TransactionManager();
        public ITransactionCollector TransactionCollector => TransactionManager;

        public object GetMemberContainer(MandatoryContainers container) => Provide(() => new LayerCollection(this));

        /// <summary>Adds the entity to the project and gives it the next serial number.</summary>
        public T Add<T>(T entity) where T : Entity
        {
            entity.Project = this;
            entity.SerialNumber = _nextSerialNumber++;
            Concordance.Register(entity.SerialNumber, entity);
            return entity;
        }

        public void Remove(uint serialNumber)
        {
            if (Concordance.Lookup(serialNumber) is Entity e) e.Project = null;
            Concordance.Unregister(serialNumber);
        }

        /// <summary>The project's one container of the given kind, made when first asked for.</summary>
        internal T Provide<T>(Func<T> create)
        {
            if (!_containers.TryGetValue(typeof(T), out var c)) _containers[typeof(T)] = c = create();
            return (T)c;
        }
    }

    /// <summary>A container of project entities; Add makes an entity of the given type and adds it to the project.</summary>
    public abstract class EntityContainerBase : IEnumerable
    {
        private readonly List<uint> _serialNumbers = new List<uint>();

        protected EntityContainerBase(Project project) { Project = project; }
        protected Project Project { get; }

        public object Add(Type entityType)
        {
            var entity = Project.Add((Entity)Activator.CreateInstance(entityType, true));
            _serialNumbers.Add(entity.SerialNumber);
            return entity;
        }

        protected IEnumerable<T> Members<T>() => _serialNumbers.Select(s => Project.Concordance.Lookup(s)).OfType<T>();
        public IEnumerator GetEnumerator() => Members<object>().GetEnumerator();
    }

    public class Layer : Entity, ILayer, IName
    {
        public string Name { get; set; }
        public string SetName { set => Name = value; }
        public Color DefaultColor { get; set; }
    }

    public class LayerCollection : EntityContainerBase, IEnumerable<Layer>
    {
        internal LayerCollection(Project project) : base(project) { }

        /// <summary>Adds an entity of the type with the given GUID; layers are the only type this container makes.</summary>
        public object Add(Guid typeGuid) =>
            typeGuid == typeof(Layer).GUID ? Add(typeof(Layer)) : throw new ArgumentException("A layer collection holds layers only.", nameof(typeGuid));

        public Layer GetLayer(string name) => this.FirstOrDefault(l => l.Name == name);
        IEnumerator<Layer> IEnumerable<Layer>.GetEnumerator() => Members<Layer>().GetEnumerator();
    }

    /// <summary>A block definition: the entities it holds, drawn relative to its origin.</summary>
    public class BlockView : Entity, IInsertionSupport, IEnumerable<object>
    {
        public Point3D Origin { get; set; }
        public List<object> Members { get; } = new List<object>();
        public IEnumerator<object> GetEnumerator() => Members.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ListAsICollectionOfEntities : ICollectionOfEntities
    {
        private readonly List<ISnapIn> _entities;
        public ListAsICollectionOfEntities(List<ISnapIn> entities) { _entities = entities; }
        public IEnumerator<ISnapIn> GetEnumerator() => _entities.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SelectionOfEntities : ISelectionOfEntities
    {
        private readonly List<uint> _serialNumbers = new List<uint>();
        public void Add(uint serialNumber) => _serialNumbers.Add(serialNumber);
        public IEnumerator<uint> GetEnumerator() => _serialNumbers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal static class EntityText
    {
        /// <summary>One line per entity: serial number, type and name.</summary>
        internal static IEnumerable<string> Lines(IEnumerable<ISnapIn> entities) =>
            entities.Select(e => $"{e.SerialNumber}\t{e.GetType().Name}\t{(e as IName)?.Name}");
    }
}

namespace Trimble.Vce.Core.Server
{
    public static class TheServer
    {
        /// <summary>Writes the project as text: its names, then one line per entity.</summary>
        public static void SaveAs(IProject project, string path, bool asCopy)
        {
            var p = (Project)project;
            File.WriteAllLines(path, new[] { p.ProjectName, p.FileName }.Concat(EntityText.Lines(p.Concordance.Members)));
        }
    }
}

namespace Trimble.Vce.Data.RawData
{
    public class FileProperties : IFileProperties
    {
        public string FullName { get; set; }
        public string CreationTimeString { get; set; }

        /// <summary>SHA-1 of the full name, as hex.</summary>
        public string ComputeFileHashCode()
        {
            using (var sha = SHA1.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(FullName ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }
    }

    /// <summary>A record of imported data and the entities that came with it.</summary>
    public class RawDataBlock : Entity, IFilePropertiesSnapIn
    {
        public IFileProperties FileProperties { get; } = new FileProperties();
        public string UniqueID { get; set; }
        public ISelectionOfEntities RelatedObjects { get; } = new SelectionOfEntities();
    }

    public class RawDataContainer : EntityContainerBase, IEnumerable<RawDataBlock>
    {
        private RawDataContainer(Project project) : base(project) { }
        public static RawDataContainer ProvideRawDataContainer(IProject project) =>
            ((Project)project).Provide(() => new RawDataContainer((Project)project));
        IEnumerator<RawDataBlock> IEnumerable<RawDataBlock>.GetEnumerator() => Members<RawDataBlock>().GetEnumerator();
    }
}

namespace Trimble.Vce.Data.VCL
{
    public interface IExportInputData
    {
        ICollectionOfEntities Selection { get; }
        string FileName { get; set; }
    }

    public class VclExporter
    {
        /// <summary>Writes the selected entities as text, one line each.</summary>
        public void Export(IProject project, IExportInputData input, string path) =>
            File.WriteAllLines(path, EntityText.Lines(input.Selection));
    }
}

namespace Trimble.Vce.Graphics
{
    public static class ByLayer
    {
        /// <summary>The colour that stands for "use the layer's colour".</summary>
        public static Color Color { get; } = Color.FromArgb(0, 1, 1, 1);
    }
}
