// Stand-in for the CAD host SDK of part 004: feature definitions, hosted features, attributes and feature codes that hold what they are given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Core.Features;
using Trimble.Vce.Features.Attributes;
using Trimble.Vce.Features.FeatureCoding;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Data;
using Trimble.Vce.Interfaces.FeatureCoding;
using Trimble.Vce.Interfaces.FeatureDefinitions;
using Trimble.Vce.Interfaces.SnapIn;

namespace Trimble.Vce.Interfaces.FeatureCoding
{
    public interface IFeatureCodeDefinition
    {
        string Code { get; set; }
    }

    public interface IFeatureCodeHost
    {
        bool IsHosting { get; }
        IList<FeatureCode> FeatureCodes { get; }
    }
}

namespace Trimble.Vce.Interfaces.FeatureDefinitions
{
    /// <summary>GeomTypeCircle names the point kind, GeomTypePolyline the line kind.</summary>
    public enum GeometryTypes
    {
        Point,
        Line,
        Polygon,
        GeomTypeCircle = Point,
        GeomTypePolyline = Line
    }

    public enum AttributeTypes { String, Integer, Double, Date, Time, List, File, Photo }
    public enum EntryMethods { Optional, Edit }
    public enum DateDisplayFormats { }
    public enum TimeDisplayFormats { }

    public interface IFeatureDefinitionBlock
    {
        FeatureDefinitionCollection FeatureDefinitions { get; }
    }

    public interface IFeatureDefinition : IFeatureCodeDefinition, ISnapIn
    {
        string Name { get; set; }
        string Category { get; set; }
        uint Layer { get; set; }
        GeometryTypes GeometryType { get; }
        AttributeDefinitionCollection AttributeDefinitions { get; }
    }

    public interface IPointFeatureDefinition : IFeatureDefinition { }
    public interface IPolygonFeatureDefinition : IFeatureDefinition { }

    public interface ILineFeatureDefinition : IFeatureDefinition
    {
        /// <summary>Serial number of the line definition used when none is given.</summary>
        uint DefaultLineDefinition { get; }
    }

    public interface ILineDefinition : ISnapIn { }

    public interface IAttributeDefinition : ISnapIn
    {
        string Name { get; set; }
        string Description { get; set; }
        EntryMethods EntryMethod { get; set; }
        AttributeTypes Type { get; }
    }

    public interface IRangeAttributeDefinition<T> : IAttributeDefinition
    {
        T DefaultValue { get; set; }
        T MaximumValue { get; set; }
        T MinimumValue { get; set; }
    }

    public interface IStringAttributeDefinition : IAttributeDefinition
    {
        string DefaultValue { get; set; }
        uint MaximumLength { get; set; }
    }

    public interface IIntegerAttributeDefinition : IRangeAttributeDefinition<int> { }

    public interface IDoubleAttributeDefinition : IRangeAttributeDefinition<double>
    {
        byte Decimals { get; set; }
    }

    public interface IDateAttributeDefinition : IAttributeDefinition
    {
        DateTime DefaultValue { get; set; }
        DateDisplayFormats DisplayFormat { get; set; }
    }

    public interface ITimeAttributeDefinition : IAttributeDefinition
    {
        DateTime DefaultValue { get; set; }
        TimeDisplayFormats DisplayFormat { get; set; }
    }

    public interface IListAttributeDefinition : IAttributeDefinition
    {
        string[] Items { get; set; }
        int DefaultItemIndex { get; set; }
    }

    public interface IFileAttributeDefinition : IAttributeDefinition { }
    public interface IPhotoAttributeDefinition : IAttributeDefinition { }

    /// <summary>A feature: an instance of a definition, with one attribute per attribute definition.</summary>
    public interface IFeature : ISnapIn
    {
        IFeatureDefinition Definition { get; }
        IAttributeBase[] Attributes { get; }
        IEnumerable<IFeatureCodeHost> FeatureCodeHosts { get; }
    }

    public interface IFeatureHost
    {
        bool IsHosting { get; }
        IFeature Provide();
    }

    public interface IPointFeatureHost : IFeatureHost
    {
        IFeature CreateAndHost(IPointFeatureDefinition definition);
    }

    public interface ILineFeatureHost : IFeatureHost
    {
        IFeature CreateAndHost(ILineFeatureDefinition definition, ILineDefinition lineDefinition);
    }

    public interface IPolygonFeatureHost : IFeatureHost
    {
        IFeature CreateAndHost(IPolygonFeatureDefinition definition);
    }

    public interface IAttributeBase
    {
        string Name { get; }
        AttributeTypes Type { get; }
        object GetValue();
    }

    public interface IStringAttribute : IAttributeBase { string Value { get; set; } }
    public interface IIntegerAttribute : IAttributeBase { int Value { get; set; } }
    public interface IDoubleAttribute : IAttributeBase { double Value { get; set; } }
    public interface IDateAttribute : IAttributeBase { DateTime Value { get; set; } }
    public interface ITimeAttribute : IAttributeBase { DateTime Value { get; set; } }
    public interface IListAttribute : IAttributeBase { string Value { get; set; } }
    public interface IFileAttribute : IAttributeBase { IFilePropertiesSnapIn Value { get; set; } }
    public interface IPhotoAttribute : IAttributeBase { IFilePropertiesSnapIn Value { get; set; } }

    /// <summary>The feature definitions of a block; new ones are added to the block's project.</summary>
    public class FeatureDefinitionCollection : IEnumerable<IFeatureDefinition>
    {
        private readonly Project _project;
        private readonly List<IFeatureDefinition> _definitions = new List<IFeatureDefinition>();

        internal FeatureDefinitionCollection(Project project) { _project = project; }

        public IFeatureDefinition Add(GeometryTypes geometryType)
        {
            FeatureDefinition definition;
            switch (geometryType)
            {
                case GeometryTypes.Point: definition = new PointFeatureDefinition(_project); break;
                case GeometryTypes.Line: definition = new LineFeatureDefinition(_project, _project.Add(new LineDefinition()).SerialNumber); break;
                default: definition = new PolygonFeatureDefinition(_project); break;
            }
            _definitions.Add(_project.Add(definition));
            return definition;
        }

        public IFeatureDefinition Lookup(string code, GeometryTypes geometryType) =>
            _definitions.FirstOrDefault(d => d.Code == code && d.GeometryType == geometryType);

        public IEnumerator<IFeatureDefinition> GetEnumerator() => _definitions.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AttributeDefinitionCollection : IEnumerable<IAttributeDefinition>
    {
        private readonly Project _project;
        private readonly List<AttributeDefinition> _definitions = new List<AttributeDefinition>();

        internal AttributeDefinitionCollection(Project project) { _project = project; }

        public IAttributeDefinition Add(AttributeTypes type)
        {
            AttributeDefinition definition;
            switch (type)
            {
                case AttributeTypes.Integer: definition = new IntegerAttributeDefinition(); break;
                case AttributeTypes.Double: definition = new DoubleAttributeDefinition(); break;
                case AttributeTypes.Date: definition = new DateAttributeDefinition(); break;
                case AttributeTypes.Time: definition = new TimeAttributeDefinition(); break;
                case AttributeTypes.List: definition = new ListAttributeDefinition(); break;
                case AttributeTypes.File: definition = new FileAttributeDefinition(); break;
                case AttributeTypes.Photo: definition = new PhotoAttributeDefinition(); break;
                default: definition = new StringAttributeDefinition(); break;
            }
            _definitions.Add(_project.Add(definition));
            return definition;
        }

        internal IAttributeBase[] CreateAttributes() => _definitions.Select(d => d.CreateAttribute()).ToArray();
        public IEnumerator<IAttributeDefinition> GetEnumerator() => _definitions.Cast<IAttributeDefinition>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class FeatureDefinition : Entity, IFeatureDefinition
    {
        protected FeatureDefinition(Project project, GeometryTypes geometryType)
        {
            GeometryType = geometryType;
            AttributeDefinitions = new AttributeDefinitionCollection(project);
        }

        public string Code { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public uint Layer { get; set; }
        public GeometryTypes GeometryType { get; }
        public AttributeDefinitionCollection AttributeDefinitions { get; }
    }

    public class PointFeatureDefinition : FeatureDefinition, IPointFeatureDefinition
    {
        internal PointFeatureDefinition(Project project) : base(project, GeometryTypes.Point) { }
    }

    public class PolygonFeatureDefinition : FeatureDefinition, IPolygonFeatureDefinition
    {
        internal PolygonFeatureDefinition(Project project) : base(project, GeometryTypes.Polygon) { }
    }

    public class LineFeatureDefinition : FeatureDefinition, ILineFeatureDefinition
    {
        internal LineFeatureDefinition(Project project, uint defaultLineDefinition) : base(project, GeometryTypes.Line)
        {
            DefaultLineDefinition = defaultLineDefinition;
        }

        public uint DefaultLineDefinition { get; }
    }

    public class LineDefinition : Entity, ILineDefinition { }

    public abstract class AttributeDefinition : Entity, IAttributeDefinition
    {
        protected AttributeDefinition(AttributeTypes type) { Type = type; }
        public string Name { get; set; }
        public string Description { get; set; }
        public EntryMethods EntryMethod { get; set; }
        public AttributeTypes Type { get; }
        internal abstract IAttributeBase CreateAttribute();
    }

    public class StringAttributeDefinition : AttributeDefinition, IStringAttributeDefinition
    {
        public StringAttributeDefinition() : base(AttributeTypes.String) { }
        public string DefaultValue { get; set; }
        public uint MaximumLength { get; set; }
        internal override IAttributeBase CreateAttribute() => new StringAttribute(Name) { Value = DefaultValue };
    }

    public class IntegerAttributeDefinition : AttributeDefinition, IIntegerAttributeDefinition
    {
        public IntegerAttributeDefinition() : base(AttributeTypes.Integer) { }
        public int DefaultValue { get; set; }
        public int MaximumValue { get; set; }
        public int MinimumValue { get; set; }
        internal override IAttributeBase CreateAttribute() => new IntegerAttribute(Name) { Value = DefaultValue };
    }

    public class DoubleAttributeDefinition : AttributeDefinition, IDoubleAttributeDefinition
    {
        public DoubleAttributeDefinition() : base(AttributeTypes.Double) { }
        public double DefaultValue { get; set; }
        public double MaximumValue { get; set; }
        public double MinimumValue { get; set; }
        public byte Decimals { get; set; }
        internal override IAttributeBase CreateAttribute() => new DoubleAttribute(Name) { Value = DefaultValue };
    }

    public class DateAttributeDefinition : AttributeDefinition, IDateAttributeDefinition
    {
        public DateAttributeDefinition() : base(AttributeTypes.Date) { }
        public DateTime DefaultValue { get; set; }
        public DateDisplayFormats DisplayFormat { get; set; }
        internal override IAttributeBase CreateAttribute() => new DateAttribute(Name) { Value = DefaultValue };
    }

    public class TimeAttributeDefinition : AttributeDefinition, ITimeAttributeDefinition
    {
        public TimeAttributeDefinition() : base(AttributeTypes.Time) { }
        public DateTime DefaultValue { get; set; }
        public TimeDisplayFormats DisplayFormat { get; set; }
        internal override IAttributeBase CreateAttribute() => new TimeAttribute(Name) { Value = DefaultValue };
    }

    public class ListAttributeDefinition : AttributeDefinition, IListAttributeDefinition
    {
        public ListAttributeDefinition() : base(AttributeTypes.List) { }
        public string[] Items { get; set; } = new string[0];
        public int DefaultItemIndex { get; set; }
        internal override IAttributeBase CreateAttribute() =>
            new ListAttribute(Name) { Value = DefaultItemIndex >= 0 && DefaultItemIndex < Items.Length ? Items[DefaultItemIndex] : null };
    }

    public class FileAttributeDefinition : AttributeDefinition, IFileAttributeDefinition
    {
        public FileAttributeDefinition() : base(AttributeTypes.File) { }
        internal override IAttributeBase CreateAttribute() => new FileAttribute(Name);
    }

    public class PhotoAttributeDefinition : AttributeDefinition, IPhotoAttributeDefinition
    {
        public PhotoAttributeDefinition() : base(AttributeTypes.Photo) { }
        internal override IAttributeBase CreateAttribute() => new PhotoAttribute(Name);
    }
}

namespace Trimble.Vce.Features.Attributes
{
    public abstract class AttributeBase<T> : IAttributeBase
    {
        protected AttributeBase(string name, AttributeTypes type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public AttributeTypes Type { get; }
        public T Value { get; set; }
        public object GetValue() => Value;
    }

    public class StringAttribute : AttributeBase<string>, IStringAttribute { public StringAttribute(string name) : base(name, AttributeTypes.String) { } }
    public class IntegerAttribute : AttributeBase<int>, IIntegerAttribute { public IntegerAttribute(string name) : base(name, AttributeTypes.Integer) { } }
    public class DoubleAttribute : AttributeBase<double>, IDoubleAttribute { public DoubleAttribute(string name) : base(name, AttributeTypes.Double) { } }
    public class DateAttribute : AttributeBase<DateTime>, IDateAttribute { public DateAttribute(string name) : base(name, AttributeTypes.Date) { } }
    public class TimeAttribute : AttributeBase<DateTime>, ITimeAttribute { public TimeAttribute(string name) : base(name, AttributeTypes.Time) { } }
    public class ListAttribute : AttributeBase<string>, IListAttribute { public ListAttribute(string name) : base(name, AttributeTypes.List) { } }
    public class FileAttribute : AttributeBase<IFilePropertiesSnapIn>, IFileAttribute { public FileAttribute(string name) : base(name, AttributeTypes.File) { } }
    public class PhotoAttribute : AttributeBase<IFilePropertiesSnapIn>, IPhotoAttribute { public PhotoAttribute(string name) : base(name, AttributeTypes.Photo) { } }

    /// <summary>Attribute tables kept for other entities: per entity serial number, a cell name and its value.</summary>
    public class UserDefinedAttributes : Entity
    {
        private readonly Dictionary<uint, Dictionary<string, object>> _cells = new Dictionary<uint, Dictionary<string, object>>();

        public void SetAssociatedAttribute(uint serialNumber, string cell, object value) =>
            (_cells.TryGetValue(serialNumber, out var d) ? d : _cells[serialNumber] = new Dictionary<string, object>())[cell] = value;

        public IDictionary<string, object> GetAssociatedAttributes(uint serialNumber) =>
            _cells.TryGetValue(serialNumber, out var d) ? new Dictionary<string, object>(d) : new Dictionary<string, object>();
    }
}

namespace Trimble.Vce.Features.FeatureCoding
{
    /// <summary>A feature code given to a feature, with the feature's attributes.</summary>
    public class FeatureCode : Entity
    {
        public string Code { get; set; }
        public IAttributeBase[] Attributes { get; set; } = new IAttributeBase[0];
    }

    /// <summary>Parses a feature code into its nodes (words) and writes them to a feature code host.</summary>
    public class FeatureCodeObservation
    {
        private readonly Project _project;
        private IFeatureCodeHost _host;

        public FeatureCodeObservation(IProject project) { _project = (Project)project; }

        public List<string> FeatureNodeList { get; private set; } = new List<string>();

        public void UpdateFeatureCode(string code) =>
            FeatureNodeList = (code ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        public void Populate(IFeatureCodeHost host) => _host = host;
        public void UpdateFeatureNodes(List<string> nodes) => FeatureNodeList = nodes.ToList();

        /// <summary>Replaces the host's feature codes with one made of the nodes.</summary>
        public void UpdateRawFeature()
        {
            var code = _project.Add(new FeatureCode { Code = string.Join(" ", FeatureNodeList), Attributes = (_host as IFeature)?.Attributes ?? new IAttributeBase[0] });
            _host.FeatureCodes.Clear();
            _host.FeatureCodes.Add(code);
        }
    }
}

namespace Trimble.Vce.Core.Features
{
    /// <summary>A feature hosted by an entity; it is also the host of its feature codes.</summary>
    public class HostedFeature : Entity, IFeature, IFeatureCodeHost
    {
        private HostedFeature(IFeatureDefinition definition)
        {
            Definition = definition;
            Attributes = ((FeatureDefinition)definition).AttributeDefinitions.CreateAttributes();
        }

        public IFeatureDefinition Definition { get; }
        public IAttributeBase[] Attributes { get; }
        public IEnumerable<IFeatureCodeHost> FeatureCodeHosts => new[] { this };
        public IList<FeatureCode> FeatureCodes { get; } = new List<FeatureCode>();
        public bool IsHosting => FeatureCodes.Count > 0;

        internal static IFeature Create(Entity host, IFeatureDefinition definition) => host.Project.Add(new HostedFeature(definition));
    }

    public class FeatureDefinitionBlock : Entity, IFeatureDefinitionBlock
    {
        internal FeatureDefinitionBlock(Project project) { FeatureDefinitions = new FeatureDefinitionCollection(project); }
        public FeatureDefinitionCollection FeatureDefinitions { get; }
    }

    public class FeatureDefinitionBlockContainer
    {
        private readonly Project _project;
        internal FeatureDefinitionBlockContainer(Project project) { _project = project; }
        public IFeatureDefinitionBlock Add() => _project.Add(new FeatureDefinitionBlock(_project));
    }

    /// <summary>The project's feature settings (concordance serial number 18): the feature definition block in use.</summary>
    public class FeatureSettings : Entity
    {
        public IFeatureDefinitionBlock FeatureDefinitionBlock { get; set; }
        public FeatureDefinitionBlockContainer FeatureDefinitionBlockContainer => new FeatureDefinitionBlockContainer(Project);
    }
}
