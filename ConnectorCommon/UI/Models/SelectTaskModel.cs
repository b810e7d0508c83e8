/*
 * Holds the task picked in the select dialog; it is also shown there as the current task.
 */
using Trimble.Quadri.ConnectorCommon.Quadri;

namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    public class SelectTaskModel
    {
        public IQuadriTask SelectedTask { get; set; }
    }
}
