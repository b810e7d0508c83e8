/*
 * Reads a utility node's type and size from the site improvement attached to it. The node type
 * comes from the runtime class of that improvement. Each type-specific property fills its struct
 * only when the class matches, and otherwise returns the struct's default, with zeros and null
 * lists. GetNodeDimensions picks the type once and copies the matching struct's values into one
 * NodeDimensions, zeroing the fields that type does not use.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Data.Construction.Materials;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Utility;

namespace TBCQuadri.Proxies
{
    /// <summary>
    /// Proxy for a <see cref="T:Trimble.Vce.Utility.UtilityNode"/>
    /// </summary>
    [ExcludeFromCodeCoverage]    
    internal class UtilityNodeProxy : IUtilityNodeProxy
    {
        /// <summary>
        /// Every property reads this node at the moment it is called, so results reflect the node's
        /// state at each read.
        /// </summary>
        private readonly UtilityNode _utilityNode;
        public UtilityNodeProxy(UtilityNode node)
        {
            _utilityNode = node;
        }

        #region Node Dimensions
        /// <summary>
        /// Filled only for a ManholeSiteI improvement; any other improvement yields a Diameter and
        /// Thickness of 0.
        /// </summary>
        public CircularShellDimensions ManholeDimensions
        {
            get
            {
                var siteImprove = _utilityNode.SiteImprovement as ManholeSiteI;
                if (siteImprove != null)
                {
                    return new CircularShellDimensions
                    {
                        Diameter = siteImprove.Diameter,
                        Thickness = siteImprove.Thickness
                    };
                }

                return new CircularShellDimensions();
            }
        }

        /// <summary>
        /// Orientation comes from the node itself, not from the improvement, so it is reported only
        /// when the improvement is a junction box.
        /// </summary>
        public JunctionBoxDimensions JunctionBoxDimensions
        {
            get
            {
                var siteImprove = _utilityNode.SiteImprovement as JunctionBox;
                if (siteImprove != null)
                {
                    return new JunctionBoxDimensions
                    {
                        Width = siteImprove.Width,
                        Length = siteImprove.Length,
                        Thickness = siteImprove.Thickness,
                        Orientation = _utilityNode.Orientation
                    };
                }

                return new JunctionBoxDimensions();
            }
        }

        /// <summary>
        /// Diameters is the improvement's own list, handed out by reference, while BlockView is
        /// resolved from the project concordance through GetBlockView.
        /// </summary>
        public FittingDimensions FittingDimensions
        {
            get
            {
                var siteImprove = _utilityNode.SiteImprovement as PressureFitting;
                if (siteImprove != null)
                {
                    return new FittingDimensions
                    {
                        Width = siteImprove.Width,
                        Diameters = siteImprove.Diameter,
                        Scale = siteImprove.BlockScale3D,
                        BlockView = GetBlockView(siteImprove.Block3D, _utilityNode)
                    };
                }

                return new FittingDimensions();
            }
        }

        /// <summary>
        /// Uses the same block lookup as fittings; a non-headwall improvement yields default values
        /// with a null BlockView.
        /// </summary>
        public HeadwallDimensions HeadwallDimensions
        {
            get
            {
                var siteImprove = _utilityNode.SiteImprovement as HeadwallSiteI;
                if (siteImprove != null)
                {
                    return new HeadwallDimensions
                    {
                        Width = siteImprove.Width,
                        Scale = siteImprove.BlockScale3D,
                        BlockView = GetBlockView(siteImprove.Block3D, _utilityNode)
                    };
                }

                return new HeadwallDimensions();
            }
        }

        public ITbcPoint3dProxy Position
        {
            get
            {
                return new TbcPoint3dProxy(_utilityNode.Position);
            }
        }

        public double FloorElevation
        {
            get
            {
                return _utilityNode.FloorElevation;
            }
        }

        public double RimElevation
        {
            get
            {
                return _utilityNode.RimElevation;
            }
        }

        /// <summary>
        /// Checks the classes in a fixed order and returns the first match, so an object that is an
        /// instance of several tested classes is reported by the earliest check; a null improvement
        /// matches none and gives Unknown.
        /// </summary>
        public UtilityNodeType GetNodeType()
        {
            if (_utilityNode.SiteImprovement is PressureFitting)
                return UtilityNodeType.Fitting;

            if (_utilityNode.SiteImprovement is HeadwallSiteI)
                return UtilityNodeType.Headwall;

            if (_utilityNode.SiteImprovement is JunctionBox)
                return UtilityNodeType.JunctionBox;

            if (_utilityNode.SiteImprovement is ManholeSiteI)
                return UtilityNodeType.Manhole;

            return UtilityNodeType.Unknown;
        }

        /// <summary>
        /// Returns null when the project has no concordance or blockID is 0; otherwise it indexes
        /// the concordance by id and casts the entry to IInsertionSupport, which throws
        /// InvalidCastException if the entry does not implement it.
        /// </summary>
        private IInsertionSupport GetBlockView(uint blockID, UtilityNode n)
        {
            var concordance = n.MyProject().Concordance;

            if (concordance != null)
                if (blockID != 0)
                {
                    var block = concordance[blockID];
                    return (IInsertionSupport)block;
                }
            return null;
        }

        /// <summary>
        /// Example: a junction box 1.2 wide, 0.8 long and 0.15 thick at orientation 0.5 becomes
        /// Width 1.2, Length 0.8, Thickness 0.15 and Orientation 0.5, with Height and Diameter 0
        /// and an empty Diameters list.
        /// </summary>
        public NodeDimensions GetNodeDimensions()
        {
            var nodeType = GetNodeType();
            switch(nodeType)
            {
                // For fittings only Width and Diameters are carried over; Scale and BlockView keep
                // their defaults here.
                case UtilityNodeType.Fitting:
                    var pressureFitting = this.FittingDimensions;
                    return new NodeDimensions()
                    {
                        Diameter = 0,
                        Diameters = pressureFitting.Diameters,
                        Thickness = 0.0,
                        Width = pressureFitting.Width,
                        Height = 0,
                        Length = 0,
                        Orientation = 0,
                        NodeType = UtilityNodeType.Fitting
                    };
                case UtilityNodeType.Manhole:
                    var manhole = this.ManholeDimensions;
                    return new NodeDimensions()
                    {
                        Diameter = manhole.Diameter,
                        Diameters = new List<double>(),
                        Thickness = manhole.Thickness,
                        Width = 0.0,
                        Height = 0,
                        Length = 0,
                        Orientation = 0,
                        NodeType = UtilityNodeType.Manhole
                    };
                case UtilityNodeType.JunctionBox:
                    var jbox = this.JunctionBoxDimensions;
                    return new NodeDimensions()
                    {
                        Diameter = 0,
                        Diameters = new List<double>(),
                        Thickness = jbox.Thickness,
                        Width = jbox.Width,
                        Height = 0,
                        Length = jbox.Length,
                        Orientation = jbox.Orientation,
                        NodeType = UtilityNodeType.JunctionBox
                    };
                // The headwall case is the only one that copies Scale and BlockView.
                case UtilityNodeType.Headwall:
                    var hw = this.HeadwallDimensions;
                    return new NodeDimensions()
                    {
                        Diameter = 0,
                        Diameters = new List<double>(),
                        Thickness = 0,
                        Width = hw.Width,
                        Height = 0,
                        Length = 0,
                        Orientation = 0,
                        Scale = hw.Scale,
                        BlockView = hw.BlockView,
                        NodeType = UtilityNodeType.Headwall
                    };
                // Unknown types get a NodeDimensions with only NodeType set: all numbers are 0,
                // and Diameters and BlockView are null.
                default:
                    return new NodeDimensions()
                    {
                        NodeType = nodeType
                    };
            }
        }
        #endregion
    }
}
