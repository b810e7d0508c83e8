/*
 * Each test here builds elements, alignment data or inputs in the shared host model and checks
 * what the export code turns them into. Most tests resolve services from the test's Autofac
 * container and call Conversion.SetValues(0.001, 1, 1) before converting, so a point at 1000 UOR
 * arrives at 1 m. Results are collected in a fresh ExportedData, whose Features map groups lists
 * of ExportFeature. A few tests check other rules: the keyin table resource, and private
 * QuadriConnector methods reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autofac;
using Bentley.CifNET.Formatting;
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.GeometryNET;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.OpenRoads.Proxies;
using OpenRoadsQuadri.Utilities;
using Xunit;
using UnitSystem = Bentley.CifNET.Formatting.UnitSystem;

namespace OpenRoadsQuadri.Tests
{
    /// <summary>
    /// The conversion rules a send rests on: an element of the model as the feature it becomes,
    /// with the model's 1000 UOR a metre.
    /// </summary>
    [Collection("ModelServer")]
    public class RuleTests : HostTest
    {
        /// <summary>
        /// Adds the element to the model, sets the scale, captures its geometry into a fresh
        /// ExportedData and returns the one feature made. The scale has to be set before capture,
        /// because capture applies it to every coordinate. Single flattens all feature groups, so
        /// the helper throws if the element yields no feature or more than one.
        /// </summary>
        private Feature Converted(Element element)
        {
            element.AddToModel();
            Container.Resolve<Conversion>().SetValues(0.001, 1, 1);
            var data = new ExportedData();
            Container.Resolve<IMicroStationCommunication>().CaptureGeometry(data, ElementProxy.ToProxy(element), new ECPropertySettings());
            return data.Features.Values.SelectMany(f => f).Single().Feature;
        }

        [Fact]
        public void AnArcGoesAsThreePointsOnIt()
        {
            // Centre (1000, 0), radius 2000 along X and Y, swept from 0 to π/2: in metres a
            // quarter circle of radius 2 about (1, 0), from (3, 0) to (1, 2).
            var arc = new DEllipse3d(new DPoint3d(1000, 0, 0), new DVector3d(2000, 0, 0), new DVector3d(0, 2000, 0), Angle.FromRadians(0), Angle.FromRadians(Math.PI / 2));

            var sent = (NDAPI_Arc3P)Converted(new ArcElement(Model, null, arc)).Geometry;

            Assert.Equal(new[] { 3.0, 0.0 }, new[] { sent.StartPoint.X, sent.StartPoint.Y });
            // The middle point lies at 45°: (1 + 2·cos 45°, 2·sin 45°) = (1 + √2, √2). Both sides
            // are rounded to 9 places so trigonometric rounding error cannot fail the test.
            Assert.Equal(new[] { Math.Round(1 + Math.Sqrt(2), 9), Math.Round(Math.Sqrt(2), 9) }, new[] { sent.MiddlePoint.X, sent.MiddlePoint.Y }.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { 1.0, 2.0 }, new[] { sent.EndPoint.X, sent.EndPoint.Y }.Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void ABSplineKeepsItsPolesKnotsAndOrderInMetres()
        {
            // The poles scale to metres: X goes 0, 1, 3 and the last pole's Z of 500 becomes 0.5.
            // The knots are curve parameters rather than lengths, so they must arrive unchanged.
            var poles = new[] { new DPoint3d(0, 0, 0), new DPoint3d(1000, 2000, 0), new DPoint3d(3000, 0, 500) };
            var curve = new MSBsplineCurve(3, poles, new double[] { 0, 0, 0, 1, 1, 1 }, null, false);

            var sent = (NDAPI_NurbsCurve)Converted(new BSplineCurveElement(Model, null, curve)).Geometry;

            Assert.Equal(3, sent.Order);
            Assert.Equal(new[] { 0.0, 1.0, 3.0 }, sent.ControlPoints.Select(p => p.X));
            Assert.Equal(0.5, sent.ControlPoints[2].Z, 9);
            Assert.Equal(new double[] { 0, 0, 0, 1, 1, 1 }, sent.Knots);
        }

        [Fact]
        public void ABoxGoesAsASolidWithItsCornersAndVolume()
        {
            // The base at the origin and the top at Z 3000 are both 1000 by 2000, which makes a 1
            // × 2 × 3 m prism. Its far top corner is (1, 2, 3).
            var box = new DgnBoxDetail(new DPoint3d(0, 0, 0), new DPoint3d(0, 0, 3000), DVector3d.UnitX, DVector3d.UnitY, 1000, 2000, 1000, 2000);

            var solid = new SolidElement(Model, null, SolidPrimitive.CreateDgnBox(box));
            // The host reports a solid's volume as an EC property, in UOR³.
            var volume = new ECProperty("Volume", "Volume");
            // A Volume value of 6000000000 UOR³ scales by 0.001³ to 6 m³, so the attribute is
            // expected as the text "6".
            DgnECManager.Manager.AddElementInstance(solid, new DgnECInstance(new ECClass("Solid", null, new[] { volume }),
                new[] { new ECPropertyValue(volume, new ECPrimitiveType("double"), "6000000000") }), false);

            Feature sent = Converted(solid);

            var corners = ((NDAPI_TinSurface)((NDAPI_BoundedSolid)sent.Geometry).Boundaries.Single()).Vertexes;
            // Index 6 is where the converted surface puts that far top corner among its vertices.
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { corners[6].X, corners[6].Y, corners[6].Z }.Select(v => Math.Round(v, 9)));
            Assert.Equal("6", sent.Attributes.Single(a => a.Key == "Volume").Value);
        }

        [Fact]
        public void ACellSendsEachChildThroughTheHostsGraphicsOutput()
        {
            // The line runs 2 m along X. The shape repeats its first point at the end, which
            // closes it.
            var line = new LineElement(Model, null, new DSegment3d(new DPoint3d(0, 0, 0), new DPoint3d(2000, 0, 0)));
            var shape = new ShapeElement(Model, null, new[] { new DPoint3d(0, 0, 0), new DPoint3d(1000, 0, 0), new DPoint3d(1000, 1000, 0), new DPoint3d(0, 0, 0) });
            var cell = new CellHeaderElement(Model, null, "Manhole", new Element[] { line, shape });
            cell.AddToModel();
            Container.Resolve<Conversion>().SetValues(0.001, 1, 1);
            var data = new ExportedData();
            var microStation = Container.Resolve<IMicroStationCommunication>();
            IElementProxy proxy = ElementProxy.ToProxy(cell);
            // Both calls work on the same data and proxy. The features read below come from the
            // "Cells" group that this data ends up holding.
            microStation.ProcessMicroStationElement(data, proxy, false);

            microStation.CaptureGeometry(data, proxy, new ECPropertySettings());

            List<ExportFeature> sent = data.Features["Cells"];
            // One feature per child, in child order.
            Assert.Equal(2, sent.Count);
            Assert.Equal(new[] { 0.0, 2.0 }, ((NDAPI_LineString)sent[0].Feature.Geometry).Points.Select(p => p.X));
            var outline = (NDAPI_LineString)sent[1].Feature.Geometry;
            // The shape's four points arrive as three, so closure is carried by IsClosed rather
            // than by a repeated end point.
            Assert.Equal(new[] { 0.0, 1.0, 1.0 }, outline.Points.Select(p => p.X));
            Assert.True(outline.IsClosed);
            // Every child feature carries the cell's own external id, so each part traces back to
            // the one cell.
            Assert.All(sent, f => Assert.Equal(OpenRoadsQuadri.Utilities.OpenRoadsUtilities.GetExternalId(proxy), f.ExternalId));
        }

        [Fact]
        public void ASphereInASharedCellIsPlacedAndSizedByTheCell()
        {
            var sphere = new DgnSphereDetail(new DTransform3d(DMatrix3d.FromRows(new DVector3d(50, 0, 0), new DVector3d(0, 50, 0), new DVector3d(0, 0, 50))) { TranslationAsDVector3d = new DVector3d(100, 0, 0) }, -Math.PI / 2, Math.PI);
            var element = new SolidElement(Model, null, SolidPrimitive.CreateDgnSphere(sphere));
            // The placement doubles every size and moves by 10000 UOR along X.
            var placement = new DTransform3d(DMatrix3d.FromRows(new DVector3d(2, 0, 0), new DVector3d(0, 2, 0), new DVector3d(0, 0, 2))) { TranslationAsDVector3d = new DVector3d(10000, 0, 0) };

            var sent = (NDAPI_BoundedSolid)Converted(new SharedCellElement(Model, null, new Element[] { element }, placement)).Geometry;

            // A sphere of 50 UOR at 100 UOR, placed at twice its size at 10 m: 0.1 m around 10.2 m.
            var distances = ((NDAPI_TinSurface)sent.Boundaries.Single()).Vertexes.Select(v => Math.Round(Math.Sqrt((v.X - 10.2) * (v.X - 10.2) + v.Y * v.Y + v.Z * v.Z), 9));
            // Distinct leaves a single 0.1 only if every vertex lies at that distance. That holds
            // only when the cell's scale and its offset are both applied to the sphere.
            Assert.Equal(new[] { 0.1 }, distances.Distinct());
        }

        [Fact]
        public void EachTextOfATextNodeIsAFeatureOfItsOwn()
        {
            // Both versions the server desk reports are set before capture. In the alignment tests
            // below, the server version decides what shape the profile is sent in.
            ModelServer.ServerDesk.SetVersions(new Version(23, 0, 35000, 0), new Version(23, 0, 35000, 0));
            // The texts sit at X 0 and 1000 UOR, so they are expected at insertion points of 0 m
            // and 1 m, with one text per feature.
            var texts = new[] { "North", "South" }.Select((t, i) => new TextBlock(t, new DPoint3d(1000 * i, 0, 0), DMatrix3d.Identity));
            var node = new TextNodeElement(Model, null, texts);
            node.AddToModel();
            Container.Resolve<Conversion>().SetValues(0.001, 1, 1);
            var data = new ExportedData();

            Container.Resolve<IMicroStationCommunication>().CaptureGeometry(data, ElementProxy.ToProxy(node), new ECPropertySettings());

            var sent = data.Features.Values.SelectMany(f => f).Select(f => (NDAPI_Annotation)f.Feature.Geometry).ToList();
            Assert.Equal(new[] { "North", "South" }, sent.Select(a => a.Texts.Single()));
            Assert.Equal(new[] { 0.0, 1.0 }, sent.Select(a => a.InsertionPoints.Single().X));
        }

        [Fact]
        public void TheKeyinTableNamesEveryKeyinMethodOnce()
        {
            XDocument table;
            // GetManifestResourceStream returns null for a missing resource name, and loading then
            // throws, so a renamed resource fails here.
            using (var stream = typeof(Keyin).Assembly.GetManifestResourceStream("KeyinTable.xml"))
                table = XDocument.Load(stream);

            // Each public static method of Keyin is named by its type's full name plus the method
            // name. Both lists are sorted so that only their contents are compared; a method
            // listed twice or missing makes them differ.
            var methods = typeof(Keyin).GetMethods(BindingFlags.Public | BindingFlags.Static).Select(m => typeof(Keyin).FullName + "." + m.Name);
            Assert.Equal(methods.OrderBy(m => m), table.Root.Elements("Keyin").Select(k => (string)k.Attribute("Method")).OrderBy(m => m));
            // Ten distinct Words values across the table.
            Assert.Equal(10, table.Root.Elements("Keyin").Select(k => (string)k.Attribute("Words")).Distinct().Count());
        }

        [Fact]
        public void AStationEquationGoesAsAReferentNamedInMasterUnits()
        {
            // Start station of CL is 1000.
            Centerline.Stationing.AddStationEquation(new StationEquation("E1", 40, 1200));
            Container.Resolve<Conversion>().SetValues(0.001, 1, 1);

            List<ExportFeature> referents = Container.Resolve<OpenRoadsAlignment>().GatherStationEquations(new ExportedData(), new BentleyAlignmentProxy(Centerline));

            // A referent for the start, as the equation lies further on, then the equation.
            Assert.Equal("1000", referents[0].Feature.Attributes.Single(a => a.Key == "StationAhead").Value);
            Feature equation = referents[1].Feature;
            Assert.Equal("CL 1200 - 1260", equation.Attributes.Single(a => a.Key == "refSectionName").Value);
            Assert.Equal("CL 1200 | E1", equation.Attributes.Single(a => a.Key == "referentName").Value);
            // The expected text is built with ToString, so it uses the current culture's decimal
            // separator, as the attribute does.
            Assert.Equal(0.4.ToString(), equation.Attributes.Single(a => a.Key == "__ALIGNMENTMAPPING_ATPOS__").Value);
        }

        [Fact]
        public void AVerticalArcKeepsItsStationPastANonzeroStartStation()
        {
            // A 2021 server takes the profile as intersection points; CL's stationing starts at 1000.
            ModelServer.ServerDesk.SetVersions(new Version(21, 0, 0, 0), new Version(21, 0, 0, 0));
            // The crest meets its tangents at (50, 12.5), with grades of +5 % and −5 % and radius
            // 200.
            var crest = ProfileCircularArcConstructor.CreateCircularArcByTangents(new DPoint3d(50, 12.5), new DVector3d(1, 0.05, 0), new DVector3d(1, -0.05, 0), 200);
            // The profile runs a line from (0, 10) to the arc, then the arc, then a line to (100,
            // 10).
            Centerline.CreateProfileByProfileElement(new ProfileComplex(new ProfileElement[] { new ProfileLine(new DPoint3d(0, 10), crest.StartPoint.Coordinates), crest, new ProfileLine(crest.EndPoint.Coordinates, new DPoint3d(100, 10)) }), true, false);
            Container.Resolve<Conversion>().SetValues(0.001, 1, 1);

            var sent = (NDAPI_DesignCurve)Container.Resolve<OpenRoadsAlignment>().ConvertAlignmentToFeatures(new OpenRoadsQuadri.Quadri.QuadriConnectorSettings(),
                new BentleyAlignmentProxy(Centerline), new Dictionary<string, string>(), new AlignmentExportEntityInformation()).Single().Feature.Geometry;

            // Sent as intersection points, the profile is the start, the crest's intersection
            // point and the end, at distances 0, 50 and 100. Each is offset by the start station
            // of 1000: 1000, 1050, 1100.
            Assert.Equal(new[] { 1000.0, 1050.0, 1100.0 }, sent.VerticalSegments.Select(p => Math.Round(p.Station, 9)));
            // Only the intersection point that stands for the arc carries a radius. The two ends
            // carry 0.
            Assert.Equal(new[] { 0.0, 200.0, 0.0 }, sent.VerticalSegments.Select(p => p.Radius));
        }

        [Fact]
        public void AnOlderServerTakesTheProfileOfALinearGeometryAsIntersectionPoints()
        {
            // A 2020 server takes no extended design curve.
            ModelServer.ServerDesk.SetVersions(new Version(20, 0, 0, 0), new Version(20, 0, 0, 0));
            Container.Resolve<Conversion>().SetValues(0.001, 1, 1);

            var sent = (NDAPI_DesignCurve)Container.Resolve<OpenRoadsAlignment>().ConvertLinearGeometryToFeatures(new OpenRoadsQuadri.Quadri.QuadriConnectorSettings(),
                new BentleyAlignmentProxy(Centerline), new Dictionary<string, string>(), new AlignmentExportEntityInformation()).Single().Feature.Geometry;

            // The profile arrives as two intersection points, at heights 10 and 12.
            Assert.Equal(new[] { 10.0, 12.0 }, sent.VerticalSegments.Select(p => Math.Round(p.Height, 9)));
        }

        /// <summary>
        /// Units match only when the system and the foot both agree. A design in US_Survey matches
        /// the server's English system only with the US survey foot, and a design in English units
        /// matches only with the international foot.
        /// </summary>
        [Theory]
        [InlineData(UnitSystem.Metric, Cyvovo.Novapoint.Service.UnitSystem.Metric, FootType.International, true)]
        [InlineData(UnitSystem.English, Cyvovo.Novapoint.Service.UnitSystem.English, FootType.International, true)]
        [InlineData(UnitSystem.English, Cyvovo.Novapoint.Service.UnitSystem.English, FootType.USSurvey, false)]
        [InlineData(UnitSystem.US_Survey, Cyvovo.Novapoint.Service.UnitSystem.English, FootType.USSurvey, true)]
        [InlineData(UnitSystem.Metric, Cyvovo.Novapoint.Service.UnitSystem.English, FootType.International, false)]
        public void UnitsMatchOnlyTheSameSystemAndFoot(UnitSystem design, Cyvovo.Novapoint.Service.UnitSystem server, FootType foot, bool same)
        {
            // IsSameUnit is private, so it is reached by reflection on an instance from the
            // container. The boxed bool it returns is then compared with the expected value.
            object result = typeof(QuadriConnector).GetMethod("IsSameUnit", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Container.Resolve<QuadriConnector>(), new object[] { design, new UnitSystemQuadri { UnitSystem = server, FootType = foot } });

            Assert.Equal(same, result);
        }

        [Fact]
        public void AnAttachmentIsWrittenOnlyInsideItsFolder()
        {
            MethodInfo isInside = typeof(QuadriConnector).GetMethod("IsInsideFolder", BindingFlags.Static | BindingFlags.NonPublic);
            // The folder name is only a test path under the temp folder.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "road_Quadri_Attachments");

            Assert.True((bool)isInside.Invoke(null, new object[] { folder, System.IO.Path.Combine(folder, "plan.pdf") }));
            // Path.Combine keeps the "..", so the method itself must resolve it and reject a path
            // that climbs out of the folder.
            Assert.False((bool)isInside.Invoke(null, new object[] { folder, System.IO.Path.Combine(folder, "..", "plan.pdf") }));
            // A sibling folder whose name merely starts with the folder's name must not count as
            // inside it, as a plain string-prefix test would have it.
            Assert.False((bool)isInside.Invoke(null, new object[] { folder, System.IO.Path.Combine(folder + "2", "plan.pdf") }));
        }
    }
}
