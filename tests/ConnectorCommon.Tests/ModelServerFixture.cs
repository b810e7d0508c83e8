using System;
using System.IO;
using Cyvovo.Novapoint.NDAPI;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Xunit;
using Task = Novapoint.Service.TaskConnector.Task;

namespace ConnectorCommon.Tests
{
    [CollectionDefinition("ModelServer")]
    public class ModelServerCollection
    {
    }

    /// <summary>
    /// Each test gets an empty model server in a fresh folder, with one design task template.
    /// </summary>
    public abstract class ModelServerTest : IDisposable
    {
        private const string TemplateName = "Default";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "connectorcommon-" + Guid.NewGuid());

        protected ModelServerTest()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "Template"));
            File.WriteAllText(Path.Combine(_dir, "Template", TemplateName + ".json"), "{}");
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", _dir);
            TaskConnectionManager.RegisterGeneralDesignTaskTemplate("", "Tests", Path.Combine(_dir, "Template"));
        }

        protected static Task CreateDesignTask(string name, TaskFolder folder)
        {
            return TaskConnectionManager.CreateGeneralDesignTask(name, TemplateName, folder);
        }

        /// <summary>
        /// The folders and design tasks, wrapped as the root "/" the way the connectors wrap them.
        /// </summary>
        protected static IQuadriTask Root()
        {
            return new QuadriTask(TaskConnectionManager.GetTasks(
                DCM_NDAPI.TaskCategories.TC_FOLDER | DCM_NDAPI.TaskCategories.TC_GENERAL_DESIGN, false), "/");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);
            Directory.Delete(_dir, true);
        }
    }
}
