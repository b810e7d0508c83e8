/*
 * Reads display and feature settings for imported Quadri features from their string attributes,
 * and finds or creates the project feature definitions those features reference.
 * QuadriFeatureProperties.GetProperties tries named attribute keys first, then a layout where
 * names and values sit in the values of consecutive attributes, and fills whatever is still
 * missing with defaults. FxlAndFeatureDefinitionHelper applies a feature code to a point or
 * linestring through a FeatureProcessor. Definitions are reused through a caller-owned cache, so
 * features with equal code, geometry type, attribute types and layer share one definition.
 * Failures along the way are logged and give a null result.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace TBCQuadri
{
  /// <summary>
  /// A value type: assigning or passing it copies all fields, so Update and
  /// ReplaceNullsWithDefaultValues change only the variable they are called on.
  /// </summary>
  internal struct QuadriFeatureProperties
  {
    public string Name;
    public string LayerName;
    public Color Color;
    public string TbcType;
    public string Classification;
    public string FeatureCode;

    /// <summary>
    /// Meant to run once all sources are merged: empty strings stand for missing text, and an unset
    /// color becomes the by-layer color.
    /// </summary>
    public void ReplaceNullsWithDefaultValues()
    {
      if (Name == null)
      {
        Name = string.Empty;
      }

      if (LayerName == null)
      {
        LayerName = string.Empty;
      }

      if (Color == Color.Empty)
      {
        Color = Trimble.Vce.Graphics.ByLayer.Color;
      }

      if (TbcType == null)
      {
        TbcType = string.Empty;
      }

      if (Classification == null)
      {
        Classification = string.Empty;
      }

      if (FeatureCode == null)
      {
        FeatureCode = string.Empty;
      }
    }

    /// <summary>
    /// Overwrites a field only when the other value is non-empty, so earlier results survive gaps
    /// in the later source; an empty string never clears a field.
    /// </summary>
    public void Update(QuadriFeatureProperties other)
    {
      if (!string.IsNullOrEmpty(other.Name))
      {
        Name = other.Name;
      }

      if (!string.IsNullOrEmpty(other.LayerName))
      {
        LayerName = other.LayerName;
      }

      if (!other.Color.IsEmpty)
      {
        Color = other.Color;
      }

      if (!string.IsNullOrEmpty(other.TbcType))
      {
        TbcType = other.TbcType;
      }

      if (!string.IsNullOrEmpty(other.Classification))
      {
        Classification = other.Classification;
      }

      if (!string.IsNullOrEmpty(other.FeatureCode))
      {
        FeatureCode = other.FeatureCode;
      }
    }

    /// <summary>
    /// The pair lookup runs only when neither TBC Type nor Classification was set by a direct key,
    /// and its findings then override the direct ones field by field. Example: a feature with id 7
    /// and no name is named "From Quadri (7)".
    /// </summary>
    public static QuadriFeatureProperties GetProperties(Novapoint.Service.TaskConnector.Feature feature)
    {
      QuadriFeatureProperties res = GetPropertiesImpl(feature.Attributes);

      if (res.TbcType == null && res.Classification == null) // Didn't find properties directly in attributes, try for pairs of strings
      {
        // The names include both feature code spellings but not OBJ_NAME, so a name in pair form
        // must be written as Name.
        var names = new HashSet<string>() { "Name", "Layer", "Color", "TBC Type", "Classification", "Feature Definition Code", "Feature Code" };
        var pairs = GetValueValuePairs(feature.Attributes, names);
        res.Update(GetPropertiesImpl(pairs));
      }

      if (string.IsNullOrEmpty(res.Name))
      {
        res.Name = string.Format("From Quadri ({0})", feature.Id);
      }

      res.ReplaceNullsWithDefaultValues();
      return res;
    }

    /// <summary>
    /// Later keys overwrite earlier ones, and OBJ_NAME and Name fill the same field. A non-empty
    /// Feature Code wins over Feature Definition Code in either order, since the latter is taken
    /// only while the code is still empty. Unknown keys are ignored, and fields never found stay
    /// null.
    /// </summary>
    private static QuadriFeatureProperties GetPropertiesImpl(
      List<KeyValuePair<string, string>> attributes)
    {
      QuadriFeatureProperties props = new QuadriFeatureProperties();

      foreach (var pair in attributes)
      {
        switch (pair.Key)
        {
          case "OBJ_NAME":
          case "Name":
            props.Name = pair.Value;
            break;

          case "Layer":
            props.LayerName = pair.Value;
            break;

          case "Color":
            props.Color = Utilities.QuadriObjectUtilities.ParseColor(pair.Value);
            break;

          case "TBC Type":
            props.TbcType = pair.Value;
            break;

          case "Classification":
            props.Classification = pair.Value;
            break;

          case "Feature Definition Code":
            if (string.IsNullOrEmpty(props.FeatureCode))
            {
              props.FeatureCode = pair.Value;
            }
            break;

          case "Feature Code":
            props.FeatureCode = pair.Value;
            break;
        }
      }

      return props;
    }

    /// <summary>
    /// Keys are ignored and only values are scanned. Example: values x, Layer, Roads, TBC Type give
    /// one pair (Layer, Roads): x is no known name, and the trailing TBC Type has no value after
    /// it.
    /// </summary>
    private static List<KeyValuePair<string, string>> GetValueValuePairs(
      List<KeyValuePair<string, string>> pairs,
      HashSet<string> names)
    {
      // If the list is ["A", "B", "C", "D"], then the function should return [("A", "B"), ("C", "D")]
      var res = new List<KeyValuePair<string, string>>();
      for (int i = 0; i < pairs.Count; i++)
      {
        var pair = pairs[i];
        if (names.Contains(pair.Value) && i < pairs.Count - 1)
        {
          res.Add(new KeyValuePair<string, string>(pairs[i].Value, pairs[i + 1].Value));
          // Skips the consumed value so it is never read as a name itself.
          i++; // Go to the next pair of objects
        }
      }
      return res;
    }
  }

  internal class FxlAndFeatureDefinitionHelper
  {
    /// <summary>
    /// Brings the layers of the project's feature definition library in before the layer
    /// mapping: every definition without a layer gets the layer of its own name, found or
    /// created. A project without a library is left as it is.
    /// </summary>
    public static void Fxl(ILogger logger, Trimble.Vce.Interfaces.Client.IProject project)
    {
      // The feature settings come from the project's Concordance; without a definition block there
      // is nothing to link.
      var featureSettings = (Trimble.Vce.Core.Features.FeatureSettings)((Trimble.Vce.Interfaces.Core.IProjectInternals)project).Concordance[18u];
      if (featureSettings.FeatureDefinitionBlock == null)
      {
        return;
      }

      var linked = 0;
      foreach (var featureDefinition in featureSettings.FeatureDefinitionBlock.FeatureDefinitions)
      {
        if (featureDefinition.Layer == 0 && !string.IsNullOrEmpty(featureDefinition.Name))
        {
          FeatureProcessorUtilities.LinkLayer(project, featureDefinition);
          linked++;
        }
      }

      logger.LogInformation($"Feature definition library: {linked} definitions linked to layers");
    }

    /// <summary>
    /// Returns null without touching the snap-in when the data has no code. Only points and
    /// linestrings are handled; any other type, and any exception thrown on the way, is logged and
    /// yields null.
    /// </summary>
    public static Trimble.Vce.Interfaces.FeatureDefinitions.IFeatureDefinition CreateNewFeatureDefinitionIfNeeded(ILogger logger, Proxies.IRawDataBlockProxy rawDataBlock, Trimble.Vce.Interfaces.Client.IProject project, Trimble.Vce.Interfaces.FeatureDefinitions.IFeatureDefinitionBlock fdb, FeatureData featureData, Trimble.Vce.Interfaces.SnapIn.ISnapIn snap, HashSet<FeatureCodeCacheItem> featureCodeCache)
    {
      if (string.IsNullOrEmpty(featureData.Code))
      {
        return null;
      }

      try
      {
        if (snap is Trimble.Vce.Coordinates.Point point)
        {
          return CreateFeatureDefinition(rawDataBlock, project, featureData, featureCodeCache, point);
        }
        else if (snap is Trimble.Vce.Alignment.Linestring.Linestring ls)
        {
          return CreateFeatureDefinition(logger, rawDataBlock, project, featureData, featureCodeCache, ls);
        }
        else
        {
          logger.LogWarning($"Feature Attributes not supported for type {snap.GetType()}");
        }
      }
      catch (Exception e)
      {
        if (snap is Trimble.Vce.Interfaces.SnapIn.IName namedSnap)
        {
          logger.LogWarning("Exception while finding or creating feature code definition " + featureData.Code + " for " + namedSnap.Name, e);
        }
        else
        {
          logger.LogWarning($"Exception while finding or creating feature code definition {featureData.Code} for ISnapIn {snap}", e);
        }
      }

      return null;
    }

    /// <summary>
    /// With no definition the point is left without feature data; otherwise its attributes are
    /// written, the code is set, and the category, if given, is copied onto the definition.
    /// </summary>
    private static Trimble.Vce.Interfaces.FeatureDefinitions.IFeatureDefinition CreateFeatureDefinition(Proxies.IRawDataBlockProxy rawDataBlock, Trimble.Vce.Interfaces.Client.IProject project, FeatureData featureData, HashSet<FeatureCodeCacheItem> featureCodeCache, Trimble.Vce.Coordinates.Point point)
    {
      var processor = CreateFeatureProcessor(rawDataBlock, project, featureData, featureCodeCache);
      if (processor.FeatureDefinition is null)
      {
        return null;
      }

      processor.CreateFeature(featureData.Attributes, point);
      FeatureProcessorUtilities.SetFeatureCode(point, processor.FeatureDefinition, project);

      if (!string.IsNullOrEmpty(featureData.Category))
      {
        processor.FeatureDefinition.Category = featureData.Category;
      }

      return processor.FeatureDefinition;
    }

    /// <summary>
    /// Setting the feature code may change the linestring's name and layer, so both are saved first
    /// and put back afterwards.
    /// </summary>
    private static Trimble.Vce.Interfaces.FeatureDefinitions.IFeatureDefinition CreateFeatureDefinition(ILogger logger, Proxies.IRawDataBlockProxy rawDataBlock, Trimble.Vce.Interfaces.Client.IProject project, FeatureData featureData, HashSet<FeatureCodeCacheItem> featureCodeCache, Trimble.Vce.Alignment.Linestring.Linestring linestring)
    {
      var processor = CreateFeatureProcessor(rawDataBlock, project, featureData, featureCodeCache);

      // Store name, layer
      string nameBeforeSetCode = linestring.Name;
      uint layerBeforeSetCode = linestring.Layer;

      processor.CreateFeature(featureData.Attributes, linestring);

      FeatureProcessorUtilities.SetFeatureCode(linestring, (Trimble.Vce.Interfaces.FeatureDefinitions.ILineFeatureDefinition)processor.FeatureDefinition, project);

      // Restore name, layer, in case it was changed by setting the feature code
      if (!string.IsNullOrEmpty(nameBeforeSetCode))
      {
        linestring.Name = nameBeforeSetCode;
      }

      // A layer change is logged as a warning and then reverted to the layer the linestring had
      // before.
      if (layerBeforeSetCode != linestring.Layer)
      {
        logger.LogWarning($"Linestring {linestring.Name}'s layer was changed to {linestring.Layer}. Restoring it to {layerBeforeSetCode}");
        linestring.Layer = layerBeforeSetCode;
      }

      if (processor.FeatureDefinition != null && !string.IsNullOrEmpty(featureData.Category))
      {
        processor.FeatureDefinition.Category = featureData.Category;
      }

      return processor.FeatureDefinition;
    }

    /// <summary>
    /// The cache key combines code, geometry type, attribute type dictionary and layer. An equal
    /// key, by FeatureCodeCacheItem's own equality, reuses the stored item's FeatureCode; otherwise
    /// the key is recorded and the processor gets a new definition built from
    /// CreateFeatureDictionary.
    /// </summary>
    private static FeatureProcessor CreateFeatureProcessor(Proxies.IRawDataBlockProxy rawDataBlock, Trimble.Vce.Interfaces.Client.IProject project, FeatureData featureData, HashSet<FeatureCodeCacheItem> featureCodeCache)
    {
      // Check if we have already created a feature code in a previous call
      var cacheItem = new FeatureCodeCacheItem(featureData.Code, featureData.GeometryType, featureData.AttributeTypeDictionary, featureData.Layer);
      // TryGetValue hands back the instance already stored in the set, and its FeatureCode is the
      // one used.
      if (featureCodeCache.TryGetValue(cacheItem, out var existingItem))
      {
        return new FeatureProcessor(project, existingItem.FeatureCode, featureData.GeometryType);
      }

      featureCodeCache.Add(cacheItem);

      // Create new featcode
      var featureDictionary = CreateFeatureDictionary(featureData, featureData.GeometryType, featureData.Layer);
      var featureSettings = (Trimble.Vce.Core.Features.FeatureSettings)((Trimble.Vce.Interfaces.Core.IProjectInternals)project).Concordance[18u];
      return new FeatureProcessor(project, featureSettings.FeatureDefinitionBlock, featureDictionary, rawDataBlock);
    }

    /// <summary>
    /// Returns feature-level settings paired with one property description per attribute. Example:
    /// an attribute Depth of type double yields Name "Depth", Type double, Description "Depth.", an
    /// Optional entry method and an empty default value.
    /// </summary>
    public static Tuple<Dictionary<string, object>, IEnumerable<Dictionary<string, object>>> CreateFeatureDictionary(FeatureData featureData, Trimble.Vce.Interfaces.FeatureDefinitions.GeometryTypes geometryType, uint layer)
    {
      var featureProperties = new Dictionary<string, object>
      {
        { "Name", featureData.Name },
        { "Code", featureData.Code },
        { "GeometryType", geometryType },
        { "Layer", layer }
      };

      var props = new List<Dictionary<string, object>>();
      foreach (var attributeTypeName in featureData.AttributeTypeDictionary)
      {
        var propertyName = attributeTypeName.Key;
        var prop = new Dictionary<string, object>
        {
          { "Name", propertyName },
          { "Type", attributeTypeName.Value }, // string, double, int
          { "Description", propertyName + "." },
          { "EntryMethod", Trimble.Vce.Interfaces.FeatureDefinitions.EntryMethods.Optional },
          { "DefaultValue", string.Empty }
        };

        props.Add(prop);
      }

      var featureDictionary = new Tuple<Dictionary<string, object>, IEnumerable<Dictionary<string, object>>>(featureProperties, props);
      return featureDictionary;
    }
  }
}
