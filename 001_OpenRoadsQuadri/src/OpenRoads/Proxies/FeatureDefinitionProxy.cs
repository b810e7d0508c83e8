/*
 * Wraps a CifNET FeatureDefinition and keeps the typed object next to the named-entity proxy base.
 */
using Bentley.CifNET.GeometryModel.SDK;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class FeatureDefinitionProxy : NamedModelEntityProxy, IFeatureDefinitionProxy
    {
        /// <summary>
        /// Gets the back <see cref="FeatureDefinition"/> object
        /// </summary>
        public FeatureDefinition BackingFeatureDefinition { get; }

        /// <summary>
        /// FeaturizedModelEntityProxy creates one of these on each read of its FeatureDefinition
        /// property.
        /// </summary>
        public FeatureDefinitionProxy(FeatureDefinition featureDefinition) : base(featureDefinition)
        {
            BackingFeatureDefinition = featureDefinition;
        }
    }
}
