/*
 * Reads named values from a Quadri feature's attribute list of string key/value pairs. Text
 * lookups fall back to a generated name, the geometry type or an empty string, while numeric
 * lookups parse with the invariant culture and give NaN when missing or unparsable. ReferentData
 * gathers the referent values of one feature, and IsValid tells whether the extent and both
 * station bounds parsed.
 */
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Trimble.Vce.Data;
using Trimble.Vce.Data.Construction;
using Trimble.Vce.Data.Construction.IFC;
using Trimble.Vce.Data.Construction.IFC.DataRecords;
using Trimble.Vce.Geometry.PolySeg;
using Trimble.Vce.ForeignCad;
using Trimble.Vce.Gem;
using Trimble.Vce.Geometry;
using Trimble.Vce.Interfaces.BIMInterfaces;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.SnapIn;

namespace TBCQuadri.Utilities
{
  public static class QuadriObjectUtilities
  {
    public static string GetFeatureName(Feature feature)
    {
      // Find returns a default pair when no key matches, whose Value is null, so a missing key
      // reaches the fallback.
      var str = feature.Attributes.Find(x => x.Key == "OBJ_NAME").Value;
      if (string.IsNullOrEmpty(str))
      {
        // Example: a feature with Id 42 and no name becomes "From Quadri (42)".
        str = $"From Quadri ({feature.Id})";
      }

      return str;
    }

    public static string GetQuadriType(Feature feature)
    {
      var str = feature.Attributes.Find(x => x.Key == "OBJ_TYPE_NAME").Value;
      if (string.IsNullOrEmpty(str) && feature.Geometry != null)
      {
        // Example: geometry of type NDAPI_Polyline yields "Polyline".
        str = SanitizeQuadriName(feature.Geometry.GetType().Name);
      }

      return str;
    }

    private static string SanitizeQuadriName(string name)
    {
      // The six-character prefix is removed only at the start; other names pass through unchanged.
      if (name.StartsWith("NDAPI_"))
      {
        name = name.Substring(6);
      }

      return name;
    }

    /// <summary>
    /// Null Attributes and a missing key both give an empty string.
    /// </summary>
    public static string GetSourceFeatureGuid(Feature feature) => feature.Attributes?.Find(x => x.Key == "SOURCE_FEATURE_GUID").Value ?? string.Empty;

    public static List<string> GetReferentFeatureGUIDs(Feature feature)
    {
      var featureGuids = new List<string>();
      // Keeps every featureGUID entry in list order, duplicates included; null Attributes gives an
      // empty list.
      foreach (KeyValuePair<string, string> attribute in feature.Attributes?.FindAll((x => x.Key == "featureGUID")) ?? new List<KeyValuePair<string, string>>())
        featureGuids.Add(attribute.Value);
      return featureGuids;
    }

    /// <summary>
    /// Only the first featureGUID entry is returned, unlike GetReferentFeatureGUIDs.
    /// </summary>
    public static string GetReferentFeatureGUID(Feature feature) => feature.Attributes?.Find(x => x.Key == "featureGUID").Value ?? string.Empty;

    public static double GetReferentStartExtent(Feature feature)
    {
      string s = feature.Attributes?.Find(x => x.Key == "start extent").Value;
      double result;
      // NumberStyles.Any also accepts thousands separators and exponents, so "1,234.5" gives
      // 1234.5; a missing key passes null, which TryParse rejects, giving NaN.
      return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
    }

    public static double GetReferentStartStation(Feature feature)
    {
      string s = feature.Attributes?.Find(x => x.Key == "start station").Value;
      double result;
      return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
    }

    public static double GetReferentStationAhead(Feature feature)
    {
      string s = feature.Attributes?.Find(x => x.Key == "StationAhead").Value;
      double result;
      return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
    }

    public static double GetReferentStationBack(Feature feature)
    {
      string s = feature.Attributes?.Find(x => x.Key == "StationBack").Value;
      double result;
      return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : double.NaN;
    }

    /// <summary>
    /// Reads the "Increasing" key. Only the exact texts False, FALSE and false give false; a
    /// missing or any other value gives true.
    /// </summary>
    public static bool GetReferentIncreasing(Feature feature)
    {
      switch (feature.Attributes?.Find(x => x.Key == "Increasing").Value)
      {
        case "False":
        case "FALSE":
        case "false":
          return false;
        default:
          return true;
      }
    }

    public static Color ParseColor(string rgbaString)
    {
      int result;
      // The text is read as one signed ARGB integer; for example -16776961 gives opaque blue, and
      // unparsable text gives Color.Empty.
      return !int.TryParse(rgbaString, out result) ? Color.Empty : Color.FromArgb(result);
    }

    public class ReferentData
    {
      public string FeatureGuid { get; set; }

      public double StartExtent { get; set; }

      public double StartStation { get; set; }

      public double StationAhead { get; set; }

      public double StationBack { get; set; }

      public bool Increasing { get; set; }

      /// <summary>
      /// StationAhead and StationBack stay 0, Increasing false and FeatureGuid null, so IsValid
      /// then depends only on startExtent.
      /// </summary>
      public ReferentData(double startExtent, double startStation)
      {
        StartExtent = startExtent;
        StartStation = startStation;
      }

      /// <summary>
      /// Each value goes through its reader, so missing station and extent keys end up as NaN and a
      /// missing Increasing key as true.
      /// </summary>
      public ReferentData(Feature feature)
      {
        StartExtent = QuadriObjectUtilities.GetReferentStartExtent(feature);
        StartStation = QuadriObjectUtilities.GetReferentStartStation(feature);
        StationAhead = QuadriObjectUtilities.GetReferentStationAhead(feature);
        StationBack = QuadriObjectUtilities.GetReferentStationBack(feature);
        Increasing = QuadriObjectUtilities.GetReferentIncreasing(feature);
        FeatureGuid = QuadriObjectUtilities.GetReferentFeatureGUID(feature);
      }

      public override string ToString() => $"GUID: {FeatureGuid}, StartExtent: {StartExtent}, StartStation: {StartStation}, StationAhead: {StationAhead}, StationBack: {StationBack}, Increasing: {Increasing}";

      /// <summary>
      /// StartStation is not checked, so a feature missing only its start station still counts as
      /// valid.
      /// </summary>
      public bool IsValid() => !double.IsNaN(StartExtent) && !double.IsNaN(StationAhead) && !double.IsNaN(StationBack);
    }
  }
}
