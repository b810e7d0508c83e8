/*
 * Converts OpenRoads alignment, profile, linear-geometry and station-equation proxies into Quadri
 * export objects: alignments, design-curve features, polylines or conics, and referent points.
 * ConvertAlignmentHorizontalSegments turns the plan geometry into stationed horizontal elements.
 * Profiles become vertical elements shifted by the alignment start station, and for targets
 * without extended design curves they are further reduced to vertical PI points. The public
 * methods pair these lists per profile, attach attribute pairs (EC properties, alignment-mapping
 * positions) and wrap the results with the entity's external id. The injected version provider
 * chooses between extended and PI-only curves and sets the parabola gradient unit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.GeometryNET;
using Novapoint.Service.TaskConnector;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Quadri;
using OpenRoadsQuadri.Utilities;
using Trimble.Quadri.ConnectorCommon.Logging;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using GeometryHelper = OpenRoadsQuadri.Utilities.GeometryHelper;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Holds no per-call state beyond its injected collaborators, so one instance can convert many
    /// alignments. Results still depend on the version provider, which changes both the curve type
    /// and the gradient units.
    /// </summary>
    internal class OpenRoadsAlignment
    {
        /// <summary>
        /// Elevation written for plan-only (2D) line vertices, which have no Z of their own. The 3D
        /// line variants use their real Z instead.
        /// </summary>
        private const double QuadriUndefined = -999999;

        // This is done to prevent issues when using double comparisons on reference/target station of stationeables like station equations
        private const double StationToleranceMeters = 0.001;
        /// <summary>
        /// Supplies the master-to-meter factor used to format station values in referent names.
        /// </summary>
        private readonly Conversion _conversion;
        /// <summary>
        /// Receives info and warning messages for skipped, degraded or unsupported geometry.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Decides whether extended design curves are supported and whether parabola gradients must
        /// be given in percent.
        /// </summary>
        private readonly IQuadriVersionProvider _version;

        /// <summary>
        /// Looks up the corridor alignment that owns a linear entity, so features can inherit
        /// mapping positions from it.
        /// </summary>
        private readonly IOpenRoadsCorridor _openRoadsCorridor;
        /// <summary>
        /// Stored but not read by any method shown here.
        /// </summary>
        private readonly IUtilityProxy _utility;

        /// <summary>
        /// Produces the EC property attribute pairs that every feature-producing path appends after
        /// its own attributes.
        /// </summary>
        private readonly IEntityAttributesProvider _attributesProvider;
        /// <summary>
        /// Stored but not read by any method shown here.
        /// </summary>
        private readonly IOpenRoadsCurve _openRoadsCurve;

        public OpenRoadsAlignment(ILogger logger, IQuadriVersionProvider version, Conversion conversion, IOpenRoadsCorridor openRoadsCorridor, IUtilityProxy utility, IEntityAttributesProvider attributesProvider, IOpenRoadsCurve openRoadsCurve)
        {
            _logger = logger;
            _version = version;
            _conversion = conversion;
            _openRoadsCorridor = openRoadsCorridor;
            _utility = utility;
            _attributesProvider = attributesProvider;
            _openRoadsCurve = openRoadsCurve;
        }

        /// <summary>
        /// Builds one ExportAlignment per converted profile, or a single horizontal-only one when
        /// no profile yields elements. Each result receives a snapshot copy of the attribute
        /// dictionary taken after "Station At POB" is added.
        /// </summary>
        public List<ExportAlignment> ConvertAlignment(bool activeProfileOnly, IAlignmentProxy dgnAlignment, Dictionary<string, string> entityAttributes, ExportEntityInformation exportEntityInfo)
        {
            // Returned empty when the alignment has no horizontal geometry, so callers get no
            // alignment at all rather than one without plan elements.
            var exportAlignments = new List<ExportAlignment>();
            var horizontalElements = ConvertAlignmentHorizontalSegments(dgnAlignment);
            if (!horizontalElements.Any())
            {
                return exportAlignments;
            }

            var stationAtPOB = GetAlignmentStationAttribute(dgnAlignment);
            // Mutates the caller's dictionary. Dictionary.Add throws if the "Station At POB" key
            // is already present, for example when the same dictionary is passed in twice.
            entityAttributes.Add(stationAtPOB.Key, stationAtPOB.Value);

            // Uses full vertical elements regardless of the target version; only the feature paths
            // switch to PI points.
            var profileElements = ConvertAlignmentProfilesToVerticalElements(dgnAlignment, activeProfileOnly);
            if (profileElements.Any())
            {
                foreach (var profileElement in profileElements)
                {
                    // With activeProfileOnly the alignment keeps the plain name. Otherwise the
                    // profile name is appended, so several profiles of one alignment get distinct
                    // names.
                    var alignment = CreateAlignmentFromProfile(activeProfileOnly, dgnAlignment.Name, profileElement, horizontalElements);
                    // ToList copies the pairs at this point, so each alignment owns its own
                    // attribute list.
                    exportAlignments.Add(new ExportAlignment { Alignment = alignment, Attributes = entityAttributes.ToList(), ExternalId = exportEntityInfo.Id });
                }
            }
            else
            {
                // Without a usable profile the alignment is still exported, with plan geometry
                // only.
                var alignment = new Alignment { Name = dgnAlignment.Name, AlignmentType = AlignmentType.EDGE };
                alignment.HorizontalAlignmentElementList.AddRange(horizontalElements);
                exportAlignments.Add(new ExportAlignment { Alignment = alignment, Attributes = entityAttributes.ToList(), ExternalId = exportEntityInfo.Id });
            }

            return exportAlignments;
        }

        /// <summary>
        /// Picks exactly one source. The active 3D linear entity wins; the alignment's own linear
        /// geometry is only used when there is none; and an empty list is returned when neither
        /// exists.
        /// </summary>
        public List<ExportFeature> ConvertLinearEntitiesToFeatures(QuadriConnectorSettings settings, IAlignmentProxy alignment, Dictionary<string, string> attributes, ExportEntityInformation exportEntityInfo)
        {
            if (alignment.ActiveLinearEntity3d != null)
            {
                // The 3D path does not add the EDGE type or feature-name attributes that the plain
                // linear-geometry path merges in.
                return ConvertLinearEntity3dToFeatures(
                    alignment.ActiveLinearEntity3d,
                    attributes,
                    exportEntityInfo,
                    settings.ECPropertySettings
                );
            }
            if (alignment.LinearGeometry != null)
            {
                // Adds ALIGNMENTTYPE and VIPSSURFACENAME (the feature name) to the caller's
                // attributes before building features.
                attributes = attributes.Merge(GetLinearGeometryAttributes(alignment));
                return ConvertLinearGeometryToFeatures(settings, alignment, attributes, exportEntityInfo);
            }

            return new List<ExportFeature>();
        }

        /// <summary>
        /// Produces features from an alignment's plan geometry. The geometry is split wherever
        /// consecutive elements do not touch, and each connected part is paired with every profile
        /// whose station range overlaps it. A part with no profiles at all becomes a
        /// horizontal-only feature.
        /// </summary>
        public List<ExportFeature> ConvertLinearGeometryToFeatures(QuadriConnectorSettings settings, IAlignmentProxy dgnAlignment, Dictionary<string, string> attributes, ExportEntityInformation exportEntityInfo)
        {
            var listOfFeatures = new List<ExportFeature>();
            if (dgnAlignment.LinearGeometry == null)
            {
                return listOfFeatures;
            }

            // Same horizontal conversion as the alignment path, including the stationing that
            // starts at the alignment's start station.
            var horizontalSegments = ConvertAlignmentHorizontalSegments(dgnAlignment);
            if (!horizontalSegments.Any())
            {
                return listOfFeatures;
            }

            // Example: elements ending at (100,50) and the next starting at (100.001,50) land in
            // separate parts, because dx reaches the 0.0005 threshold.
            var horizontalSegmentsList = SplitDisconnectedHorizontalSegments(horizontalSegments);
            // EC attributes are read once per alignment and appended to every feature produced
            // below.
            var ecPropertyAttributes = _attributesProvider.GetElementECPropertyAttributes(dgnAlignment.Element, settings.ECPropertySettings);

            // Computed once, outside the part loop, because the profiles do not depend on which
            // horizontal part is being processed.
            var verticalAlignmentInfos = GetVerticalAlignmentInfo(dgnAlignment, settings.ExportActiveProfileOnly);
            foreach (var horizontalSegment in horizontalSegmentsList)
            {
                // Adding inherited attributes on features in unnamed alignments
                var inheritedOpenRoadsAttributes = new Dictionary<string, string>();
                // A corridor that owns this alignment's active 3D entity lets each part carry its
                // own mapping range on that corridor alignment.
                var corridorAlignment = _openRoadsCorridor.GetCorridorAlignment(dgnAlignment.ActiveLinearEntity3d);
                if (corridorAlignment != null)
                {
                    // Only X and Y of the part's first start and last end are projected; elevation
                    // is set to 0 because mapping uses plan distance.
                    var startPoint = new DPoint3d(horizontalSegment[0].StartX, horizontalSegment[0].StartY, 0);
                    var endPoint = new DPoint3d(horizontalSegment[horizontalSegment.Count - 1].EndX, horizontalSegment[horizontalSegment.Count - 1].EndY, 0);
                    inheritedOpenRoadsAttributes = GetAlignmentMappingAttributes(corridorAlignment, startPoint, endPoint);
                }

                // Merged per part so that mapping attributes of one part do not leak into another
                // part's features.
                var attributesForFeature = attributes.Merge(inheritedOpenRoadsAttributes);
                foreach (var verticalAlignmentInfo in verticalAlignmentInfos)
                {
                    IEnumerable<IVerticalAlignmentElementProvider> verticalSegments;
                    // PI-point profiles and element profiles are wrapped in a common provider, so
                    // the overlap test can read start and end stations from either kind.
                    if (verticalAlignmentInfo.Value.HasVerticalPIElements)
                    {
                        verticalSegments = verticalAlignmentInfo.Value.VerticalAlignmentPIElements.Select(e => new VerticalAlignmentPIElementProvider(e));
                    }
                    else
                    {
                        verticalSegments = verticalAlignmentInfo.Value.VerticalAlignmentElements.Select(e => new VerticalAlignmentElementProvider(e));
                    }

                    // Skips profiles that cover a different station range than this part. This
                    // matters when a split alignment has parts that each lie under only some of
                    // the profiles.
                    if (HorizontalAndVerticalSegmentsIntersected(horizontalSegment, verticalSegments))
                    {
                        // Every feature from one alignment shares the entity's external id,
                        // whichever part or profile it comes from.
                        var feature = new ExportFeature { Feature = new Feature(), ExternalId = exportEntityInfo.Id };
                        feature.Feature.Geometry = CreateDesignCurveFromElements(horizontalSegment, verticalAlignmentInfo.Value);
                        feature.Feature.Attributes.AddRange(attributesForFeature);
                        feature.Feature.Attributes.AddRange(ecPropertyAttributes);
                        listOfFeatures.Add(feature);
                    }
                    else
                    {
                        // Logged at info level, so a part with no overlapping profile silently
                        // produces no profiled feature.
                        _logger.Log($"ConvertAlignmentFeature: Horizontal and vertical segments don't intersect, skipping for {dgnAlignment.Name}", LogEntryType.Info);
                    }
                }

                // No profile
                if (!verticalAlignmentInfos.Any())
                {
                    // Only reached when the alignment has no profiles at all. A part that merely
                    // fails the overlap test for every profile produces no feature.
                    var feature = new ExportFeature { Feature = new Feature(), ExternalId = exportEntityInfo.Id };
                    feature.Feature.Geometry = new NDAPI_DesignCurve
                    {
                        HorizontalSegments = horizontalSegment
                    };
                    feature.Feature.Attributes.AddRange(attributesForFeature);
                    feature.Feature.Attributes.AddRange(ecPropertyAttributes);
                    listOfFeatures.Add(feature);
                }
            }

            return listOfFeatures;
        }

        /// <summary>
        /// Unlike the linear-geometry path, this emits one feature per profile over the whole
        /// horizontal geometry. It neither splits disconnected parts nor checks station overlap.
        /// </summary>
        public List<ExportFeature> ConvertAlignmentToFeatures(QuadriConnectorSettings settings, IAlignmentProxy dgnAlignment, Dictionary<string, string> entityAttributes, ExportEntityInformation exportEntityInfo)
        {
            var listOfFeatures = new List<ExportFeature>();

            // An alignment with no convertible horizontal geometry yields an empty list, even if
            // it has profiles.
            var horizontalElements = ConvertAlignmentHorizontalSegments(dgnAlignment);
            if (!horizontalElements.Any())
            {
                return listOfFeatures;
            }

            // Adds station, type, name and mapping attributes. Mapping positions 0 and 1 mean the
            // feature covers the entire alignment.
            entityAttributes = entityAttributes.Merge(GetAlignmentAttributes(dgnAlignment));

            // Appended after the entity attributes on each feature. Any duplicate keys therefore
            // appear twice in the list rather than being overwritten.
            var ecPropertyAttributes = _attributesProvider.GetElementECPropertyAttributes(dgnAlignment.Element, settings.ECPropertySettings);
            var verticalAlignmentInfos = GetVerticalAlignmentInfo(dgnAlignment, settings.ExportActiveProfileOnly);
            foreach (var verticalAlignmentInfo in verticalAlignmentInfos)
            {
                // A fresh ToList per feature keeps each feature's attribute list independent when
                // EC attributes are appended.
                var feature = new ExportFeature { Feature = new Feature { Attributes = entityAttributes.ToList() }, ExternalId = exportEntityInfo.Id };
                feature.Feature.Geometry = CreateDesignCurveFromElements(horizontalElements, verticalAlignmentInfo.Value);
                feature.Feature.Attributes.AddRange(ecPropertyAttributes);
                listOfFeatures.Add(feature);
            }

            // No profiles were created. Export the file without vertical profile.
            if (!verticalAlignmentInfos.Any())
            {
                // Fallback when no profile yields elements: a plain design curve with plan
                // segments only, which fits both target versions.
                var feature = new ExportFeature { Feature = new Feature { Attributes = entityAttributes.ToList() }, ExternalId = exportEntityInfo.Id };
                feature.Feature.Geometry = new NDAPI_DesignCurve { HorizontalSegments = horizontalElements };
                feature.Feature.Attributes.AddRange(ecPropertyAttributes);
                listOfFeatures.Add(feature);
            }

            return listOfFeatures;
        }

        /// <summary>
        /// Builds the curve type the target accepts. Extended targets carry either full vertical
        /// elements or PI segments, whichever the info holds. Older targets receive only the PI
        /// list, which GetVerticalAlignmentInfo fills for them.
        /// </summary>
        private NDAPI_DesignCurve CreateDesignCurveFromElements(List<HorizontalAlignmentElement> horizontalElements, QuadriVerticalAlignmentInfo verticalAlignmentInfo)
        {
            NDAPI_DesignCurve geometry;
            // Must agree with GetVerticalAlignmentInfo, which uses the same version check to
            // decide which list the info object holds.
            if (_version.SupportsExtendedDesignCurve())
            {
                var curve = new NDAPI_ExtendedDesignCurve { HorizontalSegments = horizontalElements };
                // Full elements are preferred when present, because they keep arc radii and
                // parabola constants rather than only intersection points.
                if (verticalAlignmentInfo.HasVerticalElements)
                {
                    curve.VerticalElements = verticalAlignmentInfo.VerticalAlignmentElements.ToList();
                }
                else
                {
                    curve.VerticalSegments = verticalAlignmentInfo.VerticalAlignmentPIElements.ToList();
                }
                geometry = curve;
            }
            else
            {
                // Older targets accept only PI segments on the plain design curve.
                geometry = new NDAPI_DesignCurve
                {
                    HorizontalSegments = horizontalElements,
                    VerticalSegments = verticalAlignmentInfo.VerticalAlignmentPIElements.ToList(),
                };
            }

            return geometry;
        }

        /// <summary>
        /// Converts a 3D linear entity into one feature per convertible piece. Complex geometry is
        /// split into sub-elements, each turned into a polyline. A single arc belonging to an
        /// alignment becomes a conic. Everything else becomes one polyline of the entity's own
        /// geometry.
        /// </summary>
        public List<ExportFeature> ConvertLinearEntity3dToFeatures(ILinearEntity3dProxy linearEntity, Dictionary<string, string> attributesSimple, ExportEntityInformation exportEntityInfo, ECPropertySettings ecPropertySettings)
        {
            var listOfFeatures = new List<ExportFeature>();

            // Kept index-aligned with linearElements, so each geometry can be matched to the
            // source element whose start and end drive its mapping attributes.
            var listOfGeometries = new List<Geometry>();
            var linearElements = new List<ILinearElementProxy>();
            // If the geometry is a complex shape, split into parts
            if (linearEntity.LinearGeometry is ILinearComplexProxy lComplex)
            {
                // Each sub-element becomes its own polyline and later its own feature, with
                // mapping computed from that sub-element's end points.
                var geometriesSimple = lComplex.GetSubLinearElements();

                linearElements.AddRange(geometriesSimple);
                // Entries may be null for sub-element types that cannot be converted; the feature
                // loop below skips them.
                listOfGeometries = LinearElements2NDAPI_Polyline(geometriesSimple);
            }
            else
            {
                // If alignment is init, ignoring the LinearEntity2D geometry - just using the alignment
                var curveVector = linearEntity.Alignment?.ActiveProfile != null ? linearEntity.Alignment.LinearGeometry : linearEntity.LinearGeometry;

                // Read from the alignment geometry when the entity belongs to an alignment with an
                // active profile, so the arc test below looks at the alignment's curve.
                var curvesAndRegions = curveVector?.CurveVector?.GetCurvePrimitives().ToList();
                var firstCurvePrimitive = curvesAndRegions?.First();

                // The conic path is taken only for an entity that has an alignment and a single
                // arc primitive; multi-primitive or non-arc geometry falls back to a polyline.
                if (linearEntity.Alignment == null || curvesAndRegions?.Count > 1 || !firstCurvePrimitive.IsArc())
                {
                    // Even when the arc test looked at the alignment's curve, the polyline is
                    // still built from the entity's own linear geometry.
                    var polyLine = ConvertLinearElementToPolyline(linearEntity.LinearGeometry);
                    listOfGeometries.Add(polyLine);
                    linearElements.Add(linearEntity.LinearGeometry);
                }
                else
                {
                    // The return value is not checked; geo being non-null is the signal that an
                    // arc was obtained.
                    curvesAndRegions.First().TryGetArc(out var geo);

                    // When no arc is obtained, neither list gets an entry, so no feature is
                    // produced for this entity.
                    if (geo != null)
                    {
                        // A conic keeps the exact elliptical or circular shape instead of a bulge
                        // polyline.
                        var conicShape = CreateConicFromEllipse(geo);
                        listOfGeometries.Add(conicShape);
                        linearElements.Add(linearEntity.LinearGeometry);
                    }
                }
            }

            // The index advances for skipped null geometries too, so the geometry list and
            // linearElements stay paired. Example: geometries [poly, null, poly] use elements 0
            // and 2.
            int count = 0;
            listOfGeometries.ForEach(geometry =>
            {
                // Null comes from ConvertLinearElementToPolyline for unsupported types; such
                // pieces produce no feature.
                if (geometry is null)
                {
                    count++;
                    return;
                }
                
                // The whole entity's element supplies EC attributes, while the individual linear
                // element supplies the mapping range.
                var exportFeature = CreateAlignmentFeature(geometry, attributesSimple, linearEntity, linearEntity.Element, linearElements[count], exportEntityInfo, ecPropertySettings);

                listOfFeatures.Add(exportFeature);
                count++;
            });

            return listOfFeatures;
        }

        /// <summary>
        /// Creates one referent point feature per station equation, plus a start-of-alignment
        /// referent when the first equation is not at the start station. Each referent is tied to
        /// the alignment by its mapping id and by its relative position along it.
        /// </summary>
        public List<ExportFeature> GatherStationEquations(ExportedData data, IAlignmentProxy dgnAlignment)
        {
            // Order matters: the start referent, when present, is added before the first
            // equation's referent.
            var referent = new List<ExportFeature>();

            // The stationing engine doesn't populate EquivalentStation values all the way to the end of the alignment if the final equation marks a decrease in station,
            // so the end station is calculated manually
            var alignmentStartPoint = dgnAlignment.LinearGeometry.StartPoint;
            // Station at the geometry start is the projection's distance along plus any distance
            // on the extension; here it only feeds the start referent's name.
            var startOnAlignment = dgnAlignment.LinearGeometry.ProjectPointOnPerpendicular(alignmentStartPoint.Coordinates);
            // For a start point lying on the geometry, DistanceOnExtension is expected to be 0, so
            // the result is simply the distance along.
            var startPointStation = alignmentStartPoint.DistanceOnExtension + startOnAlignment.DistanceAlong;

            var alignmentEndPoint = dgnAlignment.LinearGeometry.EndPoint;
            var endOnAlignment = dgnAlignment.LinearGeometry.ProjectPointOnPerpendicular(alignmentEndPoint.Coordinates);
            // Serves as the denominator of the relative position and as the end of the last
            // equation's station range.
            var endPointStation = alignmentEndPoint.DistanceOnExtension + endOnAlignment.DistanceAlong;

            // Count() and ElementAt() re-enumerate StationEquations on each call; the index i is
            // also written as __ASSOCPARENT__.
            for (int i = 0; i < dgnAlignment.Stationing.StationEquations.Count(); ++i)
            {
                var station = dgnAlignment.Stationing.StationEquations.ElementAt(i) as StationEquationProxy;
                //* if there is no hand made synchID we will make one using the element id, just like the main alignment
                Feature f = new Feature();
                // Referents are positioned by the mapping attributes, not by geometry, so a
                // placeholder origin point is used.
                f.Geometry = new NDAPI_Point(0, 0, 0);

                // Only compared against the start station below, to decide whether a separate
                // start referent is needed.
                var stationEquationStation = dgnAlignment.Stationing.StartStation + station.DistanceAlong;

                //---- this uses back station
                var masterStationAlongPositionNetwork = station.DistanceAlong / endPointStation;

                //if it's not the last station equation, the end of the referent should be just prior to the next station equation,
                //otherwise the endpoint of the alignment should be used
                double masterEquationStation;
                // Each referent's ahead range runs up to the next equation, or to the alignment
                // end for the last one.
                if (i + 1 != dgnAlignment.Stationing.StationEquations.Count())
                {
                    var nextStation = dgnAlignment.Stationing.StationEquations.ElementAt(i + 1);
                    // Example: equivalent (ahead) station 5000, this equation at distance 250 and
                    // the next at 400 gives 5150 as the end of the range.
                    masterEquationStation = station.EquivalentStation + (nextStation.DistanceAlong - station.DistanceAlong);
                }
                else
                {
                    // Example: equivalent station 5000 at distance 250 with end station 1000 gives
                    // 5750.
                    masterEquationStation = station.EquivalentStation + (endPointStation - station.DistanceAlong);
                }

                // Both ends of the range are converted from meters to master units for display;
                // the equation's own name is appended only to referentName.
                var masterEquationText = dgnAlignment.Name + " " + GeometryHelper.ConvertMeterToMaster(_conversion.MasterToMeter, station.EquivalentStation).ToString();
                var refSectionName = masterEquationText + " - " + GeometryHelper.ConvertMeterToMaster(_conversion.MasterToMeter, masterEquationStation).ToString();
                var masterReferentName = masterEquationText;
                if (!string.IsNullOrEmpty(station.Name))
                {
                    masterReferentName = masterEquationText + " | " + station.Name;
                }

                // Both file names are read but not used in any attribute below.
                var referentFile = Path.GetFileName(dgnAlignment.DgnModel.GetDgnFile().GetFileName());
                var stationEquationFileName = Path.GetFileName(station.DgnModel.GetDgnFile().GetFileName());

                // A missing sync id falls back to the element-based external id, so the referent
                // still gets a stable ExternalID.
                var synchIdString = station.SyncId;
                // The element-based id computed below is also used as the ExportFeature ExternalId
                // further down, whether or not a sync id exists.
                if (string.IsNullOrEmpty(synchIdString))
                {
                    synchIdString = OpenRoadsUtilities.GetExternalId(station.Element);
                }

                // Mapping targets the alignment's sync id when it has one, matching the
                // __ALIGNMENTMAPPING__ written for the alignment features themselves.
                var mainAlignmentSyncIDString = dgnAlignment.SyncId;
                if (string.IsNullOrEmpty(dgnAlignment.SyncId))
                {
                    mainAlignmentSyncIDString = OpenRoadsUtilities.GetExternalId(dgnAlignment);
                }

                // ExternalID, mapping id and relative position together place this referent on the
                // alignment.
                f.Attributes.Add(new KeyValuePair<string, string>("ExternalID", synchIdString));
                f.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING__", mainAlignmentSyncIDString));
                // Example: an equation 250 along an alignment whose end station is 1000 gives
                // 0.25.
                f.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING_ATPOS__", masterStationAlongPositionNetwork.ToString()));
                f.Attributes.Add(new KeyValuePair<string, string>("dominantSystem", AlignmentType.EDGE.ToString()));
                f.Attributes.Add(new KeyValuePair<string, string>("Increasing", "TRUE"));
                // StationAhead is written in meters, unlike the names above, which use master
                // units.
                f.Attributes.Add(new KeyValuePair<string, string>("StationAhead", station.EquivalentStation.ToString()));
                f.Attributes.Add(new KeyValuePair<string, string>("refSectionName", refSectionName));
                f.Attributes.Add(new KeyValuePair<string, string>("referentName", masterReferentName));
                f.Attributes.Add(new KeyValuePair<string, string>("__DESIGNTYPE__", "__REFERENT__"));
                // The equation's zero-based index in the list.
                f.Attributes.Add(new KeyValuePair<string, string>("__ASSOCPARENT__", i.ToString()));

                // For the first station equation lets add a referent that defines the start of the
                // alignment to QUADRI.
                if (i == 0 && !GeometryHelper.AreLengthsEqual(stationEquationStation, dgnAlignment.Stationing.StartStation))
                {
                    // Only created for i == 0, when the first equation is not at the start
                    // station, so stationing before that equation still has a referent.
                    Feature startRefFeature = new Feature();

                    startRefFeature.Geometry = new NDAPI_Point(0, 0, 0);

                    // Formatted to two decimals with the current culture and shown in meters,
                    // unlike the master-unit equation names.
                    var startMasterEquationText = dgnAlignment.Name + " " + string.Format("{0:F2}", startPointStation);
                    // Falls back to the external id of dgnAlignment.Element, while the mapping id
                    // above falls back to the external id of dgnAlignment itself.
                    var startMasterString = dgnAlignment.SyncId;
                    if (string.IsNullOrEmpty(dgnAlignment.SyncId))
                    {
                        startMasterString = OpenRoadsUtilities.GetExternalId(dgnAlignment.Element);
                    }

                    //we have to make one
                    startMasterString = startMasterString + "_STN0";

                    // The "_STN0" suffix keeps this id distinct from the alignment's own external
                    // id that it is derived from.
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("ExternalID", startMasterString));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING__", mainAlignmentSyncIDString));
                    // Position 0.0 places the start referent at the very beginning of the
                    // alignment.
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("__ALIGNMENTMAPPING_ATPOS__", "0.0"));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("dominantSystem", AlignmentType.EDGE.ToString()));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("StationAhead", dgnAlignment.Stationing.StartStation.ToString()));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("Increasing", "TRUE"));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("station", dgnAlignment.Stationing.StartStation.ToString()));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("referentName", startMasterEquationText));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("__DESIGNTYPE__", "__REFERENT__"));
                    startRefFeature.Attributes.Add(new KeyValuePair<string, string>("__ASSOCPARENT__", i.ToString()));

                    // Unlike equation referents, this one uses the constructed string itself as
                    // the export ExternalId.
                    referent.Add(new ExportFeature { Feature = startRefFeature, ExternalId = startMasterString });
                }

                // Add the station equation after the start
                referent.Add(new ExportFeature { Feature = f, ExternalId = OpenRoadsUtilities.GetExternalId(station.Element) });
            }

            return referent;
        }

        /// <summary>
        /// Copies the horizontal and vertical lists into a new EDGE alignment; both lists share
        /// element objects with their sources.
        /// </summary>
        private static Alignment CreateAlignmentFromProfile(bool activeProfileOnly, string name, KeyValuePair<string, List<VerticalAlignmentElement>> profile, List<HorizontalAlignmentElement> horizontalElements)
        {
            var alignment = new Alignment();
            // A single active profile needs no suffix; exporting several profiles requires the
            // profile name to tell them apart.
            if (activeProfileOnly)
            {
                alignment.Name = name;
            }
            else
            {
                alignment.Name = name + " " + profile.Key;
            }

            alignment.AlignmentType = AlignmentType.EDGE;
            alignment.HorizontalAlignmentElementList.AddRange(horizontalElements);
            alignment.VerticalAlignmentElementList.AddRange(profile.Value);
            return alignment;
        }

        /// <summary>
        /// Creates a Conic Element from the ellipse data.
        /// </summary>
        private static NDAPI_Conic CreateConicFromEllipse(IDEllipse3dProxy ellipse)
        {
            // Foci give the linear eccentricity: c is half the distance between them.
            ellipse.FocalPoints(out var focPoint1, out var focPoint2);

            NDAPI_Point majAx, minAx;
            double radius1, radius2;
            // The longer of the two axis vectors is treated as the major axis, whichever of
            // Vector0 or Vector90 it is.
            if (Math.Abs(ellipse.Vector0.Magnitude) > Math.Abs(ellipse.Vector90.Magnitude))
            {
                radius1 = ellipse.Vector0.Magnitude;
                radius2 = ellipse.Vector90.Magnitude;

                majAx = new NDAPI_Point(ellipse.Vector0.X, ellipse.Vector0.Y, ellipse.Vector0.Z);
                minAx = new NDAPI_Point(ellipse.Vector90.X, ellipse.Vector90.Y, ellipse.Vector90.Z);
            }
            else
            {
                radius1 = ellipse.Vector90.Magnitude;
                radius2 = ellipse.Vector0.Magnitude;

                majAx = new NDAPI_Point(ellipse.Vector90.X, ellipse.Vector90.Y, ellipse.Vector90.Z);
                minAx = new NDAPI_Point(ellipse.Vector0.X, ellipse.Vector0.Y, ellipse.Vector0.Z);
            }

            // Example: major radius 5 and minor radius 3 give foci 8 apart, so c is 4.
            var c = focPoint1.Distance(focPoint2) / 2;

            var startPoint = ellipse.PointAtAngle(ellipse.StartAngle);
            var endPoint = ellipse.PointAtAngle(ellipse.EndAngle);

            // With that example, Eccentricity = 4/5 = 0.8 and SemiLatusRectum = 3·3/5 = 1.8. For a
            // circle c is 0, so eccentricity is 0 and the semi-latus rectum equals the radius.
            NDAPI_Conic conic = new NDAPI_Conic
            {
                IsClosed = ellipse.IsFull(),
                Eccentricity = c / radius1,
                SemiLatusRectum = (radius2 * radius2) / radius1,

                Center = new NDAPI_Point(ellipse.Center.X, ellipse.Center.Y, ellipse.Center.Z),

                MajorAxis = majAx,
                MinorAxis = minAx,

                Length = ellipse.ArcLength(),

                StartPoint = new NDAPI_Point(startPoint.X, startPoint.Y, startPoint.Z),
                EndPoint = new NDAPI_Point(endPoint.X, endPoint.Y, endPoint.Z),
                StartConstrParam = ellipse.StartAngle.Radians,
                EndConstrParam = ellipse.EndAngle.Radians
            };

            return conic;
        }

        /// <summary>
        /// A 3D line keeps its real Z on both vertices and has zero bulge, because the segment is
        /// straight.
        /// </summary>
        private static NDAPI_Polyline CreatePolylineFrom3dLine(ILine3dProxy line3D)
        {
            var polyLine = new NDAPI_Polyline();
            polyLine.AppendVertex(line3D.StartPoint.Coordinates.X, line3D.StartPoint.Coordinates.Y, line3D.StartPoint.Coordinates.Z, 0.0);
            polyLine.AppendVertex(line3D.EndPoint.Coordinates.X, line3D.EndPoint.Coordinates.Y, line3D.EndPoint.Coordinates.Z, 0.0);
            return polyLine;
        }

        /// <summary>
        /// One vertex per line-string point with real Z and zero bulge, so each consecutive pair
        /// forms a straight segment.
        /// </summary>
        private static NDAPI_Polyline CreatePolylineFrom3dLineString(ILineString3dProxy lineString3D)
        {
            var linestringPolyline = new NDAPI_Polyline();
            foreach (var vertex in lineString3D.Vertices)
            {
                linestringPolyline.AppendVertex(vertex.X, vertex.Y, vertex.Z, 0.0);
            }

            return linestringPolyline;
        }

        /// <summary>
        /// Represents the arc as a two-vertex polyline whose bulge encodes the curvature between
        /// start and end.
        /// </summary>
        private static NDAPI_Polyline CreatePolylineFromCircularArc(ICircularArcProxy arc)
        {
            var arcPolyline = new NDAPI_Polyline();

            // Same sign convention as the horizontal elements: a negative (clockwise) sweep gives
            // a positive radius, for example radius 50 with sweep -0.5 gives 50.
            var radius = arc.SweepAngle < 0 ? Math.Abs(arc.Radius) : -Math.Abs(arc.Radius);
            // Sweeps over half a turn need the large-arc flag, so the bulge describes the longer
            // of the two arcs through the same end points.
            var largeArc = Math.Abs(arc.SweepAngle) > Math.PI;

            var startPoint = arc.StartPoint.Coordinates;
            var endPoint = arc.EndPoint.Coordinates;

            // The helper turns the chord end points, the signed radius and the large-arc flag into
            // a bulge value.
            var bulge = SegmentFittingHelper.RadiusToBulge(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y, radius, largeArc);
            // The helper's bulge is doubled and its sign flipped to fit the polyline's bulge
            // convention.
            var polylineBulge = 2 * bulge * -1;

            // Add first vertex
            arcPolyline.AppendVertex(startPoint.X, startPoint.Y, startPoint.Z, polylineBulge);

            // Add end vertex
            arcPolyline.AppendVertex(endPoint.X, endPoint.Y, endPoint.Z, polylineBulge);

            return arcPolyline;
        }

        /// <summary>
        /// Plan-only line: X and Y come from the geometry, and Z is the undefined marker because a
        /// 2D line has no elevation.
        /// </summary>
        private static NDAPI_Polyline CreatePolylineFromLine(ILineProxy line)
        {
            var linePolyline = new NDAPI_Polyline();
            // The bulge is 0 because the segment is straight.
            linePolyline.AppendVertex(line.StartPoint.Coordinates.X, line.StartPoint.Coordinates.Y, QuadriUndefined, bulge: 0.0);
            linePolyline.AppendVertex(line.EndPoint.Coordinates.X, line.EndPoint.Coordinates.Y, QuadriUndefined, bulge: 0.0);
            return linePolyline;
        }

        /// <summary>
        /// Each plan vertex is written with the undefined elevation marker and zero bulge.
        /// </summary>
        private static NDAPI_Polyline CreatePolylineFromLineString(ILineStringProxy lineString)
        {
            var linestringPolyline = new NDAPI_Polyline();
            foreach (var vertex in lineString.GetVertices())
            {
                linestringPolyline.AppendVertex(vertex.X, vertex.Y, QuadriUndefined, bulge: 0.0);
            }

            return linestringPolyline;
        }

        /// <summary>
        /// Formatted with "G" and the invariant culture, so 1000.5 is written as "1000.5" on any
        /// locale. Without stationing the value is "0".
        /// </summary>
        private static KeyValuePair<string, string> GetAlignmentStationAttribute(IAlignmentProxy alignment)
        {
            var startStation = alignment.Stationing != null ? alignment.Stationing.StartStation : 0.0;
            return new KeyValuePair<string, string>("Station At POB", startStation.ToString("G", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Used for linear-geometry features, where the surface name comes from the feature name
        /// rather than the alignment name.
        /// </summary>
        private static Dictionary<string, string> GetLinearGeometryAttributes(IAlignmentProxy alignment)
        {
            return new Dictionary<string, string>
            {
                { "ALIGNMENTTYPE", "EDGE" },
                { "VIPSSURFACENAME", alignment.FeatureName }
            };
        }

        /// <summary>
        /// Full attribute set for an alignment-level feature: start station, EDGE type, names, and
        /// a mapping that spans the whole alignment.
        /// </summary>
        private static Dictionary<string, string> GetAlignmentAttributes(IAlignmentProxy alignment)
        {
            var attributes = new Dictionary<string, string>();
            var stationAtPOB = GetAlignmentStationAttribute(alignment);
            attributes.Add(stationAtPOB.Key, stationAtPOB.Value);
            attributes.Add("ALIGNMENTTYPE", "EDGE");
            attributes.Add("VIPSSURFACENAME", alignment.Name);

            // Alignment mapping: add mapping back to alignment
            attributes.Add("__DESIGNTYPE__", "__ALIGNMENT__");
            attributes.Add("__ALIGNMENTNAME__", alignment.Name);
            // Without a sync id the alignment's external id is used, matching the fallback in
            // GatherStationEquations for referent mapping.
            if (string.IsNullOrEmpty(alignment.SyncId))
            {
                attributes.Add("__ALIGNMENTMAPPING__", OpenRoadsUtilities.GetExternalId(alignment));
            }
            else
            {
                attributes.Add("__ALIGNMENTMAPPING__", alignment.SyncId);
            }

            // Start 0 and end 1 are fractions of the alignment length, so the feature covers all
            // of it.
            attributes.Add("__ALIGNMENTMAPPING_STARTPOS__", 0.ToString());
            attributes.Add("__ALIGNMENTMAPPING_ENDPOS__", 1.ToString());
            attributes.Add("dominantSystem", AlignmentType.EDGE.ToString());

            return attributes;
        }

        /// <summary>
        /// Maps a piece of geometry onto its owning corridor alignment as a start and end fraction
        /// of that alignment's length. An empty dictionary is returned when there is no owner.
        /// </summary>
        private static Dictionary<string, string> GetAlignmentMappingAttributes(IAlignmentProxy corridorAlignment, DPoint3d startPoint, DPoint3d endPoint)
        {
            var attributes = new Dictionary<string, string>();
            if (corridorAlignment != null)
            {
                // Determine start/end on alignment. These are used for determining the length in terms of distance along. We need to apply distance along on the start and end pos.
                var endPointOfOwningAlignment = corridorAlignment.LinearGeometry.EndPoint;
                // Owning alignment length used as the denominator for both fractions.
                var endOfOwningAlignment = corridorAlignment.LinearGeometry.ProjectPointOnPerpendicular(endPointOfOwningAlignment.Coordinates);
                var endPointOfOwningAlignmentDistanceAlong = endOfOwningAlignment.DistanceOnExtension + endPointOfOwningAlignment.DistanceAlong;

                // The piece's start is projected perpendicularly onto the owning alignment;
                // DistanceOnExtension covers points beyond its ends.
                var startPointOfOwningAlignment = corridorAlignment.LinearGeometry.ProjectPointOnPerpendicular(startPoint);
                var startPointOfOwningAlignmentDistanceAlong = startPointOfOwningAlignment.DistanceOnExtension + startPointOfOwningAlignment.DistanceAlong;

                // Example: an owner 800 long with the piece projecting at 200 and 600 gives
                // STARTPOS 0.25 and ENDPOS 0.75.
                var endPointOfReferencedAlignment = corridorAlignment.LinearGeometry.ProjectPointOnPerpendicular(endPoint);
                var endPointOfReferencedAlignmentDistanceAlong = endPointOfReferencedAlignment.DistanceOnExtension + endPointOfReferencedAlignment.DistanceAlong;

                // Alignment mapping: add mapping back to alignment
                if (string.IsNullOrEmpty(corridorAlignment.SyncId))
                {
                    attributes.Add("__ALIGNMENTMAPPING__", OpenRoadsUtilities.GetExternalId(corridorAlignment));
                }
                else
                {
                    attributes.Add("__ALIGNMENTMAPPING__", corridorAlignment.SyncId);
                }

                // Written with the current culture's number format.
                attributes.Add("__ALIGNMENTMAPPING_STARTPOS__", (startPointOfOwningAlignmentDistanceAlong / endPointOfOwningAlignmentDistanceAlong).ToString());
                attributes.Add("__ALIGNMENTMAPPING_ENDPOS__", (endPointOfReferencedAlignmentDistanceAlong / endPointOfOwningAlignmentDistanceAlong).ToString());
            }

            return attributes;
        }

        /// <summary>
        /// Finds the profile sub-element covering a profile-local station, or null when the station
        /// lies outside the profile by more than the tolerance.
        /// </summary>
        private static IProfileElementProxy GetProfileElementByStation(IProfileProxy profile, double station, double tolerance)
        {
            var profileGeom = profile.ProfileGeometry;
            // Stations are the profile's X coordinates, so bounds are checked against the start
            // and end point X values.
            if (station < profileGeom.StartPoint.Coordinates.X - tolerance ||
                station > profileGeom.EndPoint.Coordinates.X + tolerance)
            {
                // Station out of bounds, will not find an element!
                return null;
            }

            // A simple (non-complex) profile is its own single element and is returned directly.
            if (profileGeom is IProfileComplexProxy complex)
            {
                var subElements = complex.GetSubProfileElements();
                foreach (var element in subElements)
                {
                    // Each range is half-open and shifted down by the tolerance, so a station
                    // equal to a shared boundary resolves to the element that starts there. A
                    // station up to the tolerance below that boundary also resolves to that
                    // element.
                    if (station >= element.StartPoint.Coordinates.X - tolerance &&
                        station < element.EndPoint.Coordinates.X - tolerance)
                    {
                        return element;
                    }
                }

                // This should not happen when the station is within the start/end of the profile
                return subElements.Last();
            }

            // Either the whole simple profile or, via the complex branch, one of its parts.
            return profileGeom;
        }

        /// <summary>
        /// Converts horizontal elements in alignment to Quadri types
        /// </summary>
        private List<HorizontalAlignmentElement> ConvertAlignmentHorizontalSegments(IAlignmentProxy alignment)
        {
            // Output order follows the nested sub-elements, so consecutive entries describe
            // consecutive geometry.
            var horizontalElements = new List<HorizontalAlignmentElement>();

            // Running base station: each sub-geometry's stations are its own distance along added
            // to this. Example: start 1000 and a first line of length 100 give 1000–1100, then the
            // next element starts at 1100.
            double stationAtCurrentGeometoryPositionInAlignment = alignment.Stationing != null ? alignment.Stationing.StartStation : 0.0;

            var linearElements = new List<ILinearElementProxy>();
            // Nested sub-elements are flattened so that every plan element is converted
            // separately.
            if (alignment.LinearGeometry is ILinearComplexProxy complexGeometryType)
            {
                linearElements.AddRange(complexGeometryType.GetNestedSubLinearElements());
            }
            else
            {
                linearElements.Add(alignment.LinearGeometry);
            }

            foreach (var subGeometry in linearElements)
            {
                // Null entries are skipped without advancing the running station.
                if (subGeometry == null) 
                {
                    continue;
                }

                // Determine station start/end, using distance along. This value differs from start/end coordinates.
                var startOnAlignment = subGeometry.ProjectPointOnPerpendicular(subGeometry.StartPoint.Coordinates);
                // Distance along within this sub-geometry; for its end point it equals the
                // sub-geometry length, which also advances the running station below.
                var endOnAlignment = subGeometry.ProjectPointOnPerpendicular(subGeometry.EndPoint.Coordinates);

                // Built up front and then either typed and added, or discarded for skipped spirals
                // and line strings, which create their own elements.
                var element = new HorizontalAlignmentElement
                {
                    StartX = subGeometry.StartPoint.Coordinates.X,
                    StartY = subGeometry.StartPoint.Coordinates.Y,

                    EndX = subGeometry.EndPoint.Coordinates.X,
                    EndY = subGeometry.EndPoint.Coordinates.Y,

                    FromStation = stationAtCurrentGeometoryPositionInAlignment + startOnAlignment.DistanceAlong,
                    ToStation = stationAtCurrentGeometoryPositionInAlignment + endOnAlignment.DistanceAlong,
                };

                // Lines need only type, end points and stations; their radius stays at the
                // default.
                if (subGeometry is ILineProxy)
                {
                    element.HorizontalElementType = HorizontalAlignmentElement.ElementType.LINE;
                    horizontalElements.Add(element);
                }
                else if (subGeometry is ICircularArcProxy circularArc)
                {
                    // A full circle has identical start and end points, so it is emitted as two
                    // half circles.
                    if (circularArc.IsClosed)
                    {
                        element.HorizontalElementType = HorizontalAlignmentElement.ElementType.CIRCULARARC;
                        // Negative sweep (clockwise) gives a positive radius and positive sweep
                        // gives a negative one, so the sign carries the turning direction.
                        var radius = circularArc.SweepAngle < 0 ? Math.Abs(circularArc.Radius) : -Math.Abs(circularArc.Radius);
                        element.FromRadius = radius;
                        element.ToRadius = radius;

                        // Example: radius 10 puts the first half's end 20 to the right of the
                        // start, and its station range is π·10 ≈ 31.416. EndY is left equal to the
                        // start Y.
                        element.EndX = element.StartX + 2 * radius; // Split due to quadri bug
                        element.ToStation = element.FromStation + (Math.PI * Math.Abs(radius)); // Split due to quadri bug
                        horizontalElements.Add(element);

                        // Second half: from the opposite point back to the circle's start/end
                        // point, with the same radius.
                        var element2 = new HorizontalAlignmentElement();
                        element2.HorizontalElementType = HorizontalAlignmentElement.ElementType.CIRCULARARC;
                        element2.StartX = element.EndX;
                        // Both halves start on the same Y as the circle's start point, because the
                        // split point is taken along the X axis.
                        element2.StartY = subGeometry.StartPoint.Coordinates.Y;
                        
                        element2.EndX = subGeometry.EndPoint.Coordinates.X;
                        element2.EndY = subGeometry.EndPoint.Coordinates.Y;
                        element2.FromRadius = radius;
                        element2.ToRadius = radius;

                        // Example: radius 10 and first half 1000–1031.416 give the second half
                        // 1031.416–1062.832, so together they span the full circumference.
                        element2.ToStation = element.ToStation + (Math.PI * Math.Abs(radius)); // Split due to quadri bug
                        element2.FromStation = element.ToStation;
                        horizontalElements.Add(element2);
                    }
                    else
                    {
                        element.HorizontalElementType = HorizontalAlignmentElement.ElementType.CIRCULARARC;
                        // Open arcs keep a single element with equal start and end radius.
                        var radius = circularArc.SweepAngle < 0 ? Math.Abs(circularArc.Radius) : -Math.Abs(circularArc.Radius);
                        element.FromRadius = radius;
                        element.ToRadius = radius;
                        horizontalElements.Add(element);
                    }
                }
                else
                {
                    if (subGeometry is ILineStringProxy lineString)
                    {
                        // Should iterate each vertex pair to be able to set FromRadius and ToRadius to 0, so that Quadri doesnt report "RadiusInline or Infinite message" as warning.
                        var startPoint = subGeometry.StartPoint.Coordinates;
                        // Example: vertices at distances 0, 30 and 70 with base 1000 produce two
                        // LINE elements, 1000–1030 and 1030–1070.
                        for (int i = 1; i < lineString.VerticesCount; i++)
                        {
                            // Vertex 0 is the start point already held in startPoint; the loop
                            // begins at the second vertex.
                            var endPoint = lineString.Vertex(i);

                            // Projected onto the whole line string, so each vertex gets its
                            // cumulative distance along rather than a per-segment one.
                            var startOnAlignmentInner = subGeometry.ProjectPointOnPerpendicular(startPoint);
                            var endOnAlignmentInner = subGeometry.ProjectPointOnPerpendicular(endPoint);

                            var elementInner = new HorizontalAlignmentElement
                            {
                                HorizontalElementType = HorizontalAlignmentElement.ElementType.LINE,

                                StartX = startPoint.X,
                                StartY = startPoint.Y,

                                EndX = endPoint.X,
                                EndY = endPoint.Y,

                                FromStation = stationAtCurrentGeometoryPositionInAlignment + startOnAlignmentInner.DistanceAlong,
                                ToStation = stationAtCurrentGeometoryPositionInAlignment + endOnAlignmentInner.DistanceAlong,
                            };

                            horizontalElements.Add(elementInner);
                            // The end of one segment becomes the start of the next, so segments
                            // stay connected.
                            startPoint = endPoint;
                        }
                    }
                    else if (subGeometry is ISpiralProxy spiral)
                    {
                        // Each supported spiral maps to one element with start and end radius. All
                        // except the clothoid pass the spiral length as Param.
                        switch (spiral.SpiralType)
                        {
                            // These types add no element, but the running station still advances
                            // at the end of the loop, so later elements keep their stations.
                            case Bentley.CifNET.LinearGeometry.SpiralType.BlossCurve:
                            case Bentley.CifNET.LinearGeometry.SpiralType.NHS:
                            case Bentley.CifNET.LinearGeometry.SpiralType.NSWCUrbanArterial:
                            case Bentley.CifNET.LinearGeometry.SpiralType.ChineseNRRA70:
                            case Bentley.CifNET.LinearGeometry.SpiralType.Japanese:
                                // These spiral types are skipped
                                break;
                            case Bentley.CifNET.LinearGeometry.SpiralType.WisDOT1:
                                element.HorizontalElementType = HorizontalAlignmentElement.ElementType.WISCONSIN;
                                element.Param = spiral.Length;
                                element.FromRadius = spiral.StartRadius;
                                element.ToRadius = spiral.EndRadius;
                                horizontalElements.Add(element);
                                break;
                            case Bentley.CifNET.LinearGeometry.SpiralType.Bloss:
                                element.HorizontalElementType = HorizontalAlignmentElement.ElementType.BLOSS;
                                element.Param = spiral.Length;
                                element.FromRadius = spiral.StartRadius;
                                element.ToRadius = spiral.EndRadius;
                                horizontalElements.Add(element);
                                break;
                            case Bentley.CifNET.LinearGeometry.SpiralType.Clothoid:
                                element.HorizontalElementType = HorizontalAlignmentElement.ElementType.CLOTHOID;
                                // The clothoid's Param is derived from both radii and the length
                                // rather than passed as the raw length.
                                element.Param = SegmentFittingHelper.ClothoidParameterByLength(spiral.StartRadius, spiral.EndRadius, spiral.Length);
                                element.FromRadius = spiral.StartRadius;
                                element.ToRadius = spiral.EndRadius;

                                horizontalElements.Add(element);
                                break;
                            case Bentley.CifNET.LinearGeometry.SpiralType.HS:
                                element.HorizontalElementType = HorizontalAlignmentElement.ElementType.HELMERTSCHULZE;
                                element.Param = spiral.Length;
                                element.FromRadius = spiral.StartRadius;
                                element.ToRadius = spiral.EndRadius;
                                horizontalElements.Add(element);
                                break;
                            case Bentley.CifNET.LinearGeometry.SpiralType.DIN12877AustralianLHT:
                                element.HorizontalElementType = HorizontalAlignmentElement.ElementType.BLOSSTS;
                                element.Param = spiral.Length;
                                element.FromRadius = spiral.StartRadius;
                                element.ToRadius = spiral.EndRadius;
                                horizontalElements.Add(element);
                                break;
                            case Bentley.CifNET.LinearGeometry.SpiralType.WienerBogen:
                                element.HorizontalElementType = HorizontalAlignmentElement.ElementType.WIENERBOGEN;
                                element.Param = spiral.Length;
                                element.FromRadius = spiral.StartRadius;
                                element.ToRadius = spiral.EndRadius;
                                horizontalElements.Add(element);
                                break;
                            // Any spiral type not listed aborts conversion of the whole alignment.
                            default:
                                throw new NotSupportedException($"Spiral type {spiral.SpiralType} is not supported for alignment (external ID: {OpenRoadsUtilities.GetExternalId(alignment)}");
                        }
                    }
                    else if (subGeometry is ILineString3dProxy lineString3D)
                    {
                        // Should iterate each vertex pair to be able to set FromRadius and ToRadius to 0, so that Quadri doesnt report "RadiusInline or Infinite message" as warning.
                        var startPoint = subGeometry.StartPoint.Coordinates;
                        // Same per-segment splitting as the 2D line string; Count() and
                        // ElementAt() re-enumerate the vertex sequence each time.
                        for (int i = 1; i < lineString3D.Vertices.Count(); i++)
                        {
                            // Only X and Y of the 3D vertex are stored; the horizontal element
                            // keeps no elevation.
                            var endPoint = lineString3D.Vertices.ElementAt(i);

                            var startOnAlignmentInner = subGeometry.ProjectPointOnPerpendicular(startPoint);
                            var endOnAlignmentInner = subGeometry.ProjectPointOnPerpendicular(endPoint);

                            var elementInner = new HorizontalAlignmentElement
                            {
                                HorizontalElementType = HorizontalAlignmentElement.ElementType.LINE,

                                StartX = startPoint.X,
                                StartY = startPoint.Y,

                                EndX = endPoint.X,
                                EndY = endPoint.Y,

                                FromStation = stationAtCurrentGeometoryPositionInAlignment + startOnAlignmentInner.DistanceAlong,
                                ToStation = stationAtCurrentGeometoryPositionInAlignment + endOnAlignmentInner.DistanceAlong,
                            };

                            horizontalElements.Add(elementInner);
                            startPoint = endPoint;
                        }
                    }
                    else
                    {
                        // Unknown linear types abort conversion of the whole alignment rather than
                        // being skipped.
                        throw new NotSupportedException($"Linear element type {subGeometry.GetType()} is not supported for alignment (external ID: {OpenRoadsUtilities.GetExternalId(alignment)}");
                    }
                }

                // Adds this sub-geometry's full distance along, so the next sub-geometry's
                // stations continue from here.
                stationAtCurrentGeometoryPositionInAlignment += endOnAlignment.DistanceAlong;
            }

            return horizontalElements;
        }

        /// <summary>
        /// Converts profile to quadri vertical elements. This method is used for converting active profile only or non-active profiles
        /// </summary>
        private List<VerticalAlignmentElement> ConvertProfileToVerticalElements(IProfileProxy profile, double stationAtPOB)
        {
            // Returned empty when the profile is missing or not final, so such profiles yield no
            // entry.
            var verticalElements = new List<VerticalAlignmentElement>();
            // Non-final profiles are treated like absent ones and skipped by the callers through
            // their Any() checks.
            if (profile == null || !profile.IsFinalElement)
            {
                return verticalElements;
            }

            // Elements are taken in profile-local X (0 at the alignment start) and shifted to
            // alignment stations afterwards.
            var profileElement = profile.ProfileGeometry;
            if (profileElement != null)
            {
                if (profileElement is IProfileComplexProxy complex)
                {
                    verticalElements.AddRange(ConvertProfileComplex(complex));
                }
                else if (profileElement is IProfileCircularArcProxy arc)
                {
                    verticalElements.Add(ConvertProfileElement(arc));
                }
                else if (profileElement is IProfileLineProxy line)
                {
                    verticalElements.Add(ConvertProfileElement(line));
                }
                else if (profileElement is IProfileParabolaProxy parabola)
                {
                    verticalElements.Add(ConvertProfileElement(parabola));
                }
                else if (profileElement is IProfileLineStringProxy lineString)
                {
                    verticalElements.AddRange(ConvertProfileElement(lineString));
                }
                else
                {
                    // An unsupported top-level profile type gives an empty list, and the profile
                    // is then dropped by the callers.
                    _logger.Log($"Profile element of type {profileElement.GetType()} is not supported.", LogEntryType.Info);
                }
            }

            // If a station equation exists, the horizontal element starts at 0
            // and the vertical element at the station at POB.
            foreach (var element in verticalElements)
            {
                // Example: a profile starting at X 0 on an alignment whose start station is 1000
                // gets StartStation 1000, which matches the horizontal element stations.
                element.StartStation += stationAtPOB;
                element.EndStation += stationAtPOB;
            }

            return verticalElements;
        }

        /// <summary>
        /// Returns profile name and vertical info pairs in the form the target version accepts.
        /// Extended targets get full elements; older targets get PI points split at profile gaps.
        /// </summary>
        private IEnumerable<KeyValuePair<string, QuadriVerticalAlignmentInfo>> GetVerticalAlignmentInfo(IAlignmentProxy alignment, bool activeProfileOnly)
        {
            // Extended-curve targets get full vertical elements. All other targets, whose design
            // curve takes only intersection points, get them split at gaps in the profile.
            if (_version.SupportsExtendedDesignCurve())
            {
                // ToDictionary cannot meet duplicate keys here, because the source is already a
                // dictionary keyed by profile name.
                return ConvertAlignmentProfilesToVerticalElements(alignment, activeProfileOnly)
                    .ToDictionary(e => e.Key, e => new QuadriVerticalAlignmentInfo(e.Value));
            }
            else
            {
                // A list of pairs rather than a dictionary, because a split profile yields several
                // entries with the same name.
                return ConvertAlignmentProfilesToVerticalPIElements(alignment, activeProfileOnly)
                    .Select(e => new KeyValuePair<string, QuadriVerticalAlignmentInfo>(e.Key, new QuadriVerticalAlignmentInfo(e.Value)));
            }
        }

        /// <summary>
        /// Maps each profile name to its vertical elements, shifted to alignment stations. Profiles
        /// that produce nothing are left out.
        /// </summary>
        private Dictionary<string, List<VerticalAlignmentElement>> ConvertAlignmentProfilesToVerticalElements(IAlignmentProxy alignment, bool activeProfileOnly)
        {
            var elementsByProfileName = new Dictionary<string, List<VerticalAlignmentElement>>();

            // Same start station the horizontal conversion begins with, so horizontal and vertical
            // stations share one origin.
            var stationAtPOB = alignment.Stationing != null ? alignment.Stationing.StartStation : 0.0;
            if (activeProfileOnly)
            {
                var profileElements = ConvertProfileToVerticalElements(alignment.ActiveProfile, stationAtPOB);
                if (profileElements.Any())
                {
                    // Only the active profile is converted, and only when it yields elements.
                    elementsByProfileName.Add(alignment.ActiveProfile.Name, profileElements);
                }
            }
            else
            {
                // Dictionary.Add throws if two profiles share a name.
                foreach (var profile in alignment.Profiles)
                {
                    var profileElements = ConvertProfileToVerticalElements(profile, stationAtPOB);
                    if (profileElements.Any())
                    {
                        elementsByProfileName.Add(profile.Name, profileElements);
                    }
                }
            }

            return elementsByProfileName;
        }

        /// <summary>
        /// Reduces each connected run of a profile to vertical PI points. Lines and parabolas
        /// contribute their start points, arcs contribute their intersection point and radius, and
        /// the last line or parabola adds its end point.
        /// </summary>
        private List<KeyValuePair<string, List<VerticalAlignmentPIElement>>> ConvertAlignmentProfilesToVerticalPIElements(IAlignmentProxy alignment, bool activeProfileOnly)
        {
            // These elements are already shifted by the start station.
            var verticalSegmentsByProfileName = ConvertAlignmentProfilesToVerticalElements(alignment, activeProfileOnly);

            // QUADRI 2019: Need to split profile into different profile in case of disconnected profile elements.
            // See WCM-5494
            var segmentsByProfileNameSplit = SplitDisconnectedVerticalSegments(verticalSegmentsByProfileName);

            // QUADRI 2019: Using vertical data (profile), convert to PI Elements
            var elementsByProfileName = new List<KeyValuePair<string, List<VerticalAlignmentPIElement>>>();
            // Vertical element stations include the start station; the profile itself starts at 0.
            var stationAtPOB = alignment.Stationing != null ? alignment.Stationing.StartStation : 0.0;
            // A profile with gaps arrives here as several runs under the same name, each converted
            // on its own.
            foreach (var (profileName, verticalAlignmentElements) in segmentsByProfileNameSplit)
            {
                // Empty runs come from profiles that had no elements and are skipped.
                if (verticalAlignmentElements.Any())
                {
                    // If the first element has arc, we can not determine where the curves should start
                    // Currently we don't have support for arcs in QUADRI when defined as PI Elements
                    // (need access to QuadriExporterPlugin API for vertices, or update how PI elements are exported in QUADRI Basic/API)
                    if (verticalAlignmentElements[0].VerticalElementType == VerticalAlignmentElement.ElementType.CIRCULARARC ||
                        verticalAlignmentElements[verticalAlignmentElements.Count - 1].VerticalElementType == VerticalAlignmentElement.ElementType.CIRCULARARC)
                    {
                        // Thrown when either end of a run is an arc, which aborts the whole
                        // alignment's PI conversion.
                        throw new InvalidOperationException("Profile \"" + profileName + "\" contains an arc segment at its start or end. This is currently unsupported due to API limitations.");
                    }

                    // QUADRI 2019: Using vertical data (profile), convert to PI Elements
                    var profile = alignment.Profiles.First(p => p.Name == profileName);

                    // Convert all profile elements into VPI points for QUADRI
                    var VPIPoints = new List<VerticalAlignmentPIElement>();
                    for (var i = 0; i < verticalAlignmentElements.Count; i++)
                    {
                        // The element type and the previous element's type decide whether a point
                        // is added.
                        var currentElement = verticalAlignmentElements[i];
                        // Null for the first element, which therefore always adds its start as a
                        // PI when it is a line or parabola.
                        var previousElement = i > 0 ? verticalAlignmentElements[i - 1] : null;

                        // Types other than line, arc and parabola throw below.
                        switch (currentElement.VerticalElementType)
                        {
                            // A line after an arc adds no start point, because the arc's PI
                            // already stands for the corner between them.
                            case VerticalAlignmentElement.ElementType.LINE:
                                if (previousElement == null ||
                                    previousElement.VerticalElementType == VerticalAlignmentElement.ElementType.LINE ||
                                    previousElement.VerticalElementType == VerticalAlignmentElement.ElementType.PARABOLA)
                                {
                                    // Previous element was a line or parabola (or not defined), we directly add the VPI point defined by the start of this line
                                    VPIPoints.Add(new VerticalAlignmentPIElement
                                    {
                                        Station = currentElement.StartStation,
                                        Height = currentElement.StartElevation
                                    });
                                }
                                break;
                            // Arc elements hold no PI themselves, so the arc is looked up again in
                            // the source profile.
                            case VerticalAlignmentElement.ElementType.CIRCULARARC:
                                // The start station is shifted back to profile-local X before the
                                // lookup; the tolerance lets a station that sits on or just under
                                // a boundary find the arc starting there.
                                if (GetProfileElementByStation(profile, currentElement.StartStation - stationAtPOB, StationToleranceMeters) is IProfileCircularArcProxy arc)
                                {
                                    // The PI X is profile-local, so the start station is added
                                    // back; the radius comes from the converted element's
                                    // constant.
                                    VPIPoints.Add(new VerticalAlignmentPIElement
                                    {
                                        Station = arc.VPIPoint.X + stationAtPOB,
                                        Height = arc.VPIPoint.Y,
                                        Radius = currentElement.Constant
                                    });
                                }
                                break;
                            // A parabola is reduced to its start point, like a line, so its
                            // curvature is lost in the PI output.
                            case VerticalAlignmentElement.ElementType.PARABOLA:
                                // Logged once per parabola element encountered.
                                _logger.Log("Found parabolic vertical profile element. Creating line element instead " +
                                    "since Quadri API doesn't currently support vertical PI points specified as parabolas.", LogEntryType.Warning);
                                // Same rule as for lines: after an arc, the start point is
                                // omitted.
                                if (previousElement == null ||
                                    previousElement.VerticalElementType == VerticalAlignmentElement.ElementType.LINE ||
                                    previousElement.VerticalElementType == VerticalAlignmentElement.ElementType.PARABOLA)
                                {
                                    // Previous element was a line or parabola (or not defined), we directly add the VPI point defined by the start of this line
                                    VPIPoints.Add(new VerticalAlignmentPIElement
                                    {
                                        Station = currentElement.StartStation,
                                        Height = currentElement.StartElevation
                                    });
                                }
                                break;
                            // Reached only for element types without a case here; the whole
                            // alignment conversion aborts.
                            default:
                                throw new NotSupportedException(
                                    string.Format("Profile element of type {0} is not currently supported.", currentElement.VerticalElementType));
                        }
                    }

                    // We need to add the last point of the line as well
                    var lastElement = verticalAlignmentElements[verticalAlignmentElements.Count - 1];
                    // Closes the run with its end point; a run ending in an arc has already thrown
                    // above.
                    if (lastElement.VerticalElementType == VerticalAlignmentElement.ElementType.LINE ||
                        lastElement.VerticalElementType == VerticalAlignmentElement.ElementType.PARABOLA)
                    {
                        // The end elevation gives the grade of the last tangent.
                        VPIPoints.Add(new VerticalAlignmentPIElement
                        {
                            Station = lastElement.EndStation,
                            Height = lastElement.EndElevation
                        });
                    }
                    // Else the curve ends at the VPI point defined by the arc.

                    // Converted vertical alignment profiles
                    elementsByProfileName.Add(new KeyValuePair<string, List<VerticalAlignmentPIElement>>(profileName, VPIPoints));
                }
            }

            // Entries keep the order of the split runs, profile by profile.
            return elementsByProfileName;
        }

        /// <summary>
        /// Converts linear OpenRoads element into the NDAPI_Polyline
        /// </summary>
        private NDAPI_Polyline ConvertLinearElementToPolyline(ILinearElementProxy linearElement)
        {
            // Converting arcs, lines and linterstrings
            if (linearElement is ILineProxy lineElement)
            {
                // Checks run from plan-only line types to 3D types and then arcs; the first type
                // that matches decides the conversion.
                return CreatePolylineFromLine(lineElement);
            }

            // 3D lines keep real elevations, unlike the plan-only branch above that writes the
            // undefined marker.
            if (linearElement is ILine3dProxy line3dElement)
            {
                return CreatePolylineFrom3dLine(line3dElement);
            }

            if (linearElement is ILineStringProxy lineStringElement)
            {
                return CreatePolylineFromLineString(lineStringElement);
            }

            if (linearElement is ILineString3dProxy lineString3dElement)
            {
                return CreatePolylineFrom3dLineString(lineString3dElement);
            }

            // A bare circular arc becomes a two-vertex bulge polyline.
            if (linearElement is ICircularArcProxy circularArcElement)
            {
                return CreatePolylineFromCircularArc(circularArcElement);
            }

            // Arcs are converted into compound elements with 3 subelements (two transition linestrings and circular arc)
            if (linearElement is ICompoundElementProxy complexElement)
            {
                // Only compounds whose plan definition is a circular arc are converted, and only
                // that arc is used.
                if (complexElement.PlanDefinition is ICircularArcProxy arcMemForm)
                {
                    return CreatePolylineFromCircularArc(arcMemForm);
                }

                // Any other compound is logged as data loss and yields null.
                _logger.Log($"Data loss: Not converting linear element {linearElement} of type {linearElement.GetType()}", LogEntryType.Info);
            }
            else
            {
                // Same data-loss log for types matched by none of the checks above.
                _logger.Log($"Data loss: Not converting linear element {linearElement} of type {linearElement.GetType()}", LogEntryType.Info);
            }

            // Callers must handle null. ConvertLinearEntity3dToFeatures skips it, while
            // LinearElements2NDAPI_Polyline stores it as a list entry.
            return null;
        }

        /// <summary>
        /// Handles overly complex profile elements
        /// </summary>
        private List<VerticalAlignmentElement> ConvertProfileComplex(IProfileComplexProxy complex)
        {
            // Flattened output: one entry per arc, parabola or line, and one per segment of a line
            // string.
            var elementInfoList = new List<VerticalAlignmentElement>();
            // Sub-elements are taken in profile order, so consecutive entries are normally
            // connected.
            var elements = complex.GetSubProfileElements();
            // Each sub-element is converted by its type-specific overload.
            foreach (var element in elements)
            {
                if (element is IProfileCircularArcProxy profileCircularArc)
                {
                    elementInfoList.Add(ConvertProfileElement(profileCircularArc));
                }
                else if (element is IProfileParabolaProxy profileParabola)
                {
                    elementInfoList.Add(ConvertProfileElement(profileParabola));
                }
                else if (element is IProfileLineProxy profileLine)
                {
                    elementInfoList.Add(ConvertProfileElement(profileLine));
                }
                else if (element is IProfileLineStringProxy profileLineString)
                {
                    elementInfoList.AddRange(ConvertProfileElement(profileLineString));
                }
                else
                {
                    // Unsupported sub-elements are dropped and logged, which can leave a station
                    // gap that the split step turns into separate runs.
                    _logger.Log($"Subelement {element.GetType()} is not supported", LogEntryType.Info);
                }
            }

            // Stations are still profile-local here; the caller shifts them by the start station.
            return elementInfoList;
        }

        /// <summary>
        /// Station and elevation are the profile's X and Y at each end.
        /// </summary>
        private VerticalAlignmentElement ConvertProfileElement(IProfileLineProxy line)
        {
            var startPoint = line.StartPoint.Coordinates;
            var endPoint = line.EndPoint.Coordinates;
            // Slope at the start X; it is written unscaled, whatever the target version.
            var startSlope = line.GetSlopeAtX(startPoint.X);

            return new VerticalAlignmentElement
            {
                StartStation = startPoint.X,
                EndStation = endPoint.X,
                StartElevation = startPoint.Y,
                EndElevation = endPoint.Y,
                VerticalElementType = VerticalAlignmentElement.ElementType.LINE,
                StartGradient = startSlope
            };
        }

        /// <summary>
        /// Stores the absolute radius as the element constant and keeps its sign only in the Convex
        /// flag.
        /// </summary>
        private VerticalAlignmentElement ConvertProfileElement(IProfileCircularArcProxy arc)
        {
            var startPoint = arc.StartPoint.Coordinates;
            var endPoint = arc.EndPoint.Coordinates;

            // Taken straight from the arc rather than sampled like the other element types.
            var startSlope = arc.StartSlope;

            // Non-negative radii are treated as convex and negative radii as concave.
            var convex = !(arc.Radius < 0);
            return new VerticalAlignmentElement
            {
                StartStation = startPoint.X,
                EndStation = endPoint.X,
                StartElevation = startPoint.Y,
                EndElevation = endPoint.Y,
                VerticalElementType = VerticalAlignmentElement.ElementType.CIRCULARARC,
                StartGradient = startSlope,
                Convex = convex,
                Constant = Math.Abs(arc.Radius)
            };
        }

        /// <summary>
        /// Splits a profile line string into one LINE element per vertex pair. Example: three
        /// vertices give two elements.
        /// </summary>
        private List<VerticalAlignmentElement> ConvertProfileElement(IProfileLineStringProxy linestring)
        {
            var lineStrings = new List<VerticalAlignmentElement>();

            // Indexed from 1 below; vertex 0 is represented by StartPoint.
            var vertices = linestring.GetVertices();

            // The start point carries over from one segment to the next, so the produced lines are
            // connected.
            var start = linestring.StartPoint.Coordinates;
            // Bounded by VerticesCount.
            for (int i = 1; i < linestring.VerticesCount; i++)
            {
                //each subelement is actually a line with its own slope
                var elementSlope = linestring.GetSlopeAtX(start.X);
                // Becomes this segment's end and the next segment's start.
                var end = vertices[i];
                lineStrings.Add(new VerticalAlignmentElement
                {
                    StartStation = start.X,
                    EndStation = end.X,
                    StartElevation = start.Y,
                    EndElevation = end.Y,
                    VerticalElementType = VerticalAlignmentElement.ElementType.LINE,
                    StartGradient = elementSlope
                });
                // The slope for the next segment is then read at this vertex's X.
                start = end;
            }

            return lineStrings;
        }

        /// <summary>
        /// Carries the start gradient, a convexity flag from the K value's sign, and a constant
        /// derived from |K|.
        /// </summary>
        private VerticalAlignmentElement ConvertProfileElement(IProfileParabolaProxy parabola)
        {
            var startPoint = parabola.StartPoint.Coordinates;
            var endPoint = parabola.EndPoint.Coordinates;

            // Slope at the parabola's start X becomes the element's starting gradient.
            var startSlope = parabola.GetSlopeAtX(startPoint.X);

            // K values greater than 0 give Convex false; zero or negative give true.
            var convex = !(parabola.KValue > 0);
            var startGrad = startSlope;
            // For those targets the gradient is scaled to percent, for example 0.02 becomes 2.
            if (_version.IsQuadri2020OrPrevious())
            {
                //1.1 grade is in %
                startGrad = startSlope * 100;
            }

            // Example: a K value of -0.02 gives Convex true and Constant 0.02 / 2 · 100 = 1.
            return new VerticalAlignmentElement
            {
                StartStation = startPoint.X,
                EndStation = endPoint.X,
                StartElevation = startPoint.Y,
                EndElevation = endPoint.Y,
                VerticalElementType = VerticalAlignmentElement.ElementType.PARABOLA,
                StartGradient = startGrad,
                Convex = convex,
                Constant = (Math.Abs(parabola.KValue) / 2.0) * 100
            };
        }

        /// <summary>
        /// Wraps one geometry in a feature that carries the caller's attributes, then any corridor
        /// mapping range, then the element's EC attributes, in that order.
        /// </summary>
        private ExportFeature CreateAlignmentFeature(
            Geometry geometry,
            Dictionary<string, string> attributesSimple,
            ILinearEntity3dProxy linearEntity,
            IElementProxy element,
            ILinearElementProxy linearElement,
            ExportEntityInformation exportEntityInfo,
            ECPropertySettings ecPropertySettings)
        {
            // The pairs are copied, so adding mapping and EC attributes does not change the
            // caller's dictionary.
            Feature feature = new()
            {
                Attributes = attributesSimple.ToList(),
                Geometry = geometry
            };

            var exportFeature = new ExportFeature
            {
                Feature = feature,
                ExternalId = exportEntityInfo.Id
            };

            // Resolved per feature, from the whole linear entity.
            var corridorAlignment = _openRoadsCorridor.GetCorridorAlignment(linearEntity);
            if (corridorAlignment != null)
            {
                // The range comes from this piece's own end points, so each sub-element maps to
                // its own stretch of the corridor alignment.
                Dictionary<string, string> inheritedOpenRoadsAttributes = GetAlignmentMappingAttributes(corridorAlignment, linearElement.StartPoint.Coordinates, linearElement.EndPoint.Coordinates);
                exportFeature.Feature.Attributes.AddRange(inheritedOpenRoadsAttributes);
            }

            // Read for the element on every call, once per produced feature.
            var attributesEC = _attributesProvider.GetElementECPropertyAttributes(element, ecPropertySettings);
            exportFeature.Feature.Attributes.AddRange(attributesEC);

            return exportFeature;
        }

        /// <summary>
        /// Determines whether the station ranges of the horizontal and vertical segments overlap, using a small tolerance.
        /// </summary>
        private bool HorizontalAndVerticalSegmentsIntersected(List<HorizontalAlignmentElement> horizontalSegments, IEnumerable<IVerticalAlignmentElementProvider> verticalSegments)
        {
            // An empty side means no overlap, so no profiled feature is made.
            if (!horizontalSegments.Any() || !verticalSegments.Any())
            {
                return false;
            }

            // Only the first and last elements bound the range; the elements in between are not
            // checked for gaps.
            var horizontalStart = horizontalSegments.First().FromStation;
            var horizontalEnd = horizontalSegments.Last().ToStation;

            // The provider sequence is enumerated again here, so First and Last run the underlying
            // Select once more each.
            var verticalStart = verticalSegments.First().StartStation;
            var verticalEnd = verticalSegments.Last().EndStation;

            // Determine if any part intersects
            // We need to use a tolerance, because Vips 1.1 reports stations based on the master station directly, including the master offset.
            // The master offset is usually shared between all stations in the same alignment and profile, however it is not always the case
            // unfortunately when the alignment and profiles are imported in VIPS. So we use a small tolerance.
            if (verticalStart < horizontalStart + 0.1 && horizontalStart + 0.1 < verticalEnd)
            {
                return true;
            }
            // Example: horizontal 1000–1500 against vertical 1499.95–2000 fails all four tests,
            // because an overlap under 0.1 is ignored; vertical 900–1200 passes the first test.
            if (verticalStart < horizontalEnd - 0.1 && horizontalEnd - 0.1 < verticalEnd)
            {
                return true;
            }
            // The last two tests catch a vertical range lying inside the horizontal one, which the
            // first two miss.
            if (horizontalStart < verticalStart + 0.1 && verticalStart + 0.1 < horizontalEnd)
            {
                return true;
            }
            // Mirrors the previous test for the vertical end.
            if (horizontalStart < verticalEnd - 0.1 && verticalEnd - 0.1 < horizontalEnd)
            {
                return true;
            }

            // Returned when none of the four tests shows an overlap.
            return false;
        }

        /// <summary>
        /// This method creates a list of NDAPI Polylines to represent each geometry element
        /// </summary>
        private List<Geometry> LinearElements2NDAPI_Polyline(ILinearElementProxy[] linearElements)
        {
            var listOfGeometries = new List<Geometry>();
            foreach (var subLinearElement in linearElements)
            {
                var geometryPolyline = ConvertLinearElementToPolyline(subLinearElement);
                listOfGeometries.Add(geometryPolyline);
            }

            return listOfGeometries;
        }

        /// <summary>
        /// Returns a list of horizontal segments split into subsegments disconnected per element
        /// in case there's disconnected geometry inside a single horizontal/vertical segment pair
        /// </summary>
        private List<List<HorizontalAlignmentElement>> SplitDisconnectedHorizontalSegments(List<HorizontalAlignmentElement> horizontalSegments)
        {
            // Produces connected groups in input order. A single group is made when nothing is
            // disconnected; an empty input gives one empty group.
            var horizontalSegmentsList = new List<List<HorizontalAlignmentElement>>();
            HorizontalAlignmentElement previousHorizontalElement = null;
            var currentHorizontalSegment = new List<HorizontalAlignmentElement>();
            // The first group is registered before the loop, so the first element always has a
            // group to go into.
            horizontalSegmentsList.Add(currentHorizontalSegment);
            foreach (var horizontal in horizontalSegments)
            {
                if (previousHorizontalElement != null)
                {
                    // Only plan X and Y are compared; station continuity is not checked.
                    var dx = Math.Abs(previousHorizontalElement.EndX - horizontal.StartX);
                    var dy = Math.Abs(previousHorizontalElement.EndY - horizontal.StartY);

                    // Either offset reaching this value starts a new group.
                    var distanceThreshold = 5E-4;
                    // Example: an end at (10,20) and the next start at (10.0004,20) stay together,
                    // while (10.0006,20) splits.
                    if (dx >= distanceThreshold || dy >= distanceThreshold)
                    {
                        // The new group is added to the result at once, and the current element
                        // goes into it below.
                        currentHorizontalSegment = new List<HorizontalAlignmentElement>();
                        horizontalSegmentsList.Add(currentHorizontalSegment);
                    }
                }

                // Each element lands in exactly one group, the current one.
                currentHorizontalSegment.Add(horizontal);
                previousHorizontalElement = horizontal;
            }

            return horizontalSegmentsList;
        }

        /// <summary>
        /// Returns a list of vertial segments split into subsegments disconnected per element
        /// in case there's disconnected geometry inside a single horizontal/vertical segment pair
        /// </summary>
        private List<Tuple<string, List<VerticalAlignmentElement>>> SplitDisconnectedVerticalSegments(Dictionary<string, List<VerticalAlignmentElement>> verticalSegmentsByProfileName)
        {
            // Each profile becomes one or more tuples with the same name, split where stations or
            // elevations jump by 0.0005 or more.
            var segmentsByProfileNameSplit = new List<Tuple<string, List<VerticalAlignmentElement>>>();
            foreach (var verticalAlignmentSegment in verticalSegmentsByProfileName)
            {
                // Created before the inner loop, so a profile with no elements still yields one
                // tuple with an empty list.
                var segment = new Tuple<string, List<VerticalAlignmentElement>>(verticalAlignmentSegment.Key, new List<VerticalAlignmentElement>());
                segmentsByProfileNameSplit.Add(segment);
                VerticalAlignmentElement previous = null;
                foreach (var vertical in verticalAlignmentSegment.Value)
                {
                    // previous is set whenever the current run has elements, so it is never read
                    // while null.
                    if (segment.Item2.Any())
                    {
                        // Compares this element's start with the previous one's end, by station
                        // and by elevation.
                        var dx = Math.Abs(previous.EndStation - vertical.StartStation);
                        var dy = Math.Abs(previous.EndElevation - vertical.StartElevation);
                        // Example: a previous end of (1100, 52.000) and a start of (1100, 52.001)
                        // split, because the elevation jump of 0.001 reaches 0.0005.
                        if (dx >= 0.0005 || dy >= 0.0005)
                        {
                            // The new run keeps the profile name, which is why the PI step accepts
                            // repeated names.
                            segment = new Tuple<string, List<VerticalAlignmentElement>>(verticalAlignmentSegment.Key, new List<VerticalAlignmentElement>());
                            segmentsByProfileNameSplit.Add(segment);
                        }
                    }

                    // The element joins either the run it continues or the run just opened for it.
                    segment.Item2.Add(vertical);
                    previous = vertical;
                }
            }

            return segmentsByProfileNameSplit;
        }
    }
}
