/*
 * Checks that QuadriTask equality follows the server task underneath rather than the wrapper
 * object, and that comparing with null gives false.
 */
using System.Linq;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Xunit;

namespace ConnectorCommon.Tests
{
    [Collection("ModelServer")]
    public class QuadriTaskTests : ModelServerTest
    {
        [Fact]
        public void TasksAreEqualWhenTheyAreTheSameServerTask()
        {
            Task task = CreateDesignTask("Design", null);
            var created = new QuadriTask(task, "/Design");
            // Single holds because only Design exists when the root is listed; Other is created
            // afterwards.
            IQuadriTask listed = Root().ChildTasks.Single();
            var other = new QuadriTask(CreateDesignTask("Other", null), "/Other");

            Assert.True(listed.Equals(created));
            Assert.False(listed.Equals(other));
            Assert.False(listed.Equals(null));
        }
    }
}
