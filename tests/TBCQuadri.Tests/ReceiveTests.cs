/*
 * Checks that features in an input task on the model server come into the host project as the
 * right objects: points, breaklines, arc linestrings, circles, surfaces, meshes, and alignments
 * with their station equations. Receive follows the pull path. It reads the design task's clipped
 * input features and turns each one whose owner task holds an alignment into an alignment with its
 * referents. It groups the other non-referent features by geometry type name and hands the groups
 * to MultiGeometryImporter. Feature and Tin build the server data, and the later tests check how a
 * second read finds an earlier object and how attribute order affects feature definitions.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using ModelServer;
using Novapoint.Service.TaskConnector;
using TBCQuadri.Proxies;
using TBCQuadri.Utilities;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Vce.Alignment;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces.SnapIn;
using Xunit;
using static TBCQuadri.Tests.SendTests;

namespace TBCQuadri.Tests
{
    public class ReceiveTests : QuadriTest
    {
        /// <summary>
        /// Receives the input of the task the way Connector.PullFromQuadri does once the task is
        /// chosen and nothing conflicts: features of an alignment task come in as alignments with
        /// their referents, the rest grouped by geometry type through the importer.
        /// </summary>
        private List<ISnapIn> Receive(IQuadriTask task)
        {
            // CurrentTask is static, so it is set before the importer is built and stays set after
            // this call returns.
            MultiGeometryImporter.CurrentTask = task;
            var features = task.GetClippedFeaturesFromInputQuery();
            var tbc = Resolve<ITbcInterface>();
            var importer = new MultiGeometryImporter(Logger, tbc, Resolve<ITbcSurfaceProvider>(), Resolve<QuadriSummaryFormHelper>(), Resolve<IRawDataContainerProxy>());
            // The raw data block is opened under the task's name before any import adds to it.
            importer.BeginRawDataBlock(Project, task.Name);
            var snaps = new List<ISnapIn>();
            var groups = new Dictionary<string, List<GeometryItem>>();
            foreach (var feature in features)
            {
                // GetTaskWithObjectIdAsResult fills owner by reference with the task that holds
                // the feature; an owner carrying an alignment marks an alignment feature.
                var owner = new TaskType(TaskType.TaskType_Type.ED_TASK);
                DCM_NDAPI.Instance.GetTaskWithObjectIdAsResult(feature.Id, ref owner);
                var alignment = TaskConnectionManager.GetTaskByGUID(owner.GUID).GetAlignment();
                if (alignment != null)
                {
                    // Referents are searched among all input features, not only those seen so far,
                    // by matching their referent GUIDs to this feature's source GUID. In the first
                    // test, the Eq referent and the alignment task both carry the value guid-cl.
                    var referents = features.Where(f => QuadriObjectUtilities.GetReferentFeatureGUIDs(f).Contains(QuadriObjectUtilities.GetSourceFeatureGuid(feature)))
                        .Select(f => new QuadriObjectUtilities.ReferentData(f)).ToList();
                    snaps.Add(tbc.ImportAlignment(Project, owner.GUID, alignment, 0, Color.Empty, "Alignment", referents, Logger));
                }
                else if (QuadriObjectUtilities.GetQuadriType(feature) != "Referent")
                {
                    var properties = QuadriFeatureProperties.GetProperties(feature);
                    // Only the first geometry of each multi-geometry is used. Its group key is the
                    // last dot-separated part of its ToString, for example NDAPI_Point when
                    // ToString gives the full type name.
                    var geometry = ((NDAPI_MultiGeometry)feature.Geometry).Geometries[0];
                    var type = geometry.ToString().Split('.').Last();
                    if (!groups.TryGetValue(type, out var items))
                        groups[type] = items = new List<GeometryItem>();
                    // Every item goes on the test's Design layer, whatever layer the feature had.
                    items.Add(new GeometryItem(feature, geometry, properties.Name, Layer.SerialNumber, properties.Classification, properties.FeatureCode, properties.Color));
                }
            }

            // The importer adds the objects it makes to snaps after the alignments already there;
            // the three empty lists are passed fresh for each receive.
            importer.ImportMultiGeo(Resolve<ImportCache>(), Project, groups, snaps, new List<Feature>(), new List<Geometry>(), new List<string>());
            return snaps;
        }

        private static Feature Feature(string name, Geometry geometry, params (string Key, string Value)[] attributes)
        {
            var feature = new Feature { Geometry = geometry };
            // OBJ_NAME becomes the name of the received object, and the tests look objects up by
            // that name.
            feature.Attributes.Add(new KeyValuePair<string, string>("OBJ_NAME", name));
            feature.Attributes.AddRange(attributes.Select(a => new KeyValuePair<string, string>(a.Key, a.Value)));
            return feature;
        }

        private static NDAPI_TinSurface Tin(params (double X, double Y, double Z)[] vertices)
        {
            var tin = new NDAPI_TinSurface();
            foreach (var v in vertices)
                tin.AddVertex(v.X, v.Y, v.Z);
            // Indexes 0,1,2 and 0,2,3 make two triangles, so at least four vertices must be given
            // in order around the quad.
            foreach (var i in new uint[] { 0, 1, 2, 0, 2, 3 })
                tin.AddIndex(i);
            return tin;
        }

        [Fact]
        public void Receive_BringsTheFeaturesOfTheTaskIntoTheProject()
        {
            // An alignment as the server holds it, made from a profile view sent to a scratch task.
            var scratch = CreateTask("Scratch");
            // Sending a profile view makes one child task holding the alignment, which is then
            // read back as the server's own Alignment.
            Send(scratch, Project, Project.Add(new ProfileView(Poly(new Point3D(0, 0), new Point3D(100, 0)), Poly(new Point3D(0, 10), new Point3D(100, 11))) { Name = "CL", Layer = Layer.SerialNumber }));
            var alignment = TaskConnectionManager.GetTaskByGUID(scratch.GUID).ChildTasks.Single().GetAlignment();

            var survey = TaskConnectionManager.GetTaskByGUID(CreateTask("Survey").GUID);
            var kerb = new NDAPI_Polyline();
            // The kerb runs from (10,0) to (0,10), with the bulge set on its first vertex; below
            // it must come in as a left-turning arc.
            kerb.AppendVertex(10, 0, 0, 2 * Trimble.Vce.Geometry.SegmentFittingHelper.RadiusToBulge(10, 0, 0, 10, 10, false));
            kerb.AppendVertex(0, 10, 0);
            var wall = new NDAPI_BoundedSolid();
            wall.AddBoundary(Tin((0, 0, 0), (1, 0, 0), (1, 1, 1), (0, 1, 0)));
            // A bounded face goes in as the triangles the server's helper makes of it: two here.
            wall.AddBoundary(new NDAPI_BoundedSurface { OuterRing = new NDAPI_LineString { Points = { new NDAPI_Point(0, 0, 0), new NDAPI_Point(0, 1, 0), new NDAPI_Point(0, 1, 1), new NDAPI_Point(0, 0, 1), new NDAPI_Point(0, 0, 0) } } });
            survey.CreateMultiFeatures(new List<Feature>
            {
                Feature("P1", new NDAPI_Point(1, 2, 3), ("Owner", "City")),
                Feature("Edge", new NDAPI_LineString { Points = { new NDAPI_Point(0, 0, 1), new NDAPI_Point(5, 0, 2), new NDAPI_Point(5, 5, 3) } }),
                Feature("Kerb", kerb),
                Feature("Well", new NDAPI_Circle(3, 4, 5, 0.5)),
                Feature("Ground", Tin((0, 0, 1), (10, 0, 2), (10, 10, 3), (0, 10, 4))),
                Feature("Wall", wall),
                // A direction change only: the equation counts through its "Increasing" value.
                Feature("Eq", new NDAPI_Point(50, 0), ("OBJ_TYPE_NAME", "Referent"), ("featureGUID", "guid-cl"), ("start extent", "0.5"),
                    ("StationBack", "50"), ("StationAhead", "50"), ("Increasing", "false")),
            });
            // The alignment task gets SOURCE_FEATURE_GUID guid-cl, the same value the Eq referent
            // names in featureGUID.
            TaskConnectionManager.CreateNonReferencedAlignmentTask(survey, alignment,
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("SOURCE_FEATURE_GUID", "guid-cl") }, survey.GUID);
            var design = CreateTask("Design");
            ServerDesk.SelectInputTasks(design.GUID, survey.GUID);

            var snaps = Receive(design);

            // ToDictionary throws on repeated names, so every feature above needs its own name.
            var byName = snaps.ToDictionary(snap => ((IName)snap).Name);
            var point = Assert.IsType<Trimble.Vce.Coordinates.Point>(byName["P1"]);
            Assert.Equal((1, 2, 3), (point.Position.X, point.Position.Y, point.Position.Z));
            Assert.Equal("City", point.Provide().Attributes.Single(a => a.Name == "Owner").GetValue());
            Assert.IsType<Trimble.Vce.Data.Construction.Breakline>(byName["Edge"]);
            var arc = Assert.IsType<Trimble.Vce.Geometry.PolySeg.Segment.Arc>(Assert.IsType<Trimble.Vce.Alignment.Linestring.Linestring>(byName["Kerb"]).ComputePolySeg().FirstSegment);
            Assert.Equal(Side.Left, arc.Side);
            Assert.Equal(0.5, Assert.IsType<Trimble.Vce.ForeignCad.Circle>(byName["Well"]).Radius);
            Assert.Equal(2, Assert.IsType<Trimble.Vce.Gem.Model3D>(byName["Ground"]).NumberOfTriangles);
            // The TIN boundary and the bounded face each give two triangles; the expected 4 * 4
            // index entries come to four per triangle.
            Assert.Equal(4 * 4, Assert.IsType<Trimble.Vce.Data.Construction.IFC.IFCMesh>(byName["Wall"]).GetIndices(default).Length);
            var profile = Assert.IsType<ProfileView>(byName["CL"]);
            // Single also fails if the referent were dropped or taken in twice.
            var equation = Assert.Single(profile.HorizontalAlignment.StationTable);
            Assert.Equal((50, 50), (equation.Back, equation.Ahead));
        }

        [Fact]
        public void Receive_SecondTimeFindsWhatTheFeatureBroughtInBefore()
        {
            var survey = TaskConnectionManager.GetTaskByGUID(CreateTask("Survey").GUID);
            survey.CreateMultiFeatures(new List<Feature> { Feature("P1", new NDAPI_Point(1, 2, 3)) });
            var design = CreateTask("Design");
            ServerDesk.SelectInputTasks(design.GUID, survey.GUID);
            var snap = Assert.Single(Receive(design));

            // What Connector.PullFromQuadri checks a feature against before it lists it again.
            var (existing, _) = Connector.GetExistingQuadriObjectGuids(Project);
            var again = Assert.Single(design.GetClippedFeaturesFromInputQuery());
            // The source GUID of the re-read feature keys the project map and points at the serial
            // number of the object made on the first receive.
            Assert.Equal(new[] { snap.SerialNumber }, existing[QuadriObjectUtilities.GetSourceFeatureGuid(again)]);
        }

        [Fact]
        public void Receive_PointsWithTheSameAttributesInAnotherOrderShareOneFeatureDefinition()
        {
            var survey = TaskConnectionManager.GetTaskByGUID(CreateTask("Survey").GUID);
            survey.CreateMultiFeatures(new List<Feature>
            {
                Feature("P1", new NDAPI_Point(1, 2, 3), ("Owner", "City"), ("Kind", "Well")),
                Feature("P2", new NDAPI_Point(4, 5, 6), ("Kind", "Hydrant"), ("Owner", "State")),
            });
            var design = CreateTask("Design");
            ServerDesk.SelectInputTasks(design.GUID, survey.GUID);

            // The same attribute names and types in another order are one kind of feature for the import cache.
            var points = Receive(design).Cast<Trimble.Vce.Coordinates.Point>().ToList();

            Assert.Equal(2, points.Count);
            var definition = points[0].Provide().Definition;
            Assert.NotNull(definition);
            // Same requires one shared definition instance, not two equal ones.
            Assert.Same(definition, points[1].Provide().Definition);
        }
    }
}
