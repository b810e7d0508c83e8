namespace TBCQuadri.SelectQuadriFeaturesDialog
{
    /// <summary>
    /// Class that represents the list of QuadriFeatureListItem for the SelectQuadriObject dialog
    /// </summary>
    public class QuadriFeatureList
    {
        /// <summary>
        /// Gets or sets the items that are listed in the dialog
        /// </summary>
        public SortableBindingList<QuadriFeatureListItem> ListEntries { get; set; }
    }
}
