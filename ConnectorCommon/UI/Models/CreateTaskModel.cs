namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    public class CreateTaskModel
    {
        public string Name { get; set; }

        /// <summary>
        /// Folder path of the new task, "/" for the top level, e.g. "/Road/Design".
        /// </summary>
        public string TaskPath { get; set; }
    }
}
