// Stand-in for the structural CAD host SDK: the model view (selection, picking, temporary graphics, colours).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;
using HostModel = Tekla.Structures.Model.Model;

namespace Tekla.Structures.Model.UI
{
    /// <summary>The objects selected in the view.</summary>
    public class ModelObjectSelector
    {
        public ModelObjectEnumerator GetSelectedObjects() =>
            new ModelObjectEnumerator(HostModel.Open?.Selection ?? new List<ModelObject>());

        /// <summary>Replaces the selection with the given objects; false when no model is open.</summary>
        public bool Select(ArrayList objects)
        {
            OpenModel model = HostModel.Open;
            if (model == null) return false;
            model.Selection.Clear();
            model.Selection.AddRange(objects.OfType<ModelObject>());
            return true;
        }
    }

    public class Picker
    {
        public enum PickObjectEnum
        {
            PICK_ONE_OBJECT
        }

        /// <summary>The stand-in's user picks the first selected object; null when nothing is selected.</summary>
        public ModelObject PickObject(PickObjectEnum type, string prompt) =>
            HostModel.Open?.Selection.FirstOrDefault();
    }

    public class Color
    {
        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }
        public double Transparency { get; set; }

        public Color() { }
        public Color(double red, double green, double blue) { Red = red; Green = green; Blue = blue; }
    }

    public class GraphicPolyLine
    {
        public enum LineType
        {
            Solid
        }

        public Color Color { get; set; } = new Color();
        public LineType Type { get; set; }
        public int Width { get; set; }
        public PolyLine PolyLine { get; set; }
    }

    /// <summary>Temporary graphics in the view. The stand-in records the texts drawn.</summary>
    public class GraphicsDrawer
    {
        public static readonly List<KeyValuePair<Point, string>> DrawnTexts = new List<KeyValuePair<Point, string>>();

        public bool DrawPolyLine(GraphicPolyLine polyLine) => true;

        public bool DrawText(Point location, string text, Color color)
        {
            lock (DrawnTexts) DrawnTexts.Add(new KeyValuePair<Point, string>(location, text));
            return true;
        }
    }

    /// <summary>The colour an object is given in the view. The stand-in's view gives none, so none is found.</summary>
    public static class ModelObjectVisualization
    {
        public static bool GetRepresentation(ModelObject modelObject, ref Color color) => false;
    }
}
