/*
 * Lists the categories a MicroStation element can fall under for export, each with explicit
 * numbers and a Description text. ExportedData.ToSummary uses the GetDescription text of a
 * category to name the category level of a summary row, so editing a description changes the row
 * paths and the duplicate counting keyed on them.
 */
using System.ComponentModel;

namespace OpenRoadsQuadri
{
    internal enum MicroStationElementCategory
    {
        /// <summary>
        /// Zero is the enum's default, so an unassigned category reads as Unsupported.
        /// </summary>
        [Description("Unsupported")]
        Unsupported = 0,
        [Description("DTM")]
        Dtm = 1,
        [Description("Meshes")]
        Mesh = 2,
        [Description("Cells")]
        Cell = 3,
        [Description("Boundary Representation Cells")]
        BrepCell = 4,
        [Description("Solids")]
        Solid = 5,
        [Description("Lines")]
        Line = 6,
        [Description("Shapes")]
        Shape = 7,
        [Description("Complex Strings")]
        ComplexString = 8,
        [Description("Line Strings")]
        LineString = 9,
        [Description("Complex Shapes")]
        ComplexShape = 10,
        [Description("Arcs")]
        Arc = 11,
        [Description("Text Labels")]
        Text = 12,
        [Description("Shared Cells")]
        SharedCell = 13,
        [Description("Cones")]
        Cone = 14,
        [Description("Ellipses")]
        Ellipse = 15,
        [Description("Parametric Cells")]
        ParametricCell = 16,
        [Description("Grouped Holes")]
        GroupedHole = 17,
        [Description("Extended Elements")]
        ExtendedElement = 18,
        [Description("Surface Elements")]
        SurfaceElement = 19,
        [Description("Text Node")]
        TextNode = 20,
        [Description("BSplineCurve")]
        BSplineCurve = 21,
        [Description("BSplineSurface")]
        BSplineSurface = 22
    }
}
