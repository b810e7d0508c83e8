using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Cyvovo.Novapoint.Service.Geometry;
using ModelServer;
using Novapoint.Service.TaskConnector;
using Xunit;
using Task = Novapoint.Service.TaskConnector.Task;

namespace NovapointConnector.Tests
{
    /// <summary>
    /// Features as 001 and 004 send them, with a name and no type, chosen in the window's task list.
    /// </summary>
    [Collection("Servers")]
    public class ServerFeatureTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "npc-" + Guid.NewGuid().ToString("N"));

        public ServerFeatureTests()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", dir);
            Environment.SetEnvironmentVariable("XSDATADIR", AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);
            Environment.SetEnvironmentVariable("XSDATADIR", null);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FeaturesSentWithoutATypeAreListedUnderTheirGeometryKind()
        {
            Assert.Equal("", OperationsFiles.ImportTemplate());
            Task design = TaskConnectionManager.CreateGeneralDesignTask("Bridge", "Default structural design", null);
            Task survey = TaskConnectionManager.CreateGeneralDesignTask("Survey", "Default structural design", null);
            var piles = new NDAPI_MultiPoint { Geometries = { new NDAPI_Point(3, 2, 5), new NDAPI_Point(4, 2, 5) } };
            survey.CreateMultiFeatures(new List<Feature> { F("Well", new NDAPI_Point(3, 2, 5)), F("Piles", piles) });
            ServerDesk.SelectInputTasks(design.GUID, survey.GUID);

            var vm = (MainWindowViewModel)FormatterServices.GetUninitializedObject(typeof(MainWindowViewModel));
            vm.QTCImport = new QTCImporter { CurrentSelectedTask = TaskConnectionManager.GetTaskByGUID(design.GUID) };
            Assert.Equal(new[] { "MultiPoint/MULTIPOINT/Piles", "Point/POINT/Well" }, vm.SetTreeViewModelItems(vm.QTCImport.CurrentSelectedTask)
                .SelectMany(t => t.Children.SelectMany(g => g.Children.Select(f => $"{t.NodeName}/{g.NodeName}/{f.NodeName}"))));
        }

        private static Feature F(string name, Geometry geometry) =>
            new Feature { Geometry = geometry, Attributes = { new KeyValuePair<string, string>("OBJ_NAME", name) } };
    }
}
