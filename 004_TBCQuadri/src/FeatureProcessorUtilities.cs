using System;
using System.Collections.Generic;
using System.Linq;
using TBCQuadri.Proxies;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Features.FeatureCoding;
using Trimble.Vce.Interfaces.Client;
using Trimble.Vce.Interfaces.FeatureCoding;
using Trimble.Vce.Interfaces.FeatureDefinitions;
using Trimble.Vce.Interfaces.SnapIn;
using Trimble.Vce.Interfaces.Data;

namespace TBCQuadri
{
	public static class FeatureProcessorUtilities
	{
		/// <summary>
		/// Find a feature definition by name.
		/// </summary>
		/// <param name="featureDefinitionBlock">The  feature definition block.</param>
		/// <param name="name">The feature definition name.</param>
		/// <returns>Returns the feature definition with a matching name, if there is a match, otherwise, it returns null.</returns>
		public static IFeatureDefinition FindFeatureDefinitionByName(IFeatureDefinitionBlock featureDefinitionBlock, string name)
		{
			// Names compare ordinally and case-sensitively; a null name returns null without
			// scanning, and the first match wins when names repeat.
			return name == null ? null : featureDefinitionBlock.FeatureDefinitions.FirstOrDefault(fd => string.Equals(fd.Name, name));
		}
		
		/// <summary>
		/// Get a feature definition based on its name, otherwise, create a new instance.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="featureDefinitionBlock">The feature definition block.</param>
		/// <param name="featureDescription">The attributes dictionary and attribute dictionary collection.</param>
		/// <param name="rawDataBlock">The raw data block.</param>
		/// <returns>The feature definition.</returns>
		/// <exception cref="NotSupportedException">Occurs when the dictionary doesn't contain the key.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Occurs when an unknown feature geometry type is passed into this method.</exception>
		public static IFeatureDefinition GetFeatureDefinition(IProject project, IFeatureDefinitionBlock featureDefinitionBlock, Tuple<Dictionary<string, object>, IEnumerable<Dictionary<string, object>>> featureDescription, IRawDataBlockProxy rawDataBlock = null)
		{
			var featureDictionary = featureDescription.Item1;
			// GetValue defaults to mandatory, so a missing or non-string "Name" throws
			// NotSupportedException here before any lookup; the null default is never used.
			var name = GetValue(featureDictionary, "Name", (string)null);
			var result = FindFeatureDefinitionByName(featureDefinitionBlock, name);

			if (result != null)
			{
				return result;
			}

			// "GeometryType" and "Code" are also mandatory, so a description that lacks them fails
			// even when the name lookup would have missed anyway.
			var geometryType = GetValue(featureDictionary, "GeometryType", GeometryTypes.Point);
			var code = GetValue(featureDictionary, "Code", (string) null);

			// Second lookup by code and geometry type, so an existing definition under another
			// name is reused instead of creating a duplicate code.
			result = featureDefinitionBlock.FeatureDefinitions.Lookup(code, geometryType);

			if (result != null)
			{
				return result;
			}

			// Only reached when neither the name nor the code and geometry pair matched.
			return CreateFeatureDefinition(project, featureDefinitionBlock, featureDictionary, featureDescription.Item2, rawDataBlock);
		}
		
		/// <summary>
		/// Create a feature definition.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="featureDefinitionBlock">The feature definition block.</param>
		/// <param name="featureDictionary">The attribute dictionary collection.</param>
		/// <param name="attributeDictionaryCollection"></param>
		/// <param name="rawDataBlock">The raw data block.</param>
		/// <returns>The feature definition.</returns>
		/// <exception cref="NotSupportedException">Occurs when the dictionary doesn't contain the key.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Occurs when an unknown feature geometry type is passed into this method.</exception>
		public static IFeatureDefinition CreateFeatureDefinition(IProject project, IFeatureDefinitionBlock featureDefinitionBlock, Dictionary<string, object> featureDictionary, IEnumerable<Dictionary<string, object>> attributeDictionaryCollection, IRawDataBlockProxy rawDataBlock = null)
		{
			var geometryType = GetValue(featureDictionary, "GeometryType", GeometryTypes.Point);
			// The definition is added to the block and recorded with the raw data block before any
			// property is set, so a later throw on a missing key leaves a partly filled definition
			// behind.
			var result = CreateFeatureDefinition(featureDefinitionBlock, geometryType, rawDataBlock);


			result.Code = GetValue(featureDictionary, "Code", (string)null);
			result.Name = GetValue(featureDictionary, "Name", (string)null);
			// "Category" is optional; when it is absent or not a string, the category falls back
			// to "Quadri".
			if (!TrySetValue<string>(featureDictionary, "Category", value => result.Category = value))
			{
				result.Category = "Quadri";
			}

			// "Layer" must be a boxed uint serial number to be used directly; any other type or a
			// missing key links a layer named after the definition instead.
			if (!TrySetValue<uint>(featureDictionary, "Layer", value => result.Layer = value))
			{
				// Must run after Name is set, because the layer is found or created by the
				// definition's name.
				LinkLayer(project, result, rawDataBlock);
			}

			// Each attribute description adds a new attribute definition; no check is made for an
			// existing attribute of the same name.
			foreach (var attributeDictionary in attributeDictionaryCollection)
			{
				CreateAttributeDefinition(result, attributeDictionary, rawDataBlock);
			}

			return result;
		}

		/// <summary>
		/// Create a feature definition.
		/// </summary>
		/// <param name="featureDefinitionBlock">The feature definition block.</param>
		/// <param name="geometryType">The feature geometry type.</param>
		/// <param name="rawDataBlock">The raw data block.</param>
		/// <returns>The feature definition.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Occurs when an unknown feature geometry type is passed into this method.</exception>
		private static IFeatureDefinition CreateFeatureDefinition(IFeatureDefinitionBlock featureDefinitionBlock, GeometryTypes geometryType, IRawDataBlockProxy rawDataBlock = null)
		{
			IFeatureDefinition result;

			// Only point, line and polygon definitions can be created; any other geometry type
			// throws before anything is added.
			switch (geometryType)
			{
				case GeometryTypes.Point:
					result = featureDefinitionBlock.FeatureDefinitions.Add(GeometryTypes.Point);
					break;
				case GeometryTypes.Line:
					result = featureDefinitionBlock.FeatureDefinitions.Add(GeometryTypes.Line);
					break;
				case GeometryTypes.Polygon:
					result = featureDefinitionBlock.FeatureDefinitions.Add(GeometryTypes.Polygon);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(geometryType), geometryType, null);
			}

			// Recording the serial number ties the new object to the import block; without a raw
			// data block the object is created but not recorded.
			if(rawDataBlock != null)
			{
				rawDataBlock.RelatedObjects.Add(result.SerialNumber);
			}

			return result;
		}
		
		/// <summary>
		/// Link feature definition layer to feature definition.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <param name="featureDefinition">The feature definition.</param>
		/// <param name="rawDataBlock">The raw data block.</param>
		internal static ILayer LinkLayer(IProject project, IFeatureDefinition featureDefinition, IRawDataBlockProxy rawDataBlock = null)
		{
			var layerCollection = (LayerCollection)project.GetMemberContainer(MandatoryContainers.Layers);

			// An existing layer of the same name is reused and not recorded, since the import did
			// not create it.
			var layer = layerCollection.GetLayer(featureDefinition.Name); 

			if (layer == null)
			{
				layer = (Layer)layerCollection.Add(typeof(Layer));
				layer.SetName = featureDefinition.Name;

                if (rawDataBlock != null)
                {
	                rawDataBlock.RelatedObjects.Add(layer.SerialNumber);
                }
			}

			// Runs for both the found and the new layer, so the definition always ends up pointing
			// at a layer with its own name.
			featureDefinition.Layer = layer.SerialNumber;
			return layer;
		}

		private static IAttributeDefinition CreateAttributeDefinition(IFeatureDefinition featureDefinition, Dictionary<string, object> attributeDictionary, IRawDataBlockProxy rawDataBlock = null)
		{
			// "Type" is mandatory and must be an AttributeTypes value; it fixes which typed
			// seeding overload runs below.
			var type = GetValue(attributeDictionary, "Type", AttributeTypes.String);
			var result = featureDefinition.AttributeDefinitions.Add(type);

			if (rawDataBlock != null)
			{
				rawDataBlock.RelatedObjects.Add(result.SerialNumber);
			}

			// Seeding happens after the definition is added and recorded, so a missing mandatory
			// key leaves an added but unnamed attribute definition.
			SeedAttributeDefinition(result, attributeDictionary);

			return result;
		}
		
		/// <summary>
		/// Attempt to get the value from the dictionary.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="dictionary">The dictionary.</param>
		/// <param name="key">The key.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="mandatoryValue">The mandatory value.</param>
		/// <returns>Returns the retrieved value on successfully finding the key, otherwise it returns the default value.</returns>
		/// <exception cref="NotSupportedException">Occurs when the dictionary doesn't contain the key.</exception>
		private static T GetValue<T>(Dictionary<string, object> dictionary, string key, T defaultValue = default, bool mandatoryValue = true)
		{
			// The value must be present and already of type T; a boxed int under a double or uint
			// key does not match, so with mandatoryValue true (the default) a wrong type throws
			// just as a missing key does and the default is never returned.
			if (dictionary.TryGetValue(key, out var value) && value is T result)
			{
				return result;
			}

			if (mandatoryValue)
			{
				throw new NotSupportedException($"'{key}' key cannot be found in dictionary 'dictionary' while constructing 'IAttributeDefinition'.");
			}

			return defaultValue;
		}
		
		/// <summary>
		/// Attempt to set a value.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="dictionary">The dictionary.</param>
		/// <param name="key">The key.</param>
		/// <param name="setValue">The set value action.</param>
		/// <param name="mandatoryValue">The mandatory value.</param>
		/// <returns>Returns true on successfully parsing a value, otherwise it returns false.</returns>
		/// <exception cref="NotSupportedException">Occurs when the dictionary doesn't contain the key.</exception>
		private static bool TrySetValue<T>(Dictionary<string, object> dictionary, string key, Action<T> setValue, bool mandatoryValue = false)
		{
			if (dictionary.TryGetValue(key, out var value) && value is T result)
			{
				setValue.Invoke(result);
				return true;
			}

			if (mandatoryValue)
			{
				throw new NotSupportedException($"'{key}' key cannot be found in dictionary 'dictionary' while constructing 'IAttributeDefinition'.");
			}

			return false;
		}

		/// <summary>
		/// Seed an attribute definition with a range.
		/// </summary>
		/// <typeparam name="T">The attribute type.</typeparam>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition<T>(IRangeAttributeDefinition<T> attributeDefinition, Dictionary<string, object> attributeDictionary) where T : struct, IComparable, IFormattable, IConvertible, IComparable<T>, IEquatable<T>
		{
			// All three setters are attempted even when one fails, so every key present is
			// applied; the result is true only when all three keys were found with type T.
			var results = new[]
			{
				TrySetValue<T>(attributeDictionary, "DefaultValue", value => attributeDefinition.DefaultValue = value),
				TrySetValue<T>(attributeDictionary, "MaximumValue", value => attributeDefinition.MaximumValue = value),
				TrySetValue<T>(attributeDictionary, "MinimumValue", value => attributeDefinition.MinimumValue = value),
			};

			return results.All(a => a);
		}

		/// <summary>
		/// Seed an attribute definition with a name.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			// "Name", "Description" and "EntryMethod" are mandatory for every attribute type.
			attributeDefinition.Name = GetValue(attributeDictionary, "Name", (string)null);
			attributeDefinition.Description = GetValue(attributeDictionary, "Description", (string)null);
			attributeDefinition.EntryMethod = GetValue(attributeDictionary, "EntryMethod", EntryMethods.Edit);

			// The as-casts give null if the definition does not implement the interface for its
			// Type; the typed overloads for file and photo never touch it, while the others would
			// fail on use.
			switch (attributeDefinition.Type)
			{
				case AttributeTypes.Date:
					return SeedAttributeDefinition(attributeDefinition as IDateAttributeDefinition, attributeDictionary);
				case AttributeTypes.Double:
					return SeedAttributeDefinition(attributeDefinition as IDoubleAttributeDefinition, attributeDictionary);
				case AttributeTypes.File:
					return SeedAttributeDefinition(attributeDefinition as IFileAttributeDefinition, attributeDictionary);
				case AttributeTypes.Integer:
					return SeedAttributeDefinition(attributeDefinition as IIntegerAttributeDefinition, attributeDictionary);
				case AttributeTypes.List:
					return SeedAttributeDefinition(attributeDefinition as IListAttributeDefinition, attributeDictionary);
				case AttributeTypes.Photo:
					return SeedAttributeDefinition(attributeDefinition as IPhotoAttributeDefinition, attributeDictionary);
				case AttributeTypes.String:
					return SeedAttributeDefinition(attributeDefinition as IStringAttributeDefinition, attributeDictionary);
				case AttributeTypes.Time:
					return SeedAttributeDefinition(attributeDefinition as ITimeAttributeDefinition, attributeDictionary);
				default:
					throw new ArgumentOutOfRangeException(nameof(attributeDefinition), attributeDefinition, null);
			}
		}

		/// <summary>
		/// Seed an attribute definition with a date time.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IDateAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			var results = new[]
			{
				TrySetValue<DateTime>(attributeDictionary, "DefaultValue", value => attributeDefinition.DefaultValue = value),
				TrySetValue<DateDisplayFormats>(attributeDictionary, "DisplayFormat", value => attributeDefinition.DisplayFormat = value),
			};

			return results.All(a => a);
		}

		/// <summary>
		/// Seed an attribute definition with a double.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IDoubleAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			// The range overload runs first and sets default, maximum and minimum as doubles;
			// "Decimals" must be a boxed byte.
			var results = new[]
			{
				SeedAttributeDefinition<double>(attributeDefinition, attributeDictionary),
				TrySetValue<byte>(attributeDictionary, "Decimals", value => attributeDefinition.Decimals = value),
			};

			return results.All(a => a);
		}

		/// <summary>
		/// Seed an attribute definition with a file.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IFileAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			return true;
		}

		/// <summary>
		/// Seed an attribute definition with a integer.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IIntegerAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			var results = new[]
			{
				SeedAttributeDefinition<int>(attributeDefinition, attributeDictionary),
			};

			return results.All(a => a);
		}

		/// <summary>
		/// Seed an attribute definition with a list.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IListAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			// "Items" and "DefaultItemIndex" are mandatory here despite the defaults; "Items" can
			// be any IEnumerable of strings and is copied into an array.
			var allowedValues = GetValue<IEnumerable<string>>(attributeDictionary, "Items", Array.Empty<string>());
			attributeDefinition.Items = allowedValues.ToArray();
			attributeDefinition.DefaultItemIndex = GetValue(attributeDictionary, "DefaultItemIndex", 0);
			return true;
		}

		/// <summary>
		/// Seed an attribute definition with a photo.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IPhotoAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			return true;
		}

		/// <summary>
		/// Seed an attribute definition with a string.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(IStringAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
			// "MaximumLength" must be a boxed uint; a boxed int does not match and the length
			// stays unset.
			var results = new[]
			{
				TrySetValue<string>(attributeDictionary, "DefaultValue", value => attributeDefinition.DefaultValue = value),
				TrySetValue<uint>(attributeDictionary, "MaximumLength", value => attributeDefinition.MaximumLength = value),
			};

			return results.All(a => a);
		}

		/// <summary>
		/// Seed an attribute definition with a time.
		/// </summary>
		/// <param name="attributeDefinition">The attribute definition.</param>
		/// <param name="attributeDictionary">The attribute dictionary.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		private static bool SeedAttributeDefinition(ITimeAttributeDefinition attributeDefinition, Dictionary<string, object> attributeDictionary)
		{
						// Time definitions take their default as a DateTime, the same as date
						// definitions; only the display format type differs.
						var results = new[]
			{
				TrySetValue<DateTime>(attributeDictionary, "DefaultValue", value => attributeDefinition.DefaultValue = value),
				TrySetValue<TimeDisplayFormats>(attributeDictionary, "DisplayFormat", value => attributeDefinition.DisplayFormat = value),
			};

			return results.All(a => a);
		}

		/// <summary>
		/// Set the attribute value with the given object value.
		/// </summary>
		/// <param name="attribute">The attribute.</param>
		/// <param name="value">The object value.</param>
		/// <returns>Returns true on success, false otherwise.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Occurs when an unknown attribute type is passed into this method.</exception>
		public static bool SetAttributeValue(IAttributeBase attribute, object value)
		{
			// Returns false when the value cannot be used for the attribute's type; only an
			// unknown attribute type throws.
			switch (attribute.Type)
			{
				case AttributeTypes.String:
					if (attribute is IStringAttribute stringAttribute && value is string stringValue)
					{
						stringAttribute.Value = stringValue;
						return true;
					}

					break;
				case AttributeTypes.Double:
				{
					if (!(attribute is IDoubleAttribute doubleAttribute))
					{
						return false;
					}

					double doubleValue;

					// Strings are parsed with the current culture, so "1,5" and "1.5" depend on
					// the machine settings; on a failed parse the value is left unchanged.
					if (value is string stringDoubleValue)
					{
						var result = double.TryParse(stringDoubleValue, out var tempDoubleValue);

						if (result)
						{
							doubleAttribute.Value = tempDoubleValue;
						}

						return result;
					}

					// Only an exact boxed double is taken; a boxed int or float returns false
					// rather than converting.
					if (value is double realDoubleValue)
					{
						doubleValue = realDoubleValue;
					}
					else
					{
						return false;
					}

					doubleAttribute.Value = doubleValue;
					return true;
				}
				case AttributeTypes.Integer:
				{
					if (!(attribute is IIntegerAttribute integerAttribute))
					{
						return false;
					}

					int intValue;

					if (value is string stringInt)
					{
						var result = int.TryParse(stringInt, out var tempIntValue);

						if (result)
						{
							integerAttribute.Value = tempIntValue;
						}

						return result;
					}

					// Only a boxed int is taken; a long or a double such as 3.0 returns false.
					if (value is int realIntValue)
					{
						intValue = realIntValue;
					}
					else
					{
						return false;
					}

					integerAttribute.Value = intValue;
					return true;
				}
				case AttributeTypes.Date:
				{
					if (!(attribute is IDateAttribute dateAttribute))
					{
						return false;
					}

					DateTime dateValue;

					if (value is string stringDate)
					{
						var result = DateTime.TryParse(stringDate, out var tempDateValue);

						if (result)
						{
							dateAttribute.Value = tempDateValue;
						}

						return result;
					}

					if (value is DateTime realDateValue)
					{
						dateValue = realDateValue;
					}
					else
					{
						return false;
					}
					
					dateAttribute.Value = dateValue;
					return true;
				}
				case AttributeTypes.Time:
				{
					if (!(attribute is ITimeAttribute timeAttribute))
					{
						return false;
					}

					DateTime timeValue;

					if (value is string stringTime)
					{
						// A time string is parsed as a full DateTime, so a bare time like "14:30"
						// gets today's date.
						var result = DateTime.TryParse(stringTime, out var tempTimeValue);

						if (result)
						{
							timeAttribute.Value = tempTimeValue;
						}

						return result;
					}

					if (value is DateTime realTimeValue)
					{
						timeValue = realTimeValue;
					}
					else
					{
						return false;
					}
					
					timeAttribute.Value = timeValue;
					return true;
				}
				case AttributeTypes.List:

					// The string is assigned as is; it is not checked against the definition's
					// items.
					if (attribute is IListAttribute listAttribute && value is string listValue)
					{
						listAttribute.Value = listValue;
						return true;
					}

					break;
				case AttributeTypes.File:
					if (attribute is IFileAttribute fileAttribute && value is IFilePropertiesSnapIn fileValue)
					{
						fileAttribute.Value = fileValue;
						return true;
					}

					break;
				case AttributeTypes.Photo:
					if (attribute is IPhotoAttribute photoAttribute && value is IFilePropertiesSnapIn photoValue)
					{
						photoAttribute.Value = photoValue;
						return true;
					}

					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(attribute), attribute, null);
			}

			return false;
		}

		/// <summary>
		/// Set the feature code and attributes on a raw feature code host.
		/// </summary>
		/// <param name="featureCodeHost">The raw feature code host.</param>
		/// <param name="featureCodeDefinition">The feature code definition.</param>
		/// <param name="project">The project.</param>
		public static void SetFeatureCode(IFeatureCodeHost featureCodeHost, IFeatureCodeDefinition featureCodeDefinition, IProject project)
		{
			// The first observation only parses the code text into feature nodes; it is not tied
			// to any host.
			var featureCodeObservation = new FeatureCodeObservation(project);
			featureCodeObservation.UpdateFeatureCode(featureCodeDefinition.Code);

			// The second observation is filled from the host first so its existing data is kept,
			// and only the nodes from the parsed code replace its feature nodes before the raw
			// feature is updated.
			var hostFeatureCodeObservation = new FeatureCodeObservation(project);
			hostFeatureCodeObservation.Populate(featureCodeHost);

			hostFeatureCodeObservation.UpdateFeatureNodes(featureCodeObservation.FeatureNodeList);
			hostFeatureCodeObservation.UpdateRawFeature();
		}

		/// <summary>
		/// Set the feature code for the first feature code host.
		/// </summary>
		/// <param name="featureHost">The raw feature host.</param>
		/// <param name="featureCodeDefinition">The feature code definition.</param>
		/// <param name="project">The project.</param>
		public static void SetFeatureCode(IFeatureHost featureHost, IFeatureCodeDefinition featureCodeDefinition, IProject project)
		{
			// Only the first feature code host is updated; when the host provides nothing or has
			// no code hosts, the call does nothing.
			var featureCodeHost = featureHost.Provide()?.FeatureCodeHosts.FirstOrDefault();

			if (featureCodeHost != null)
			{
				SetFeatureCode(featureCodeHost, featureCodeDefinition, project);
			}
		}
	}
}
