/*
 * Converts imported line strings, points, polylines and design curves into alignments, profiles
 * and point entities in the host geometry model. The edit-API types are looked up by reflection in
 * the constructor. Each Create/Add helper first tries a static method on those types, passing the
 * active connection. If that method is missing, it falls back to an instance method on the
 * geometric model or the alignment. Horizontal records become lines, arcs or clothoid spirals.
 * Vertical records become profile lines, arcs or parabolas, with stations shifted so profile X is
 * the distance from the alignment start. Polylines carry bulges that become arcs, and their Z
 * values become a distance/elevation profile.
 */
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.CifNET.LinearGeometry;
using Bentley.GeometryNET;
using Novapoint.Service.TaskConnector;
using OpenRoadsQuadri.Entities;
using OpenRoadsQuadri.Entities.Import;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.Utilities;
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Conversion = OpenRoadsQuadri.Utilities.Conversion;
using Alignment = Bentley.CifNET.GeometryModel.SDK.Alignment;

namespace OpenRoadsQuadri.Quadri
{
    internal class QuadriAlignment
    {
        private readonly Conversion _conversion;

        /// <summary>
        /// Radii below this magnitude count as zero (straight). Two radii closer than this count as
        /// equal (constant-radius arc).
        /// </summary>
        private const double HorizontalAlignmentRadiusThresholdMeters = 1e-8;
        /// <summary>
        /// PI radii above this value make the PI a vertical curve; at or below it the PI is a plain
        /// break in grade.
        /// </summary>
        private const double VerticalAlignmentRadiusThresholdMeters = 1e-2;
        /// <summary>
        /// A gap between consecutive profile elements is bridged by an extra ProfileLine only when
        /// it exceeds this distance.
        /// </summary>
        private const double VerticalAlignmentGapToleranceMeters = 1e-4;

        private readonly Trimble.Quadri.ConnectorCommon.Logging.ILogger _logger;

        /// <summary>
        /// Reflected edit-API types, resolved once in the constructor. A null here makes the
        /// matching helper take its fallback route where it checks for null.
        /// </summary>
        private readonly Type _alignmentEdit = null;
        private readonly Type _profileEdit = null;
        private readonly Type _pointEdit = null;
        private readonly Type _point2dInPlanEdit = null;
        private readonly Type _consensusConnectionExtensions = null;

        /// <summary>
        /// Cached result of IsAbleToCreatePoint; ImportNDAPI_Point refuses to run while this is
        /// false.
        /// </summary>
        private readonly bool _createPoint = false;

        /// <summary>
        /// Every reflected type and the point capability are resolved here, so each lookup runs
        /// once per instance rather than once per import.
        /// </summary>
        public QuadriAlignment(Trimble.Quadri.ConnectorCommon.Logging.ILogger logger, Conversion conversion, IOpenRoadsCommunication openRoadsCommunication)
        {
            _logger = logger;
            _conversion = conversion;
            _alignmentEdit = GetTypeAlignmentEdit();
            _profileEdit = GetTypeProfileEdit();
            _pointEdit = GetTypePointEntity2dEdit();
            _point2dInPlanEdit = GetTypePointEntity2dInPlanEdit();
            _consensusConnectionExtensions = GetTypeConsensusConnectionExtensions();
            _createPoint = IsAbleToCreatePoint();
        }

        /// <summary>
        /// Point creation is disabled only when the edit assembly's file version is exactly major
        /// 10, minor 11; every other version returns true.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private bool IsAbleToCreatePoint()
        {
            // Loads the edit assembly up front, so a missing assembly fails here before GetVersion
            // reads its file location.
            Assembly.Load("Bentley.CifNET.GeometryModel.SDK.Edit.4.0");
            FileVersionInfo fvi = GetVersion();
            if (fvi.FileMajorPart == 10 && fvi.FileMinorPart == 11)
            {
                return false;
            }
            return true;
        }

        [ExcludeFromCodeCoverage]
        private Type GetTypeAlignmentEdit()
        {
            return Assembly.Load("Bentley.CifNET.GeometryModel.SDK.Edit.4.0").GetType("Bentley.CifNET.GeometryModel.SDK.Edit.AlignmentEdit");
        }

        [ExcludeFromCodeCoverage]
        private Type GetTypeProfileEdit()
        {
            return Assembly.Load("Bentley.CifNET.GeometryModel.SDK.Edit.4.0").GetType("Bentley.CifNET.GeometryModel.SDK.Edit.ProfileEdit");
        }

        [ExcludeFromCodeCoverage]
        private Type GetTypePointEntity2dEdit()
        {
            // The 2D point edit type is resolved only when UsePointEntity2dEdit agrees. Otherwise
            // the field stays null and CreatePointEntityByDPoint3D uses the in-plan edit type.
            return UsePointEntity2dEdit() ? Assembly.Load("Bentley.CifNET.GeometryModel.SDK.Edit.4.0").GetType("Bentley.CifNET.GeometryModel.SDK.Edit.PointEntity2dEdit") : null;
        }

        [ExcludeFromCodeCoverage]
        private Type GetTypePointEntity2dInPlanEdit()
        {
            return Assembly.Load("Bentley.CifNET.GeometryModel.SDK.Edit.4.0").GetType("Bentley.CifNET.GeometryModel.SDK.Edit.PointEntity2dInPlanEdit");
        }

        [ExcludeFromCodeCoverage]
        private Type GetTypeConsensusConnectionExtensions()
        {
            return Assembly.Load("Bentley.CifNET.GeometryModel.SDK.Edit.4.0").GetType("Bentley.CifNET.GeometryModel.SDK.Edit.ConsensusConnectionExtensions");
        }

        [ExcludeFromCodeCoverage]
        private FileVersionInfo GetVersion()
        {
            // Reads the version stamped on the assembly file on disk, not the assembly's own
            // version attribute.
            return FileVersionInfo.GetVersionInfo(Assembly.Load("Bentley.CifNET.GeometryModel.SDK.Edit.4.0").Location);
        }

        private bool UsePointEntity2dEdit()
        {
            FileVersionInfo fvi = GetVersion();
            // All three parts are compared independently. For example, file version 10.10.1 gives
            // true, while 10.10.2 or 10.12.0 gives false.
            if (fvi.FileMajorPart <= 10 && fvi.FileMinorPart <= 10 && fvi.FileBuildPart <= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each horizontal record to one linear element in input order. A record becomes a
        /// line when both radii are near zero, an arc when the radii match, or a spiral when Param
        /// is non-zero. Anything else falls back to a straight chord, so the output count always
        /// equals the input count.
        /// </summary>
        public List<LinearElement> GetLinearElementsFromHorizontalAlignmentElements(List<HorizontalAlignmentElement> horizontalAlignmentElements)
        {
            List<LinearElement> linearElements = new List<LinearElement>();
            foreach (HorizontalAlignmentElement alignmentElement in horizontalAlignmentElements)
            {
                // Both ends must be near zero radius; one zero end with a non-zero parameter is
                // handled as a spiral further down.
                if (Math.Abs(alignmentElement.FromRadius) < HorizontalAlignmentRadiusThresholdMeters &&
                    Math.Abs(alignmentElement.ToRadius) < HorizontalAlignmentRadiusThresholdMeters)
                {
                    // Line
                    DPoint3d p1 = new DPoint3d(alignmentElement.StartX, alignmentElement.StartY);
                    DPoint3d p2 = new DPoint3d(alignmentElement.EndX, alignmentElement.EndY);
                    Line line = Line.Create1(p1, p2);
                    linearElements.Add(line);
                }
                else if (Math.Abs(alignmentElement.FromRadius - alignmentElement.ToRadius) < HorizontalAlignmentRadiusThresholdMeters)
                {
                    // Arc
                    DPoint3d p1 = new DPoint3d(alignmentElement.StartX, alignmentElement.StartY);
                    DPoint3d p2 = new DPoint3d(alignmentElement.EndX, alignmentElement.EndY);

                    bool isMajor = false;
                    // An arc longer than half its circle's circumference sweeps more than 180°.
                    // For example, radius 100 and station length 400 gives 400 > π·100 ≈ 314.2, so
                    // the arc is major.
                    if (alignmentElement.ToStation - alignmentElement.FromStation > Math.PI * Math.Abs(alignmentElement.FromRadius))
                    {
                        isMajor = true;
                    }

                    Hand hand = Hand.Right;
                    // The sign of the radius carries the turning direction: negative means left,
                    // positive means right.
                    if (alignmentElement.FromRadius < 0.0)
                    {
                        hand = Hand.Left;
                    }

                    if (isMajor)
                    {
                        // Major arcs cannot be chosen by hand alone, so an explicit sweep is
                        // built. The bulge from the helper gives the angle 4·atan(2·bulge), which
                        // is negated for right-hand turns.
                        double bulge = SegmentFittingHelper.RadiusToBulge(alignmentElement.StartX, alignmentElement.StartY, alignmentElement.EndX, alignmentElement.EndY, alignmentElement.FromRadius, isMajor);
                        double sweep = 4 * Math.Atan(2.0 * bulge);
                        if (hand == Hand.Right)
                        {
                            sweep = -sweep;
                        }

                        CircularArc circularArc = CircularArc.Create2(p1, p2, Math.Abs(alignmentElement.FromRadius), sweep);
                        linearElements.Add(circularArc);
                    }
                    else
                    {
                        // For minor arcs, the end points, radius and hand are enough to fix the
                        // arc.
                        CircularArc circularArc = CircularArc.Create4(p1, p2, Math.Abs(alignmentElement.FromRadius), hand);
                        linearElements.Add(circularArc);
                    }
                }
                else if (Math.Abs(alignmentElement.Param) > 0.0)
                {
                    // Spiral
                    DPoint3d p1 = new DPoint3d(alignmentElement.StartX, alignmentElement.StartY);
                    DPoint3d p2 = new DPoint3d(alignmentElement.EndX, alignmentElement.EndY);

                    Hand hand = Hand.Right;
                    // A spiral from or to a zero radius has only one signed end, so either
                    // negative radius marks it as left-handed.
                    if (alignmentElement.FromRadius < 0.0 || alignmentElement.ToRadius < 0.0)
                    {
                        hand = Hand.Left;
                    }

                    // Curve length is derived from the two radii and the clothoid parameter, not
                    // from the record's stations.
                    double length = SegmentFittingHelper.ClothoidLength(alignmentElement.FromRadius, alignmentElement.ToRadius, alignmentElement.Param);
                    double bearing0, bearing1;
                    // bearing0 is the tangent direction at the start point; bearing1 is computed
                    // but not used below.
                    SegmentFittingHelper.ClothoidTangents(p1.X, p1.Y, p2.X, p2.Y, alignmentElement.FromRadius, alignmentElement.ToRadius, alignmentElement.Param, out bearing0, out bearing1);

                    double dx = p2.X - p1.X;
                    // Bearing of the straight chord between the given start and end points, used
                    // as the target direction for the spiral built below.
                    double bearingChord = SegmentFittingHelper.EgmAtan(p2.Y - p1.Y, dx);

                    double startBearing = bearing0;
                    if (startBearing > Math.PI * 2)
                    {
                        startBearing -= Math.PI / 2;
                    }

                    // A first trial spiral, built only to measure where its chord points; its end
                    // point need not hit p2 yet.
                    Spiral spiral = new Spiral(p1, Math.Abs(alignmentElement.FromRadius), Math.Abs(alignmentElement.ToRadius), length, startBearing, SpiralType.Clothoid, hand);
                    dx = spiral.EndPoint.Coordinates.X - spiral.StartPoint.Coordinates.X;
                    double bearingSpiralChord = SegmentFittingHelper.EgmAtan(spiral.EndPoint.Coordinates.Y - spiral.StartPoint.Coordinates.Y, dx);
                    // Rotation needed to turn the trial spiral's chord onto the required chord.
                    // For example, a target chord bearing of 0.50 rad and a trial bearing of 0.48
                    // rad give +0.02 rad.
                    double bearingDifference = bearingChord - bearingSpiralChord;
                    // Rebuilt with the start bearing rotated by that difference, so the final
                    // spiral's chord points at the record's end point.
                    spiral = new Spiral(p1, Math.Abs(alignmentElement.FromRadius), Math.Abs(alignmentElement.ToRadius), length, startBearing + bearingDifference, SpiralType.Clothoid, hand);

                    linearElements.Add(spiral);
                }
                else
                {
                    // Unsupported type
                    DPoint3d p1 = new DPoint3d(alignmentElement.StartX, alignmentElement.StartY);
                    // Unknown element kinds keep continuity with a straight chord between their
                    // end points rather than failing the whole alignment.
                    DPoint3d p2 = new DPoint3d(alignmentElement.EndX, alignmentElement.EndY);
                    Line line = Line.Create1(p1, p2);
                    linearElements.Add(line);
                }
            }
            return linearElements;
        }

        /// <summary>
        /// Converts segment-based vertical records into profile elements one to one. Each record's
        /// station is shifted by the alignment start, so profile X is the distance along the
        /// alignment. For example, startStation 1000 and a record starting at 1250 give X 250.
        /// </summary>
        public List<ProfileElement> GetProfileElementsFromVerticalAlignmentElements(List<VerticalAlignmentElement> verticalElements, double startStation)
        {
            List<ProfileElement> profileElements = new List<ProfileElement>();

            foreach (VerticalAlignmentElement verticalElement in verticalElements)
            {
                DPoint3d p1 = new DPoint3d(verticalElement.StartStation - startStation, verticalElement.StartElevation);
                DPoint3d p2 = new DPoint3d(verticalElement.EndStation - startStation, verticalElement.EndElevation);

                switch (verticalElement.VerticalElementType)
                {
                    case VerticalAlignmentElement.ElementType.TANGENT:
                        ProfileLine profileLine = new ProfileLine(p1, p2);
                        profileElements.Add(profileLine);
                        break;

                    case VerticalAlignmentElement.ElementType.CIRCULAR:
                        // Convex curves keep a positive radius and concave ones become negative;
                        // this sign drives the sweep direction below.
                        double radius = verticalElement.Convex ? verticalElement.Constant : -verticalElement.Constant;
                        double length = (p2 - p1).Magnitude;
                        // The sweep comes from the chord: 2·asin(chord/2R), signed opposite to the
                        // radius. For example, a convex radius of 1000 with a chord of 200 gives
                        // 2·asin(0.1) ≈ 0.2003 rad, which is negated to −0.2003.
                        double sweepRadians = Math.Sign(-radius) * 2 * Math.Asin(0.5 * length / Math.Abs(radius));
                        ProfileCircularArc profileCircularArc = new ProfileCircularArc(p1, p2, radius, sweepRadians);
                        profileElements.Add(profileCircularArc);
                        break;

                    case VerticalAlignmentElement.ElementType.PARABOLIC:
                        // The parabola constant is multiplied by 100 and its sign flipped for
                        // convex curves. For example, a convex constant of 50 gives k = −5000.
                        double k = (verticalElement.Convex ? -verticalElement.Constant : verticalElement.Constant) * 100;
                        ProfileParabola profileParabola = ProfileParabolaConstructor.CreateParabolaByEndPtsAndRadius(p1, p2, k);
                        profileElements.Add(profileParabola);
                        break;

                    default:
                        // Any other element type aborts the whole conversion instead of leaving a
                        // gap in the profile.
                        throw new NotSupportedException($"Vertical element type {verticalElement.VerticalElementType} is not supported.");
                }
            }

            return profileElements;
        }

        /// <summary>
        /// Builds a profile from PI records, meaning grade-break points with an optional curve
        /// radius, rather than from ready-made segments. Straight grades run between PIs, and a PI
        /// with a radius is replaced by an arc tangent to its incoming and outgoing grades. Lines
        /// are added as needed so the sequence stays continuous.
        /// </summary>
        public List<ProfileElement> GetProfileElementsFromVerticalAlignmentElements(List<VerticalAlignmentPIElement> verticalPIElements, double startStation)
        {
            List<ProfileElement> profileElements = new List<ProfileElement>();

            // A single PI defines no grade, so at least two are needed.
            if (verticalPIElements.Count < 2)
            {
                throw new ArgumentException("At least 2 PI points are required to create a profile element.", nameof(verticalPIElements));
            }
            // Rejecting radii on the first and last PI is what allows the loop to read both
            // neighbours of every curved PI without going out of range.
            if (verticalPIElements[0].Radius > VerticalAlignmentRadiusThresholdMeters
                || verticalPIElements[verticalPIElements.Count - 1].Radius > VerticalAlignmentRadiusThresholdMeters)
            {
                throw new InvalidOperationException("Alignment profiles that start or end with a circular arc segment are currently not supported due to API limitations.");
            }

            ProfileElement lastElement = null;
            // Example with PIs A (no radius), B (radius 500) and C (no radius). At A nothing is
            // added because B is curved. At B, a line A→arc start and the arc are added. At C, a
            // line arc end→C is added. The result is line, arc, line.
            for (int i = 0; i < verticalPIElements.Count; i++)
            {
                // lastElement always holds the element most recently appended in earlier
                // iterations, or null before anything has been added.
                if (profileElements.Count > 0)
                {
                    lastElement = profileElements[profileElements.Count - 1];
                }
                VerticalAlignmentPIElement verticalPIElement = verticalPIElements[i];
                DPoint3d mid = new DPoint3d(verticalPIElement.Station - startStation, verticalPIElement.Height);
                // Null only for the last PI, which the earlier check guarantees is never curved.
                VerticalAlignmentPIElement verticalAlignmentEndPIElement = (i < verticalPIElements.Count - 1) ? verticalPIElements[i + 1] : null;
                if (verticalPIElement.Radius > VerticalAlignmentRadiusThresholdMeters)
                {
                    // Safe because index 0 is never curved, so i − 1 ≥ 0 here.
                    VerticalAlignmentPIElement verticalAlignmentStartPIElement = verticalPIElements[i - 1];
                    DPoint3d p1 = new DPoint3d(verticalAlignmentStartPIElement.Station - startStation, verticalAlignmentStartPIElement.Height);
                    DPoint3d p2 = new DPoint3d(verticalAlignmentEndPIElement.Station - startStation, verticalAlignmentEndPIElement.Height);

                    ProfileLine lineIn = new ProfileLine(p1, mid);
                    ProfileLine lineOut = new ProfileLine(mid, p2);
                    ProfileCircularArc circularArc = ProfileCircularArcConstructor.CreateCircularArcByTangents(mid, lineIn.EndPoint.Tangent, lineOut.StartPoint.Tangent, verticalPIElement.Radius);
                    // When the previous PI is a plain break, the straight grade from it runs up to
                    // where the arc begins.
                    if (verticalAlignmentStartPIElement.Radius < VerticalAlignmentRadiusThresholdMeters)
                    {
                        profileElements.Add(new ProfileLine(p1, circularArc.StartPoint.Coordinates));
                    }
                    else if (lastElement is ProfileCircularArc lastCircularArc)
                    {
                        // Two curves at adjacent PIs are joined by a connecting line only when
                        // their tangent points are more than the tolerance apart.
                        if (lastCircularArc.EndPoint.Coordinates.Distance(circularArc.StartPoint.Coordinates) > VerticalAlignmentGapToleranceMeters)
                        {
                            profileElements.Add(new ProfileLine(lastCircularArc.EndPoint.Coordinates, circularArc.StartPoint.Coordinates));
                        }
                    }
                    profileElements.Add(circularArc);
                }
                else
                {
                    // After a curve, this closes the gap from the arc's end to this PI. A previous
                    // straight line already ends at mid, so nothing extra is added in that case.
                    if (lastElement != null && lastElement.EndPoint.Coordinates.Distance(mid) > VerticalAlignmentGapToleranceMeters)
                    {
                        profileElements.Add(new ProfileLine(lastElement.EndPoint.Coordinates, mid));
                    }
                    // Emits the straight grade to the next PI only when that PI is also straight.
                    // A curved next PI adds its own incoming line when it is processed.
                    if (verticalAlignmentEndPIElement != null && verticalAlignmentEndPIElement.Radius < VerticalAlignmentRadiusThresholdMeters)
                    {
                        DPoint3d p2 = new DPoint3d(verticalAlignmentEndPIElement.Station - startStation, verticalAlignmentEndPIElement.Height);
                        profileElements.Add(new ProfileLine(mid, p2));
                    }
                }
            }

            return profileElements;
        }

        public ImportObject ImportNDAPI_LineString(NDAPI_LineString ls, string name, ITransaction con)
        {
            List<LinearElement> linearElements = NDAPI_LineString2ElementList(ls);
            Alignment alignment = CreateAlignmentByLinearElements(con, linearElements);

            // The feature definition is applied only if the runtime alignment type exposes this
            // method; otherwise the name is silently not applied.
            MethodInfo mSetFeatureDefinition = alignment.GetType().GetMethod("SetFeatureDefinition", new Type[] { typeof(string) });
            mSetFeatureDefinition?.Invoke(alignment, new object[] { name });

            return new ImportFeature() { Entity = alignment };
        }

        public ImportObject ImportNDAPI_Point(NDAPI_Point pt, string name, ITransaction con)
        {
            // Guarded by the version check made in the constructor.
            if (!_createPoint)
            {
                throw new NotSupportedException("Import point is not supported");
            }
            // Points flagged with HasUndifinedZ are created as 2D coordinates, without Z.
            DPoint3d coordinates = pt.HasUndifinedZ ? new DPoint3d(pt.X, pt.Y) : new DPoint3d(pt.X, pt.Y, pt.Z);
            PointEntity2d pointEntity = CreatePointEntityByDPoint3D(con, coordinates);

            MethodInfo mSetFeatureDefinition = pointEntity.GetType().GetMethod("SetFeatureDefinition", new Type[] { typeof(string) });
            mSetFeatureDefinition?.Invoke(pointEntity, new object[] { name });

            // Name is passed for both detail arguments when the method exists.
            MethodInfo mSetDetails = pointEntity.GetType().GetMethod("SetDetails");
            mSetDetails?.Invoke(pointEntity, new object[] { name, name });

            return new ImportFeature() { Entity = pointEntity };
        }

        public GeometricModel GetOrCreateGeometricModel(ITransaction con)
        {
            // Transients are persisted before the model is fetched, and transient mode is
            // restarted afterwards. Callers therefore continue in transient mode whichever branch
            // ran.
            con.ActiveConnection.PersistTransients();
            GeometricModel geometricModel = null;
            // Returns null when the extension type was not found or has no such method; callers
            // then fail on the null model.
            if (_consensusConnectionExtensions != null)
            {
                geometricModel = _consensusConnectionExtensions.GetMethod("GetOrCreateGeometricModel")?.Invoke(null, new object[] { con.ActiveConnection }) as GeometricModel;
            }
            con.ActiveConnection.StartTransientMode();
            return geometricModel;
        }

        public ImportObject ImportNDAPI_Polyline(NDAPI_Polyline ls, string name, ITransaction con)
        {
            List<LinearElement> linearElements = NDAPI_Polyline2ElementList(ls);
            // Builds a single complex from all segments, passing 1e-3 as the complex's tolerance
            // argument.
            LinearComplex linearComplex = LinearComplex.Create1(linearElements.ToArray(), false, false, 1e-3);

            // The profile is derived from the planar elements plus the polyline's Z values and is
            // empty for polylines flagged HasUndifinedZ.
            List<ProfileElement> profileElements = NDAPI_PolylineProfile2ElementList(linearElements, ls);

            Alignment alignment = CreateAlignmentFromLinearComplex(con, linearComplex, true);

            // The profile is created as active and without a rule profile; 2D polylines get a
            // horizontal alignment only.
            if (profileElements.Count > 0)
            {
                ProfileComplex profileComplex = new ProfileComplex(profileElements.ToArray());
                CreateAlignmentProfileFromProfileComplex(con, alignment, profileComplex, true, false);
            }
            return new ImportFeature() { Entity = alignment };
        }

        public ImportObject ImportNDAPI_DesignCurve(NDAPI_DesignCurve curve, string name, ITransaction con)
        {
            // Skip curves without horizontal alignments segments
            if (!curve.HorizontalSegments.Any())
            {
                // The warning is logged and then an exception is thrown, so the caller still sees
                // a failure for this curve.
                _logger.Log($"Skipping design curve \"{name}\" because it does not contain any horizontal alignment segments.", Trimble.Quadri.ConnectorCommon.Logging.LogEntryType.Warning, null);
                throw new Exception("No horizontal alignment segments.");
            }

            // The first horizontal segment's station becomes the alignment's start station, and
            // vertical stations are shifted by it.
            double startStation = curve.HorizontalSegments[0].FromStation;

            LinearComplex linearComplex = LinearComplex.Create1(GetLinearElementsFromHorizontalAlignmentElements(curve.HorizontalSegments).ToArray(), false, false, 1e-3);
            Alignment alignment = CreateAlignmentFromLinearComplex(con, linearComplex, true);
            // Stationing starts at distance 0 with the original start station, so displayed
            // stations match the source curve.
            AddAlignmentStationing(alignment, 0.0, startStation, true);

            List<ProfileElement> profileElements = new List<ProfileElement>();
            // The extended curve's vertical elements take precedence; the plain vertical segments
            // are used only when those are absent or empty. Each list goes to the overload
            // matching its element type.
            if (curve is NDAPI_ExtendedDesignCurve extendedDesignCurve && extendedDesignCurve.VerticalElements?.Any() == true)
            {
                profileElements = GetProfileElementsFromVerticalAlignmentElements(extendedDesignCurve.VerticalElements, startStation);

            }
            else if (curve.VerticalSegments?.Any() == true)
            {
                profileElements = GetProfileElementsFromVerticalAlignmentElements(curve.VerticalSegments, startStation);
            }

            if (profileElements.Any())
            {
                ProfileComplex profileComplex = new ProfileComplex(profileElements.ToArray());
                CreateAlignmentProfileFromProfileComplex(con, alignment, profileComplex, true, true);
            }

            return new ImportFeature() { Entity = alignment };
        }

        public List<LinearElement> NDAPI_LineString2ElementList(NDAPI_LineString line)
        {
            List<LinearElement> linearElements = new List<LinearElement>();

            List<DPoint3d> vertices = new List<DPoint3d>();
            // Each point keeps its own Z unless it is flagged HasUndifinedZ, so one string can mix
            // 2D and 3D vertices.
            List<NDAPI_Point> list = line.Points;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].HasUndifinedZ)
                {
                    vertices.Add(new DPoint3d(list[i].X, list[i].Y));
                }
                else
                {
                    vertices.Add(new DPoint3d(list[i].X, list[i].Y, list[i].Z));
                }
            }
            // The whole point list becomes one LineString3d, so the returned list always has
            // exactly one element.
            LineString3d linestring = new LineString3d(vertices.ToArray());
            linearElements.Add(linestring);

            return linearElements;
        }

        /// <summary>
        /// Builds a distance/elevation profile by walking the planar elements in order. X is the
        /// cumulative horizontal length and Y is the vertex or end-point Z. The distance carries
        /// across elements, so the profile stays continuous along the whole polyline.
        /// </summary>
        public List<ProfileElement> NDAPI_PolylineProfile2ElementList(List<LinearElement> list, NDAPI_Polyline line)
        {
            List<ProfileElement> profileElements = new List<ProfileElement>();

            // Without Z values there is no elevation to profile, so an empty list is returned and
            // the caller skips profile creation.
            if (line.HasUndifinedZ)
            {
                return profileElements;
            }

            double distance = 0.0;
            foreach (LinearElement element in list)
            {
                if (element is LineString3d inputString)
                {
                    List<DPoint3d> vertices = new List<DPoint3d>();
                    DPoint3d lastPoint = default;
                    foreach (DPoint3d point in inputString.Vertices)
                    {
                        double dist = 0;
                        // The default lastPoint has zero XY magnitude, so the first vertex adds no
                        // distance.
                        if (lastPoint.MagnitudeXY > 0.0)
                        {
                            dist = Math.Sqrt((point.X - lastPoint.X) * (point.X - lastPoint.X) + (point.Y - lastPoint.Y) * (point.Y - lastPoint.Y));
                        }
                        distance += dist;
                        vertices.Add(new DPoint3d(distance, point.Z));
                        lastPoint = point;
                    }
                    ProfileLineString profileLineString = new ProfileLineString(vertices.ToArray());
                    profileElements.Add(profileLineString);
                }
                else
                {
                    // Arcs and lines contribute one straight grade between their end elevations,
                    // spanning the element's own length, not its chord.
                    DPoint3d p1 = new DPoint3d(distance, element.StartPoint.Coordinates.Z);
                    DPoint3d p2 = new DPoint3d(distance + element.Length, element.EndPoint.Coordinates.Z);
                    distance += element.Length;
                    profileElements.Add(new ProfileLine(p1, p2));
                }
            }

            return profileElements;
        }

        /// <summary>
        /// Prefers the task connection's complete alignment info when the main application's
        /// version passes the check. It falls back to the task's own alignment only while no
        /// vertical elements were obtained. Errors are logged, not thrown, and false is returned if
        /// both routes fail.
        /// </summary>
        private bool GetAlignmentGeometry(Trimble.Quadri.ConnectorCommon.Quadri.IQuadriTask task, out List<HorizontalAlignmentElement> hor, out List<VerticalAlignmentElement> ver, out List<VerticalAlignmentPIElement> verPI, out string name, Version mainAppVersion)
        {
            // initialize out, since there may be multiple returns inside the function.
            hor = new List<HorizontalAlignmentElement>();
            // The out values are filled with defaults first, so every return path leaves them set
            // even after a caught failure.
            ver = new List<VerticalAlignmentElement>();
            verPI = new List<VerticalAlignmentPIElement>();
            name = "Alignment default";
            try
            {
                try
                {
                    // Either major version above 22 qualifies, or a major version below 22 with a
                    // build above 30378. Major version exactly 22 always skips this route.
                    if (mainAppVersion.Major > 22 || (mainAppVersion.Major < 22 && mainAppVersion.Build > 30378))
                    {
                        AlignmentType type;
                        string startNodeUID;
                        int catchmentUseFlag;
                        TaskConnectionManager.GetAlignmentCompleteInfo(task.GUID, out name,
                            out startNodeUID, out catchmentUseFlag, out hor, out ver, out verPI, out type);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log(ex.Message, Trimble.Quadri.ConnectorCommon.Logging.LogEntryType.Error, ex);
                }
                // No curve file or no vertical alignment
                if (ver.Count == 0)
                {
                    // The task's alignment replaces all four outputs, including any horizontal
                    // data already read.
                    var alignment = task.GetAlignment();
                    hor = alignment.HorizontalAlignmentElementList;
                    ver = alignment.VerticalAlignmentElementList;
                    verPI = alignment.VerticalAlignmentPIElementList;
                    name = alignment.Name;
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Log(ex.Message, Trimble.Quadri.ConnectorCommon.Logging.LogEntryType.Error, ex);
            }
            return false;
        }

        private List<LinearElement> NDAPI_Polyline2ElementList(NDAPI_Polyline line)
        {
            List<LinearElement> linearElements = new List<LinearElement>();

            List<DPoint3d> vertices = new List<DPoint3d>();
            List<double> bulges = new List<double>();
            List<bool> isMajors = new List<bool>();
            List<PolylineVertex> list = line.Vertices;
            // Each vertex's bulge describes the segment to the next vertex. The bulges list ends
            // up holding signed radii, not bulges, with 0 meaning a straight segment.
            for (int i = 0; i < list.Count; i++)
            {
                if (line.HasUndifinedZ)
                {
                    vertices.Add(new DPoint3d(list[i].X, list[i].Y));
                }
                else
                {
                    vertices.Add(new DPoint3d(list[i].X, list[i].Y, list[i].Z));
                }

                // Bulges of 1e-7 or less in magnitude count as straight.
                if (Math.Abs(list[i].Bulge) > 1e-7)
                {
                    double radius = 0.0;
                    bool isMajor = false;
                    if (i + 1 < list.Count)
                    {
                        // The stored bulge is halved before conversion, and the helper reports
                        // whether the resulting arc is major.
                        double bulge = list[i].Bulge / 2.0;
                        radius = SegmentFittingHelper.BulgeToRadius(list[i].X, list[i].Y, list[i + 1].X, list[i + 1].Y, bulge, out isMajor);
                    }
                    // The last vertex has no next point, so a non-zero bulge there stores radius
                    // 0.
                    bulges.Add(radius);
                    isMajors.Add(isMajor);
                }
                else
                {
                    bulges.Add(0.0);
                    isMajors.Add(false);
                }
            }

            // When every segment is straight, a single line string is kept instead of separate
            // lines, which NDAPI_PolylineProfile2ElementList then profiles vertex by vertex.
            if (bulges.TrueForAll((x) => x == 0.0))
            {
                LineString3d linestring = new LineString3d(vertices.ToArray());
                linearElements.Add(linestring);
            }
            else
            {
                // Otherwise each consecutive vertex pair becomes its own line or arc, so the
                // element count is the vertex count minus one.
                for (int i = 0; i < vertices.Count - 1; i++)
                {
                    double x0 = vertices[i].X, y0 = vertices[i].Y;
                    double x1 = vertices[i + 1].X, y1 = vertices[i + 1].Y;
                    DPoint3d p0 = vertices[i];
                    DPoint3d p1 = vertices[i + 1];

                    if (Math.Abs(bulges[i]) > 0.0)
                    {
                        // The hand mapping is the reverse of horizontal alignment records: here a
                        // positive radius means left and a negative one means right.
                        Hand hand = Hand.Left;
                        if (bulges[i] < 0.0)
                        {
                            hand = Hand.Right;
                        }

                        // Major arcs are rebuilt with an explicit sweep from the radius, the same
                        // way as the horizontal alignment case.
                        if (isMajors[i])
                        {
                            double bulge = SegmentFittingHelper.RadiusToBulge(x0, y0, x1, y1, Math.Abs(bulges[i]), true);
                            double sweep = 4 * Math.Atan(2 * bulge);
                            if (hand == Hand.Right)
                            {
                                sweep = -sweep;
                            }

                            CircularArc arc = CircularArc.Create2(p0, p1, Math.Abs(bulges[i]), sweep);
                            linearElements.Add(arc);
                        }
                        else
                        {
                            CircularArc arc = CircularArc.Create4(p0, p1, Math.Abs(bulges[i]), hand);
                            linearElements.Add(arc);
                        }
                    }
                    else
                    {
                        Line segment = Line.Create1(p0, p1);
                        linearElements.Add(segment);
                    }
                }
            }

            return linearElements;
        }

        private Alignment CreateAlignmentByLinearElements(ITransaction con, List<LinearElement> linearElements)
        {
            // The static edit method takes the connection; the fallback calls the geometric
            // model's instance method without it.
            MethodInfo m = _alignmentEdit.GetMethod("CreateByLinearElements");
            if (m != null)
            {
                return m.Invoke(_alignmentEdit, new object[] { con.ActiveConnection, linearElements }) as Alignment;
            }
            else
            {
                // This fallback goes through GetOrCreateGeometricModel, which persists transients
                // and restarts transient mode first.
                GeometricModel geometricModel = GetOrCreateGeometricModel(con);
                MethodInfo m2 = geometricModel.GetType().GetMethod("CreateAlignmentByLinearElements");
                return m2?.Invoke(geometricModel, new object[] { linearElements }) as Alignment;
            }
        }

        private Alignment CreateAlignmentFromLinearComplex(ITransaction con, LinearComplex linearComplex, bool createRuleAlignment)
        {
            // The same two-route pattern as CreateAlignmentByLinearElements, forwarding
            // createRuleAlignment on both routes.
            MethodInfo m = _alignmentEdit.GetMethod("CreateByLinearElement");
            if (m != null)
            {
                return m.Invoke(_alignmentEdit, new object[] { con.ActiveConnection, linearComplex, createRuleAlignment }) as Alignment;
            }
            else
            {
                GeometricModel geometricModel = GetOrCreateGeometricModel(con);
                MethodInfo m2 = geometricModel.GetType().GetMethod("CreateAlignmentByLinearElement");
                return m2?.Invoke(geometricModel, new object[] { linearComplex, createRuleAlignment }) as Alignment;
            }
        }

        private void CreateAlignmentProfileFromProfileComplex(ITransaction con, Alignment alignment, ProfileComplex profileComplex, bool isActive, bool createRuleProfile)
        {
            // The null-conditional lets a missing profile edit type fall through to the
            // alignment's own method. If that method is also missing, no profile is created and no
            // error is raised.
            MethodInfo m = _profileEdit?.GetMethod("CreateByProfileElement");
            if (m != null)
            {
                m.Invoke(_profileEdit, new object[] { con.ActiveConnection, alignment, profileComplex, isActive, createRuleProfile });
            }
            else
            {
                // Fallback instance method on the alignment; arguments are passed in the same
                // order minus the connection and alignment.
                MethodInfo m2 = alignment.GetType().GetMethod("CreateProfileByProfileElement");
                object[] inputs = new object[] { profileComplex, isActive, createRuleProfile };
                m2?.Invoke(alignment, inputs);
            }
        }

        private void AddAlignmentStationing(Alignment alignment, double startDistance, double startStation, bool byName)
        {
            // The static route receives the alignment as its first argument; the instance route is
            // invoked on the alignment itself.
            MethodInfo m = _alignmentEdit?.GetMethod("AddStationing");
            if (m != null)
            {
                m.Invoke(_alignmentEdit, new object[] { alignment, startDistance, startStation, byName });
            }
            else
            {
                m = alignment.GetType().GetMethod("AddStationing");
                m?.Invoke(alignment, new object[] { startDistance, startStation, byName });
            }
        }

        private PointEntity2d CreatePointEntityByDPoint3D(ITransaction con, DPoint3d dPoint3d)
        {
            // The 2D edit type is only set for versions accepted by UsePointEntity2dEdit;
            // otherwise the in-plan edit type is used.
            MethodInfo m = _pointEdit?.GetMethod("CreateByDPoint3d");
            if (m != null)
            {
                return m?.Invoke(_pointEdit, new object[] { con.ActiveConnection, dPoint3d }) as PointEntity2d;
            }
            else
            {
                // Called only for its side effect, so the geometric model exists before the
                // in-plan point is created.
                GetOrCreateGeometricModel(con);
                m = _point2dInPlanEdit.GetMethod("CreateByDPoint3d");
                return m?.Invoke(_point2dInPlanEdit, new object[] { con.ActiveConnection, dPoint3d }) as PointEntity2d;
            }
        }
    }
}
