using Cyvovo.Novapoint.Service;

namespace NovapointConnector
{
    // The TreeviewItem class that holds one imported feature, its check status and display name
    public class TrvItem_ImportedFeature : TreeViewItem
    {
        public QuadriFeature InternalQuadriFeature { get; set; }

        /// <summary>
        /// IsChecked keeps the base default (checked), matching the group nodes the view model
        /// creates checked.
        /// </summary>
        public TrvItem_ImportedFeature(QuadriFeature inputFeature, UnitSystemQuadri inputUnitSystem)
        {
            this.InternalQuadriFeature = inputFeature;
            this.NodeName = inputFeature.NTCFeatureName;
        }
    }
}
