/*
 * Sorts a snapped-in entity by its runtime type and, for each recognised kind, returns either the
 * same object under a narrower type or a new proxy that wraps it. Pipes and utility nodes are also
 * screened, so only ones with usable dimensions for their shape or node type are accepted. A
 * second group turns utility lines, utility nodes and BIM entities into ordered lists of
 * name/value string pairs, with numbers written as "G" invariant-culture text. Node attributes go
 * through a dispatcher that picks a per-type builder; each builder starts from the shared common
 * list and appends its own entries. The class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Trimble.Vce.Data;
using Trimble.Vce.Data.Construction.IFC.DataRecords;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Data.Construction.Materials;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Gem;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Point;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Utility;

namespace TBCQuadri.Proxies
{
    /// <summary>
    /// Contains methods for retrieving SnapIn entities.
    /// </summary>
    [ExcludeFromCodeCoverage]
    class SnapInUtils : ISnapInUtils
    {
        /// <summary>
        /// Hands back the same object cast to IViewMember rather than a wrapper; on a mismatch the
        /// out value is null and the result is false.
        /// </summary>
        public bool TryGetViewMember(ISnapIn snap, out IViewMember viewMember)
        {
            viewMember = null;
            if (snap is IViewMember)
            {
                viewMember = snap as IViewMember;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Both tests must pass: a BlockReference that does not implement IPointLocation gives
        /// false, and so does an IPointLocation that is not a BlockReference.
        /// </summary>
        public bool TryGetBlockReference(ISnapIn snap, out IPointLocation blockReference)
        {
            blockReference = null;
            if (snap is BlockReference)
            {
                if (snap is IPointLocation)
                {
                    blockReference = snap as IPointLocation;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each successful call builds a new TbcPolyline around the entity, so two calls on one
        /// snap give two separate wrapper objects.
        /// </summary>
        public bool TryGetPolyLine(ISnapIn snap, out ITbcPolyline polyLine)
        {
            polyLine = null;
            if(snap is PolyLine)
            {
                polyLine = new TbcPolyline((PolyLine)snap);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same pattern as the polyline case: a type test, then a new TbcPoly3dProxy wrapper, with
        /// null and false when the test fails.
        /// </summary>
        public bool TryGetPoly3D(ISnapIn snap, out ITbcPoly3dProxy poly3D)
        {
            poly3D = null;
            if (snap is Poly3D)
            {
                poly3D = new TbcPoly3dProxy((Poly3D)snap);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A type test against Circle, then a new proxy around it; the out value stays null when
        /// the snap is any other kind.
        /// </summary>
        public bool TryGetCircle(ISnapIn snap, out ITbcCircleProxy circle)
        {
            circle = null;
            if (snap is Circle)
            {
                circle = new TbcCircleProxy((Circle)snap);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A type test against Arc, then a new proxy around it; the out value stays null when the
        /// snap is any other kind.
        /// </summary>
        public bool TryGetArc(ISnapIn snap, out ITbcArcProxy arc)
        {
            arc = null;
            if (snap is Arc)
            {
                arc = new TbcArcProxy((Arc)snap);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The fully qualified ProfileView type is used in both the test and the cast, and the
        /// result is a new ProfileViewProxy around the snap.
        /// </summary>
        public bool TryGetProfileView(ISnapIn snap, out IProfileViewProxy profileView)
        {
            profileView = null;
            if (snap is Trimble.Vce.Alignment.ProfileView)
            {
                profileView = new ProfileViewProxy((Trimble.Vce.Alignment.ProfileView)snap);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Accepts a UtilityLine only when it has a site improvement and its proxy reports
        /// dimensions that are all positive for its shape. Any other shape type, or a zero or
        /// negative dimension, falls through to false. For example, a circular pipe with diameter
        /// 0.3 and thickness 0 is rejected.
        /// </summary>
        public bool TryGetPipe(ISnapIn snap, out IUtilityLineProxy pipe)
        {
            pipe = null;
            if (snap is UtilityLine)
            {
                var tempPipe = (UtilityLine)snap;
                // Only lines with a site improvement are wrapped, and GetPipeAttributes later
                // reads SiteImprovement.Name without a null check.
                if (tempPipe.SiteImprovement != null)
                {
                    var tbcTempPipe = new UtilityLineProxy((UtilityLine)snap);
                    // The shape type comes from the proxy, and it decides which of the three
                    // dimension sets is read and checked.
                    var pipeShapeType = tbcTempPipe.GetPipeShapeType();
                    if (pipeShapeType == PipeShapeType.Circular)
                    {
                        CircularShellDimensions circularShellDimensions = tbcTempPipe.PipeDimensions;
                        // Both values must be strictly greater than zero. A NaN dimension also
                        // fails here, because every comparison with NaN is false.
                        if (circularShellDimensions.Diameter > 0 &&
                            circularShellDimensions.Thickness > 0)
                        {
                            pipe = tbcTempPipe;
                            return true;
                        }
                    }
                    else if (pipeShapeType == PipeShapeType.Rectangular)
                    {
                        RectangularShellDimensions rectangularShellDimensions = tbcTempPipe.RectangularPipeDimensions;
                        // Width, height and thickness must all be positive for a rectangular pipe.
                        if (rectangularShellDimensions.Width > 0 &&
                            rectangularShellDimensions.Height > 0 &&
                            rectangularShellDimensions.Thickness > 0)
                        {
                            pipe = tbcTempPipe;
                            return true;
                        }
                    }
                    else if (pipeShapeType == PipeShapeType.UserDefined)
                    {
                        UserDefinedShellDimensions userDefinedShellDimensions = tbcTempPipe.UserDefinedPipeDimensions;
                        // A user-defined shape needs at least one entry in its shape definition
                        // plus a positive height and thickness; no width is checked for this
                        // shape.
                        if (userDefinedShellDimensions.ShapeDefinition.Count > 0 &&
                            userDefinedShellDimensions.Height > 0 &&
                            userDefinedShellDimensions.Thickness > 0)
                        {
                            pipe = tbcTempPipe;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the pipe's attributes in a fixed order: identity keys, shape and site
        /// improvement, shape dimensions, material details, then the start end and the end end.
        /// Numbers use the "G" format with the invariant culture, so 0.45 is always written "0.45"
        /// whatever the user's locale. UtilityNetwork, UtilityRun and SiteImprovement are read
        /// without null checks.
        /// </summary>
        public List<KeyValuePair<string, string>> GetPipeAttributes(IUtilityLineProxy pipe, UtilityLine utilityLine)
        {
            var attributes = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Network name", utilityLine.UtilityNetwork.Name),
                new KeyValuePair<string, string>("Run name", utilityLine.UtilityRun.Name),
                new KeyValuePair<string, string>("Name", utilityLine.Name),
                new KeyValuePair<string, string>("Description", utilityLine.Description),
                new KeyValuePair<string, string>("Existing", utilityLine.Existing.ToString()),
            };
            // The shape type is read from the proxy while every other value comes from
            // utilityLine, so both arguments are expected to describe the same pipe.
            var pipeShapeType = pipe.GetPipeShapeType();
            attributes.Add(new KeyValuePair<string, string>("Pipe shape type", pipeShapeType.ToString()));
            attributes.Add(new KeyValuePair<string, string>("Site improvement", utilityLine.SiteImprovement.Name));
            attributes.Add(new KeyValuePair<string, string>("Utility type", utilityLine.NetworkType.ToString()));
            if (pipeShapeType == PipeShapeType.Circular)
            {
                CircularShellDimensions circularShellDimensions = pipe.PipeDimensions;
                // Diameter and thickness are added as a pair, or not at all when either is
                // infinite or NaN.
                if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(circularShellDimensions.Diameter) && !Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(circularShellDimensions.Thickness))
                {
                    attributes.Add(new KeyValuePair<string, string>("Diameter", circularShellDimensions.Diameter.ToString("G", CultureInfo.InvariantCulture)));
                    attributes.Add(new KeyValuePair<string, string>("Thickness", circularShellDimensions.Thickness.ToString("G", CultureInfo.InvariantCulture)));
                }

                // Material, class, colour and unit values appear only when the site improvement is
                // a CircularPipeSiteI; any other site improvement leaves just the dimensions.
                if (utilityLine.SiteImprovement is CircularPipeSiteI circularPipeSiteI)
                {
                    attributes.Add(new KeyValuePair<string, string>("Material", circularPipeSiteI.Material));
                    attributes.Add(new KeyValuePair<string, string>("Class", circularPipeSiteI.Class));
                    // Colour is stored as the integer that ToArgb returns, written with the
                    // current culture's default integer formatting.
                    attributes.Add(new KeyValuePair<string, string>("Color", circularPipeSiteI.Color.ToArgb().ToString()));
                    // Cost, weight and length are each left out on their own when not finite, so
                    // the number of pairs in the list can vary from pipe to pipe.
                    if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(circularPipeSiteI.Cost)) attributes.Add(new KeyValuePair<string, string>("Unit cost", circularPipeSiteI.Cost.ToString("G", CultureInfo.InvariantCulture)));
                    if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(circularPipeSiteI.WeightPerUnit)) attributes.Add(new KeyValuePair<string, string>("Unit weight", circularPipeSiteI.WeightPerUnit.ToString("G", CultureInfo.InvariantCulture)));
                    if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(circularPipeSiteI.UnitLength)) attributes.Add(new KeyValuePair<string, string>("Unit length", circularPipeSiteI.UnitLength.ToString("G", CultureInfo.InvariantCulture)));
                }
            }
            else if (pipeShapeType == PipeShapeType.Rectangular)
            {
                RectangularShellDimensions rectangularShellDimensions = pipe.RectangularPipeDimensions;
                // Rectangular dimensions are written only when all three are positive. This is the
                // same test TryGetPipe applies, unlike the circular branch, which checks for
                // finite values.
                if (rectangularShellDimensions.Width > 0 && rectangularShellDimensions.Height > 0 && rectangularShellDimensions.Thickness > 0)
                {
                    attributes.Add(new KeyValuePair<string, string>("Width", rectangularShellDimensions.Width.ToString("G", CultureInfo.InvariantCulture)));
                    attributes.Add(new KeyValuePair<string, string>("Height", rectangularShellDimensions.Height.ToString("G", CultureInfo.InvariantCulture)));
                    attributes.Add(new KeyValuePair<string, string>("Thickness", rectangularShellDimensions.Thickness.ToString("G", CultureInfo.InvariantCulture)));
                }

                // Material details for a rectangular pipe come from a RectangularShape site
                // improvement. Its keys are the same as in the circular branch, so consumers see
                // one key set.
                if (utilityLine.SiteImprovement is RectangularShape rectangularShape)
                {
                    attributes.Add(new KeyValuePair<string, string>("Material", rectangularShape.Material));
                    attributes.Add(new KeyValuePair<string, string>("Class", rectangularShape.Class));
                    attributes.Add(new KeyValuePair<string, string>("Color", rectangularShape.Color.ToArgb().ToString()));
                    if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(rectangularShape.Cost)) attributes.Add(new KeyValuePair<string, string>("Unit cost", rectangularShape.Cost.ToString("G", CultureInfo.InvariantCulture)));
                    if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(rectangularShape.WeightPerUnit)) attributes.Add(new KeyValuePair<string, string>("Unit weight", rectangularShape.WeightPerUnit.ToString("G", CultureInfo.InvariantCulture)));
                    if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(rectangularShape.UnitLength)) attributes.Add(new KeyValuePair<string, string>("Unit length", rectangularShape.UnitLength.ToString("G", CultureInfo.InvariantCulture)));
                }
            }
            // The node name is written only when a start node exists. The serial number, elevation
            // type and end type are written in every case.
            if (utilityLine.StartNode != null) attributes.Add(new KeyValuePair<string, string>("Start node", utilityLine.StartNode.Name));
            attributes.Add(new KeyValuePair<string, string>("Start node serial no", utilityLine.StartNodeSerialNo.ToString()));
            attributes.Add(new KeyValuePair<string, string>("Start elevation type", utilityLine.StartElevationType.ToString()));
            // The elevation and offset are numeric and are left out when infinite or NaN; the enum
            // values just above are written through ToString.
            if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(utilityLine.StartElevation)) attributes.Add(new KeyValuePair<string, string>("Start elevation", utilityLine.StartElevation.ToString("G", CultureInfo.InvariantCulture)));
            attributes.Add(new KeyValuePair<string, string>("Start end type", utilityLine.StartEndType.ToString()));
            if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(utilityLine.StartOffset)) attributes.Add(new KeyValuePair<string, string>("Start offset", utilityLine.StartOffset.ToString("G", CultureInfo.InvariantCulture)));

            // The end-side keys mirror the start side: the node name only if present, and
            // elevation and offset only if finite.
            if (utilityLine.EndNode != null) attributes.Add(new KeyValuePair<string, string>("End node", utilityLine.EndNode.Name));
            attributes.Add(new KeyValuePair<string, string>("End node serial no", utilityLine.EndNodeSerialNo.ToString()));
            attributes.Add(new KeyValuePair<string, string>("End elevation type", utilityLine.EndElevationType.ToString()));
            if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(utilityLine.EndElevation)) attributes.Add(new KeyValuePair<string, string>("End elevation", utilityLine.EndElevation.ToString("G", CultureInfo.InvariantCulture)));
            attributes.Add(new KeyValuePair<string, string>("End end type", utilityLine.EndEndType.ToString()));
            if (!Trimble.Vce.Utils.Extensions.IsInfinityOrNaN(utilityLine.EndOffset)) attributes.Add(new KeyValuePair<string, string>("End offset", utilityLine.EndOffset.ToString("G", CultureInfo.InvariantCulture)));


            return attributes;
        }
        /// <summary>
        /// A type test against the alignment Linestring, then a new proxy wrapping it.
        /// </summary>
        public bool TryGetLineString(ISnapIn snap, out ITbcLineStringProxy lineString)
        {
            lineString = null;
            if (snap is Trimble.Vce.Alignment.Linestring.Linestring)
            {
                lineString = new TbcLineStringProxy((Trimble.Vce.Alignment.Linestring.Linestring)snap);
                return true;
            }
            return false;
        }

        /// <summary>
        /// This is an interface test, so any entity that implements IPolyseg qualifies, whatever
        /// its concrete type.
        /// </summary>
        public bool TryGetPolySeg(ISnapIn snap, out ITbcIPolySegProxy polySeg)
        {
            polySeg = null;
            if( snap is IPolyseg)
            {
                polySeg = new TbcIPolySegProxy((IPolyseg)snap);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the snap itself as Model3D, with no wrapper.
        /// </summary>
        public bool TryGetModel3d(ISnapIn snap, out Model3D model3d)
        {
            model3d = null;
            if (snap is Model3D)
            {
                model3d = (Model3D)snap;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the snap itself as Shell3D, with no wrapper.
        /// </summary>
        public bool TryGetShell3d(ISnapIn snap, out Shell3D shell3d)
        {
            shell3d = null;
            if( snap is Shell3D)
            {
                shell3d =(Shell3D)snap;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any IPointLocation qualifies, so a snap accepted by TryGetBlockReference also passes
        /// here.
        /// </summary>
        public bool TryGetPointEntity(ISnapIn snap, out IPointLocation point)
        {
            point = null;
            if (snap is IPointLocation)
            {
                point = (IPointLocation)snap;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the snap itself as IFCMesh, with no wrapper.
        /// </summary>
        public bool TryGetIfcMesh(ISnapIn snap, out IFCMesh mesh)
        {
            mesh = null;
            if (snap is IFCMesh)
            {
                mesh = (IFCMesh)snap;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts a UtilityNode using a rule for each node type from its proxy. A manhole needs a
        /// ManholeSiteI, a non-zero diameter, and a rim and floor that differ by more than 0.001. A
        /// fitting needs at least one diameter. A junction box needs a positive width, length and
        /// thickness. A headwall and any other node type are accepted with no check. Every rejected
        /// path ends with node set to null and a false result.
        /// </summary>
        public bool TryGetManholeOrOtherUtilityNode(ISnapIn snap, out IUtilityNodeProxy node)
        {
            if (snap is UtilityNode)
            {
                var tempNode = (UtilityNode)snap;
                var tbcTempNode = new UtilityNodeProxy(tempNode);
                var nodeType = tbcTempNode.GetNodeType();
                if (nodeType == UtilityNodeType.Manhole)
                {
                    if (tempNode.SiteImprovement is ManholeSiteI manholeSiteI)
                    {
                        // For example, a rim at 100.0 and a floor at 100.0005 differ by 0.0005, so
                        // the manhole is rejected as having no depth.
                        if (Math.Abs(tempNode.FloorElevation - tempNode.RimElevation) > 0.001 && manholeSiteI.Diameter != 0.0)
                        {
                            node = tbcTempNode;
                            return true;
                        }
                    }
                }                
                else if (nodeType == UtilityNodeType.Fitting)
                {
                    FittingDimensions fittingDimensions = tbcTempNode.FittingDimensions;
                    if (fittingDimensions.Diameters.Count > 0)
                    {
                        node = tbcTempNode;
                        return true;
                    }
                }
                else if (nodeType == UtilityNodeType.Headwall)
                {
                    // A headwall is accepted whatever values these dimensions hold.
                    HeadwallDimensions headwallDimensions = tbcTempNode.HeadwallDimensions;
                    node = tbcTempNode;
                    return true;
                }
                else if (nodeType == UtilityNodeType.JunctionBox)
                {
                    JunctionBoxDimensions junctionBoxDimensions = tbcTempNode.JunctionBoxDimensions;
                    if (junctionBoxDimensions.Width> 0 && junctionBoxDimensions.Length >0 && junctionBoxDimensions.Thickness > 0)
                    {
                        node = tbcTempNode;
                        return true;
                    }
                }
                else
                {
                    node = tbcTempNode;
                    return true;
                }
            }
            node = null;
            return false;
        }


        /// <summary>
        /// Dispatches on the proxy's node type. Types without a dedicated builder get only the
        /// common attributes, so they have no Class, Colour or cost keys.
        /// </summary>
        public List<KeyValuePair<string, string>> GetUtilityNodeAttributes(IUtilityNodeProxy proxy, UtilityNode utilityNode)
        {
            UtilityNodeType nodeType = proxy.GetNodeType();
            if(nodeType == UtilityNodeType.Fitting)
            {
                return GetFittingAttributes(proxy, utilityNode);
            }
            else if (nodeType == UtilityNodeType.Headwall)
            {
                return GetHeadwallAttributes(proxy, utilityNode);
            }
            else if (nodeType == UtilityNodeType.Manhole)
            {
                return GetManholeAttributes(proxy, utilityNode);
            }
            else if (nodeType == UtilityNodeType.JunctionBox)
            {
                return GetJunctionBoxAttributes(proxy, utilityNode);
            }
            else
            {
                return GetUtilityNodeCommonAttributes(proxy, utilityNode);
            }            
        }

        /// <summary>
        /// Appends headwall details to the common list, but only when the site improvement is a
        /// HeadwallSiteI; otherwise the common list is returned unchanged.
        /// </summary>
        private List<KeyValuePair<string, string>> GetHeadwallAttributes(IUtilityNodeProxy node, UtilityNode utilityNode)
        {
            var commonAttributes = GetUtilityNodeCommonAttributes(node, utilityNode);
            if (utilityNode.SiteImprovement is HeadwallSiteI headwallSiteI)
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Class", headwallSiteI.Class.ToString()));
                // Only NaN is tested here, so an infinite width or cost would still be written, as
                // "∞" or "-∞" in the invariant culture.
                if (!double.IsNaN(headwallSiteI.Width))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Width", headwallSiteI.Width.ToString("G", CultureInfo.InvariantCulture)));
                }
                commonAttributes.Add(new KeyValuePair<string, string>("Color", headwallSiteI.Color.ToArgb().ToString()));
                if (!double.IsNaN(headwallSiteI.Cost))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Unit cost", headwallSiteI.Cost.ToString("G", CultureInfo.InvariantCulture)));
                }
                commonAttributes.Add(new KeyValuePair<string, string>("Width", headwallSiteI.Width.ToString("G", CultureInfo.InvariantCulture)));
            }
            return commonAttributes;
        }

        /// <summary>
        /// Appends PressureFitting details. The diameter list is mapped in order to labels A to D,
        /// so a fitting with three diameters gets Diameter A, B and C, and entries beyond the
        /// fourth are not listed.
        /// </summary>
        private List<KeyValuePair<string, string>> GetFittingAttributes(IUtilityNodeProxy node, UtilityNode utilityNode)
        {
            var commonAttributes = GetUtilityNodeCommonAttributes(node, utilityNode);
            if (utilityNode.SiteImprovement is PressureFitting pressureFitting)
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Class", pressureFitting.Class.ToString()));
                if (!double.IsNaN(pressureFitting.Width))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Width", pressureFitting.Width.ToString("G", CultureInfo.InvariantCulture)));
                }
                commonAttributes.Add(new KeyValuePair<string, string>("Color", pressureFitting.Color.ToArgb().ToString()));
                if (!double.IsNaN(pressureFitting.Cost))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Unit cost", pressureFitting.Cost.ToString("G", CultureInfo.InvariantCulture)));
                }
                if (pressureFitting.Diameter.Count > 0)
                {
                    // Index 0 is safe because the enclosing check guarantees at least one entry,
                    // and each later index is guarded by its own count test.
                    commonAttributes.Add(new KeyValuePair<string, string>("Diameter A", pressureFitting.Diameter[0].ToString("G", CultureInfo.InvariantCulture)));
                    if (pressureFitting.Diameter.Count > 1)
                    {
                        commonAttributes.Add(new KeyValuePair<string, string>("Diameter B", pressureFitting.Diameter[1].ToString("G", CultureInfo.InvariantCulture)));
                    }
                    if (pressureFitting.Diameter.Count > 2)
                    {
                        commonAttributes.Add(new KeyValuePair<string, string>("Diameter C", pressureFitting.Diameter[2].ToString("G", CultureInfo.InvariantCulture)));
                    }
                    if (pressureFitting.Diameter.Count > 3)
                    {
                        commonAttributes.Add(new KeyValuePair<string, string>("Diameter D", pressureFitting.Diameter[3].ToString("G", CultureInfo.InvariantCulture)));
                    }
                }
            }
            return commonAttributes;
        }

        /// <summary>
        /// Appends junction box class, dimensions, colour and cost after the common keys. Each
        /// dimension and the cost are left out on their own when NaN.
        /// </summary>
        private List<KeyValuePair<string, string>> GetJunctionBoxAttributes(IUtilityNodeProxy node, UtilityNode utilityNode)
        {
            var commonAttributes = GetUtilityNodeCommonAttributes(node, utilityNode);
            if (utilityNode.SiteImprovement is JunctionBox junctionBox)
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Class", junctionBox.Class.ToString()));
                if (!double.IsNaN(junctionBox.Length))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Length", junctionBox.Length.ToString("G", CultureInfo.InvariantCulture)));
                }
                if (!double.IsNaN(junctionBox.Width))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Width", junctionBox.Width.ToString("G", CultureInfo.InvariantCulture)));
                }
                if (!double.IsNaN(junctionBox.Thickness))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Thickness", junctionBox.Thickness.ToString("G", CultureInfo.InvariantCulture)));
                }
                commonAttributes.Add(new KeyValuePair<string, string>("Color", junctionBox.Color.ToArgb().ToString()));
                if (!double.IsNaN(junctionBox.Cost))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Unit cost", junctionBox.Cost.ToString("G", CultureInfo.InvariantCulture)));
                }
            }
            return commonAttributes;
        }

        /// <summary>
        /// Appends the manhole's class, diameter, thickness, colour and cost from a ManholeSiteI.
        /// Other site improvement types add nothing beyond the common keys.
        /// </summary>
        private List<KeyValuePair<string, string>> GetManholeAttributes(IUtilityNodeProxy node, UtilityNode utilityNode)
        {
            var commonAttributes = GetUtilityNodeCommonAttributes(node, utilityNode);
            if (utilityNode.SiteImprovement is ManholeSiteI manholeSiteI)
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Class", manholeSiteI.Class.ToString()));
                if (!double.IsNaN(manholeSiteI.Diameter))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Diameter", manholeSiteI.Diameter.ToString("G", CultureInfo.InvariantCulture)));
                }
                if (!double.IsNaN(manholeSiteI.Thickness))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Thickness", manholeSiteI.Thickness.ToString("G", CultureInfo.InvariantCulture)));
                }
                commonAttributes.Add(new KeyValuePair<string, string>("Color", manholeSiteI.Color.ToArgb().ToString()));
                if (!double.IsNaN(manholeSiteI.Cost))
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Unit cost", manholeSiteI.Cost.ToString("G", CultureInfo.InvariantCulture)));
                }
            }
            return commonAttributes;
        }

        /// <summary>
        /// Builds the keys every node type shares, starting with the network and run. Exactly one
        /// run through the node gives that run's name and the node's station along it. Two or more
        /// runs give "Varies" and no station. No run leaves the run name empty and no station.
        /// </summary>
        private List<KeyValuePair<string, string>> GetUtilityNodeCommonAttributes(IUtilityNodeProxy node, UtilityNode utilityNode)
        {
            string runName = "";
            // NaN marks "no station", so the station key is added later only when a single run
            // supplied a real value.
            double stationValue = double.NaN;
            var runsList = utilityNode.UtilityNetwork.FindRunFromNode(utilityNode);
            if (runsList.Count == 1)
            {
                runName = runsList[0].Name;
                // The station is measured at the node's Point0 on the single run that was found.
                stationValue = runsList[0].Station(utilityNode.Point0, true);
            }
            else if (runsList.Count > 0)
            {
                runName = "Varies";
            }
            var commonAttributes = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Network name", utilityNode.UtilityNetwork.Name),
                new KeyValuePair<string, string>("Run name", runName),
            };
            if (!double.IsNaN(stationValue))
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Station", stationValue.ToString("G", CultureInfo.InvariantCulture)));
            }
            commonAttributes.Add(new KeyValuePair<string, string>("Name", utilityNode.Name));
            commonAttributes.Add(new KeyValuePair<string, string>("Node serial no", utilityNode.SerialNumber.ToString()));
            // The node type is taken from the proxy rather than the UtilityNode, which matches how
            // the dispatcher chose this builder.
            commonAttributes.Add(new KeyValuePair<string, string>("Node type", node.GetNodeType().ToString()));
            commonAttributes.Add(new KeyValuePair<string, string>("Description", utilityNode.Description));
            commonAttributes.Add(new KeyValuePair<string, string>("Existing", utilityNode.Existing.ToString()));
            // Site improvement name and utility type are written only when a site improvement
            // exists, so nodes without one have neither key.
            if (utilityNode.SiteImprovement != null)
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Site improvement", utilityNode.SiteImprovement.Name));
                commonAttributes.Add(new KeyValuePair<string, string>("Utility type", utilityNode.SiteImprovement.NetworkType.ToString()));
            }
            // Easting and northing come from Point0's X and Y, and each is left out on its own
            // when NaN.
            if (!double.IsNaN(utilityNode.Point0.X))
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Easting", utilityNode.Point0.X.ToString("G", CultureInfo.InvariantCulture)));
            }
            if (!double.IsNaN(utilityNode.Point0.Y))
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Northing", utilityNode.Point0.Y.ToString("G", CultureInfo.InvariantCulture)));
            }
            if (!double.IsNaN(utilityNode.Orientation))
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Orientation", utilityNode.Orientation.ToString("G", CultureInfo.InvariantCulture)));
            }
            if (!double.IsNaN(utilityNode.RimElevation))
            {
                commonAttributes.Add(new KeyValuePair<string, string>("Rim elevation", utilityNode.RimElevation.ToString("G", CultureInfo.InvariantCulture)));
            }
            // The same Z value is labelled centerline elevation for fittings and invert elevation
            // for every other node type.
            if (!double.IsNaN(utilityNode.Point0.Z))
            {
                if (node.GetNodeType() == UtilityNodeType.Fitting)
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Centerline elevation", utilityNode.Point0.Z.ToString("G", CultureInfo.InvariantCulture)));
                }
                else
                {
                    commonAttributes.Add(new KeyValuePair<string, string>("Invert elevation", utilityNode.Point0.Z.ToString("G", CultureInfo.InvariantCulture)));
                }
            }
            return commonAttributes;
        }

        /// <summary>
        /// The pattern-matching test hands back the snap itself when it implements IBIMEntity.
        /// </summary>
        public bool TryGetBIMEntity(ISnapIn snap, out IBIMEntity bimEntity)
        {
            if (snap is IBIMEntity bimSnap)
            {
                bimEntity = bimSnap;
                return true;
            }
            bimEntity = null;
            return false;
        }

        /// <summary>
        /// Returns an empty list for a null entity. Otherwise it writes fixed BIM_ keys first, then
        /// one pair per property. Property keys join category and name, so category "Pset" with
        /// name "Width" gives "BIM_Pset_Width". Because the result is a list, two properties with
        /// the same key are both kept.
        /// </summary>
        public List<KeyValuePair<string, string>> GetBIMEntityAttributes(IBIMEntity bimEntity)
        {
            var attributes = new List<KeyValuePair<string, string>>();
            if (bimEntity == null)
                return attributes;

            attributes.Add(new KeyValuePair<string, string>("BIM_GUID", bimEntity.BIMGuid.ToString() ?? string.Empty));
            attributes.Add(new KeyValuePair<string, string>("BIM_Name", bimEntity.Name ?? string.Empty));
            attributes.Add(new KeyValuePair<string, string>("BIM_Description", bimEntity.Description ?? string.Empty));

            // Parent keys are written only when a parent exists, so consumers can't rely on their
            // presence.
            if (bimEntity.Parent != null)
            {
                attributes.Add(new KeyValuePair<string, string>("BIM_ParentGUID", bimEntity.Parent.BIMGuid.ToString() ?? string.Empty));
                attributes.Add(new KeyValuePair<string, string>("BIM_ParentName", bimEntity.Parent.Name ?? string.Empty));
            }

            // Count() walks the whole child sequence just to get its length.
            int childrenCount = bimEntity.GetChildEntities().Count();
            attributes.Add(new KeyValuePair<string, string>("BIM_ChildrenCount", childrenCount.ToString()));

            // Properties are read by index from 0 up to PropertiesCount minus 1, and null records
            // are skipped without leaving a gap in the output.
            for (int i = 0; i < bimEntity.PropertiesCount; i++)
            {
                var property = bimEntity.GetProperty(i);
                if (property != null)
                {
                    string propertyName = $"BIM_{property.Category}_{property.Name}";
                    string propertyValue = GetBIMPropertyValueAsString(property);
                    attributes.Add(new KeyValuePair<string, string>(propertyName, propertyValue));
                }
            }

            return attributes;
        }

        /// <summary>
        /// Turns a property value into text according to its declared type. A null record or null
        /// value gives an empty string. Numeric kinds are unboxed as double and written as "G"
        /// invariant text; angles give radians; time is decoded from a 64-bit binary DateTime;
        /// unlisted types fall back to ToString.
        /// </summary>
        private string GetBIMPropertyValueAsString(IPropertyRecord property)
        {
            if (property == null || property.Value == null)
                return string.Empty;

            switch (property.Type)
            {
                case PropertyType.Text:
                    return property.Value.ToString();
                case PropertyType.Identifier:
                    return property.Value.ToString();
                case PropertyType.Real:
                    // The (double) cast unboxes, so it succeeds only when the boxed value is
                    // exactly a double; another boxed numeric type throws InvalidCastException.
                    return ((double)property.Value).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
                case PropertyType.LogicalOrLogicalEnum:
                    return property.Value.ToString();
                case PropertyType.Boolean:
                    return ((double)property.Value).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
                case PropertyType.Length:
                    return ((double)property.Value).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
                case PropertyType.Area:
                    return ((double)property.Value).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
                case PropertyType.Volume:
                    return ((double)property.Value).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
                case PropertyType.Angle:
                    // The value is read as a pAngle and written in radians. Any other object type
                    // gives an empty string instead of throwing.
                    var angle = property.Value as pAngle;
                    return angle?.Radians.ToString("G", System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
                case PropertyType.Mass:
                    return ((double)property.Value).ToString("G", System.Globalization.CultureInfo.InvariantCulture);
                case PropertyType.Time:
                    // DateTime.FromBinary reads a value produced by ToBinary, including its Kind.
                    // The format string has no culture argument, so the current culture applies to
                    // it.
                    DateTime timeValue = DateTime.FromBinary((long)property.Value);
                    return timeValue.ToString("yyyy-MM-dd HH:mm:ss");
                default:
                    return property.Value.ToString();
            }
        }
    }
}
