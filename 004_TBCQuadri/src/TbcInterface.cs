/*
 * Turns Quadri NDAPI geometry into objects in a TBC project: points, breaklines, linestrings, CAD
 * arcs and circles, alignments with station equations, and shells tessellated from extrusion
 * solids. The injected converter first turns NDAPI curves into PolySegs, and the alignment and
 * surface providers then add the resulting objects to the project. Most importers apply the given
 * name and colour, and set the layer only when the serial is non-zero. Static helpers find or
 * create layers by name and save a copy of the project in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Microsoft.Extensions.Logging;
using Novapoint.Service.TaskConnector;
using TBCQuadri.Utilities;
using Trimble.Vce.Alignment;
using Trimble.Vce.Alignment.Linestring;
using Trimble.Vce.Alignment.Parameters;
using Trimble.Vce.Core;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Core.Server;
using Trimble.Vce.Coordinates;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Core;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Point = Trimble.Vce.Coordinates.Point;
using Exception = System.Exception;

namespace TBCQuadri
{
	internal partial class TbcInterface : ITbcInterface
	{
		private readonly IPolySegConverter _polySegConverter;

		private readonly ITbcAlignmentProvider _tbcAlignmentProvider;

		private readonly ITbcSurfaceProvider _tbcSurfaceProvider;

		private readonly ITaskBimEntityProvider _taskBimEntityProvider;

		public TbcInterface(IPolySegConverter polySegConverter, ITbcAlignmentProvider tbcAlignmentProvider, ITbcSurfaceProvider tbcSurfaceProvider, ITaskBimEntityProvider taskBimEntityProvider)
		{
			_polySegConverter = polySegConverter;
			_tbcAlignmentProvider = tbcAlignmentProvider;
			_tbcSurfaceProvider = tbcSurfaceProvider;
			_taskBimEntityProvider = taskBimEntityProvider;
		}

		/// <summary>
		/// Tessellates the solid in UTM coordinates and wraps the vertices and indexes in one
		/// NDAPI_TinSurface, which is imported as a shell. A tessellation failure is logged with
		/// the object name and returns null, so callers must handle a missing result.
		/// </summary>
		public ISnapIn CreateTbcSolidFromQuadriExtrusionSolid(IProject project, NDAPI_ExtrusionSolid extrusionSolid, Color color, string name, string classification, uint layerserial, string taskname, ILogger logger)
		{
			TriangleSet triangleSet = new TriangleSet();
			try
			{
				triangleSet = Novapoint.Service.TaskConnector.GeometryHelper.Tesselate(extrusionSolid, inUTMCoords: true, 0.001);
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "GeometryHelper.Tesselate failed for Quadri NDAPI_ExtrusionSolid " + name);
				return null;
			}
			NDAPI_TinSurface tinSurface = new NDAPI_TinSurface
			{
				Vertexes = triangleSet.Vertices,
				Indexes = triangleSet.Indexes
			};
			return _tbcSurfaceProvider.ImportNDAPI_TinSurfacesAsShell(project, new List<NDAPI_TinSurface> { tinSurface }, name, color, classification, layerserial, taskname);
		}

		/// <summary>
		/// Returns a Linestring when tbctype is "Linestring"; otherwise it returns a ProfileView
		/// with a station table built from stationEq. Either result is named after al.
		/// </summary>
		public ISnapIn ImportAlignment(IProject proj, Guid alignmentTaskGuid, Alignment al, uint layerserial, Color color, string tbctype, List<QuadriObjectUtilities.ReferentData> stationEq, ILogger logger)
		{
			double referenceStation = 0.0;
			// The first horizontal element's FromStation becomes the reference station; with no
			// horizontal elements the method returns null.
			if (al.HorizontalAlignmentElementList.Count > 0)
			{
				referenceStation = al.HorizontalAlignmentElementList[0].FromStation;
			}
			else
			{
				return null;
			}
			// Fills hor, ver and verPI, and the later steps build geometry from these rather than
			// from the lists on al.
			_tbcAlignmentProvider.GetAlignmentGeometry(alignmentTaskGuid, al, out var hor, out var ver, out var verPI, out var name);
			PolySeg polysegFromHorizontalAlignmentElementList = _polySegConverter.GetPolysegFromHorizontalAlignmentElementList(hor);
			PolySeg polysegFromVerticalAlignmentElementList = _polySegConverter.GetPolysegFromVerticalAlignmentElementList(ver);
			PolySeg polySeg = new PolySeg();
			bool elementIsParabolic = false;
			bool useVerticalPolySeg = false;
			// A zero-length vertical PolySeg means no usable vertical elements, so the profile
			// falls back to the PI positions and radii.
			if (polysegFromVerticalAlignmentElementList.Length() > 0.0)
			{
				polySeg = polysegFromVerticalAlignmentElementList;
				// This is set only in this branch, so whenever the PI fallback runs it is false
				// and CreateAlignment builds circular vertical curves.
				elementIsParabolic = PolysegHelpers.ContainsParabola(polysegFromVerticalAlignmentElementList);
				useVerticalPolySeg = true;
			}
			_polySegConverter.GetVerticalAlignmentPIElementList(verPI, out var positions, out var radius);
			if (tbctype == "Linestring")
			{
				// For a Linestring the vertical geometry always comes from the PI elements,
				// replacing any vertical PolySeg chosen above.
				polySeg = _polySegConverter.GetPolysegFromVerticalAlignmentPIElementList(verPI, false);
				Linestring linestring = CreateLinestring(proj, polysegFromHorizontalAlignmentElementList, polySeg);
				if (linestring != null)
				{
					((AlignmentBase)linestring).Name = al.Name;
				}
				// A layer serial of 0 leaves the object on its default layer; the other importers
				// follow the same rule.
				if (linestring != null && layerserial != 0)
				{
					((AlignmentBase)linestring).Layer = layerserial;
				}
				if (linestring != null)
				{
					((AlignmentBase)linestring).Color = color;
				}
				return linestring;
			}
			// useVerticalPolySeg selects whether the profile comes from the vertical polyseg or
			// from the PI positions and radii.
			ProfileView profileView = (useVerticalPolySeg ? _tbcAlignmentProvider.CreateAlignment(proj, polysegFromHorizontalAlignmentElementList, polySeg) : _tbcAlignmentProvider.CreateAlignment(proj, polysegFromHorizontalAlignmentElementList, positions, radius, elementIsParabolic));
			((AlignmentBase)profileView.HorizontalAlignment).Name = al.Name;
			// FindVertical may return null, in which case only the horizontal part is named.
			VerticalAlignment verticalAlignment = profileView.FindVertical();
			if (verticalAlignment != null)
			{
				((AlignmentBase)verticalAlignment).Name = al.Name;
			}
			if (layerserial != 0)
			{
				profileView.Layer = layerserial;
			}
			profileView.Color = color;
			profileView.HorizontalAlignment.ReferenceStation = referenceStation;
			// The station table is assigned only when referent data exists.
			if (stationEq.Count > 0)
			{
				bool hasMismatch = false;
				// Sorting by StartExtent makes the loop walk the referents in order along the
				// alignment; this reorders the caller's list in place.
				stationEq.Sort((QuadriObjectUtilities.ReferentData a, QuadriObjectUtilities.ReferentData b) => a.StartExtent.CompareTo(b.StartExtent));
				polysegFromHorizontalAlignmentElementList.ComputeStationing();
				double horizontalLength = polysegFromHorizontalAlignmentElementList.Length();
				double previousExtent = 0.0;
				double previousStation = referenceStation;
				// Holds the stationing direction; it starts as increasing and takes each appended
				// referent's Increasing flag.
				bool increasing = true;
				StationEquationTable stationEquationTable = new StationEquationTable(referenceStation);
				foreach (QuadriObjectUtilities.ReferentData item in stationEq)
				{
					double startExtent = item.StartExtent;
					if (startExtent < 0.0 || startExtent > horizontalLength)
					{
						continue;
					}
					double extentDelta = startExtent - previousExtent;
					// Once an equation has been appended at an extent, later referents at that
					// extent or before it are skipped.
					if (extentDelta <= 0.0)
					{
						continue;
					}
					// Example: with length 100, previous extent 0, station 0 and increasing, a
					// referent at extent 0.5 gives stationDelta 50, so StationBack should be 50
					// within 0.0001. With StationAhead 60, the equation (50, 60) is appended and
					// the next referent is measured from extent 0.5 and station 60.
					double stationDelta = horizontalLength * extentDelta;
					double expectedStationBack = previousStation + stationDelta;
					if (!increasing)
					{
						expectedStationBack = previousStation - stationDelta;
					}
					// A mismatch is only logged, and an appended equation still uses the
					// referent's own StationBack.
					if (Math.Abs(expectedStationBack - item.StationBack) > 0.0001)
					{
						hasMismatch = true;
						logger.LogWarning("Station equation parameters do not match. Referent Guid: " + item.FeatureGuid + " Data: " + item.ToString());
					}
					// An equation is appended only when the station jumps by 0.0001 or more or the
					// direction changes; otherwise the previous extent and station stay as they
					// were.
					if (!(Math.Abs(item.StationAhead - expectedStationBack) < 0.0001) || increasing != item.Increasing)
					{
						stationEquationTable.AppendStationEquation(item.StationBack, item.StationAhead);
						previousExtent = startExtent;
						previousStation = item.StationAhead;
						increasing = item.Increasing;
					}
				}
				if (hasMismatch)
				{
					foreach (QuadriObjectUtilities.ReferentData item in stationEq)
					{
						logger.LogWarning("--- Station Equation Data: " + item.ToString());
					}
				}
				// The table is assigned even when no referent passed the checks, in which case it
				// holds only the reference station.
				profileView.HorizontalAlignment.StationTable = stationEquationTable;
			}
			return profileView;
		}

		/// <summary>
		/// The three-point arc properties give the centre and whether the arc turns right, which
		/// becomes the Side of the PolySeg arc. An undefined centre returns null.
		/// </summary>
		public ISnapIn ImportNDAPI_Arc3P(IProject proj, NDAPI_Arc3P arcNP, string name, uint layerserial, Color color)
		{
			Point3D startPoint = new Point3D(arcNP.StartPoint.X, arcNP.StartPoint.Y, arcNP.StartPoint.Z);
			Point3D middlePoint = new Point3D(arcNP.MiddlePoint.X, arcNP.MiddlePoint.Y, arcNP.MiddlePoint.Z);
			Point3D endPoint = new Point3D(arcNP.EndPoint.X, arcNP.EndPoint.Y, arcNP.EndPoint.Z);
			Trimble.Vce.Geometry.Arc.GetThreePointArcProperties(ref startPoint, ref middlePoint, ref endPoint, out var centerPt, out _, out var right, out _, out _);
			if (centerPt.IsUndefined)
			{
				return null;
			}
			Point3D arcCenterPoint = centerPt;
			Side side = ((!right) ? Side.Left : Side.Right);
			Trimble.Vce.Geometry.PolySeg.Segment.Arc arc = new Trimble.Vce.Geometry.PolySeg.Segment.Arc(startPoint, arcCenterPoint, endPoint, side);
			return CreateCadArc(proj, arc);
		}

		/// <summary>
		/// Converts the polyline to a PolySeg and adds it as a breakline; when CreateBreakline
		/// returns null, no properties are set and null is returned.
		/// </summary>
		public ISnapIn ImportNDAPI_Breakline(IProject proj, NDAPI_Polyline line, string name, uint layerserial, Color color)
		{
			_polySegConverter.NDAPI_Polyline2PolySeg(line, out var ps);
			Breakline breakline = _tbcAlignmentProvider.CreateBreakline(proj, ps);
			if (breakline != null)
			{
				breakline.Name = name;
				breakline.Color = color;
				if (layerserial != 0)
				{
					breakline.Layer = layerserial;
				}
			}
			return breakline;
		}

		/// <summary>
		/// When CreateCadCircle returns null, that null is passed back without any properties being
		/// set.
		/// </summary>
		public ISnapIn ImportNDAPI_Circle(IProject proj, NDAPI_Circle circle, string name, uint layerserial, Color color)
		{
			Point3D cp = new Point3D(circle.Center.X, circle.Center.Y, circle.Center.Z);
			double radius = circle.Radius;
			Trimble.Vce.ForeignCad.Circle cadCircle = CreateCadCircle(proj, cp, radius);
			if (cadCircle != null)
			{
				cadCircle.Name = name;
				cadCircle.Color = color;
				if (layerserial != 0)
				{
					cadCircle.Layer = layerserial;
				}
			}
			return cadCircle;
		}

		/// <summary>
		/// With breakline set, the curve must be an NDAPI_Polyline or the cast throws
		/// InvalidCastException. Otherwise the first matching type wins, in the order design curve,
		/// polyline, line string, circle, and any other type gives null.
		/// </summary>
		public ISnapIn ImportNDAPI_Curve(IProject proj, NDAPI_Curve line, string name, uint layerserial, Color color, bool breakline)
		{
			if (breakline)
			{
				return ImportNDAPI_Breakline(proj, (NDAPI_Polyline)line, name, layerserial, color);
			}
			if (line is NDAPI_DesignCurve designCurve)
			{
				return ImportNDAPI_DesignCurve(proj, designCurve, name, layerserial, color);
			}
			if (line is NDAPI_Polyline polyline)
			{
				return ImportNDAPI_Polyline(proj, polyline, name, layerserial, color);
			}
			if (line is NDAPI_LineString lineString)
			{
				// Line strings become breaklines, not linestrings.
				return ImportNDAPI_LineString(proj, lineString, name, layerserial, color);
			}
			if (line is NDAPI_Circle circle)
			{
				return ImportNDAPI_Circle(proj, circle, name, layerserial, color);
			}
			return null;
		}

		public Linestring ImportNDAPI_DesignCurve(IProject proj, NDAPI_DesignCurve line, string name, uint layerserial, Color color)
		{
			// The converter gives a design curve both a horizontal and a vertical PolySeg, and
			// both go into the linestring.
			_polySegConverter.NDAPI_DesignCurve2PolySeg(line, out var hps, out var vps);
			Linestring linestring = CreateLinestring(proj, hps, vps);
			if (linestring != null)
			{
				((AlignmentBase)linestring).Name = name;
				((AlignmentBase)linestring).Color = color;
				if (layerserial != 0)
				{
					((AlignmentBase)linestring).Layer = layerserial;
				}
			}
			return linestring;
		}

		public ISnapIn ImportNDAPI_LineString(IProject proj, NDAPI_LineString line, string name, uint layerserial, Color color)
		{
			Breakline breakline = null;
			_polySegConverter.NDAPI_LineString2PolySeg(line, out var ps);
			breakline = _tbcAlignmentProvider.CreateBreakline(proj, ps);
			if (breakline != null)
			{
				breakline.Name = name;
				breakline.Color = color;
				if (layerserial != 0)
				{
					breakline.Layer = layerserial;
				}
			}
			return breakline;
		}

		/// <summary>
		/// Creates the point inside a transaction on the project's TransactionCollector, adds the
		/// NDAPI position and uses name as the point ID. Commit runs even when CreatePoint returns
		/// null.
		/// </summary>
		public Point ImportNDAPI_Point(IProject proj, NDAPI_Point point, string name, uint layerserial, Color color)
		{
			Point tbcPoint = null;
			using (TransactMethodCall transactMethodCall = new TransactMethodCall(((IProjectInternals)proj).TransactionCollector))
			{
				tbcPoint = Point.CreatePoint(proj, name);
				if (tbcPoint != null)
				{
					tbcPoint.AddPosition(new Point3D(point.X, point.Y, point.Z));
					tbcPoint.PointID = name;
					if (layerserial != 0)
					{
						tbcPoint.Layer = layerserial;
					}
				}
				transactMethodCall.Commit();
			}
			return tbcPoint;
		}

		public Linestring ImportNDAPI_Polyline(IProject proj, NDAPI_Polyline line, string name, uint layerserial, Color color)
		{
			Linestring linestring = null;
			PolySeg ps = new PolySeg();
			_polySegConverter.NDAPI_Polyline2PolySeg(line, out ps);
			if (ps != null)
			{
				// Only a horizontal PolySeg is passed, with null as the vertical part.
				linestring = CreateLinestring(proj, ps, null);
			}
			if (linestring != null)
			{
				((AlignmentBase)linestring).Name = name;
				((AlignmentBase)linestring).Color = color;
				if (layerserial != 0)
				{
					((AlignmentBase)linestring).Layer = layerserial;
				}
			}
			return linestring;
		}

		/// <summary>
		/// Writes a copy of the project named name into the temp folder and returns the full path.
		/// Any existing file at that path, and the same path with ",lk" appended, are deleted
		/// first, so each call replaces an earlier copy.
		/// </summary>
		internal static string SaveAsVce2(IProject proj, string name)
		{
			string tempPath = Path.GetTempPath();
			if (tempPath == null)
			{
				throw new InvalidOperationException("The environment variable 'TEMP' is undefined!");
			}
			string path = Path.Combine(tempPath, name);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			if (File.Exists(path + ",lk"))
			{
				File.Delete(path + ",lk");
			}
			TheServer.SaveAs(proj, path, false);
			return path;
		}

		/// <summary>
		/// Walks the Layers container and compares names ignoring case; the first match wins, and
		/// null means no layer has that name.
		/// </summary>
		internal static Layer GetLayer(IProject proj, string name)
		{
			foreach (Layer layer in (LayerCollection)proj.GetMemberContainer(MandatoryContainers.Layers))
			{
				if (string.Compare(layer.Name, name, ignoreCase: true) == 0)
				{
					return layer;
				}
			}
			return null;
		}

		internal static Layer CreateLayer(IProject proj, string name)
		{
			Layer layer = (Layer)((LayerCollection)proj.GetMemberContainer(MandatoryContainers.Layers)).Add(typeof(Layer).GUID);
			layer.Name = name;
			return layer;
		}

		internal static Layer GetOrCreateLayer(IProject proj, string name)
		{
			// Example: with a layer "Road" present, "ROAD" returns it; with none, a new layer
			// named "ROAD" is created.
			return GetLayer(proj, name) ?? CreateLayer(proj, name);
		}

		/// <summary>
		/// A solid counts as a pipe when its only shell is a bounded surface with a circular outer
		/// ring and exactly one smaller circular inner ring. For example, outer radius 0.6 and
		/// inner radius 0.5 give thickness 0.1 and diameter 1.0, the inner diameter. In any other
		/// case both outputs stay 0 and the method returns false.
		/// </summary>
		public bool ExtrusionSolidIsPipe(NDAPI_ExtrusionSolid es, out double diameter, out double thickness)
		{
			diameter = 0.0;
			thickness = 0.0;
			if (es.Shells.Count == 1 && es.Shells[0] is NDAPI_BoundedSurface boundedSurface && boundedSurface.OuterRing is NDAPI_Circle outerCircle && boundedSurface.InnerRings.Count == 1 && boundedSurface.InnerRings[0] is NDAPI_Circle innerCircle && outerCircle.Radius > innerCircle.Radius)
			{
				thickness = outerCircle.Radius - innerCircle.Radius;
				diameter = 2.0 * innerCircle.Radius;
				return true;
			}
			return false;
		}
	}
}
