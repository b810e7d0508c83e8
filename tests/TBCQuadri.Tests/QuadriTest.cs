using System;
using System.IO;
using System.Linq;
using Autofac;
using Microsoft.Extensions.Logging;
using Novapoint.Service.TaskConnector;
using TBCQuadri;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Sdk.UI;
using Trimble.Vce.Core.Components;
using Xunit;

namespace TBCQuadri.Tests
{
    [CollectionDefinition("ModelServer")]
    public class ModelServerCollection
    {
    }

    /// <summary>
    /// Each test gets an empty model server in a fresh folder, and a fresh project in the host
    /// stand-in. The part's container is built once, as the host's first command builds it, with
    /// the one client support the host gives every command.
    /// </summary>
    [Collection("ModelServer")]
    public abstract class QuadriTest : IDisposable
    {
        protected static readonly ClientSupport Client = new ClientSupport();
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "tbcquadri-" + Guid.NewGuid());

        protected QuadriTest()
        {
            Directory.CreateDirectory(_dir);
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", _dir);
            // The part registers its template once per process; each fresh server needs it again.
            TaskConnectionManager.RegisterGeneralDesignTaskTemplate("", "TrimbleBusinessCenter", QuadriInterface.GetTaskTemplatesFolder());
            Project = new Project("Site.vce", "Site");
            Layer = TbcInterface.CreateLayer(Project, "Design");
            Client.AssumedProject = Project;
            Client.Selection.Clear();
            Client.Messages.Clear();
            Client.Answer = MessageBoxServiceResult.OkOrYes;
            Client.EditInputWindow = null;
            Connector.SelectedTask = null;
            Connector.PulledTasks = null;
            QuadriDependencies.EnsureInitialized(new() { [typeof(IClientSupport)] = Client });
        }

        protected Project Project { get; }
        protected Layer Layer { get; }
        protected static T Resolve<T>() => QuadriDependencies.Container.Resolve<T>();
        protected static ILogger Logger => QuadriDependencies.Container.ResolveKeyed<ILogger>("Quadri");

        protected static IQuadriTask CreateTask(string name, string path = "/")
        {
            var quadri = Resolve<IQuadriInterface>();
            return quadri.CreateGeneralDesignTask(name, path, quadri.GetTaskFolders(false));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);
            Directory.Delete(_dir, true);
        }
    }
}
