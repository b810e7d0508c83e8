/*
 * Checks the task jobs through the connector and its commands: send and clear availability, task
 * creation under a path, the prompt for a task reserved by another, clearing a task, the settings
 * window and the about text. Each test drives the host through Client. Answer sets the message box
 * reply, EditInputWindow fills in the settings window and Messages collects what was shown.
 * CheckForReservedTask reaches the connector's non-public method by reflection.
 */
using System;
using System.Linq;
using Cyvovo.Novapoint.Service;
using ModelServer;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Trimble.Sdk.UI;
using Xunit;

namespace TBCQuadri.Tests
{
    /// <summary>The start, and the jobs on tasks: create, select, clear, settings and about.</summary>
    public class TaskJobTests : QuadriTest
    {
        [Fact]
        public void CommandsRefuseWithoutLicence_SendAndClearFollowTheSelectedTask()
        {
            var send = new QuadriSendCmd(Client);
            var clear = new QuadriClearTaskCmd(Client);
            var raised = 0;
            send.CanExecuteChanged += (s, e) => raised++;

            Assert.False(send.IsLicenseValid());
            Assert.False(send.CanExecute(null));
            // The counter is reset so that only events caused by selecting a task are counted; the
            // selection must raise CanExecuteChanged exactly once.
            raised = 0;

            Connector.SelectedTask = CreateTask("Road");

            Assert.Equal(1, raised);
            Assert.True(send.CanExecute(null));
            Assert.True(clear.CanExecute(null));
        }

        [Fact]
        public void CreateTask_MakesTheFoldersOfThePath_AndRefusesATaskThatExists()
        {
            // Folders Project and Design are made from the path, and the second task reuses them.
            var task = CreateTask("Road", "/Project/Design");
            CreateTask("Bridge", "/Project/Design");

            Assert.Equal("/Project/Design/Road", task.Path);
            var project = TaskConnectionManager.GetTasks(Cyvovo.Novapoint.NDAPI.DCM_NDAPI.TaskCategories.PlanningAndDesigning, false)
                .ChildTasks.Single(t => t.Name == "Project");
            // Child tasks keep the order they were created in.
            Assert.Equal(new[] { "Road", "Bridge" }, project.ChildTasks.Single(t => t.Name == "Design").ChildTasks.Select(t => t.Name));
            // A task with a name and path that already exist gives null instead of a duplicate.
            Assert.Null(CreateTask("Road", "/Project/Design"));
        }

        [Fact]
        public void SelectTask_AsksBeforeTakingATaskThatIsNotReservedForUs()
        {
            CreateTask("Own");
            var other = CreateTask("Other");
            ServerDesk.SetReservation(other.GUID, TaskType.ReservationStatus.ReservedByOther);
            var listed = Resolve<IQuadriInterface>().GetGeneralDesignTasks(false).ChildTasks;
            // The user's reply is No, so a task that needs asking is refused.
            Client.Answer = MessageBoxServiceResult.CancelOrNo;

            // A task not reserved by another is taken with no message; the other one shows exactly
            // one message and is refused.
            Assert.True(CheckForReservedTask(listed.Single(t => t.Name == "Own")));
            Assert.Empty(Client.Messages);
            Assert.False(CheckForReservedTask(listed.Single(t => t.Name == "Other")));
            Assert.Single(Client.Messages);
        }

        [Fact]
        public void ClearTask_EmptiesTheSelectedTaskAndRemovesItsChildTasks()
        {
            var task = CreateTask("Road");
            var backing = TaskConnectionManager.GetTaskByGUID(task.GUID);
            backing.CreateMultiFeatures(new System.Collections.Generic.List<Feature> { new Feature { Geometry = new Cyvovo.Novapoint.Service.Geometry.NDAPI_Point(1, 2, 3) } });
            // The task is given a feature and a child alignment task, so the clear has both to
            // remove.
            TaskConnectionManager.CreateNonReferencedAlignmentTask(backing, new Alignment { Name = "CL" }, null, backing.GUID);
            Connector.SelectedTask = task;

            Resolve<IConnector>().ClearTask();

            // The task is fetched again to see its state after the clear.
            backing = TaskConnectionManager.GetTaskByGUID(task.GUID, true);
            Assert.Empty(backing.GetResultFeatures());
            Assert.Empty(backing.ChildTasks);
            Assert.StartsWith("Information: All items", Client.Messages.Last());
        }

        [Fact]
        public void Settings_KeepWhatTheUserTicks()
        {
            Client.EditInputWindow = window =>
            {
                // Single throws unless exactly one element has each caption.
                window.All().Single(e => e.Caption == "Attach as VCL").IsChecked = true;
                window.All().Single(e => e.Caption == "Existing").IsChecked = true;
            };

            Resolve<IConnector>().ShowSettings(null);

            Assert.True(Connector.SaveAsVcl);
            Assert.False(Connector.SaveAsVce);
            // Ticking Existing stores "2" as the proposed-or-existing setting.
            Assert.Equal("2", Connector.ProposedOrExisting);
        }

        [Fact]
        public void About_ShowsTheServerVersions()
        {
            ServerDesk.SetVersions(new Version(23, 1, 5), new Version(23, 0, 2));

            Resolve<IConnector>().ShowAbout();

            // The main and API versions are shown on separate lines in that order.
            Assert.Contains("Quadri Main Version 23.1.5\nQuadri API Version 23.0.2", Client.Messages.Single());
        }

        /// <summary>
        /// Calls the non-public instance method by name; if it is renamed, GetMethod returns null
        /// and the call throws.
        /// </summary>
        private static bool CheckForReservedTask(IQuadriTask task) =>
            (bool)typeof(Connector).GetMethod("CheckForReservedTask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Resolve<IConnector>(), new object[] { task });
    }
}
