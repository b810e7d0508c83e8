using System.Collections.Generic;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces.SnapIn;

#region Struct Classes

//This is an aggregation of structs that could be used

namespace TBCQuadri.Proxies
{

    /// <summary>
    /// A struct representing the dimensions of a circularly shelled node -- specifically a manhole.
    /// </summary>
    public struct CircularShellDimensions
    {
        public double Diameter { get; set; }
        public double Thickness { get; set; }
    }

    /// <summary>
    /// A struct representing the dimensions of a rectangularly shelled node.
    /// </summary>
    public struct RectangularShellDimensions
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Thickness { get; set; }
    }

    /// <summary>
    /// A struct representing the dimensions of a user-shape defined shelled node.
    /// </summary>
    public struct UserDefinedShellDimensions
    {
        public double Height { get; set; }
        public double Thickness { get; set; }
        /// <summary>
        /// A shape given as a list of point lists.
        /// </summary>
        public List<List<Point3D>> ShapeDefinition { get; set; }
    }

    /// <summary>
    /// A struct representing the dimensions of a junction box.
    /// </summary>
    public struct JunctionBoxDimensions
    {
        public double Width { get; set; }
        public double Length { get; set; }
        public double Thickness { get; set; }
        /// <summary>
        /// Filled from the node's orientation, not from the box.
        /// </summary>
        public double Orientation { get; set; }
    }

    /// <summary>
    /// A struct representing the dimensions of a fitting.
    /// </summary>
    public struct FittingDimensions
    {
        public List<double> Diameters { get; set; }
        public double Width { get; set; }
        public double Scale { get; set; }
        /// <summary>
        /// A block resolved from the project concordance. It is null when there is no block.
        /// </summary>
        public IInsertionSupport BlockView { get; set; }
    }

    /// <summary>
    /// A struct representing the dimensions of a headwall.
    /// </summary>
    public struct HeadwallDimensions
    {
        public double Width { get; set; }
        public double Scale { get; set; }
        public IInsertionSupport BlockView { get; set; }
    }

    /// <summary>
    /// A struct representing the dimensions of an arbitrary node.
    /// </summary>
    public struct NodeDimensions
    {
        /// <summary>
        /// A union of every node kind's fields. Only the fields that belong to NodeType are filled;
        /// the others keep their defaults.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        public double Length { get; set; }
        public double Diameter { get; set; }
        public double Thickness { get; set; }
        public double Orientation { get; set; }
        public List<double> Diameters { get; set; }
        public double Scale { get; set; }
        public IInsertionSupport BlockView { get; set; }
        public UtilityNodeType NodeType { get; set; }
    }
    #endregion
}
