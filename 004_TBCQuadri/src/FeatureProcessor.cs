/*
 * Produces features for TBC entities from a resolved feature definition. A definition is found in
 * one of two ways: by code and geometry type in the project's feature settings, or through
 * FeatureProcessorUtilities from a generic feature description. CreateFeature then creates a
 * feature of the matching kind on the entity and copies attribute values onto it by name. A
 * processor whose definition was never found creates nothing for line hosts.
 */
using System.Collections.Generic;
using System.Linq;
using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.Core;
using Trimble.Vce.Interfaces.FeatureDefinitions;
using TBCQuadri.Proxies;
using Trimble.Vce.Core.Features;

namespace TBCQuadri
{
  public class FeatureProcessor
  {
    private IProject m_Project;
    public IFeatureDefinition FeatureDefinition { get; private set; }

    public FeatureProcessor(IProject project, string featureDefinitionName, GeometryTypes geometryType)
    {
      m_Project = project;

      var featureSettings = (FeatureSettings)((IProjectInternals)project).Concordance[18u];

      if (!string.IsNullOrEmpty(featureDefinitionName))
      {
        // Null when the project has no definition block or no definition matches both the code and
        // the geometry type.
        FeatureDefinition = featureSettings.FeatureDefinitionBlock?.FeatureDefinitions.
          FirstOrDefault(fd => fd.Code == featureDefinitionName && fd.GeometryType == geometryType);
      }
    }

    public FeatureProcessor(IProject project,
      IFeatureDefinitionBlock featureDefinitionBlock,
      System.Tuple<Dictionary<string, object>, IEnumerable<Dictionary<string, object>>> genericFeatureDescription,
      IRawDataBlockProxy rawDataBlock = null)
    {
      m_Project = project;
      // If the block is null, FeatureDefinition stays null.
      if (featureDefinitionBlock != null)
      {
        FeatureDefinition = FeatureProcessorUtilities.GetFeatureDefinition(m_Project, featureDefinitionBlock, genericFeatureDescription, rawDataBlock);
      }
    }

    public void CreateFeature(IList<KeyValuePair<string, string>> attributesNameValue, IFeatureHost entity)
    {
      var feature = CreateAndHostFeature(entity);
      if (feature == null)
      {
        return;
      }

      foreach (var kvp in attributesNameValue)
      {
        string attributeName = kvp.Key;
        string attributeValue = kvp.Value;
        // Names match exactly and case-sensitively. A pair whose name the feature does not have is
        // skipped without error.
        var attribute = feature.Attributes.FirstOrDefault(a => string.Equals(a.Name, attributeName));
        if (attribute != null)
        {
          FeatureProcessorUtilities.SetAttributeValue(attribute, attributeValue);
        }
      }
    }

    private IFeature CreateAndHostFeature(IFeatureHost entity)
    {
      // The checks run in order point, polygon, line, so an entity implementing more than one host
      // interface gets the first matching kind. Each branch casts the definition, which throws if
      // the definition is of a different kind.
      if (entity is IPointFeatureHost pointFeatureHost)
      {
        return pointFeatureHost.CreateAndHost((IPointFeatureDefinition)FeatureDefinition);
      }

      if (entity is IPolygonFeatureHost polygonFeatureHost)
      {
        return polygonFeatureHost.CreateAndHost((IPolygonFeatureDefinition)FeatureDefinition);
      }

      if (entity is ILineFeatureHost lineFeatureHost)
      {
        var lineFeatureDefinition = (ILineFeatureDefinition)FeatureDefinition;
        if (lineFeatureDefinition == null)
        {
          return null;
        }

        // The default line definition is stored as a reference and looked up in the project
        // concordance to get the object the host needs.
        var lineDefinition = (ILineDefinition)((IProjectInternals)m_Project).Concordance.Lookup(lineFeatureDefinition.DefaultLineDefinition);
        return lineFeatureHost.CreateAndHost(lineFeatureDefinition, lineDefinition);
      }
      // Any other entity kind yields null, so CreateFeature sets no attributes.
      return null;
    }
  }
}
