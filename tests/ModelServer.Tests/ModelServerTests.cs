using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Cyvovo.Novapoint.NDAPI;
using Cyvovo.Novapoint.Service;
using Cyvovo.Novapoint.Service.Geometry;
using ModelServer;
using Novapoint.Service.TaskConnector;
using Xunit;
using Exception = Novapoint.Service.TaskConnector.Exception;
using Task = Novapoint.Service.TaskConnector.Task;

namespace ModelServer.Tests
{
    [CollectionDefinition("ModelServer", DisableParallelization = true)]
    public class ModelServerCollection
    {
    }

    [Collection("ModelServer")]
    public class ModelServerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "modelserver-" + Guid.NewGuid().ToString("N"));

        public ModelServerTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "Template"));
            File.WriteAllText(Path.Combine(_dir, "Template", "Default Test.json"), "{}");
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", _dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);
            Directory.Delete(_dir, true);
        }

        private Task NewDesignTask(string name, TaskFolder folder = null)
        {
            Assert.Equal(0, TaskConnectionManager.RegisterGeneralDesignTaskTemplate("", "Test", Path.Combine(_dir, "Template")));
            return TaskConnectionManager.CreateGeneralDesignTask(name, "Default Test", folder);
        }

        private static Feature PointFeature(double x, string name) =>
            new Feature { Geometry = new NDAPI_Point(x, 2, 3), Attributes = { new KeyValuePair<string, string>("OBJ_NAME", name) } };

        [Fact]
        public void EveryCallThrowsNotRunningWithoutTheServerFolder()
        {
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);

            var e = Assert.Throws<Exception>(() => TaskConnectionManager.GetTaskByGUID(Guid.NewGuid()));
            Assert.Equal(ErrorCode.QuadriNotRunning, e.Code);
            Assert.Equal(ErrorCode.AGENT_NOT_RUNNING, Assert.Throws<Exception>(() => new Session().EndSession()).Code);
        }

        [Fact]
        public void TasksAreCreatedInFoldersListedFromTheRootAndFoundByGuid()
        {
            TaskFolder road = TaskConnectionManager.CreateTaskFolder("Road", null);
            Task root = TaskConnectionManager.GetTasks(DCM_NDAPI.TaskCategories.PlanningAndDesigning, false);
            Task folderTask = root.ChildTasks.Single(t => t.Name == "Road");
            // An existing folder is reused as the parts do it, through the non-public constructor.
            var reused = (TaskFolder)typeof(TaskFolder).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single()
                .Invoke(new object[] { (int)folderTask.ID, folderTask.Name });
            Task design = NewDesignTask("Design", reused);

            Task listed = TaskConnectionManager.GetGeneralDesignTasks("Test", false).ChildTasks.Single().ChildTasks.Single();
            Assert.Equal(design.GUID, listed.GUID);
            Assert.Equal(Task.TypeOfTask.Composite, listed.TaskType);
            Assert.Equal("Design", TaskConnectionManager.GetTaskByGUID(design.GUID).Name);
            Assert.Null(TaskConnectionManager.GetTaskByGUID(Guid.NewGuid()));
            Assert.Empty(TaskConnectionManager.GetGeneralDesignTasks("Other", false).ChildTasks);
            Assert.Equal(ErrorCode.NoTemplate, Assert.Throws<Exception>(() => TaskConnectionManager.CreateGeneralDesignTask("X", "Missing", null)).Code);
            Assert.NotNull(road);
        }

        [Fact]
        public void AlignmentTaskIsListedUnderItsDesignTaskAndGivesItsAlignment()
        {
            Task design = NewDesignTask("Design");
            var alignment = new Alignment { Name = "A1", AlignmentType = AlignmentType.EDGE };
            alignment.HorizontalAlignmentElementList.Add(new HorizontalAlignmentElement { StartX = 0, StartY = 0, EndX = 100, EndY = 0, FromStation = 0, ToStation = 100 });

            Task created = TaskConnectionManager.CreateNonReferencedAlignmentTask(design, alignment, new List<KeyValuePair<string, string>>(), design.GUID);
            created.SetProperty("Name", "Renamed");

            Task alignmentTask = TaskConnectionManager.GetTasks(DCM_NDAPI.TaskCategories.TC_ALIGNMENT, false).ChildTasks.Single().ChildTasks.Single();
            Assert.Equal("Renamed", alignmentTask.Name);
            Assert.Equal("AlignmentDesign", alignmentTask.ToolType);
            Assert.Equal(created.GUID, alignmentTask.GetAlignment().TaskGUID);
            TaskConnectionManager.GetAlignmentCompleteInfo(created.GUID, out string name, out _, out _, out var horizontal, out _, out _, out AlignmentType type);
            Assert.Equal(("A1", 1, AlignmentType.EDGE), (name, horizontal.Count, type));
            Assert.Null(design.GetAlignment());
        }

        [Fact]
        public void FeaturesGetServerIdsAndComeBackInALaterClientRun()
        {
            Task design = NewDesignTask("Design");
            var session = new Session();
            session.StartSession(design);
            var line = new NDAPI_Polyline();
            line.AppendVertex(1, 2, 3);
            line.AppendVertex(4, 5, 6, bulge: 0.5);
            var feature = new Feature { Geometry = line, Attributes = { new KeyValuePair<string, string>("OBJ_NAME", "Kerb") } };
            design.CreateFeature(session, feature);
            session.EndSession();

            // A later run only has the task's id.
            Feature stored = TaskConnectionManager.GetTaskByGUID(design.GUID).GetResultFeatures().Single();
            Assert.NotEqual(0, feature.Id);
            Assert.Equal(feature.Id, stored.Id);
            var storedLine = Assert.IsType<NDAPI_Polyline>(stored.Geometry);
            Assert.Equal(new[] { 1.0, 4.0 }, storedLine.Vertices.Select(v => v.X));
            Assert.Equal(0.5, storedLine.Vertices[1].Bulge);
            Assert.Equal("Kerb", stored.Attributes.Single(a => a.Key == "OBJ_NAME").Value);
        }

        [Fact]
        public void ASelectingTaskGetsTheResultsAsConvertedInputAndCalculationBasis()
        {
            Task source = NewDesignTask("Source");
            source.CreateMultiFeatures(new List<Feature> { PointFeature(1, "a"), PointFeature(2, "b") });
            Task receiver = NewDesignTask("Receiver");
            ServerDesk.SelectInputTasks(receiver.GUID, source.GUID);

            FeatureSet basis = receiver.CalculationBasisQuery.ConvertedResultFeatures;
            List<Feature> input = receiver.GetClippedFeaturesFromInputQuery(Task.ClippingMode.NoClipping);

            Assert.Equal(source.GUID, receiver.CalculationBasisQuery.SelectedTasks.Single().GUID);
            Assert.Equal(source.GetResultFeatures().Select(f => f.Id), basis.Select(f => f.Id));
            Assert.Equal(basis.Select(f => f.Id), input.Select(f => f.Id));
            var multi = Assert.IsType<NDAPI_MultiGeometry>(basis[1].Geometry);
            Assert.Equal(2, Assert.IsType<NDAPI_Point>(multi[0]).X);
            var owner = new TaskType(TaskType.TaskType_Type.ED_TASK);
            DCM_NDAPI.Instance.GetTaskWithObjectIdAsResult(basis[0].Id, ref owner);
            Assert.Equal(source.GUID, owner.GUID);
        }

        [Fact]
        public void DeleteModesClearDataOrRemoveTasksUnlessSelectedOrNotReserved()
        {
            Task source = NewDesignTask("Source");
            source.CreateMultiFeatures(new List<Feature> { PointFeature(1, "a") });
            Task receiver = NewDesignTask("Receiver");
            ServerDesk.SelectInputTasks(receiver.GUID, source.GUID);

            source.Delete(Task.DeleteMode.DeleteAllObjects);
            Assert.Empty(source.GetResultFeatures());
            Assert.Equal(-21, (int)Assert.Throws<Exception>(() => source.Delete(Task.DeleteMode.DeleteDataAndFile)).Code);
            receiver.Delete(Task.DeleteMode.DeleteAllTask);
            source.Delete(Task.DeleteMode.DeleteAllTask);
            Assert.Null(TaskConnectionManager.GetTaskByGUID(source.GUID));

            Task locked = NewDesignTask("Locked");
            ServerDesk.SetReservation(locked.GUID, TaskType.ReservationStatus.ReservedByOther);
            Assert.Equal(ErrorCode.TaskIsReadOnly, Assert.Throws<Exception>(() => locked.Delete(Task.DeleteMode.Features)).Code);
        }

        [Fact]
        public void TriangulationCoversASquareWithAHole()
        {
            var outer = new NDAPI_LineString { Points = { new NDAPI_Point(0, 0, 5), new NDAPI_Point(10, 0, 5), new NDAPI_Point(10, 10, 5), new NDAPI_Point(0, 10, 5), new NDAPI_Point(0, 0, 5) } };
            var hole = new NDAPI_LineString { Points = { new NDAPI_Point(4, 4, 5), new NDAPI_Point(6, 4, 5), new NDAPI_Point(6, 6, 5), new NDAPI_Point(4, 6, 5) } };
            var surface = new NDAPI_BoundedSurface { OuterRing = outer };
            surface.AddInnerRing(hole);

            TriangleSet set = GeometryHelper.Triangulate(surface);

            Assert.Equal(8, set.Vertices.Count);
            Assert.Equal(8 * 3, set.Indexes.Count);
            double area = 0;
            for (int i = 0; i < set.Indexes.Count; i += 3)
            {
                NDAPI_Point a = set.Vertices[(int)set.Indexes[i]], b = set.Vertices[(int)set.Indexes[i + 1]], c = set.Vertices[(int)set.Indexes[i + 2]];
                double twice = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
                Assert.True(twice > 0);
                area += twice / 2;
            }
            Assert.Equal(96, area, 6);
        }
    }
}
