// Stand-in for the CAD host SDK of part 004: shells, IFC meshes and BIM entities that hold what they are given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Data.Construction.IFC.DataRecords;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Triangulation;

namespace Trimble.Vce.Triangulation
{
    public enum TriangulationContext { ThreeD }
}

namespace Trimble.Vce.Interfaces.BIMInterfaces
{
    /// <summary>Faces as a count followed by that many vertex indices; vertices as x, y, z triples.</summary>
    public interface IShell3DData
    {
        int[] GetIndices(TriangulationContext context);
        IList<double> GetVerticesRaw(TriangulationContext context);
    }

    public interface IPropertyRecord
    {
        PropertyType Type { get; }
        string Category { get; }
        string Name { get; }
        object Value { get; }
    }

    public interface IBIMEntity : ISnapIn
    {
        Guid BIMGuid { get; }
        string Name { get; }
        string Description { get; }
        IBIMEntity Parent { get; }
        IEnumerable<IBIMEntity> GetChildEntities();
        IEnumerable<object> GetGeometry();
        int PropertiesCount { get; }
        IPropertyRecord GetProperty(int index);
        void AddProperty(IPropertyRecord property);
        /// <summary>Adds a child entity made from the record.</summary>
        IBIMEntity AddEntity(EntityRecord record);
        /// <summary>Adds a geometry (a shell) to this entity.</summary>
        T Add<T>() where T : Shell3D, new();
    }

    public interface IBIMEntityHierarchicalFactory
    {
        IBIMEntity GetBIMEntity(IProject project, int id);
    }
}

namespace Trimble.Vce.Data
{
    /// <summary>A solid or surface given as faces over a vertex list; Color is an ARGB value.</summary>
    public class Shell3D : Entity, IShell3DData, IName, IViewMember
    {
        private readonly List<Point3D> _vertices = new List<Point3D>();
        private readonly List<int> _faces = new List<int>();

        public string Name { get; set; }
        public uint Layer { get; set; }
        public int Color { get; set; }
        System.Drawing.Color IViewMember.Color => System.Drawing.Color.FromArgb(Color);

        /// <summary>Adds a shell: faces are a count followed by that many indices into the shell's own vertices.</summary>
        public void CreateShell(int shellIndex, Guid shellGuid, Point3D[] vertices, int[] faces, Point3D[] normals, int color)
        {
            var offset = _vertices.Count;
            for (var i = 0; i < faces.Length; i += faces[i] + 1)
            {
                _faces.Add(faces[i]);
                _faces.AddRange(faces.Skip(i + 1).Take(faces[i]).Select(v => v + offset));
            }
            _vertices.AddRange(vertices);
            Color = color;
        }

        public int[] GetIndices(TriangulationContext context) => _faces.ToArray();
        public IList<double> GetVerticesRaw(TriangulationContext context) => _vertices.SelectMany(v => new[] { v.X, v.Y, v.Z }).ToList();
    }
}

namespace Trimble.Vce.Data.Construction.IFC.DataRecords
{
    public enum BimHierarchyType { BuildingElement }

    public enum PropertyType { Standard, Text, Identifier, Real, LogicalOrLogicalEnum, Boolean, Length, Area, Volume, Angle, Mass, Time }

    public class EntityRecord
    {
        public EntityRecord(int id, string name, string description, Guid guid, pAffineTransform3 placement, BimHierarchyType hierarchyType)
        {
            Id = id;
            Name = name;
            Description = description;
            Guid = guid;
        }

        public int Id { get; }
        public string Name { get; }
        public string Description { get; }
        public Guid Guid { get; }
    }

    public class PropertyRecord : IPropertyRecord
    {
        public PropertyRecord(PropertyType type, string category, string name, object value)
        {
            Type = type;
            Category = category;
            Name = name;
            Value = value;
        }

        public PropertyType Type { get; }
        public string Category { get; }
        public string Name { get; }
        public object Value { get; }
    }
}

namespace Trimble.Vce.Data.Construction.IFC
{
    public class pVector3
    {
        public pVector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class pAffineTransform3
    {
        public pAffineTransform3(pVector3 origin, pVector3 xAxis, pVector3 zAxis) { }
    }

    public class pAngle
    {
        public pAngle(double radians) { Radians = radians; }
        public double Radians { get; }
    }

    /// <summary>A shell that belongs to a BIM entity.</summary>
    public class IFCMesh : Shell3D
    {
        public IBIMEntity BIMEntity { get; internal set; }
    }

    /// <summary>A BIM entity made from a record: its properties, children and shells.</summary>
    public class BIMEntity : Entity, IBIMEntity, IName
    {
        private readonly List<IBIMEntity> _children = new List<IBIMEntity>();
        private readonly List<IPropertyRecord> _properties = new List<IPropertyRecord>();
        private readonly List<object> _geometry = new List<object>();

        public BIMEntity(EntityRecord record, IBIMEntity parent)
        {
            Record = record;
            Parent = parent;
        }

        public EntityRecord Record { get; }
        public Guid BIMGuid => Record.Guid;
        public string Name => Record.Name;
        public string Description => Record.Description;
        public IBIMEntity Parent { get; }
        public IEnumerable<IBIMEntity> GetChildEntities() => _children;
        public IEnumerable<object> GetGeometry() => _geometry;
        public int PropertiesCount => _properties.Count;
        public IPropertyRecord GetProperty(int index) => _properties[index];
        public void AddProperty(IPropertyRecord property) => _properties.Add(property);

        public IBIMEntity AddEntity(EntityRecord record)
        {
            var child = Project.Add(new BIMEntity(record, this));
            _children.Add(child);
            return child;
        }

        public T Add<T>() where T : Shell3D, new()
        {
            var shell = Project.Add(new T());
            if (shell is IFCMesh mesh) mesh.BIMEntity = this;
            _geometry.Add(shell);
            return shell;
        }
    }

    public class BIMEntityHierarchicalFactory : IBIMEntityHierarchicalFactory
    {
        private readonly List<EntityRecord> _records;
        public BIMEntityHierarchicalFactory(List<EntityRecord> records) { _records = records; }

        /// <summary>Adds the entity of the record with the given id to the project.</summary>
        public IBIMEntity GetBIMEntity(IProject project, int id) =>
            ((Project)project).Add(new BIMEntity(_records.First(r => r.Id == id), null));
    }
}
