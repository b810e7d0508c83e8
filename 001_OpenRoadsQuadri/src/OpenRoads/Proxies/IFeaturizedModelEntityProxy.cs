namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a featurized model entity from OpenRoads.
    /// </summary>
    public interface IFeaturizedModelEntityProxy : INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the feature name.
        /// </summary>
        string FeatureName { get; }

        /// <summary>
        /// Gets a value indicating whether this is a final element.
        /// </summary>
        bool IsFinalElement { get; }

        /// <summary>
        /// Gets the feature definition.
        /// </summary>
        IFeatureDefinitionProxy FeatureDefinition { get; }
    }
}
