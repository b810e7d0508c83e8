/*
 * Resolves a feature definition from a project and uses it to create features on host entities
 * with named attribute values. Each constructor sets FeatureDefinition by one of three routes: by
 * code and generic type, by code and geometry type, or from a generic description via the static
 * FeatureProcessor helper. CreateFeature then hosts a new feature on the entity and writes the
 * supplied string values into the matching attributes.
 */
namespace TBCQuadri
{
    #region Using NameSpace
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Trimble.Sdk;
    using Trimble.Sdk.Core;
    using Trimble.Sdk.Data.Factories;
    using Trimble.Sdk.Features;
    using Trimble.Sdk.Interfaces;
    using Trimble.Vce.Core.Features;
    using Trimble.Vce.FeatureDefinitions;
    using Trimble.Vce.FeatureTypes;
    using Trimble.Vce.Interfaces;
    using Trimble.Vce.Interfaces.Client;
    using Trimble.Vce.Interfaces.Core;
    using Trimble.Vce.Interfaces.FeatureCoding;
    using Trimble.Vce.Interfaces.FeatureDefinitions;
    using TBCQuadri.Proxies;

    #endregion

    public partial class FeatureProcessor<TFeatureDefinition, TFeatureHost>
        where TFeatureDefinition : class, IFeatureDefinition
        where TFeatureHost : class, IFeatureHost
    {
        // ReSharper disable once InconsistentNaming
        private readonly IProject m_Project;
        public IFeatureDefinition FeatureDefinition { get; private set; }

        public FeatureProcessor(IProject project, string featureDefinitionName)
        {
            this.m_Project = project;

            // Feature settings are read from the project's concordance under key 18u and cast
            // directly.
            var featureSettings = (FeatureSettings)((IProjectInternals)project).Concordance[18u];
            // With no definition block or an empty name, FeatureDefinition stays null.
            if (featureSettings.FeatureDefinitionBlock != null && !string.IsNullOrEmpty(featureDefinitionName))
            {
                // The first definition whose Code equals the name exactly and which is a
                // TFeatureDefinition wins. When nothing matches, FirstOrDefault yields null, and
                // casting null leaves FeatureDefinition null.
                this.FeatureDefinition = (TFeatureDefinition)featureSettings.FeatureDefinitionBlock.FeatureDefinitions
                    .FirstOrDefault(fd => fd.Code == featureDefinitionName && fd as TFeatureDefinition != null);
            }
        }

        public FeatureProcessor(IProject project, string featureDefinitionName, GeometryTypes geometryType)
        {
            this.m_Project = project;

            var featureSettings = (FeatureSettings)((IProjectInternals)project).Concordance[18u];
            if (featureSettings.FeatureDefinitionBlock != null && !string.IsNullOrEmpty(featureDefinitionName))
            {
                // Here the match is on code plus geometry type, not on the generic type. A match
                // of another definition class therefore makes this cast throw
                // InvalidCastException.
                this.FeatureDefinition = (TFeatureDefinition)featureSettings.FeatureDefinitionBlock.FeatureDefinitions
                    .FirstOrDefault(fd => fd.Code == featureDefinitionName && fd.GeometryType == geometryType);
            }
        }

        public FeatureProcessor(IProject project, IFeatureDefinitionBlock featureDefinitionBlock, Tuple<Dictionary<string, object>, IEnumerable<Dictionary<string, object>>> genericFeatureDescription, IRawDataBlockProxy rawDataBlock = null)
        {
            this.m_Project = project;

            if (featureDefinitionBlock != null)
            {
                var featureDefinition = FeatureProcessor.GetFeatureDefinition(this.m_Project, featureDefinitionBlock, genericFeatureDescription, rawDataBlock);

                // Only line and point definitions are kept. Any other result, or null, leaves
                // FeatureDefinition null.
                if (featureDefinition is Trimble.Vce.FeatureDefinitions.LineFeatureDefinition lineFeatureDefinition)
                {
                    this.FeatureDefinition = (ILineFeatureDefinition)featureDefinition;
                }
                else if (featureDefinition is Trimble.Vce.FeatureDefinitions.PointFeatureDefinition pointFeatureDefinition)
                {
                    this.FeatureDefinition = (IPointFeatureDefinition)featureDefinition;
                }
            }
        }

        public void CreateFeature(IList<KeyValuePair<string, string>> attributesNameValue, TFeatureHost entity)
        {
            IFeature feature = this.CreateAndHostFeature(entity);

            // When no feature could be created and hosted, no attributes are written.
            if (feature == null)
            {
                return;
            }

            foreach (KeyValuePair<string, string> kvp in attributesNameValue)
            {
                string attributeName = kvp.Key;
                string attributeValue = kvp.Value;
                // Names are compared with ordinal, case-sensitive equality. Pairs with no matching
                // attribute are skipped. A repeated key writes the same attribute again, so the
                // later value remains.
                IAttributeBase attribute = ((IAttributeContainer)feature).Attributes.FirstOrDefault(a => string.Equals(a.Name, attributeName));
                if (attribute != null)
                {
                    // The raw string is passed on; any conversion to the attribute's type happens
                    // in SetAttributeValue.
                    FeatureProcessor.SetAttributeValue(attribute, attributeValue);
                }
            }
        }
    }
}
