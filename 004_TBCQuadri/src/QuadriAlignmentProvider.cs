/*
 * Converts horizontal and vertical polysegs into Novapoint alignment element lists and writes them
 * to a general design task, either as a design-curve feature or as a non-referenced alignment
 * task. The Fill methods walk a polyseg segment by segment. Horizontal segments become straights,
 * arcs and spirals with signed radii, and profile segments become linear, arc or parabola
 * elements. A separate pass derives the vertical PI points. CreateAlignmentTask picks the write
 * path from the host application version and a network flag. For a profile view with a station
 * table, it then has AddStationEquations write one referent feature per station equation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Autofac.Features.AttributeFilters;
using Microsoft.Extensions.Logging;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Vce.Alignment;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Alignment.Parameters;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;
using TaskType = Cyvovo.Novapoint.Service.TaskType;
using VerticalAlignmentElement = Cyvovo.Novapoint.Service.VerticalAlignmentElement;
using VerticalAlignmentPIElement = Cyvovo.Novapoint.Service.VerticalAlignmentPIElement;
using TBCQuadri.Proxies;
using Exception = System.Exception;

namespace TBCQuadri
{
    /// <summary>
    /// Every field is readonly and set once by the constructor, so one instance can serve repeated
    /// conversions.
    /// </summary>
    internal class QuadriAlignmentProvider : IQuadriAlignmentProvider
    {
        private readonly ILogger _logger;
        private readonly IQuadriFeatureProvider _quadriFeatureProvider;
        private readonly IQuadriVersion _quadriVersion;
        /// <summary>
        /// Fits a radius to a profile parabola from its begin, control and end points for
        /// FillVerticalSegments; clothoid parameters come from the static SegmentFittingHelper
        /// instead.
        /// </summary>
        private readonly ISegmentFittingHelperProxy _segmentFittingHelper;
        /// <summary>
        /// Removes zero-length elements before the horizontal and vertical element lists are built;
        /// the PI pass does not use it and applies its own 0.0001 length test.
        /// </summary>
        private readonly IPostProcessLineStringsProxy _postProcessLineStringsProxy;

        /// <summary>
        /// Autofac's key filter resolves the logger registered under the key "Quadri" rather than
        /// an unkeyed logger.
        /// </summary>
        public QuadriAlignmentProvider([KeyFilter("Quadri")]ILogger logger, IQuadriFeatureProvider quadriFeatureProvider, IQuadriVersion quadriVersion, 
            ISegmentFittingHelperProxy segmentFittingHelper, IPostProcessLineStringsProxy postProcessLineStringsProxy)
        {
            _logger = logger;
            _quadriFeatureProvider = quadriFeatureProvider;
            _quadriVersion = quadriVersion;
            _segmentFittingHelper = segmentFittingHelper;
            _postProcessLineStringsProxy = postProcessLineStringsProxy;
        }

        /// <summary>
        /// Builds only the horizontal and PI lists, not the detailed vertical element list. It
        /// returns true even when either polyseg is null, which just leaves that list empty.
        /// </summary>
        public bool PolySeg2NDAPI_DesignCurve(IPolySegProxy psh, IPolySegProxy psv, out NDAPI_DesignCurve curve)
        {
            curve = new NDAPI_DesignCurve
            {
                HorizontalSegments = new List<Cyvovo.Novapoint.Service.HorizontalAlignmentElement>(),
                VerticalSegments = new List<Cyvovo.Novapoint.Service.VerticalAlignmentPIElement>()
            };

            FillHorizontalSegments(curve.HorizontalSegments, psh);
            FillVerticalPISegments(curve.VerticalSegments, psv);

            return true;
        }
        /// <summary>
        /// Goes through an Alignment, so the vertical element list is built too, though only the
        /// horizontal and PI lists reach the returned curve. It returns false with two empty lists
        /// when the horizontal polyseg's length is not positive.
        /// </summary>
        public bool UtilityLine2NDAPI_DesignCurve(IPolySegProxy psh, IPolySegProxy psv, string featurename, out NDAPI_DesignCurve designCurve)
        {
            if (psh.Length > 0)
            {
                Version mainAppVersion;
                Version connectorVersion;
                // Only the host application version is used; it decides whether parabola gradients
                // are scaled in FillVerticalSegments.
                _quadriVersion.VersionNumbers(out mainAppVersion, out connectorVersion, out _);

                Alignment al = new Alignment
                {
                    Name = featurename,
                };
                FillHorizontalSegments(al, psh);
                FillVerticalSegments(al, psv, mainAppVersion);
                FillVerticalPISegments(al.VerticalAlignmentPIElementList, psv);

                designCurve = new NDAPI_DesignCurve
                {
                    HorizontalSegments = al.HorizontalAlignmentElementList,
                    VerticalSegments = al.VerticalAlignmentPIElementList
                };
                return true;
            }
            designCurve = new NDAPI_DesignCurve
            {
                HorizontalSegments = new List<Cyvovo.Novapoint.Service.HorizontalAlignmentElement>(),
                VerticalSegments = new List<Cyvovo.Novapoint.Service.VerticalAlignmentPIElement>()
            };
            return false;
        }
        /// <summary>
        /// Returns Added when the alignment and any station equations were written, and Conflict
        /// otherwise. Exceptions inside the try block are logged, not thrown. The session must be a
        /// QuadriSession whenever the network path or station equations run, because its backing
        /// session is cast out of it.
        /// </summary>
        public EntityProcessedStatus CreateAlignmentTask(IProject project, ISnapIn snapIn, Guid generalDesignTaskGUID, IPolySegProxy psh, IPolySegProxy psv, string tbctype,
            string featurename, string layer, string color, string featurePhase, IQuadriSession session, bool createAlignmentsWithNetworkConnection)
        {
            // Stays Conflict if an exception occurs before any write succeeds. If
            // AddStationEquations itself throws, the assignment below never happens and Added is
            // kept.
            var status = EntityProcessedStatus.Conflict;

            Version mainAppVersion;
            Version connectorVersion;
            _quadriVersion.VersionNumbers(out mainAppVersion, out connectorVersion, out _);

            // Attributes and all three element lists are built before the try block, so failures
            // there reach the caller instead of being logged.
            List<KeyValuePair<string, string>> attr = _quadriFeatureProvider.GetCommonAttributes(project, snapIn, tbctype, featurename, layer, color, featurePhase);

            Alignment al = new Alignment
            {
                Name = featurename
            };
            FillHorizontalSegments(al, psh);
            FillVerticalSegments(al, psv, mainAppVersion);
            // All three lists are filled before either write path reads the Alignment; the PI list
            // comes from the vertical polyseg as passed in.
            FillVerticalPISegments(al.VerticalAlignmentPIElementList, psv);

            try
            {
                // Legacy test shared with FillVerticalSegments: any major version 22 counts, as
                // does a lower major version with build below 30378. For example, 21.x build 30000
                // and 22.x build 40000 both take this path, while 23.x build 10000 does not.
                // Station equations are never written on this path.
                if (mainAppVersion.Major == 22 || (mainAppVersion.Major <= 22 && mainAppVersion.Build < 30378))
                {
                    var gdt = TaskConnectionManager.GetTaskByGUID(generalDesignTaskGUID);
                    TaskConnectionManager.CreateNonReferencedAlignmentTask(gdt, al, attr, gdt.GUID);
                    status = EntityProcessedStatus.Added;
                }
                else
                {
                    // On newer hosts, true writes the alignment as a feature with mapping
                    // attributes; false uses the same non-referenced task call as the legacy
                    // branch.
                    switch (createAlignmentsWithNetworkConnection)
                    {
                        case true:
                            {
                                Novapoint.Service.TaskConnector.Task gdt = TaskConnectionManager.GetTaskByGUID(generalDesignTaskGUID);

                                NDAPI_DesignCurve curve = new NDAPI_DesignCurve
                                {
                                    HorizontalSegments = al.HorizontalAlignmentElementList,
                                    VerticalSegments = al.VerticalAlignmentPIElementList,
                                };

                                Feature newfeature = new Feature { Geometry = curve };
                                newfeature.Attributes.AddRange(attr);
                                // The mapping attributes span the whole alignment, relative
                                // positions 0 to 1.
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING_STARTPOS__", 0.ToString()));
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING_ENDPOS__", 1.ToString()));
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTNAME__", al.Name));
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("ALIGNMENTTYPE", "EDGE"));
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("__DESIGNTYPE__", "__ALIGNMENT__"));
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("dominantSystem", AlignmentType.Primary.ToString()));
                                // Formatted with the invariant culture, so the decimal separator
                                // is always a period, e.g. 1234.5, whatever the machine locale.
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("stationAtPOB", al.StartStation.ToString("G", CultureInfo.InvariantCulture)));
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("VIPSSURFACENAME", al.Name));

                                // Ties the feature to this snap-in's external ID.
                                // AddStationEquations asks for the ID of the same profile view and
                                // uses it as the parent mapping of its referents.
                                var externalId = _quadriFeatureProvider.GetExternalID(project, snapIn);
                                newfeature.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING__", externalId));

                                // Throws InvalidCastException for any other IQuadriSession
                                // implementation; the catch below logs it and the status stays
                                // Conflict.
                                gdt.CreateFeature(((QuadriSession)session).BackingSession, newfeature);

                                status = EntityProcessedStatus.Added;
                                break;
                            }
                        case false:
                        default:
                            {
                                var gdt = TaskConnectionManager.GetTaskByGUID(generalDesignTaskGUID);
                                TaskConnectionManager.CreateNonReferencedAlignmentTask(gdt, al, attr, gdt.GUID);

                                status = EntityProcessedStatus.Added;
                                break;
                            }
                    }
                    // Station equations follow only on the newer-host path, only for profile views
                    // with a non-empty station table, and only after the alignment itself was
                    // added.
                    if(snapIn is ProfileView profileView)
                    {
                        if (profileView.HorizontalAlignment.StationTable.Count > 0 && status == EntityProcessedStatus.Added)
                        {
                            status =
                               AddStationEquations(session, generalDesignTaskGUID, project, profileView);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged under a fixed message; the returned status is the caller's only signal.
                _logger.LogError(e, "UnknownError");
            }

            return status;
        }
        /// <summary>
        /// Writes one referent feature per station equation of the profile view's horizontal
        /// alignment, in table order. It stops at the first failed write and returns Conflict,
        /// leaving features already created in place. Exceptions outside the inner try, such as
        /// from ComputePolySeg or GetExternalID, reach the caller.
        /// </summary>
        public EntityProcessedStatus AddStationEquations(IQuadriSession session, Guid generalDesignTaskGUID, IProject proj, ProfileView pv)
        {
            var status = EntityProcessedStatus.Added;
            var sEsVce = pv.HorizontalAlignment.StationTable;
            var polyseg = pv.HorizontalAlignment.ComputePolySeg();
            // Stationing must be computed before reading the end station or finding points by
            // station below.
            polyseg.ComputeStationing();
            var pvEndStation = polyseg.LastSegment.EndStation;
            // The total length turns each equation's distance into a position relative to the
            // whole alignment.
            var totalLength = polyseg.Length();

            #region Quadri
            for (var i = 0; i < sEsVce.Count; i++)
            {
                var se = new Feature();
                var sev = (StationEquation)sEsVce[i];
                var sVce = new Station(sev.Back, i);
                var sevDist = sEsVce.DistanceToEquation(i);
                // A NaN X is treated the same as a failed lookup.
                if (polyseg.FindPointFromStation(sevDist, out Point3D point) && !double.IsNaN(point.X))
                {
                    se.Geometry = new NDAPI_Point(point.X, point.Y, 0);
                }
                else//Current alignment has no geometry defined
                {
                    // Alignments with no geometry still get a referent, placed at the origin; Z is
                    // zero in both branches.
                    se.Geometry = new NDAPI_Point(0, 0, 0);
                }
                var backDistance = sEsVce.StationToDistance(sVce);
                // For example, an equation 250 m in, with reference station 0 and length 1000 m,
                // gives 0.25.
                var distanceStationRelative = (sevDist - pv.ReferenceStation) / totalLength;
                string inc = "TRUE";
                double topEq;
                // Except for the last equation, the section ends at the next equation's back
                // station. It counts as decreasing when that back station is below this one's
                // ahead station, e.g. ahead 1200 and next back 1100 gives FALSE.
                if (i + 1 != sEsVce.Count)
                {
                    var nextsev = (StationEquation)sEsVce[i + 1];
                    var nextsVce = new Station(nextsev.Back, i);

                    if (nextsev.Back < sev.Ahead)
                    {
                        inc = "FALSE";
                    }

                    topEq = nextsev.Back;
                }
                else
                {
                    // The last section runs to the alignment's end: with back distance 1000, end
                    // station 1500 and ahead 1200, topEq is 1200 + 500 = 1700.
                    var backDist = sEsVce.StationToDistance(sVce);
                    var restDist = pvEndStation - backDist;
                    topEq = sev.Ahead + restDist;
                }

                // Section name such as "Main 1200 - 1700", from the ahead station to the section
                // end, formatted with the invariant culture.
                var name = pv.Name + " " + sev.Ahead.ToString("G", CultureInfo.InvariantCulture) + " - " + topEq.ToString("G", CultureInfo.InvariantCulture);
                // The invariant culture's fixed-point format has two decimals, so 0.25 gives
                // "0.25" and 1/3 gives "0.33"; the referentName attribute below uses the same
                // text.
                var referentName = pv.Name + " " + distanceStationRelative.ToString("F", CultureInfo.InvariantCulture);

                var externalid = _quadriFeatureProvider.GetExternalID(proj, pv);
                // The suffix is 1-based, e.g. the first equation under external ID ABC gets
                // ABC_StationEq_1; __ASSOCPARENT__ below uses the same number.
                var seName = externalid + "_StationEq_" + (i + 1);
                se.Attributes.Add(new KeyValuePair<string, string>("ExternalID", seName));
                se.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING__", externalid));
                // Unlike referentName, this keeps the full "G" precision of the relative position.
                se.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING_ATPOS__", distanceStationRelative.ToString("G", CultureInfo.InvariantCulture)));
                se.Attributes.Add(new KeyValuePair<string, string>("dominantSystem", AlignmentType.Primary.ToString()));
                se.Attributes.Add(new KeyValuePair<string, string>("Increasing", inc));
                se.Attributes.Add(new KeyValuePair<string, string>("StationAhead", sev.Ahead.ToString("G", CultureInfo.InvariantCulture)));
                se.Attributes.Add(new KeyValuePair<string, string>("StationBack", sev.Back.ToString("G", CultureInfo.InvariantCulture)));
                se.Attributes.Add(new KeyValuePair<string, string>("refSectionName", name));
                se.Attributes.Add(new KeyValuePair<string, string>("referentName", pv.Name + " " + distanceStationRelative.ToString("F", CultureInfo.InvariantCulture)));

                se.Attributes.Add(new KeyValuePair<string, string>("__DESIGNTYPE__", "__REFERENT__"));

                se.Attributes.Add(new KeyValuePair<string, string>("__ASSOCPARENT__", (i + 1).ToString()));

                try
                {
                    // The task is looked up again for each equation, and a lookup failure also
                    // counts as a failed write.
                    Novapoint.Service.TaskConnector.Task gdt = TaskConnectionManager.GetTaskByGUID(generalDesignTaskGUID);
                    gdt.CreateFeature(((QuadriSession)session).BackingSession, se);
                }
                catch
                {
                    // Any exception is swallowed without logging; the loop stops, so later
                    // equations are not written.
                    status = EntityProcessedStatus.Conflict;
                    break;
                }
            }
            #endregion

            return status;
        }
        /// <summary>
        /// Appends to the Alignment's own horizontal element list.
        /// </summary>
        private void FillHorizontalSegments(Alignment al, IPolySegProxy psh)
        {
            FillHorizontalSegments(al.HorizontalAlignmentElementList, psh);
        }
        /// <summary>
        /// Appends one element per remaining segment to the given list, in polyseg order. A null
        /// polyseg, or one without segments, leaves the list unchanged.
        /// </summary>
        private void FillHorizontalSegments(List<Cyvovo.Novapoint.Service.HorizontalAlignmentElement> horizontalAlignmentElements, IPolySegProxy psh)
        {
            if (psh?.FirstSegment == null)
            {
                return; 
            }

            // Zero-length elements are removed first, so element numbers count only the kept
            // segments.
            psh = _postProcessLineStringsProxy.FilterZeroLengthElements(psh);

            IPolySegSegmentProxy segment = psh.FirstSegment;
            // Incremented for every segment whatever its type, so ElementNo runs 0, 1, 2 without
            // gaps.
            var counter = 0;
            while (segment != null)
            {
                if (segment.TryGetLine(out ITbcPolySegSegmentLineProxy line))
                {
                    horizontalAlignmentElements.Add(new Cyvovo.Novapoint.Service.HorizontalAlignmentElement()
                    {
                        ElementNo = counter,
                        HorizontalElementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Straight,
                        FromStation = segment.BeginStation,
                        FromRadius = 0,
                        ToStation = segment.EndStation,
                        ToRadius = 0,
                        Param = 0,
                        StartX = segment.BeginPoint.X,
                        StartY = segment.BeginPoint.Y,
                        EndX = segment.EndPoint.X,
                        EndY = segment.EndPoint.Y,
                    });
                }
                else if (segment.TryGetArc(out ITbcPolySegSegmentArcProxy arc))
                {
                    double radius = arc.Radius;
                    // The sign encodes the turn: a 500 m left arc is stored as -500 and a right
                    // one as 500.
                    if (arc.IsSideLeft())
                    {
                        radius = -arc.Radius;
                    }

                    horizontalAlignmentElements.Add(new Cyvovo.Novapoint.Service.HorizontalAlignmentElement()
                    {
                        ElementNo = counter,
                        HorizontalElementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Arc,
                        FromStation = segment.BeginStation,
                        FromRadius = radius,
                        ToStation = segment.EndStation,
                        ToRadius = radius,
                        Param = 0,
                        StartX = segment.BeginPoint.X,
                        StartY = segment.BeginPoint.Y,
                        EndX = segment.EndPoint.X,
                        EndY = segment.EndPoint.Y
                    });
                }
                else if (segment.TryGetSpiral(out ITbcPolySegSegmentSpiralProxy spiral))
                {
                    Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType elementType;
                    // Predicates are tested in this fixed order and the first match wins;
                    // reordering changes the type of any spiral that satisfies more than one.
                    if (spiral.IsBloss())
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Bloss;
                    }
                    else if (spiral.IsClothoid())
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Clothoid;
                    }
                    else if (spiral.IsCosinusoidal())
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Cosinusoidal;
                    }
                    else if (spiral.IsCubic())
                    {
                        // Cubic spirals are mapped to the Sulcus element type.
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Sulcus;
                    }
                    else if (spiral.IsCubicParabola())
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.TrCubicParabola;
                    }
                    else if (spiral.IsHalfSine())
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.HalfSine;
                    }
                    else if (spiral.IsNswCubicParabola())
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.NswCubicParabola;
                    }
                    else if (spiral.IsRailRoad())
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.RailRoad;
                    }
                    else
                    {
                        elementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Clothoid;//Default is Clothoid
                    }

                    double radiusStart = spiral.BeginRadius;
                    double radiusEnd = spiral.EndRadius;
                    // An infinite radius is written as 0, the same value used for straights.
                    if (double.IsInfinity(radiusStart))
                    {
                        radiusStart = 0;
                    }
                    if (double.IsInfinity(radiusEnd))
                    {
                        radiusEnd = 0;
                    }
                    // Applied after the infinity check, with the same sign rule as arcs; a left
                    // spiral from infinity to 300 m gives 0 and -300.
                    if (spiral.IsSideLeft())
                    {
                        radiusStart = -radiusStart;
                        radiusEnd = -radiusEnd;
                    }

                    // Non-clothoid spirals carry their 2D length as the parameter; clothoids get
                    // one computed from the signed radii and that length.
                    double param = spiral.Length2D;
                    if (elementType == Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Clothoid)
                    {
                        param = SegmentFittingHelper.ClothoidParameterByLength(radiusStart, radiusEnd, spiral.Length2D);
                    }

                    horizontalAlignmentElements.Add(new Cyvovo.Novapoint.Service.HorizontalAlignmentElement()
                    {
                        ElementNo = counter,
                        HorizontalElementType = elementType,
                        FromStation = segment.BeginStation,
                        FromRadius = radiusStart,
                        ToStation = segment.EndStation,
                        ToRadius = radiusEnd,
                        Param = param,
                        StartX = segment.BeginPoint.X,
                        StartY = segment.BeginPoint.Y,
                        EndX = segment.EndPoint.X,
                        EndY = segment.EndPoint.Y
                    });
                }
                else
                {
                    // Any other segment type is written as a straight between its end points.
                    horizontalAlignmentElements.Add(new Cyvovo.Novapoint.Service.HorizontalAlignmentElement()
                    {
                        ElementNo = counter,
                        HorizontalElementType = Cyvovo.Novapoint.Service.HorizontalAlignmentElement.ElementType.Straight,
                        FromStation = segment.BeginStation,
                        FromRadius = 0,
                        ToStation = segment.EndStation,
                        ToRadius = 0,
                        Param = 0,
                        StartX = segment.BeginPoint.X,
                        StartY = segment.BeginPoint.Y,
                        EndX = segment.EndPoint.X,
                        EndY = segment.EndPoint.Y,
                    });
                }
                counter++;
                // Advances through the filtered polyseg, not the one passed in.
                segment = psh.Next(segment);
            }
        }
        /// <summary>
        /// Appends to the Alignment's vertical element list.
        /// </summary>
        private void FillVerticalSegments(Alignment al, IPolySegProxy psv, Version mainAppVersion)
        {
            FillVerticalSegments(al.VerticalAlignmentElementList, psv, mainAppVersion);
        }
        /// <summary>
        /// Profile polysegs hold station in X and elevation in Y, so segment end points give
        /// stations and elevations directly. Segments that are not an arc, line or parabola add
        /// nothing but still advance the counter, leaving a gap in ElementsNo.
        /// </summary>
        private void FillVerticalSegments(List<VerticalAlignmentElement> verticalAlignmentElements, IPolySegProxy psv, Version mainAppVersion)
        {
            if (psv?.FirstSegment == null)
            {
                return;
            }

            psv = _postProcessLineStringsProxy.FilterZeroLengthElements(psv);

            IPolySegSegmentProxy segment = psv.FirstSegment;
            var counter = 0;
            while (segment != null)
            {
                // Read before the type test and used as the start gradient for every element type.
                double segmentGradient = segment.GetSlopeAngle();
                if (segment.TryGetArc(out ITbcPolySegSegmentArcProxy arc))
                {
                    // Convexity is the inverse of the arc's side flag, and the arc radius is
                    // stored unchanged as the constant.
                    bool convex = !arc.IsSideLeft();
                    verticalAlignmentElements.Add(new VerticalAlignmentElement
                    {
                        ElementsNo = counter,
                        VerticalElementType = VerticalAlignmentElement.ElementType.Arc,
                        StartStation = segment.BeginPoint.X,
                        EndStation = segment.EndPoint.X,
                        StartElevation = segment.BeginPoint.Y,
                        EndElevation = segment.EndPoint.Y,
                        StartGradient = segmentGradient,
                        Convex = convex,
                        Constant = arc.Radius
                    });
                }
                else if (segment.TryGetLine(out ITbcPolySegSegmentLineProxy line))
                {
                    //straight
                    verticalAlignmentElements.Add(new VerticalAlignmentElement
                    {
                        ElementsNo = counter,
                        VerticalElementType = VerticalAlignmentElement.ElementType.Linear,
                        StartStation = segment.BeginPoint.X,
                        EndStation = segment.EndPoint.X,
                        StartElevation = segment.BeginPoint.Y,
                        EndElevation = segment.EndPoint.Y,
                        StartGradient = segmentGradient,
                        Convex = true,
                        Constant = 0,
                    });
                }
                else if (segment.TryGetParabola(out ITbcPolySegSegmentParabolaProxy parabola))
                {
                    //parabolic

                    var angleAtBeginningOfSegment = parabola.GetAngleAtLocation(0);
                    var angleAtEndOfSegment = parabola.GetAngleAtLocation(1);
                    double angleDifference = angleAtBeginningOfSegment - angleAtEndOfSegment;

                    //Find the radius of the PVI circle 
                    double length = parabola.EndPoint.X - parabola.BeginPoint.X;
                    double parabolaRadius;
                    // Written as a parabola only if the fit succeeds and the radius is not within
                    // 1e-8 of zero; otherwise the segment becomes a linear element.
                    if (_segmentFittingHelper.GetRadiusOfParabola(parabola.BeginPoint, parabola.ControlPoint,
                            parabola.EndPoint, out parabolaRadius)
                        && Math.Abs(parabolaRadius) > 1e-8)
                    {
                        // A non-positive fitted radius counts as convex, e.g. -6000 is convex and
                        // 6000 is not.
                        bool convex = parabolaRadius <= 0;
                        double gradient = segmentGradient;

                        // Same legacy test as CreateAlignmentTask. On those hosts the gradient is
                        // multiplied by 100, e.g. 0.02 becomes 2, while arcs and lines keep the
                        // unscaled value.
                        if (mainAppVersion.Major == 22 || (mainAppVersion.Major <= 22 && mainAppVersion.Build < 30378))
                        {
                            gradient = segmentGradient * 100;
                        }

                        // The constant is half the absolute fitted radius, e.g. -6000 gives 3000.
                        verticalAlignmentElements.Add(new VerticalAlignmentElement
                        {
                            ElementsNo = counter,
                            VerticalElementType = VerticalAlignmentElement.ElementType.Parabola,
                            StartStation = segment.BeginPoint.X,
                            EndStation = segment.EndPoint.X,
                            StartElevation = segment.BeginPoint.Y,
                            EndElevation = segment.EndPoint.Y,
                            StartGradient = gradient,
                            Convex = convex,
                            Constant = Math.Abs(parabolaRadius) / 2
                        });
                    }
                    else
                    {
                        verticalAlignmentElements.Add(new VerticalAlignmentElement
                        {
                            ElementsNo = counter,
                            VerticalElementType = VerticalAlignmentElement.ElementType.Linear,
                            StartStation = segment.BeginPoint.X,
                            EndStation = segment.EndPoint.X,
                            StartElevation = segment.BeginPoint.Y,
                            EndElevation = segment.EndPoint.Y,
                            StartGradient = segmentGradient,
                            Convex = true,
                            Constant = 0,
                        });
                    }
                }

                counter++;
                segment = psv.Next(segment);
            }
        }
        /// <summary>
        /// Builds the PI list, numbered consecutively from 0. It holds a start point, a PI wherever
        /// consecutive kept segments meet at an angle, each arc's intersection point with its
        /// radius, and an end point. Two lines meeting at a kink give start (0), the second line's
        /// begin (1) and its end (2). It is static and uses no injected service, so near-zero
        /// segments are skipped by its own length test.
        /// </summary>
        private static void FillVerticalPISegments(List<VerticalAlignmentPIElement> verticalAlignmentPIElements, IPolySegProxy psv)
        {
            if (psv?.FirstSegment == null)
            {
                return;
            }

            // The start PI is added before the loop, so the first segment is never compared with
            // itself.
            verticalAlignmentPIElements.Add(new VerticalAlignmentPIElement()
            {
                ElementsNo = 0,
                Station = psv.FirstSegment.BeginPoint.X,
                Height = psv.FirstSegment.BeginPoint.Y,
                Radius = 0
            });

            // False only while the first segment is processed; from the second segment on, the
            // length and angle tests run.
            bool skip = false;
            IPolySegSegmentProxy previisou = psv.FirstSegment;
            var counter = 1;
            IPolySegSegmentProxy segment = psv.FirstSegment;
            while (segment != null)
            {
                if (skip)
                {
                    // Segments shorter than 0.0001 are skipped entirely: no angle test, no arc PI
                    // and no update of the previous segment. The last segment is the exception,
                    // since it is still needed for the end PI.
                    if (segment.BeginPoint.Distance2D(segment.EndPoint) < 0.0001 && psv.Next(segment) != null)
                    {
                        segment = psv.Next(segment);
                        continue;
                    }

                    // A break larger than 1e-7 against the last kept segment adds a PI at this
                    // segment's begin point.
                    if (Math.Abs(segment.AngleBetween(previisou)) > 1e-7)
                    {
                        verticalAlignmentPIElements.Add(new VerticalAlignmentPIElement()
                        {
                            ElementsNo = counter,
                            Station = segment.BeginPoint.X,
                            Height = segment.BeginPoint.Y,
                            Radius = 0
                        });
                        counter++;
                    }
                    // Only segments that passed the length test become the reference for the next
                    // angle comparison.
                    previisou = segment;
                }
                else
                {
                    skip = true;
                }

                // Runs after the break test, so a break at an arc's start is listed before the
                // arc's own PI.
                if (segment.TryGetArc(out ITbcPolySegSegmentArcProxy arc))
                {
                    verticalAlignmentPIElements.Add(new VerticalAlignmentPIElement()
                    {
                        ElementsNo = counter,
                        Station = arc.PointOfIntersection.X,
                        Height = arc.PointOfIntersection.Y,
                        Radius = arc.Radius
                    });
                    counter++;
                }
                else if (segment.TryGetLine(out ITbcPolySegSegmentLineProxy line))
                {
                }

                // The last segment's end point closes the list, with radius 0.
                if (psv.Next(segment) == null)
                {
                    verticalAlignmentPIElements.Add(new VerticalAlignmentPIElement()
                    {
                        ElementsNo = counter,
                        Station = segment.EndPoint.X,
                        Height = segment.EndPoint.Y,
                        Radius = 0,
                    });
                    counter++;
                }

                segment = psv.Next(segment);
            }
        }
    }
}
