using System.Collections.Generic;
using Cyvovo.Novapoint.Service.Geometry;
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;
using Xunit;

namespace ConnectorCommon.Tests
{
    [Collection("ModelServer")]
    public class QuadriSessionTests : ModelServerTest
    {
        [Fact]
        public void SessionSendsFeaturesToTheTask()
        {
            IQuadriTask task = new QuadriTask(CreateDesignTask("Design", null), "/Design");
            IQuadriSession session = new QuadriSession(new Session());
            var feature = new Feature
            {
                Geometry = new NDAPI_Point(1, 2, 3),
                Attributes = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("OBJ_NAME", "Pole") }
            };

            session.StartSession(task);
            task.CreateFeature(((QuadriSession)session).BackingSession, feature);
            session.EndSession();

            Feature stored = Assert.Single(TaskConnectionManager.GetTaskByGUID(task.GUID).GetResultFeatures());
            Assert.Equal(feature.Id, stored.Id);
            Assert.Equal("Pole", stored.Attributes.Find(a => a.Key == "OBJ_NAME").Value);
        }
    }
}
