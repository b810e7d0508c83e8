/*
 * Drives each job of the connector window through the objects its handlers use: listing design
 * tasks, building the feature tree from a task's inputs, importing and modifying features as model
 * shapes and points, selecting features, drawing chainage, choosing, saving and loading export
 * attributes, exporting model objects to a task, and naming shapes. Each test points the model
 * server, the structural model and the data directory at folders through environment variables and
 * builds its tasks with the shared helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using ModelServer;
using Novapoint.Service.TaskConnector;
using NovapointConnector.Class_Feature;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Xunit;
using ModelObjectSelector = Tekla.Structures.Model.UI.ModelObjectSelector;
using Point = Tekla.Structures.Geometry3d.Point;
using PolyLine = Tekla.Structures.Geometry3d.PolyLine;
using Task = Novapoint.Service.TaskConnector.Task;

namespace NovapointConnector.Tests
{
    /// <summary>
    /// Test classes in this collection run one after another, which matters because each test
    /// rewrites process-wide environment variables and some tests share static state such as the
    /// drawn texts.
    /// </summary>
    [CollectionDefinition("Servers")]
    public class ServersCollection
    {
    }

    /// <summary>
    /// One test per job of the window, through the classes its handlers call. Each test has its own
    /// model-server folder and model folder; the attribute catalogue and the task template are the
    /// ones the program ships in its output.
    /// </summary>
    [Collection("Servers")]
    public class JobTests : IDisposable
    {
        private static readonly IProgress<string> Progress = new Progress<string>();
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "npc-" + Guid.NewGuid().ToString("N"));

        // 1 m east, 2 m north, 0.5 m up, turned a quarter: server (3, 2, 5) m is model (0, 2000, 4500) mm.
        private readonly BasePoint bp = new BasePoint("Site") { EastWest = 1000, NorthSouth = 2000, Elevation = 500, AngleToNorth = Math.PI / 2 };

        public JobTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "server"));
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", Path.Combine(dir, "server"));
            Environment.SetEnvironmentVariable("STRUCTURAL_MODEL_DIR", Path.Combine(dir, "model"));
            // XSDATADIR is the test output folder with exactly one trailing separator, because the
            // catalogue and the task template are taken from there.
            Environment.SetEnvironmentVariable("XSDATADIR", AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
        }

        public void Dispose()
        {
            foreach (string name in new[] { "MODEL_SERVER_DIR", "STRUCTURAL_MODEL_DIR", "XSDATADIR" })
                Environment.SetEnvironmentVariable(name, null);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void UpdateListsTheTasksMadeFromTheRegisteredTemplate()
        {
            Task design = DesignTask();
            MainWindowViewModel vm = ViewModel();
            vm.SetModelDesignTasks();
            Assert.Contains(vm.TasksWithTag.ChildTasks, t => t.GUID == design.GUID);
        }

        [Fact]
        public void ChoosingATaskFillsTheFeatureTree()
        {
            MainWindowViewModel vm = Tree();
            // Each entry is type, geometry kind and feature name; the four road features and the
            // centre line come out ordered by type, not in the order in which they were created.
            Assert.Equal(new[] { "Centre line/ALIGNMENT/Centre line 1", "Kerb/LINE/Kerb 1", "Pier/BOUNDEDSOLID/Pier 1", "Survey/POINT/Survey 1", "Terrain/SURFACE/Terrain 1" },
                vm.ImportedFeatures.SelectMany(t => t.Children.SelectMany(g => g.Children.Select(f => $"{t.NodeName}/{g.NodeName}/{f.NodeName}"))));
        }

        [Fact]
        public void FeaturesSentWithoutATypeAreListedUnderTheirGeometryKind()
        {
            Assert.Equal("", OperationsFiles.ImportTemplate());
            Task design = TaskConnectionManager.CreateGeneralDesignTask("Bridge", "Default structural design", null);
            Task survey = TaskConnectionManager.CreateGeneralDesignTask("Survey", "Default structural design", null);
            var piles = new NDAPI_MultiPoint { Geometries = { P(3, 2, 5), P(4, 2, 5) } };
            // As 001 and 004 send them: a name and no type.
            survey.CreateMultiFeatures(new List<Feature> { new Feature { Geometry = P(3, 2, 5), Attributes = { Pair("OBJ_NAME", "Well") } }, new Feature { Geometry = piles, Attributes = { Pair("OBJ_NAME", "Piles") } } });
            ServerDesk.SelectInputTasks(design.GUID, survey.GUID);
            MainWindowViewModel vm = ViewModel();
            vm.QTCImport.CurrentSelectedTask = TaskConnectionManager.GetTaskByGUID(design.GUID);
            // Without an OBJ_TYPE_NAME, the features are grouped under their geometry's class
            // name, here MultiPoint and Point, and are named by OBJ_NAME.
            Assert.Equal(new[] { "MultiPoint/MULTIPOINT/Piles", "Point/POINT/Well" }, vm.SetTreeViewModelItems(vm.QTCImport.CurrentSelectedTask)
                .SelectMany(t => t.Children.SelectMany(g => g.Children.Select(f => $"{t.NodeName}/{g.NodeName}/{f.NodeName}"))));
        }

        [Fact]
        public void ImportPutsEachFeatureIntoTheModelAtTheBasePoint()
        {
            QTCImporter importer = Imported().QTCImport;
            Assert.Equal("", importer.internalErrorMessage);
            // The four features with line, surface or solid geometry each become a brep named by
            // geometry kind; the survey point does not.
            Assert.Equal(new[] { "ALIGNMENT", "BOUNDEDSOLID", "LINE", "SURFACE" }, Breps().Select(b => b.Name).OrderBy(n => n));
            // Each brep's catalogue shape must have a vertex at (0, 2000, 4500) mm, the model
            // position of the server point (3, 2, 5) m at which every road feature starts.
            Assert.All(Breps(), b => Assert.Contains(Shape(b).ShapeFacetedBrep.Vertices, v => Near(v, 0, 2000, 4500)));
            QuadriPoint point = importer.InstantiatedFeatures.OfType<QuadriPoint>().Single();
            // Modify returns true on both the control point and its part, so both exist in the
            // model.
            Assert.True(point.ControlPoint.Modify() && point.PointPart.PointPart.Modify());
            Assert.True(Near(point.ControlPoint.Point, 0, 2000, 4500));
        }

        [Fact]
        public void ModifyBuildsNewShapesThatReplaceTheImportedOnes()
        {
            QTCImporter importer = Imported().QTCImport;
            // The base point here has no offsets set, so shapes land at the server coordinates
            // times 1000, which is why the LINE brep later has a vertex at (3000, 2000, 5000).
            importer.ImportFeatures("0.5", ButtonType.MODIFY, new BasePoint("Origin"), Progress);
            // Modify replaces the imported breps, so the count stays at four instead of growing.
            Assert.Equal(4, Breps().Count);
            // Graphing the single line again with the current part attributes and breps must
            // succeed, with its error text as the failure message, and it must still leave four
            // breps.
            Assert.True(importer.InstantiatedLines.Single().GraphLineItem(importer.PartAttributes, importer.GetAllBrepsInModel(), out string error), error);
            Assert.Equal(4, Breps().Count);
            Assert.Contains(Shape(Breps().Single(b => b.Name == "LINE")).ShapeFacetedBrep.Vertices, v => Near(v, 3000, 2000, 5000));
        }

        [Fact]
        public void DeselectAllLeavesNothingToImportAndSelectAllEverything()
        {
            MainWindowViewModel vm = Tree();
            vm.ImportedFeatures[0].Children[0].Children[0].IsChecked = false;
            vm.SelectAll();
            // SetBackEndTreeViewItems copies the tree's ticks into the importer's selection, so it
            // must follow each change before AllSelectedFeatures or ImportCheck can see that
            // change.
            vm.SetBackEndTreeViewItems();
            Assert.Equal(5, vm.QTCImport.AllSelectedFeatures.Count);
            vm.DeselectAll();
            vm.SetBackEndTreeViewItems();
            Assert.Equal("No features selected", vm.QTCImport.ImportCheck());
            vm.SelectAll();
            vm.SetBackEndTreeViewItems();
            Assert.Equal(5, vm.QTCImport.AllSelectedFeatures.Count);
        }

        [Fact]
        public void DisplayChainageMarksTheAlignmentAtItsWholeMetres()
        {
            MainWindowViewModel vm = Tree();
            vm.SetBackEndTreeViewItems();
            // DrawnTexts is static and shared, so it is cleared under its lock before anything is
            // drawn.
            lock (GraphicsDrawer.DrawnTexts) GraphicsDrawer.DrawnTexts.Clear();
            vm.QTCImport.InstantiateAlignmentFeatures(vm.QTCImport.SelectedAlignments, 0.5, bp, out string error);
            // For example, station 10 lies at model Y 2000 + 10 × 1000 = 12000 mm, and its label
            // sits at Z 4500 + 1000 = 5500 mm; the two ends carry three decimals and are raised
            // 1500 mm.
            vm.QTCImport.DrawChainageNumberByTreeView();
            // Station s lies at (0, 2000 + 1000 s, 4500); labels stand 1 m above their mark, 1.5 m at the ends.
            Assert.Equal(new[] { "0.000 (0, 2000, 6000)", "0 (0, 2000, 5500)", "10 (0, 12000, 5500)", "20 (0, 22000, 5500)", "25.000 (0, 27000, 6000)" },
                GraphicsDrawer.DrawnTexts.Select(t => $"{t.Value} ({Math.Round(t.Key.X)}, {Math.Round(t.Key.Y)}, {Math.Round(t.Key.Z)})"));
        }

        [Fact]
        public void SelectAndDeselectAllAttributesOfTheCatalogue()
        {
            MainWindowViewModel vm = ViewModel();
            // SetAttributeTree reads the catalogue and starts with six attributes ticked, four for
            // parts and two for bolts; the catalogue holds eighteen in all.
            Assert.True(vm.SetAttributeTree(out string error));
            Assert.Equal(new[] { "PART NAME", "PART MATERIAL", "PART VOLUME", "PART WEIGHT", "BOLT NAME", "BOLT CONTENTTYPE" }, Selected(vm));
            vm.SelectAllAttributes(true);
            Assert.Equal(18, Selected(vm).Count);
            vm.SelectAllAttributes(false);
            Assert.Empty(Selected(vm));
        }

        [Fact]
        public void SavedAttributeConfigurationLoadsBack()
        {
            MainWindowViewModel vm = ViewModel();
            vm.SetAttributeTree(out string error);
            vm.QTCImport.CurrentSelectedTask = DesignTask();
            // Ticking the second child of the REBAR system group adds REBAR GRADE, so the saved
            // set differs from the default one.
            vm.QTCExport.TreeView_Attributes.SystemAttributeParent.Children.Single(c => c.NodeName == "REBAR").Children[1].IsChecked = true;
            List<string> saved = Selected(vm);
            vm.SaveAttributesToFile(out error);
            vm.SelectAllAttributes(false);
            // Saving, unticking everything and loading again must give back the same list in the
            // same order, with no error.
            vm.LoadContentAttributesFromFile(out error);
            Assert.Equal("", error);
            Assert.Contains("REBAR GRADE", saved);
            Assert.Equal(saved, Selected(vm));
        }

        [Fact]
        public void ExportSendsABeamABoltGroupAndARebarToTheTask()
        {
            Task task = DesignTask();
            MainWindowViewModel vm = ViewModel();
            vm.SetAttributeTree(out string error);
            var beam = new Beam { Name = "Girder", StartPoint = new Point(0, 0, 0), EndPoint = new Point(6000, 0, 0), Profile = { ProfileString = "200*100" }, Material = { MaterialString = "C45" }, ReportProperties = { ["WEIGHT"] = 300.0 } };
            var bolts = new BoltGroup { ReportProperties = { ["NAME"] = "M20" }, Faces = { new[] { new Point(0, 0, 0), new Point(20, 0, 0), new Point(0, 20, 0) } } };
            var rebar = new SingleRebar { Geometries = { new RebarGeometry { Shape = new PolyLine(new[] { new Point(0, 0, 0), new Point(1000, 0, 0) }), Diameter = 16 } } };
            var straightOn = new SingleRebar { Geometries = { new RebarGeometry { Shape = new PolyLine(new[] { new Point(0, 0, 0), new Point(500, 0, 0), new Point(1000, 0, 0) }), BendingRadiuses = new ArrayList { 40.0 }, Diameter = 16 } } };
            new ModelObjectSelector().Select(new ArrayList { new BasePoint() });
            // A selection holding only a base point is accepted, but exporting it returns false.
            Assert.True(vm.GetTeklaObjectSelection(out error));
            Assert.False(vm.QTCExport.PerformExport(task, bp, Progress));
            new ModelObjectSelector().Select(new ArrayList { beam, bolts, rebar, straightOn });
            Assert.True(vm.GetTeklaObjectSelection(out error));
            Assert.True(vm.QTCExport.PerformExport(task, bp, Progress));
            Assert.Equal("", vm.QTCExport.ErrorMessage);

            // Model mm become server m from the base point: (0, -50, -100) is (0.95, 2, 0.4), (1000, 0, 0) is (1, 1, 0.5).
            List<Feature> features = task.GetResultFeatures();
            Feature girder = features.Single(f => f.Attributes.Contains(Pair("NAME", "Girder")));
            // The beam's first three attributes are WEIGHT, NAME and MATERIAL in that order, and
            // the double 300.0 is sent as the text 300.
            Assert.Equal(new[] { Pair("WEIGHT", "300"), Pair("NAME", "Girder"), Pair("MATERIAL", "C45") }, girder.Attributes.Take(3));
            Assert.Equal(6, ((NDAPI_BoundedSolid)girder.Geometry).Boundaries.Count);
            // Traced from the two mapped points, server x is 1 + model y / 1000, server y is 2 −
            // model x / 1000, and server z is 0.5 + model z / 1000.
            Assert.Contains(Corners(girder), p => Near(p, 0.95, 2, 0.4));
            Feature bolt = features.Single(f => f.Attributes.Contains(Pair("NAME", "M20")));
            // The bolt group's name is also sent as VIPSSURFACENAME, and its face corner at the
            // model origin maps to (1, 2, 0.5).
            Assert.Contains(Pair("VIPSSURFACENAME", "M20"), bolt.Attributes);
            Assert.Contains(Corners(bolt), p => Near(p, 1, 2, 0.5));
            var bars = features.Select(f => f.Geometry).OfType<NDAPI_ExtrusionSolid>().ToList();
            // The bar's section is a circle with a radius of 0.008 m, half the 16 mm diameter,
            // compared to nine decimals.
            Assert.Equal(0.008, ((NDAPI_Circle)((NDAPI_BoundedSurface)bars[0].Shells[0]).OuterRing).Radius, 9);
            // The first bar runs from model (0, 0, 0) to (1000, 0, 0), so its curve keeps only
            // those two points, in server metres.
            Assert.Equal(new[] { "1 2 0.5", "1 1 0.5" }, ((NDAPI_LineString)bars[0].ExtrusionCurve).Points.Select(p => $"{p.X} {p.Y} {p.Z}"));
            // The second bar runs straight on through its middle point, so it gets no bend there.
            Assert.Equal(new[] { "1 2 0.5", "1 1.5 0.5", "1 1.5 0.5", "1 1 0.5" }, ((NDAPI_LineString)bars[1].ExtrusionCurve).Points.Select(p => $"{p.X} {p.Y} {p.Z}"));
        }

        [Fact]
        public void GetUdasFromSelectedAddsTheSelectionsUserAttributesThatExportSendsAsTheyAreNow()
        {
            MainWindowViewModel vm = ViewModel();
            var beam = new Beam { StartPoint = new Point(0, 0, 0), EndPoint = new Point(6000, 0, 0), Profile = { ProfileString = "200*100" } };
            beam.SetUserProperty("comment", "north");
            beam.SetUserProperty("fire_rating", 60);
            beam.SetUserProperty("camber", 12.5);
            new ModelObjectSelector().Select(new ArrayList { beam });
            Assert.True(vm.GetTeklaObjectSelection(out string error));
            vm.PerformLoadFromSelectedObjects();
            // Loading from the selection adds each user property with a data type taken from its
            // value, listed by name: CHARACTER for text, INTEGER for the whole number and FLOAT
            // for the double.
            Assert.Equal(new[] { "camber FLOAT", "comment CHARACTER", "fire_rating INTEGER" },
                vm.QTCExport.TreeView_Attributes.GetAllSelectedBottomAttributes().Select(a => a.Name + " " + a.DataType));
            // The values change after loading, and the export must send the new values, 90 and
            // 7.25, not those seen when the attributes were loaded.
            beam.SetUserProperty("fire_rating", 90);
            beam.SetUserProperty("camber", 7.25);
            Task task = DesignTask();
            Assert.True(vm.QTCExport.PerformExport(task, bp, Progress));
            List<KeyValuePair<string, string>> sent = task.GetResultFeatures().Single().Attributes;
            Assert.Contains(Pair("camber", "7.25"), sent);
            Assert.Contains(Pair("fire_rating", "90"), sent);
        }

        [Fact]
        public void TheStartUriNamesTheCompiledWindow()
        {
            // App.xaml is read from the working folder, and the compiled window is looked up in
            // the assembly's g.resources under its StartupUri, with a baml extension and in lower
            // case, the way WPF stores it.
            string startupUri = System.Xml.Linq.XDocument.Load("App.xaml").Root.Attribute("StartupUri").Value;
            using (var resources = new System.Resources.ResourceReader(typeof(MainWindowViewModel).Assembly.GetManifestResourceStream("NovapointConnector.g.resources")))
                Assert.Contains(Path.ChangeExtension(startupUri, "baml").ToLowerInvariant(), resources.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }

        [Fact]
        public void ShapeNamesAreMadeUniqueAgainstTheCatalogAndNameTheirFeature()
        {
            // A minimal brep with one vertex and one face is enough to put named shapes into the
            // catalogue.
            var brep = new Tekla.Structures.Geometry3d.FacetedBrep(new[] { new Tekla.Structures.Geometry3d.Vector() }, new[] { new[] { 0 } }, null);
            Assert.True(new ShapeItem { Name = "QTC_4_12", ShapeFacetedBrep = brep }.Insert());
            Assert.True(new ShapeItem { Name = "QTC_4_12(3)", ShapeFacetedBrep = brep }.Insert());
            // With QTC_4_12 and QTC_4_12(3) taken, the new name gets suffix (4), after the highest
            // suffix taken, not (1); a free name comes back unchanged.
            Assert.Equal("QTC_4_12(4)", ShapeNameHandler.CreateValidShapeName("QTC_4_12"));
            Assert.Equal("QTC_5_12", ShapeNameHandler.CreateValidShapeName("QTC_5_12"));
            // A valid name splits into task id 4, feature id 12 and duplicate 4; a name without
            // the QTC pattern gives false.
            Assert.True(ShapeNameHandler.DeconstructShapeName("QTC_4_12(4)", out string taskId, out string featureId, out string duplicate));
            Assert.Equal("4 12 4", $"{taskId} {featureId} {duplicate}");
            Assert.False(ShapeNameHandler.DeconstructShapeName("HEA300", out taskId, out featureId, out duplicate));
        }

        // The window's view model: its WPF spinner can't be loaded here, so it is made without its
        // constructor and given the importer and exporter that constructor makes.
        private static MainWindowViewModel ViewModel()
        {
            // GetUninitializedObject skips the constructor and every field initializer, so only
            // the importer and the exporter set here are in place.
            var vm = (MainWindowViewModel)FormatterServices.GetUninitializedObject(typeof(MainWindowViewModel));
            vm.QTCImport = new QTCImporter();
            vm.QTCExport = new QTCExporter();
            return vm;
        }

        // A task made from the program's template, taking as input a road task (a kerb line, terrain,
        // a pier, a survey point, all starting at (3, 2, 5) m) and the road's 25 m centre line.
        private static Task DesignTask()
        {
            Assert.Equal("", OperationsFiles.ImportTemplate());
            Task design = TaskConnectionManager.CreateGeneralDesignTask("Bridge", "Default structural design", null);
            Task road = TaskConnectionManager.CreateGeneralDesignTask("Road", "Default structural design", null);
            var kerb = new NDAPI_Polyline();
            kerb.AppendVertex(3, 2, 5);
            kerb.AppendVertex(13, 2, 5);
            // The terrain is two triangles covering a 10 m square at height 5, and the pier is
            // four triangles closing a tetrahedron with 1 m edges along the axes from (3, 2, 5).
            var terrain = new NDAPI_TinSurface { Vertexes = { P(3, 2, 5), P(13, 2, 5), P(13, 12, 5), P(3, 12, 5) }, Indexes = { 0, 1, 2, 0, 2, 3 } };
            var pier = new NDAPI_TinSurface { Vertexes = { P(3, 2, 5), P(4, 2, 5), P(3, 3, 5), P(3, 2, 6) }, Indexes = { 0, 2, 1, 0, 1, 3, 1, 2, 3, 0, 3, 2 } };
            road.CreateMultiFeatures(new List<Feature> { F("Kerb", kerb), F("Terrain", terrain), F("Pier", new NDAPI_BoundedSolid { Boundaries = { pier } }), F("Survey", P(3, 2, 5)) });
            // The centre line runs 25 m straight along server X from (3, 2) at a constant height
            // of 5 m, for stations 0 to 25.
            var centreLine = new Alignment
            {
                Name = "CL",
                HorizontalAlignmentElementList = { new HorizontalAlignmentElement { StartX = 3, StartY = 2, EndX = 28, EndY = 2, ToStation = 25 } },
                VerticalAlignmentPIElementList = { new VerticalAlignmentPIElement { Height = 5 }, new VerticalAlignmentPIElement { Station = 25, Height = 5 } },
            };
            // F with no geometry only supplies the Centre line type and name attributes for the
            // alignment task.
            Task alignmentTask = TaskConnectionManager.CreateNonReferencedAlignmentTask(road, centreLine, F("Centre line", null).Attributes, road.GUID);
            // The design task takes both the road task and its alignment task as inputs, which is
            // how its tree gets five features.
            ServerDesk.SelectInputTasks(design.GUID, road.GUID, alignmentTask.GUID);
            return TaskConnectionManager.GetTaskByGUID(design.GUID);
        }

        // The feature tree of DesignTask as the task combo box's handler builds it.
        private static MainWindowViewModel Tree()
        {
            MainWindowViewModel vm = ViewModel();
            vm.QTCImport.CurrentSelectedTask = DesignTask();
            vm.ImportedFeatures = vm.SetTreeViewModelItems(vm.QTCImport.CurrentSelectedTask);
            return vm;
        }

        // Every feature of the tree imported at the base point, as the Import handler does it.
        private MainWindowViewModel Imported()
        {
            MainWindowViewModel vm = Tree();
            vm.SetBackEndTreeViewItems();
            // ImportCheck gives an empty string when the selection can be imported, and No
            // features selected when nothing is ticked.
            Assert.Equal("", vm.QTCImport.ImportCheck());
            vm.QTCImport.ImportFeatures("0.5", ButtonType.IMPORT, bp, Progress);
            return vm;
        }

        private static List<Brep> Breps() => new QTCImporter().GetAllBrepsInModel();

        private static ShapeItem Shape(Brep brep)
        {
            // Walks the catalogue's shape items for the one named like the brep's profile, and
            // returns null when none matches.
            ShapeItemEnumerator shapes = new CatalogHandler().GetShapeItems();
            while (shapes.MoveNext())
                if (shapes.Current.Name == brep.Profile.ProfileString)
                    return shapes.Current;
            return null;
        }

        private static List<string> Selected(MainWindowViewModel vm) =>
            vm.QTCExport.TreeView_Attributes.GetAllSelectedBottomAttributes().Select(a => a.TargetType + " " + a.Name).ToList();

        private static IEnumerable<Point> Corners(Feature feature) =>
            ((NDAPI_BoundedSolid)feature.Geometry).Boundaries.Cast<NDAPI_BoundedSurface>().SelectMany(s => ((NDAPI_LineString)s.OuterRing).Points).Select(p => new Point(p.X, p.Y, p.Z));

        /// <summary>
        /// Sums the absolute differences on the three axes, so all three together must lie within
        /// 1e-6.
        /// </summary>
        private static bool Near(Point p, double x, double y, double z) => Math.Abs(p.X - x) + Math.Abs(p.Y - y) + Math.Abs(p.Z - z) < 1e-6;

        private static NDAPI_Point P(double x, double y, double z) => new NDAPI_Point(x, y, z);

        private static KeyValuePair<string, string> Pair(string key, string value) => new KeyValuePair<string, string>(key, value);

        /// <summary>
        /// Gives the feature the OBJ_TYPE_NAME that the tree groups by, and an OBJ_NAME made of the
        /// type plus 1, such as Kerb 1.
        /// </summary>
        private static Feature F(string type, Geometry geometry) =>
            new Feature { Geometry = geometry, Attributes = { Pair("OBJ_TYPE_NAME", type), Pair("OBJ_NAME", type + " 1") } };
    }
}
