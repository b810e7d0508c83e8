/*
 * Checks the send path. Poly and Send are also used by the receive and conversion tests through a
 * static import. Send opens one QuadriSession on the task and exports each object in turn through
 * ExportToQuadriType, using the connector's alignment and proposed-or-existing settings. It then
 * ends the session and returns each object's status in input order. The test sends six kinds of
 * host objects and reads the task's result features back, keyed by Name, checking the geometry
 * types, key values and attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Trimble.Vce.Alignment;
using Trimble.Vce.Data.Construction.Materials;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Gem;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Utility;
using Xunit;
using Arc = Trimble.Vce.ForeignCad.Arc;
using Point = Trimble.Vce.Coordinates.Point;
using Segment = Trimble.Vce.Geometry.PolySeg.Segment;

namespace TBCQuadri.Tests
{
    public class SendTests : QuadriTest
    {
        internal static PolySeg Poly(params Point3D[] points)
        {
            var poly = new PolySeg();
            // Used for plan lines and for profiles alike; in a profile X is station and Y is
            // height.
            poly.Add(points);
            return poly;
        }

        /// <summary>
        /// Sends the objects the way Connector.PushToQuadri does: one session on the selected task,
        /// each object through the part's export, counted as sent when it reports DataExported.
        /// </summary>
        internal static List<EntityProcessedStatus> Send(IQuadriTask task, Trimble.Vce.Core.Components.Project project, params ISnapIn[] snaps)
        {
            var session = new QuadriSession(new Session());
            // The session must start before the first export and end after the last one.
            session.StartSession(task);
            // ToList runs every export before EndSession; left lazy, the exports would run after
            // the session had closed. Both out values are ignored.
            var results = snaps.Select(snap => Resolve<IQuadriInterface>().ExportToQuadriType(session, task.GUID, project, snap,
                ((IName)snap).Name, Connector.CreateAlignmentsWithNetworkConnection, Connector.ProposedOrExisting, out _, out _)).ToList();
            session.EndSession();
            return results;
        }

        [Fact]
        public void Send_PutsTheSelectedObjectsIntoTheTaskAsFeatures()
        {
            var task = CreateTask("Road");
            var point = Point.CreatePoint(Project, "P1");
            point.AddPosition(new Point3D(10, 20, 5));
            var line = Project.Add(new PolyLine(Poly(new Point3D(0, 0, 1), new Point3D(10, 0, 2), new Point3D(10, 10, 3))) { Name = "Edge" });
            // A left arc from (10,0) around the origin to (0,10); the first vertex of its polyline
            // must get a positive bulge.
            var arc = Project.Add(new Arc(new Segment.Arc(new Point3D(10, 0), new Point3D(0, 0), new Point3D(0, 10), Side.Left)) { Name = "Kerb" });
            // The middle profile point (50, 12) is expected back as vertical segment 1 of the
            // design curve.
            var alignment = Project.Add(new ProfileView(Poly(new Point3D(0, 0), new Point3D(100, 0)), Poly(new Point3D(0, 10), new Point3D(50, 12), new Point3D(100, 11))) { Name = "CL" });
            var surface = Project.Add(new Model3D { Name = "Ground" });
            surface.AddVertex(new Point3D(0, 0, 1));
            surface.AddVertex(new Point3D(10, 0, 2));
            surface.AddVertex(new Point3D(0, 10, 3));
            // The material is tied to the Grass layer, whose name must come back as the Material
            // attribute.
            surface.AddTriangle(0, 1, 2, surface.AddMaterial(TbcInterface.CreateLayer(Project, "Grass").SerialNumber));
            var pipe = Project.Add(new UtilityLine(Poly(new Point3D(0, 0), new Point3D(20, 0)), Poly(new Point3D(0, 5), new Point3D(20, 4)))
            {
                // The diameter 0.2 must come back as the attribute text "0.2".
                Name = "Storm", UtilityNetwork = new UtilityNetwork { Name = "Storm water" }, UtilityRun = new UtilityRun { Name = "Run 1" },
                SiteImprovement = new CircularPipeSiteI { Name = "PVC 200", Diameter = 0.2, Thickness = 0.01 }
            });
            var snaps = new ISnapIn[] { point, line, arc, alignment, surface, pipe };
            // The point was not made through Project.Add but still gets the layer; every object
            // must be a ViewEntity, or the foreach cast throws.
            foreach (Trimble.Vce.Core.Components.ViewEntity snap in snaps)
                snap.Layer = Layer.SerialNumber;

            Assert.All(Send(task, Project, snaps), result => Assert.Equal(EntityProcessedStatus.DataExported, result));

            var features = TaskConnectionManager.GetTaskByGUID(task.GUID).GetResultFeatures()
                .ToDictionary(f => f.Attributes.Find(a => a.Key == "Name").Value);
            Assert.Equal(6, features.Count);
            var p = Assert.IsType<NDAPI_Point>(features["P1"].Geometry);
            Assert.Equal((10, 20, 5), (p.X, p.Y, p.Z));
            Assert.Equal(3, Assert.IsType<NDAPI_LineString>(features["Edge"].Geometry).Points.Count);
            var kerb = Assert.IsType<NDAPI_Polyline>(features["Kerb"].Geometry);
            Assert.True(kerb.Vertices[0].Bulge > 0);
            var pi = Assert.IsType<NDAPI_DesignCurve>(features["CL"].Geometry).VerticalSegments[1];
            Assert.Equal((50, 12), (pi.Station, pi.Height));
            // Three indexes are one triangle, matching the single triangle of the surface.
            Assert.Equal(3, Assert.IsType<NDAPI_TinSurface>(features["Ground"].Geometry).Indexes.Count);
            // A pipe with a profile and a circular section goes over as an extrusion solid.
            Assert.IsType<NDAPI_ExtrusionSolid>(features["Storm"].Geometry);
            Assert.Contains(new KeyValuePair<string, string>("Layer", "Design"), features["Edge"].Attributes);
            Assert.Contains(new KeyValuePair<string, string>("Layer", "Design"), features["Ground"].Attributes);
            Assert.Contains(new KeyValuePair<string, string>("Material", "Grass"), features["Ground"].Attributes);
            Assert.Contains(new KeyValuePair<string, string>("Diameter", "0.2"), features["Storm"].Attributes);
        }
    }
}
