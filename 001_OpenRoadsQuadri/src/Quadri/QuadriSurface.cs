/*
 * Builds terrain models from TIN and bounded surfaces and adds them to the design file as named
 * DTM elements. Both import methods scale coordinates by dividing them by UorToMeter. Each adds
 * the outer ring as an outside boundary and every inner ring as a hole, triangulates, then passes
 * the model to CreateDTMElements. Only the TIN import also adds its vertexes as points; the
 * bounded surface uses its rings alone. The result is one element for the active model, or one for
 * each model of the active file.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.GeometryNET;
using Bentley.TerrainModelNET;
using Bentley.TerrainModelNET.Element;
using OpenRoadsQuadri.Entities.Import;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using System.Collections.Generic;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;

namespace OpenRoadsQuadri.Quadri
{
	internal class QuadriSurface
	{
		private readonly Conversion _conversion;
		private readonly IOpenRoadsCommunication _openRoadsCommunication;

		public QuadriSurface(Conversion conversion, IOpenRoadsCommunication openRoadsCommunication)
		{
			_conversion = conversion;
			_openRoadsCommunication = openRoadsCommunication;
		}

		public List<ImportObject> ImportNDAPI_TinSurface(NDAPI_TinSurface tin, string name, bool importToActiveModelOnly)
		{
			List<DPoint3d> points = new List<DPoint3d>();

			var conversion = _conversion.UorToMeter;

			// Each vertex is divided by the same factor on all three axes, so with a factor of 2
			// the point (10, 20, 4) becomes (5, 10, 2).
			foreach (NDAPI_Point point in tin.Vertexes)
			{
				points.Add(new DPoint3d(point.X / conversion, point.Y / conversion, point.Z / conversion));
			}

			var boundary = GetBoundary(tin.Boundary.OuterRing);

			var innerBoundaries = GetInnerBoundaries(tin.Boundary.InnerRings);

			var dtm = new DTM();
			dtm.AddPoints(points);

			// The boundary features are added before Triangulate below, so the outside boundary
			// and the holes are part of the model that gets triangulated.
			dtm.AddLinearFeature(boundary, Helpers.ConvertFromSurfaceFeatureType(SurfaceFeatureType.OutsideBoundary), 12);

			foreach (var innerBoundary in innerBoundaries)
			{
				dtm.AddLinearFeature(innerBoundary, Helpers.ConvertFromSurfaceFeatureType(SurfaceFeatureType.Hole), 12);
			}

			dtm.Triangulate();

			return CreateDTMElements(name, dtm, importToActiveModelOnly);
		}

		public List<ImportObject> ImportNDAPI_BoundedSurface(NDAPI_BoundedSurface bs, string name, bool importToActiveModelOnly)
		{
			// No loose points are added here, so the triangulated model is built from the ring
			// vertices only.
			var boundary = GetBoundary(bs.OuterRing);

			var innerBoundaries = GetInnerBoundaries(bs.InnerRings);

			DTM dtm = new DTM();

			dtm.AddLinearFeature(boundary, Helpers.ConvertFromSurfaceFeatureType(SurfaceFeatureType.OutsideBoundary), 12);

			foreach (var innerBoundary in innerBoundaries)
			{
				dtm.AddLinearFeature(innerBoundary, Helpers.ConvertFromSurfaceFeatureType(SurfaceFeatureType.Hole), 12);
			}

			dtm.Triangulate();

			return CreateDTMElements(name, dtm, importToActiveModelOnly);
		}

		private List<List<DPoint3d>> GetInnerBoundaries(List<NDAPI_Curve> innerRings)
		{
			var ret = new List<List<DPoint3d>>();

			// Gives one point list per inner ring, in input order; an empty ring list adds no
			// holes.
			foreach (NDAPI_Curve innerRing in innerRings)
			{
				ret.Add(GetBoundary(innerRing));
			}

			return ret;
		}

		private List<DPoint3d> GetBoundary(NDAPI_Curve curve)
		{
			var conversion = _conversion.UorToMeter;

			List<DPoint3d> boundary = new List<DPoint3d>();

			// Only polylines supply vertices; any other curve type yields an empty boundary list.
			if (curve is NDAPI_Polyline polyline)
			{
				foreach (var vertix in polyline.Vertices)
				{
					boundary.Add(new DPoint3d(vertix.X / conversion, vertix.Y / conversion, vertix.Z / conversion));
				}
			}

			return boundary;
		}

		private List<ImportObject> CreateDTMElements(string name, DTM dtm, bool importToActiveModelOnly)
		{
			var ret = new List<ImportObject>();

			// The same DTM object is passed to every element created below, and each element gets
			// the same name.
			if (importToActiveModelOnly)
			{
				// Create a dtm element
				var dtmElement = new DTMElement((_openRoadsCommunication.ActiveModel as DgnModelProxy).BackingDgnModel, null, dtm);
				dtmElement.Name = name;
				dtmElement.AddToModel();

				ret.Add(new ImportElement { Element = dtmElement });
			}
			else
			{
				var dgnFileProxy = _openRoadsCommunication.ActiveDgnFile;

				// One element is created and added for each model id the active file reports, and
				// each is returned as an ImportElement.
				foreach (int modelId in dgnFileProxy.GetModelIds())
				{
					// Create a dtm element
					var dtmElement = new DTMElement((dgnFileProxy.FindLoadedModelById(modelId) as DgnModelProxy).BackingDgnModel, null, dtm);
					dtmElement.Name = name;
					dtmElement.AddToModel();

					ret.Add(new ImportElement { Element = dtmElement });
				}
			}

			return ret;
		}

	}
}
