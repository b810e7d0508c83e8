/*
 * Describes a feature code by its geometry type, layer and map of attribute names to types. It is
 * used as a hash-set key so that items with the same shape count as one. Equality and hashing
 * ignore Name and FeatureCode. Two items with different codes but the same geometry type, layer
 * and attribute types are therefore treated as equal.
 */
using System.Collections.Generic;
using Trimble.Vce.Interfaces.FeatureDefinitions;

namespace TBCQuadri
{
  internal class FeatureCodeCacheItem
  {
    private Dictionary<string, AttributeTypes> AttributeNameTypeDictionary { get; set; }
    private GeometryTypes GeometryType { get; set; }
    public string Name { get; private set; }
    public string FeatureCode { get; private set; }
    private uint Layer { get; set; }

    public FeatureCodeCacheItem(string featureCode, GeometryTypes geometryType, Dictionary<string, AttributeTypes> attributeTypeNameDictionary, uint layer)
    {
      FeatureCode = featureCode;
      GeometryType = geometryType;
      AttributeNameTypeDictionary = attributeTypeNameDictionary;
      Layer = layer;
    }

    public override bool Equals(object obj)
    {
      // A null argument or one of another type fails the cast and is unequal.
      var other = obj as FeatureCodeCacheItem;
      if (other == null)
      {
        return false;
      }

      if (GeometryType != other.GeometryType)
      {
        return false;
      }

      if (Layer != other.Layer)
      {
        return false;
      }

      var theirDict = other.AttributeNameTypeDictionary;

      // Equal counts plus every key present in the other map with the same type prove the two maps
      // hold the same entries.
      if (AttributeNameTypeDictionary.Count != theirDict.Count)
      {
        return false;
      }

      foreach (var kvp in AttributeNameTypeDictionary)
      {
        if (!theirDict.TryGetValue(kvp.Key, out var theirType))
        {
          return false;
        }

        if (theirType != kvp.Value)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Layer is left out of the hash. Equal items still hash equally, because every hashed field is
    /// also compared in Equals.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = GeometryType.ToString().GetHashCode();
      foreach (var kvp in AttributeNameTypeDictionary)
      {
        var a = kvp.Key.GetHashCode() ^ kvp.Value.GetHashCode();
        // Each entry is combined by XOR, so the result does not depend on dictionary enumeration
        // order and two equal maps with a different insertion order hash equally.
        hash ^= a;
      }
      return hash;
    }
  }
}
