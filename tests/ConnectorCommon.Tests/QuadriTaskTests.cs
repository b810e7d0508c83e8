using System.Linq;
using ModelServer;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Xunit;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;

namespace ConnectorCommon.Tests
{
    [Collection("ModelServer")]
    public class QuadriTaskTests : ModelServerTest
    {
        [Fact]
        public void ChildTasksCarryTheirPathsBelowTheRoot()
        {
            CreateDesignTask("Design", TaskConnectionManager.CreateTaskFolder("Road", null));

            IQuadriTask folder = Root().ChildTasks.Single();
            IQuadriTask design = folder.ChildTasks.Single();

            Assert.Equal("/Road", folder.Path);
            Assert.Equal("/Road/Design", design.Path);
            Assert.False(folder.IsTaskTypeComposite());
            Assert.True(design.IsTaskTypeComposite());
        }

        [Fact]
        public void TasksAreEqualWhenTheyAreTheSameServerTask()
        {
            Task task = CreateDesignTask("Design", null);
            var created = new QuadriTask(task, "/Design");
            IQuadriTask listed = Root().ChildTasks.Single();
            var other = new QuadriTask(CreateDesignTask("Other", null), "/Other");

            Assert.True(listed.Equals(created));
            Assert.False(listed.Equals(other));
            Assert.False(listed.Equals(null));
        }

        [Fact]
        public void ReservationDecidesWhetherTheTaskIsLockedOrUndefined()
        {
            Task task = CreateDesignTask("Design", null);
            IQuadriTask Reread() => new QuadriTask(TaskConnectionManager.GetTaskByGUID(task.GUID), "/Design");

            Assert.False(Reread().IsTaskReservationStatusLocked() || Reread().IsTaskReservationStatusUndefined());
            ServerDesk.SetReservation(task.GUID, ReservationStatus.ReservedByOther);
            Assert.True(Reread().IsTaskReservationStatusLocked());
            Assert.False(Reread().IsTaskReservationStatusUndefined());
            ServerDesk.SetReservation(task.GUID, ReservationStatus.Released);
            Assert.False(Reread().IsTaskReservationStatusLocked());
            Assert.True(Reread().IsTaskReservationStatusUndefined());
        }
    }
}
