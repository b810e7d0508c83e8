/*
 * Holds one feature's name, code, category, layer, geometry and string attributes, and supplies
 * static helpers that read the name and category from an attribute list and infer a type for each
 * attribute value. GetAttributeTypeDictionary drives type inference through
 * FeatureAttributeTypeParser and also appends entries to the list it is given, so that list grows.
 */
using System;
using System.Collections.Generic;
using Trimble.Vce.Interfaces.FeatureDefinitions;

namespace TBCQuadri ;

internal class FeatureData
{
    public string Name { get; set; }
    public string Code { get; set; }

    public string Category { get; set; }

    public List<KeyValuePair<string, string>> Attributes { get; set; }
    public Dictionary<string, AttributeTypes> AttributeTypeDictionary { get; set; }

    public uint Layer { get; set; }

    public GeometryTypes GeometryType { get; set; }

    /// <summary>
    /// Tests date/time first, then integer, then double, and falls back to string, all with
    /// current-culture parsing. A parsed date is split by reparsing it. "3/4/2021" still parses
    /// with a midnight time appended, so it is a Date. "10:30" only parses behind a fixed date, so
    /// it is a Time. "3/4/2021 10:30" passes neither, so it is both.
    /// </summary>
    private static AttributeTypes[] FeatureAttributeTypeParser(string value)
    {
        if (DateTime.TryParse(value, out _))
        {
            if (DateTime.TryParse(value + @" 12:00:00 AM", out _))
                return new[] { AttributeTypes.Date };
            if (DateTime.TryParse(@"1/1/2022 " + value, out _))
                return new[] { AttributeTypes.Time };
            return new[] { AttributeTypes.Date, AttributeTypes.Time };
        }

        if (int.TryParse(value, out _)) return new[] { AttributeTypes.Integer };

        return double.TryParse(value, out _) ? new[] { AttributeTypes.Double } : new[] { AttributeTypes.String };
    }

    public static Dictionary<string, AttributeTypes> GetAttributeTypeDictionary(
        List<KeyValuePair<string, string>> attributes)
    {
        var dic = new Dictionary<string, AttributeTypes>();
        var addlist = new List<KeyValuePair<string, string>>();
        foreach (var pair in attributes)
        {
            var result = FeatureAttributeTypeParser(pair.Value);
            // The parser returns one or two types, and two means a combined date-and-time value.
            if (result.Length == 1)
            {
                dic.Add(pair.Key, result[0]);
            }
            else if (result.Length > 1)
            {
                // An ambiguous value is keyed only under suffixed names such as "Start (Date)" and
                // "Start (Time)", never under its original key. A repeated key makes Add throw.
                foreach (var r in result)
                {
                    var name = pair.Key + @" (" + r + @")";
                    dic.Add(name, r);
                    addlist.Add(new KeyValuePair<string, string>(name, pair.Value));
                }
            }
        }


        // These are appended after the loop because adding to attributes while enumerating it
        // would throw.
        foreach (var pair in addlist) attributes.Add(new KeyValuePair<string, string>(pair.Key, pair.Value));

        return dic;
    }

    public static string GetFeatureName(List<KeyValuePair<string, string>> attributes)
    {
        // Returns the value of the first matching key, or null when there is none. GetCategoryName
        // works the same way.
        var index = attributes.FindIndex(p => p.Key == @"Feature Definition Name");
        if (index == -1)
            return null;

        return attributes[index].Value;
    }

    public static string GetCategoryName(List<KeyValuePair<string, string>> attributes)
    {
        var index = attributes.FindIndex(p => p.Key == @"Category");
        if (index == -1)
            return null;

        return attributes[index].Value;
    }
}
