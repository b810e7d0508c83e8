using System.Collections.Generic;
using System.Drawing;
using Trimble.Vce.Alignment.Linestring;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;
using Cyvovo.Novapoint.Service.Geometry;

namespace TBCQuadri
{
	internal partial class TbcInterface
	{
		/// <summary>
		/// A bounded solid is closed by its boundary faces. TIN faces are taken as they are,
		/// bounded faces are triangulated first, and all of them go in as one shell. Returns null
		/// when no face gives triangles.
		/// </summary>
		public ISnapIn CreateTbcSolidFromQuadriSolid(IProject project, Cyvovo.Novapoint.Service.Geometry.Geometry g, Color color, string name, uint layerserial, string taskname)
		{
			var tins = new List<NDAPI_TinSurface>();
			if (g is NDAPI_BoundedSolid solid)
			{
				foreach (var boundary in solid.Boundaries)
				{
					if (boundary is NDAPI_TinSurface tin)
					{
						tins.Add(tin);
					}
					else if (boundary is NDAPI_BoundedSurface face)
					{
						TriangleSet triangleSet = Novapoint.Service.TaskConnector.GeometryHelper.Triangulate(face);
						tins.Add(new NDAPI_TinSurface { Vertexes = triangleSet.Vertices, Indexes = triangleSet.Indexes });
					}
				}
			}
			if (tins.Count == 0)
			{
				return null;
			}
			return _tbcSurfaceProvider.ImportNDAPI_TinSurfacesAsShell(project, tins, name, color, string.Empty, layerserial, taskname);
		}

		/// <summary>
		/// Adds a linestring with the plan polyseg and the profile (station, elevation) to the
		/// project. A null profile gives a linestring without one; a null plan gives no linestring.
		/// </summary>
		internal Linestring CreateLinestring(IProject proj, PolySeg hps, PolySeg vps)
		{
			if (hps == null)
			{
				return null;
			}
			return ((Project)proj).Add(new Linestring(hps, vps));
		}

		internal ISnapIn CreateCadArc(IProject proj, Trimble.Vce.Geometry.PolySeg.Segment.Arc arc)
		{
			return ((Project)proj).Add(new Trimble.Vce.ForeignCad.Arc(arc));
		}

		internal Trimble.Vce.ForeignCad.Circle CreateCadCircle(IProject proj, Point3D cp, double radius)
		{
			return ((Project)proj).Add(new Trimble.Vce.ForeignCad.Circle(cp, radius));
		}
	}
}
