/*
 * Runs each connector job against the host's road design and the model server in the test
 * directory. Tasks are created, listed and refreshed through IQuadriCommunication, and ServerDesk
 * sets up server-side state: reservations, server versions and input links between tasks.
 * Non-public connector methods are invoked by name through Step, in the order the connector would
 * call them, because the public entry points show WPF dialogs. Send is the shared export path, so
 * tests can fill a task with the six features of road.dgn before clearing or receiving. Results
 * then come back from the server by task GUID through TaskConnectionManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.DgnPlatformNET;
using Bentley.MstnPlatformNET;
using Cyvovo.Novapoint.Service.Geometry;
using ModelServer;
using Novapoint.Service.TaskConnector;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.OpenRoads;
using OpenRoadsQuadri.Persistence;
using OpenRoadsQuadri.Quadri;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Quadri.ConnectorCommon.UI;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using Xunit;
using Alignment = Bentley.CifNET.GeometryModel.SDK.Alignment;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;
using Session = Novapoint.Service.TaskConnector.Session;
using TaskConnectorException = Novapoint.Service.TaskConnector.Exception;

namespace OpenRoadsQuadri.Tests
{
    /// <summary>
    /// One test per key-in job, through the connector the add-in resolves. A connector method that
    /// names WPF types (message boxes, the unit dialog) can't run under Mono: there the test takes
    /// the connector's own steps in its order and the plain forms stand in for the dialogs.
    /// </summary>
    [Collection("ModelServer")]
    public class JobTests : HostTest
    {
        /// <summary>
        /// Both properties resolve from the root container, where these registrations live per
        /// lifetime scope, so every read within one test returns the same instance.
        /// </summary>
        private IQuadriCommunication Quadri => Container.Resolve<IQuadriCommunication>();

        private QuadriConnector Connector => Container.Resolve<QuadriConnector>();

        /// <summary>
        /// The folder list is fetched again on each call. The result is null when a task with that
        /// name already exists in the folder.
        /// </summary>
        private IQuadriTask CreateTask(string name, string folder) => Quadri.CreateGeneralDesignTask(name, folder, Quadri.GetTaskFolders(false));

        /// <summary>
        /// Reflection finds a non-public instance method by name. Unwrapping
        /// TargetInvocationException lets tests assert on the method's own exception type, as the
        /// clear test does with TaskConnectorException.
        /// </summary>
        private static object Step(QuadriConnector connector, string name, params object[] args)
        {
            try
            {
                return typeof(QuadriConnector).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(connector, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// A new progress for each call. It gets a factory that resolves a fresh form for a given
        /// model, and a ProgressModel with a cancellation token source of its own.
        /// </summary>
        private IProgress Progress() => Container.Resolve<IProgress>(
            TypedParameter.From<Func<ProgressModel, IProgressForm>>(m => Container.Resolve<IProgressForm>(TypedParameter.From(m))),
            TypedParameter.From(new ProgressModel { TokenSource = new System.Threading.CancellationTokenSource() }));

        /// <summary>
        /// SendData after the unit and reservation checks, with every element picked; then the
        /// body of Export, whose catch shows a message box.
        /// </summary>
        private List<SummaryData> Send(IQuadriTask task)
        {
            QuadriConnector connector = Connector;
            // The task must be selected before the steps, since they work on the connector's
            // selected task.
            connector.SelectedTask = task;
            Step(connector, "SetupConversionsForCurrentProject");
            Step(connector, "CollectFeatureInfoToExportTable");
            Step(connector, "HandleRememberSelectionLoad");
            // Checks every graphic element by the same external id the pick handlers use, so all
            // of road.dgn is exported.
            foreach (var element in Model.GetGraphicElements())
                Step(connector, "HandleLeafExportItemChecked", Id(element), true);
            // Empties the task before anything new is written to it.
            Step(connector, "ClearTask");
            using (IProgress progress = Progress())
            {
                // Passes default settings and the connector's own selection handler, which holds
                // the picks made above.
                ExportedData data = Container.Resolve<IOpenRoadsCommunication>().GetExportData(true, new QuadriConnectorSettings(), progress, connector._selectionHandler);
                var session = new QuadriSession(new Session());
                // The session is started before DgnExport writes into it and is ended through the
                // connector's step afterwards.
                session.StartSession(task);
                Quadri.DgnExport(task, data, true, progress, session);
                Step(connector, "EndExportSession", session, task, false);
                return data.ToSummary();
            }
        }

        /// <summary>
        /// The external id ties one element to the pick tree, the saved selection and the selection
        /// queries.
        /// </summary>
        private static string Id(Bentley.DgnPlatformNET.Elements.Element element) => Utilities.OpenRoadsUtilities.GetExternalId(OpenRoads.Proxies.ElementProxy.ToProxy(element));

        /// <summary>
        /// Reads what the server holds for the task, looked up again by GUID rather than taken from
        /// the task object.
        /// </summary>
        private static FeatureSet Results(IQuadriTask task) => TaskConnectionManager.GetTaskByGUID(task.GUID).GetResultFeatures();

        /// <summary>
        /// Returns the first attribute with a matching key.
        /// </summary>
        private static string Attribute(Feature feature, string key) => feature.Attributes.FirstOrDefault(a => a.Key == key).Value;

        [Fact]
        public void CreateTaskMakesTheFoldersAndRefusesATaskThatExists()
        {
            IQuadriTask task = CreateTask("Design", "/Road/North");

            // Both folders are created, so the listing below nests three levels deep: Road, North,
            // then Design.
            Assert.Equal("/Road/North/Design", task.Path);
            IQuadriTask listed = Quadri.GetGeneralDesignTasks(false).ChildTasks.Single().ChildTasks.Single().ChildTasks.Single();
            Assert.Equal(task, listed);
            Assert.Equal(task.Path, listed.Path);
            // A second task with the same name in the same folder is refused with null, not an
            // exception.
            Assert.Null(CreateTask("Design", "/Road/North"));
        }

        [Fact]
        public void SelectTaskListsTheDesignTasksWithTheirReservation()
        {
            CreateTask("Mine", "/");
            IQuadriTask other = CreateTask("Other", "/");
            ServerDesk.SetReservation(other.GUID, ReservationStatus.ReservedByOther);
            ServerDesk.SetReservation(CreateTask("Released", "/").GUID, ReservationStatus.Released);

            List<IQuadriTask> tasks = Quadri.GetGeneralDesignTasks(false).ChildTasks;
            Assert.Equal(new[] { "Mine", "Other", "Released" }, tasks.Select(t => t.Name));
            // Mine is neither locked nor undefined, ReservedByOther counts as locked, and Released
            // counts as undefined.
            Assert.False(tasks[0].IsTaskReservationStatusLocked() || tasks[0].IsTaskReservationStatusUndefined());
            Assert.True(tasks[1].IsTaskReservationStatusLocked());
            Assert.True(tasks[2].IsTaskReservationStatusUndefined());
            // With true, only the task that is neither locked nor undefined is listed.
            Assert.Equal(new[] { "Mine" }, Quadri.GetGeneralDesignTasks(true).ChildTasks.Select(t => t.Name));
        }

        [Fact]
        public void SendPutsTheModelIntoTheTask()
        {
            IQuadriTask task = CreateTask("Road", "/");

            List<SummaryData> summary = Send(task);

            Assert.All(summary, s => Assert.Equal(EntityProcessedStatus.Succeeded, s.Status));
            Dictionary<string, Feature> sent = Results(task).ToDictionary(f => Attribute(f, "NAME"));
            // Six features, one for each object in road.dgn, keyed by their NAME attribute.
            Assert.Equal(new[] { "Arc", "CL", "Existing", "Line", "Line String", "Top" }, sent.Keys.OrderBy(k => k));
            var line = (NDAPI_LineString)sent["Line"].Geometry;
            // 10000 UOR ÷ 1000 UOR a metre = 10.
            Assert.Equal(new[] { 0.0, 10.0 }, line.Points.Select(p => p.X));
            Assert.Equal("Road", Attribute(sent["Line"], "Level"));
            Assert.Equal("Concrete", Attribute(sent["Line"], "__ECPROP__:Pipe\\Material"));
            Assert.Equal("1", Attribute(sent["Line"], "FEATUREPHASE"));
            Assert.Equal(5, ((NDAPI_Circle)sent["Arc"].Geometry).Radius, 9);
            Assert.Equal(new[] { 3.0, 4.0 }, ((NDAPI_LineString)sent["Line String"].Geometry).Points.Skip(1).Take(1).SelectMany(p => new[] { p.X, p.Y }));
            var curve = (NDAPI_ExtendedDesignCurve)sent["CL"].Geometry;
            // The single horizontal segment covers the 100 m centerline, whatever its start
            // station.
            Assert.Equal(100, curve.HorizontalSegments.Single().ToStation - curve.HorizontalSegments.Single().FromStation, 9);
            Assert.Equal(new[] { 10.0, 12.0 }, curve.VerticalElements.SelectMany(v => new[] { v.StartElevation, v.EndElevation }));
            Assert.Equal(4, ((NDAPI_TinSurface)sent["Existing"].Geometry).Vertexes.Count);
            Assert.Equal("Main", Attribute(sent["Top"], "Corridor Name"));
            // The top face's plan area: 100 m along the alignment × 10 m across it = 1000, with
            // the rise from 10 m to 12 m ignored.
            Assert.Equal("1000", Attribute(sent["Top"], "Planar Area"));
        }

        [Fact]
        public void ClearEmptiesTheTaskAndDropsItsAlignmentTasks()
        {
            // A 2020 server takes an alignment as an alignment task of its own.
            ServerDesk.SetVersions(new Version(20, 0, 0, 0), new Version(20, 0, 0, 0));
            // Under the 2020 versions set above, the send leaves five of the six features in the
            // task itself, while CL becomes a child task.
            IQuadriTask task = CreateTask("Road", "/");
            Send(task);
            Assert.Equal("CL", TaskConnectionManager.GetTaskByGUID(task.GUID).ChildTasks.Single().Name);
            Assert.Equal(5, Results(task).Count);
            QuadriConnector connector = Connector;
            // The refreshed task from UpdateTask, not the one from before Send, is what the
            // connector clears.
            connector.SelectedTask = Quadri.UpdateTask(task);

            Step(connector, "ClearTask");

            Assert.Empty(Results(task));
            Assert.Empty(TaskConnectionManager.GetTaskByGUID(task.GUID).ChildTasks);
        }

        [Fact]
        public void ClearStopsAtAnAlignmentTaskThatAnotherTaskTakesAsInput()
        {
            ServerDesk.SetVersions(new Version(20, 0, 0, 0), new Version(20, 0, 0, 0));
            IQuadriTask task = CreateTask("Road", "/");
            Send(task);
            Task alignment = TaskConnectionManager.GetTaskByGUID(task.GUID).ChildTasks.Single();
            // Bridge takes the alignment task as its input, and that link is what stops the clear.
            ServerDesk.SelectInputTasks(CreateTask("Bridge", "/").GUID, alignment.GUID);
            QuadriConnector connector = Connector;
            connector.SelectedTask = Quadri.UpdateTask(task);

            // The connector's error code for this refusal is −21, and the alignment task is still
            // on the server afterwards.
            var error = Assert.Throws<TaskConnectorException>(() => Step(connector, "ClearTask"));

            Assert.Equal(-21, (int)error.Code);
            Assert.NotNull(TaskConnectionManager.GetTaskByGUID(alignment.GUID));
        }

        [Fact]
        public void ReceiveBringsTheInputFeaturesIntoTheModel()
        {
            IQuadriTask source = CreateTask("Source", "/");
            Send(source);
            IQuadriTask task = CreateTask("Road", "/");
            ServerDesk.SelectInputTasks(task.GUID, source.GUID);
            // Receiving goes into a new empty file, so the counts below are not mixed with what
            // road.dgn already holds.
            var file = new DgnFile(System.IO.Path.Combine(Dir, "design", "empty.dgn"));
            DgnModel model = file.CreateModel("Default", true, 1000);
            var civil = new GeometricModel(model);
            Bentley.MstnPlatformNET.Session.Instance.OpenDesignFile(file);
            QuadriConnector connector = Connector;

            // Conversions are set up after the new file is open, so they belong to it.
            Step(connector, "SetupConversionsForCurrentProject");
            List<SummaryData> summary;
            using (IProgress progress = Progress())
                summary = (List<SummaryData>)Step(connector, "Import", task, progress);

            // The circle (the arc) and the solid (the corridor surface) are geometries receive
            // does not take.
            Assert.Equal(4, summary.Count(s => s.Status == EntityProcessedStatus.Succeeded));
            // 4 succeeded + 2 skipped = the six features sent from road.dgn.
            Assert.Equal(2, summary.Count(s => s.Status == EntityProcessedStatus.Skipped));
            Alignment alignment = civil.Alignments.Single(a => a.Stationing != null);
            // The 1000 set by AddStationing in the host's design comes back as the start station.
            Assert.Equal(1000, alignment.Stationing.StartStation, 9);
            Assert.Single(alignment.Profiles);
            Assert.Equal(3, civil.Alignments.Count());
            Assert.Single(model.GetGraphicElements(), e => e is Bentley.TerrainModelNET.Element.DTMElement);
        }

        [Fact]
        public void PickedObjectsAreSavedWithTheirTask()
        {
            IQuadriTask task = CreateTask("Road", "/");
            IQuadriTask other = CreateTask("Other", "/");
            // Both tasks name the same design file, so the assertions below show that picks are
            // stored per task, not per file.
            task.MainProjectFile = other.MainProjectFile = System.IO.Path.Combine(Dir, "design", "road.dgn");
            QuadriConnector connector = Connector;
            connector.SelectedTask = task;
            string line = Id(Model.GetGraphicElements().First());

            // PickObjects, then a checked leaf and OK in the pick tree.
            Step(connector, "CollectFeatureInfoToExportTable");
            Step(connector, "HandleRememberSelectionLoad");
            Step(connector, "HandleLeafExportItemChecked", line, true);
            // Called as an event handler, with no sender and empty event arguments.
            Step(connector, "HandleRememberSelectionSave", null, EventArgs.Empty);

            Assert.True(Picked(task, line));
            Assert.False(Picked(other, line));
        }

        private bool Picked(IQuadriTask task, string element)
        {
            // A new lifetime scope gives a fresh selection handler, so the answer comes only from
            // what was saved with the task, not from the connector's state in memory.
            using (ILifetimeScope scope = Container.BeginLifetimeScope())
            {
                var selection = scope.Resolve<ISelectionHandler>();
                selection.Load(Quadri.UpdateTask(task));
                // The handler is pointed at road.dgn's path and model id, with empty export data,
                // before it is queried.
                selection.UpdateActiveModel(System.IO.Path.Combine(Dir, "design", "road.dgn"), Model.GetModelId().ToString(), new Elements.ExportedElements(new ExportedData()));
                return selection.IsElementToExportSelected(element);
            }
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            // Plays the user's changes in the settings form.
            Forms.Edit = s =>
            {
                s.ExportActiveModelOnly = false;
                s.ECPropertySettings.EvaluateECExpressions = true;
                s.State = QuadriConnectorSettings.LifeCycleState.Existing;
                return s;
            };
            try
            {
                Connector.ShowSettings();
            }
            finally
            {
                // Restored in finally because Edit is static and the next test would inherit the
                // change.
                Forms.Edit = s => s;
            }

            // Reads the settings back through the handler, after ShowSettings has stored them.
            QuadriConnectorSettings read = Container.Resolve<ISettingsHandler>().Load();
            Assert.False(read.ExportActiveModelOnly);
            Assert.True(read.ECPropertySettings.EvaluateECExpressions);
            Assert.Equal(QuadriConnectorSettings.LifeCycleState.Existing, read.State);
        }

        [Fact]
        public void AboutShowsTheTitleAndBothVersions()
        {
            Connector.ShowAbout();

            // Forms.About holds the model the connector last passed to the about form.
            Assert.Equal("Quadri Connector for OpenRoads Designer", Forms.About.Title);
            Assert.Equal("Quadri Connector 1.0 (Build 0) Quadri 22.0.34652.0 (Task Connector 22.0.34652.0)", Forms.About.Version);
        }

        [Fact]
        public void EnablingTransferAttachmentsTurnsItsButtonOn()
        {
            QuadriConnector connector = Connector;
            // Each test builds its own container, so this connector starts with transfer of
            // attachments off.
            Assert.False(connector.TransferAttachmentsEnabled);

            connector.EnableTransferAttachments();

            Assert.True(connector.TransferAttachmentsEnabled);
        }

        [Fact]
        public void OpeningAnotherDesignFileDropsTheSelectedTask()
        {
            var addIn = new HostAddIn();
            QuadriConnector connector = Connector;
            // Through HostAddIn, the connector's handlers end up on the add-in's own session
            // events.
            connector.RegisterEventHandlers(addIn);
            connector.SelectedTask = CreateTask("Road", "/");

            var file = new DgnFile(System.IO.Path.Combine(Dir, "design", "other.dgn"));
            file.CreateModel("Default", true, 1000);
            // Opening another file raises the new-design-file event. The add-in is unloaded only
            // after this, so its handlers are still attached when the file changes.
            Bentley.MstnPlatformNET.Session.Instance.OpenDesignFile(file);
            Bentley.MstnPlatformNET.Session.Instance.UnloadAddIn(addIn);

            Assert.Null(connector.SelectedTask);
        }

        [Fact]
        public void ServerErrorsBecomeTheirMessages()
        {
            IQuadriTask reserved = CreateTask("Reserved", "/");
            ServerDesk.SetReservation(reserved.GUID, ReservationStatus.ReservedByOther);
            IQuadriTask gone = CreateTask("Gone", "/");
            // DeleteData on the task already deleted here must fail with TaskNotFound below.
            gone.Delete(Task.DeleteMode.DeleteDataAndFile);

            Assert.Equal(Properties.ORDResources.TaskIsReadOnly, Message(() => new QuadriSession(new Session()).StartSession(reserved)));
            Assert.Equal(Properties.ORDResources.TaskNotFound, Message(() => gone.Delete(Task.DeleteMode.DeleteData)));
            // Without the server variable the server can't be reached. This call comes last
            // because nothing after it in this test could talk to the server.
            Environment.SetEnvironmentVariable("MODEL_SERVER_DIR", null);
            Assert.Equal(Properties.ORDResources.QuadriNotRunning, Message(() => Quadri.GetGeneralDesignTasks(false)));
        }

        private static string Message(Action call)
        {
            var error = Assert.Throws<TaskConnectorException>(call);
            // Calls the add-in's private static formatter, so the test checks the same text the
            // add-in would show for this exception.
            return (string)typeof(ORDQuadriAddIn).GetMethod("FormatTaskCollectorException", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { error });
        }

        /// <summary>The host's side of the add-in's events, as ORDQuadriAddIn passes them on.</summary>
        private class HostAddIn : AddIn, IORDQuadri
        {
            /// <summary>
            /// A null native handle is enough here: the host only needs something to raise the
            /// events on.
            /// </summary>
            public HostAddIn() : base(IntPtr.Zero)
            {
            }

            /// <summary>
            /// Each explicit interface event forwards to the AddIn base class event of the same
            /// name, so what the connector attaches through IORDQuadri is raised by the session.
            /// </summary>
            event NewDesignFileEventHandler IORDQuadri.NewDesignFileEvent
            {
                add => NewDesignFileEvent += value;
                remove => NewDesignFileEvent -= value;
            }

            event ModelChangedEventHandler IORDQuadri.ModelChangedEvent
            {
                add => ModelChangedEvent += value;
                remove => ModelChangedEvent -= value;
            }

            event UnloadedEventHandler IORDQuadri.UnloadedEvent
            {
                add => UnloadedEvent += value;
                remove => UnloadedEvent -= value;
            }

            event ElementChangedEventHandler IORDQuadri.ElementChangedEvent
            {
                add => ElementChangedEvent += value;
                remove => ElementChangedEvent -= value;
            }

            /// <summary>
            /// Has no key-in work to do and returns 0.
            /// </summary>
            protected override int Run(string[] commandLine) => 0;
        }
    }
}
