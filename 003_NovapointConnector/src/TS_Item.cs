using Tekla.Structures.Catalogs;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace NovapointConnector
{
    /// <summary>
    /// The catalog shape of one imported feature, built from its faceted brep input. internalStatus
    /// stays empty while the item is usable and otherwise tells why it is not.
    /// </summary>
    public class TS_Item
    {
        public string internalStatus = "";
        public string ShapeName { get; private set; }
        private ShapeItem ShapeItem { get; } = new ShapeItem();

        /// <summary>
        /// The brep part in the model that shows this shape.
        /// </summary>
        public Brep InternalBrep { get; set; }

        public TS_Item(string inputShapeName, QuadriType inputType, FacetedBrepInput inputFBrep)
        {
            ShapeName = inputShapeName;

            if (inputFBrep == null || inputFBrep.fBrepVerticesTotal == null || inputFBrep.fBrepOuterloops == null
                || inputFBrep.fBrepVerticesTotal.Length == 0 || inputFBrep.fBrepOuterloops.Length == 0)
            {
                internalStatus = "has no geometry to build a shape from.";
                return;
            }
            ShapeItem.ShapeFacetedBrep = new FacetedBrep(inputFBrep.fBrepVerticesTotal, inputFBrep.fBrepOuterloops, inputFBrep.fBrepInnerLoop);
        }

        /// <summary>
        /// Inserts the shape into the catalog. The name is made unique against the catalog only
        /// now, so several items made with one initial name each get their own shape.
        /// </summary>
        public bool InsertShapeItem()
        {
            if (internalStatus != "")
            {
                return false;
            }
            ShapeItem.Name = ShapeNameHandler.CreateValidShapeName(ShapeName);
            if (!ShapeItem.Insert())
            {
                internalStatus = "could not be inserted as shape " + ShapeItem.Name + ".";
                return false;
            }
            ShapeName = ShapeItem.Name;
            return true;
        }
    }
}
