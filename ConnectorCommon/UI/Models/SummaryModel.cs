using System.Collections.Generic;

namespace Trimble.Quadri.ConnectorCommon.UI.Models
{
    public class SummaryModel
    {
        /// <summary>
        /// True for a send, false for a receive.
        /// </summary>
        public bool Export { get; set; }
        public List<SummaryData> Results { get; set; }
    }
}
