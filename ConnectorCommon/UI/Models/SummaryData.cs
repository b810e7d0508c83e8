using System.Collections.Generic;

namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    /// <summary>
    /// One line of a summary: the entity, its outcome and the groups it is listed under.
    /// </summary>
    public class SummaryData
    {
        public string Name { get; set; }
        public EntityProcessedStatus Status { get; set; }
        public List<string> ParentNodes { get; set; }
    }
}
