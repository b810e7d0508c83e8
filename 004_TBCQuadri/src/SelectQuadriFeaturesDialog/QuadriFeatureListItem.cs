using Novapoint.Service.TaskConnector;
using Trimble.Quadri.ConnectorCommon.Quadri;

namespace TBCQuadri.SelectQuadriFeaturesDialog
{
    /// <summary>
    /// Class that represents the list item that is shown the Select Quadri objects dialog
    /// </summary>
    public class QuadriFeatureListItem
    {
        /// <summary>
        /// Gets the pulled task from which this item has been created
        /// </summary>
        public IQuadriTask PulledTask { get; set; }

        /// <summary>
        /// Gets the feature represented by this item
        /// </summary>
        public Feature Feature { get; set; }

        /// <summary>
        /// Gets the task represented by this item
        /// </summary>
        public Task Task { get; set; }

        /// <summary>
        /// Gets the alignment represented by this item
        /// </summary>
        public Alignment Alignment { get; set; }

        /// <summary>
        /// Gets the Task name
        /// </summary>
        public string TaskName { get; set; } = string.Empty;

        /// <summary>
        /// Gets the Alignment/Feature name
        /// </summary>
        public string FeatureName { get; set; }

        /// <summary>
        /// Gets if the Alignment/Feature has been edited, i.e new versus edited
        /// </summary>
        public string Change { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating if the Feature is selected for placement
        /// </summary>
        public bool Selected { get; set; } = true;

    }
}
