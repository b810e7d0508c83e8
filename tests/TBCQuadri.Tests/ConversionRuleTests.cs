/*
 * Checks the conversions between the host's geometry and the server's geometry types. A polyline
 * and a design curve are each converted there and back, and the results are compared by the side
 * and plan midpoint of each arc. A surface with two materials must split into one TIN per
 * material. Station equations on a sent alignment must come back as referent features carrying
 * their stations and direction. Road builds the plan that both round-trip tests share, and
 * AssertSameArcs, helped by Arcs, does their arc comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service.Geometry;
using ModelServer;
using Novapoint.Service.TaskConnector;
using TBCQuadri.Proxies;
using TBCQuadri.Utilities;
using Trimble.Vce.Alignment;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.Gem;
using Xunit;
using static TBCQuadri.Tests.SendTests;
using Segment = Trimble.Vce.Geometry.PolySeg.Segment;

namespace TBCQuadri.Tests
{
    /// <summary>The conversions the send and receive jobs rest on.</summary>
    public class ConversionRuleTests : QuadriTest
    {
        /// <summary>A line, a left arc (centre above), a right arc (centre below) and a line.</summary>
        private static PolySeg Road()
        {
            // The two arcs turn opposite ways, so a conversion that lost or flipped the turn would
            // show in the side comparison. Each arc is a quarter circle of radius 10, so the whole
            // plan is about 10 + 15.708 + 15.708 + 10 = 51.416 long.
            var poly = new PolySeg();
            poly.Add(new Segment.Line(new Point3D(0, 0), new Point3D(10, 0)));
            poly.Add(new Segment.Arc(new Point3D(10, 0), new Point3D(10, 10), new Point3D(20, 10), Side.Left));
            poly.Add(new Segment.Arc(new Point3D(20, 10), new Point3D(30, 10), new Point3D(30, 0), Side.Right));
            poly.Add(new Segment.Line(new Point3D(30, 0), new Point3D(40, 0)));
            return poly;
        }

        private static void AssertSameArcs(PolySeg expected, PolySeg actual)
        {
            // Both polys are reduced to their arcs in segment order and lines are ignored, so a
            // result that splits or merges straight segments still passes if its arcs match.
            var arcs = new[] { expected, actual }.Select(Arcs).ToList();
            // The side sequences must also have the same length, which matters because Zip below
            // stops at the shorter list and would otherwise skip extra arcs.
            Assert.Equal(arcs[0].Select(a => a.Side), arcs[1].Select(a => a.Side));
            foreach (var (e, a) in arcs[0].Zip(arcs[1], (e, a) => (e, a)))
            {
                // The points each arc computes for 0.5 are compared in plan only, to six decimals,
                // so the arcs must pass through the same point; Z is not checked.
                e.ComputePoint(0.5, out var em);
                a.ComputePoint(0.5, out var am);
                Assert.Equal(0, Point3D.Distance2D(ref em, ref am), 6);
            }
        }

        private static List<Segment.Arc> Arcs(PolySeg poly)
        {
            var arcs = new List<Segment.Arc>();
            // Walks the segments from FirstSegment, following Next until it returns null.
            for (var s = poly.FirstSegment; s != null; s = poly.Next(s))
                if (s is Segment.Arc arc)
                    arcs.Add(arc);
            return arcs;
        }

        [Fact]
        public void Polyline_KeepsTheTurnOfItsArcsThereAndBack()
        {
            var converter = Resolve<IPolySegConverter>();

            // The same converter goes both ways, so this tests the pair of methods together.
            converter.PolySeg2NDAPI_Polyline(new PolySegProxy(Road()), out var polyline);
            converter.NDAPI_Polyline2PolySeg(polyline, out var back);

            // Vertex 1 is where the left arc starts, and its bulge is checked directly because a
            // sign flipped in both directions would still pass the round-trip comparison.
            Assert.True(polyline.Vertices[1].Bulge > 0);
            AssertSameArcs(Road(), back);
        }

        [Fact]
        public void DesignCurve_KeepsThePlanAndTheProfileThereAndBack()
        {
            // Profile points are (station, height): the profile ends at station 40, inside the
            // plan's length of about 51.4.
            var profile = Poly(new Point3D(0, 10), new Point3D(20, 12), new Point3D(40, 11));

            // The curve is built by the alignment provider but read back by the polyseg converter,
            // so the two classes must agree on its layout.
            Resolve<IQuadriAlignmentProvider>().PolySeg2NDAPI_DesignCurve(new PolySegProxy(Road()), new PolySegProxy(profile), out var curve);
            Resolve<IPolySegConverter>().NDAPI_DesignCurve2PolySeg(curve, out var plan, out var back);

            AssertSameArcs(Road(), plan);
            Assert.Equal(Road().Length(), plan.Length(), 6);
            // Only the values read back are rounded to six places, because the expected points are
            // the exact inputs.
            Assert.Equal(profile.ToPoint3DArray().Select(p => (p.X, p.Y)), back.ToPoint3DArray().Select(p => (Math.Round(p.X, 6), Math.Round(p.Y, 6))));
        }

        [Fact]
        public void Surface_IsSplitIntoOneTinPerMaterial()
        {
            var surface = new Model3D { Name = "Ground" };
            // With i from 0 to 3, i % 2 picks X and integer i / 2 picks Y, giving (0,0,0),
            // (10,0,1), (0,10,2) and (10,10,3).
            for (var i = 0; i < 4; i++)
                surface.AddVertex(new Point3D(i % 2 * 10, i / 2 * 10, i));
            // Each triangle gets its own material, tied to a project layer whose name is the
            // material name expected in the result.
            surface.AddTriangle(0, 1, 2, surface.AddMaterial(TbcInterface.CreateLayer(Project, "Asphalt").SerialNumber));
            surface.AddTriangle(1, 3, 2, surface.AddMaterial(TbcInterface.CreateLayer(Project, "Gravel").SerialNumber));
            Project.Add(surface);

            var result = MaterialSeparatedModel3DToNDAPITinSurfaceConverter.ConvertToSeparateMaterialSurfaces(surface);

            // The order of materials is not part of the rule, so the names are sorted before
            // comparing.
            Assert.Equal(new[] { "Asphalt", "Gravel" }, result.Materials.OrderBy(m => m));
            // Vertices 1 and 2 are shared by both triangles, yet each TIN holds three vertices of
            // its own, so shared vertices are repeated in every TIN that uses them.
            Assert.All(result.Surfaces, tin => Assert.Equal((3, 3), (tin.Vertexes.Count, tin.Indexes.Count)));
        }

        [Fact]
        public void StationEquations_AreSentAsReferentsThatReadBackTheirDirection()
        {
            ServerDesk.SetVersions(new Version(23, 0, 40000), new Version(23, 0, 40000));
            var task = CreateTask("Road");
            var alignment = Project.Add(new ProfileView(Poly(new Point3D(0, 0), new Point3D(100, 0)), null) { Name = "CL", Layer = Layer.SerialNumber });
            // The equations are back 40 to ahead 1000 and back 990 to ahead 500.
            alignment.HorizontalAlignment.StationTable.AppendStationEquation(40, 1000);
            alignment.HorizontalAlignment.StationTable.AppendStationEquation(990, 500);

            Send(task, Project, alignment);

            // Referents are picked from the result features by their __DESIGNTYPE__ attribute and
            // parsed with ReferentData, the same reader the receive path uses.
            var referents = TaskConnectionManager.GetTaskByGUID(task.GUID).GetResultFeatures()
                .Where(f => f.Attributes.Contains(new KeyValuePair<string, string>("__DESIGNTYPE__", "__REFERENT__")))
                .Select(f => new QuadriObjectUtilities.ReferentData(f)).ToList();
            // The triples are compared in the order the features come back, so both the values and
            // their order are fixed here.
            Assert.Equal(new[] { (40.0, 1000.0, false), (990.0, 500.0, true) }, referents.Select(r => (r.StationBack, r.StationAhead, r.Increasing)));
        }
    }
}
