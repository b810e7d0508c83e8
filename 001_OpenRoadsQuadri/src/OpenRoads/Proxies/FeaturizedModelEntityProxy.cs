/*
 * Base proxy for featurized CifNET model entities that exposes the feature name, the final-element
 * flag and the feature definition.
 */
using Bentley.CifNET.GeometryModel.SDK;
using Bentley.CifNET.SDK;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class FeaturizedModelEntityProxy : NamedModelEntityProxy, IFeaturizedModelEntityProxy
    {
        /// <summary>
        /// Gets the back <see cref="FeaturizedModelEntity"/> object
        /// </summary>
        public FeaturizedModelEntity BackingFeaturizedModelEntity { get; }

        public string FeatureName => BackingFeaturizedModelEntity.FeatureName;

        public bool IsFinalElement => BackingFeaturizedModelEntity.IsFinalElement;

        /// <summary>
        /// Null when the entity has no feature definition; otherwise a new proxy is made on each
        /// read.
        /// </summary>
        public IFeatureDefinitionProxy FeatureDefinition =>
            BackingFeaturizedModelEntity.FeatureDefinition != null
            ? new FeatureDefinitionProxy(BackingFeaturizedModelEntity.FeatureDefinition)
            : null;

        /// <summary>
        /// The constructor is protected, so only derived proxies create instances of this type.
        /// </summary>
        protected FeaturizedModelEntityProxy(FeaturizedModelEntity entity) : base(entity)
        {
            BackingFeaturizedModelEntity = entity;
        }
    }
}
