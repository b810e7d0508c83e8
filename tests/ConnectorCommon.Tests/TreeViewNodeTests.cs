/*
 * Checks that ticking a folder node in the task tree ticks its design task and leaves the root
 * mixed, because a sibling task at the root stays unticked.
 */
using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.UI;
using Xunit;

namespace ConnectorCommon.Tests
{
    [Collection("ModelServer")]
    public class TreeViewNodeTests : ModelServerTest
    {
        [Fact]
        public void TickingAFolderTicksItsTasksAndMixesItsParent()
        {
            TaskFolder road = TaskConnectionManager.CreateTaskFolder("Road", null);
            Task design = CreateDesignTask("Design", road);
            CreateDesignTask("Bridge", null);
            TreeViewNode root = TreeViewNode.BuildTree(Root());

            // The design task's node is found by GUID, and its parent, the Road folder, is the
            // node that gets ticked.
            root.GetTaskGuidToNodeDictionary()[design.GUID].Parent.IsChecked = true;

            Assert.Null(root.IsChecked);
            Assert.Equal(design.GUID, Assert.Single(root.GetCheckedTasks()).GUID);
        }
    }
}
