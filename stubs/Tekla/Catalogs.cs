// Stand-in for the structural CAD host SDK: the model's catalogs (shapes and user property definitions).
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using HostModel = Tekla.Structures.Model.Model;

namespace Tekla.Structures.Catalogs
{
    public enum CatalogObjectTypeEnum
    {
        PART
    }

    /// <summary>Special field kinds; an ordinary field has none of them.</summary>
    public enum UserPropertyFieldTypeEnum
    {
        CATALOG_DATE_FIELD = 1
    }

    public class CatalogHandler
    {
        public bool GetConnectionStatus() => HostModel.Open != null;

        public ShapeItemEnumerator GetShapeItems() =>
            new ShapeItemEnumerator(HostModel.Open?.Shapes.ToList() ?? new List<ShapeItem>());

        public UserPropertyItemEnumerator GetUserPropertyItems() =>
            new UserPropertyItemEnumerator(HostModel.Open?.UserPropertyItems.ToList() ?? new List<UserPropertyItem>());
    }

    /// <summary>A named shape defined by a faceted brep, used by the parts whose profile names it.</summary>
    public class ShapeItem
    {
        public string Name { get; set; } = "";
        public FacetedBrep ShapeFacetedBrep { get; set; }

        /// <summary>Adds the shape to the catalog. False when no model is open, the name is empty or
        /// taken, or the brep is missing or has a loop index outside its vertices.</summary>
        public bool Insert()
        {
            var shapes = HostModel.Open?.Shapes;
            FacetedBrep brep = ShapeFacetedBrep;
            if (shapes == null || string.IsNullOrEmpty(Name) || shapes.Any(s => s.Name == Name) || brep?.Vertices == null || brep.OuterLoops == null)
                return false;
            var loops = brep.OuterLoops.Concat(brep.InnerLoops.Values.SelectMany(l => l));
            if (loops.Any(loop => loop == null || loop.Any(i => i < 0 || i >= brep.Vertices.Length)))
                return false;
            shapes.Add(this);
            return true;
        }

        public bool Delete() => HostModel.Open?.Shapes.Remove(this) == true;
    }

    public class ShapeItemEnumerator
    {
        private readonly List<ShapeItem> items;
        private int index = -1;

        internal ShapeItemEnumerator(List<ShapeItem> items) { this.items = items; }

        public ShapeItem Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext() => index < items.Count && ++index < items.Count;

        public void Reset() => index = -1;
    }

    /// <summary>The definition of a user property: name, label, kinds of object, value options.</summary>
    public class UserPropertyItem
    {
        public string Name { get; set; } = "";
        public UserPropertyFieldTypeEnum FieldType { get; set; }

        /// <summary>Stand-in data: what the definition holds.</summary>
        public string Label { get; set; } = "";
        public List<CatalogObjectTypeEnum> ObjectTypes { get; } = new List<CatalogObjectTypeEnum>();
        public List<KeyValuePair<int, string>> Options { get; } = new List<KeyValuePair<int, string>>();

        public string GetLabel() => Label;

        /// <summary>Fills the list with this definition's object kinds, replacing what it held.</summary>
        public bool GetObjectTypes(ref List<CatalogObjectTypeEnum> objectTypes)
        {
            objectTypes.Clear();
            objectTypes.AddRange(ObjectTypes);
            return true;
        }

        /// <summary>Fills the list with the value options (value, text), replacing what it held.</summary>
        public bool GetOptions(ref List<KeyValuePair<int, string>> options)
        {
            options.Clear();
            options.AddRange(Options);
            return true;
        }
    }

    public class UserPropertyItemEnumerator
    {
        private readonly List<UserPropertyItem> items;
        private int index = -1;

        internal UserPropertyItemEnumerator(List<UserPropertyItem> items) { this.items = items; }

        public UserPropertyItem Current => index >= 0 && index < items.Count ? items[index] : null;

        public bool MoveNext() => index < items.Count && ++index < items.Count;
    }
}
