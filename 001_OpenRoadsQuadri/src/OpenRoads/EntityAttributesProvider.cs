/*
 * Turns drawing elements into export records and flat string attribute maps. GetEntityInformation
 * picks an export-information subtype from the corridor context, visibility and feature
 * definition. The attribute methods build name, ID, level, colour and corridor keys, and
 * GetElementECPropertyAttributes walks EC property values recursively into labelled pairs. Three
 * caches are shared by these methods and stay filled until ClearEntityCache runs.
 * BuildCorridorCache has to run for a model before its elements are read, or they get no "Corridor
 * Name".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.ECObjects.Instance;
using Trimble.Quadri.ConnectorCommon.Logging;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.Utilities;
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    /// <summary>
    /// Serves element descriptions and attributes for export, memoising corridor membership and
    /// level lookups across calls.
    /// </summary>
    internal class EntityAttributesProvider : IEntityAttributesProvider
    {
        private readonly ILogger _logger;
        private readonly IDgnECManagerProxy _dgnEcManager;
        /// <summary>
        /// Maps a dependent element's external ID to the corridor it depends on; filled by
        /// BuildCorridorCache and read by GetCorridorName.
        /// </summary>
        private readonly Dictionary<string, ICorridorProxy> _corridorDependentCache = new Dictionary<string, ICorridorProxy>();
        /// <summary>
        /// Holds the (model ID, element ID) pairs of geometric models already scanned, so
        /// BuildCorridorCache does each model only once.
        /// </summary>
        private readonly HashSet<(IModelIdProxy, IElementIdProxy)> _corridorDependentCacheSet = new HashSet<(IModelIdProxy, IElementIdProxy)>();
        /// <summary>
        /// Keyed by model, then level ID; the nullable tuple holds the level's name, level code and
        /// colour, or null when the level could not be resolved.
        /// </summary>
        private readonly Dictionary<IModelIdProxy, Dictionary<ILevelIdProxy, (string, string, int)?>> _levelCache = new Dictionary<IModelIdProxy, Dictionary<ILevelIdProxy, (string, string, int)?>>();

        public EntityAttributesProvider(ILogger logger, IDgnECManagerProxy dgnECManager)
        {
            _logger = logger;
            _dgnEcManager = dgnECManager;
        }

        public ExportEntityInformation GetEntityInformation(IFeaturizedModelEntityProxy entity, string quadriType,
            CorridorInformation corridorInfo)
        {
            var entityName = entity.Name;

            // An unnamed entity falls back to its element description, for both the name and the
            // attribute maps.
            if (string.IsNullOrEmpty(entityName)) entityName = entity.Element.Description;

            // The checks below run in a fixed order and the first match wins: a corridor component
            // is reported as such even when invisible, and invisible elements win over any feature
            // definition.
            if (corridorInfo != null)
            {
                // Corridor components keep their type but get the name suffix instead, so hidden
                // ones stay distinguishable.
                if (entity.Element.IsInvisible) entityName += " (Invisible)";

                return new CorridorComponentExportEntityInformation
                    {
                        Id = entity.GetExternalId(),
                        Name = entityName,
                        QuadriType = quadriType,
                        TypeName = entity.Element.TypeName,
                        CorridorInformation = corridorInfo
                    }
                    ;
            }

            if (entity.Element.IsInvisible)
                return new InvisibleExportEntityInformation
                    {
                        Id = entity.GetExternalId(),
                        Name = entityName,
                        QuadriType = quadriType,
                        TypeName = entity.Element.TypeName
                    }
                    ;

            // The checks are substring tests on the definition name in this order, so a name
            // containing both "Alignment" and "Linear" yields an alignment record.
            if (entity.FeatureDefinition != null)
            {
#pragma warning disable CA1062 // Validate arguments of public methods

                // Alignment feature definitions are like; PDFDivAlignments, alignments etc.
                if (entity.FeatureDefinition.Name.Contains("Alignment"))
                    return new AlignmentExportEntityInformation
                        {
                            Id = entity.GetExternalId(),
                            Name = entityName,
                            QuadriType = quadriType,
                            TypeName = entity.Element.TypeName
                        }
                        ;

                if (entity.FeatureDefinition.Name.Contains("Linear")) return new LinearExportEntityInformation
                {
                    Id = entity.GetExternalId(),
                    Name = entityName,
                    QuadriType = quadriType,
                    TypeName = entity.Element.TypeName
                };

                if (entity.FeatureDefinition.Name.Contains("Terrain"))
                {
                    var terrainModel = new TerrainModelExportEntityInformation
                    {
                        Id = entity.GetExternalId(),
                        Name = entityName,
                        QuadriType = quadriType,
                        TypeName = entity.Element.TypeName,
                        EntityGroupName = entity.FeatureName.Split('\\').Last()
                    };

                    return terrainModel;
                }

                if (entity is ICorridorSurfaceProxy) 
                    return new SurfaceTemplateExportEntityInformation
                        {
                            Id = entity.GetExternalId(),
                            Name = entityName,
                            QuadriType = quadriType,
                            TypeName = entity.Element.TypeName
                        }
                        ;
#pragma warning restore CA1062 // Validate arguments of public methods

                // Any featurized entity not caught above, including those whose definition names
                // match none of the substrings, is non-linear.
                return new NonLinearExportEntityInformation
                    {
                        Id = entity.GetExternalId(),
                        Name = entityName,
                        QuadriType = quadriType,
                        TypeName = entity.Element.TypeName
                    }
                    ;
            }

            // Only entities without a feature definition reach this point, and they carry their
            // level.
            var levelHandle =
                GetLevelHandle(entity.Element.LevelId, entity.DgnModel, entity.Element.DgnModelRef.GetDgnFile());
            // When the level cannot be resolved, the raw level ID text is used as the level name
            // instead.
            var levelName = levelHandle.HasValue
                ? levelHandle.Value.Item1
                : entity.Element.LevelId.ToString();

            return new NonFeaturizedExportEntityInformation
                {
                    Id = entity.GetExternalId(),
                    Name = entityName,
                    QuadriType = quadriType,
                    TypeName = entity.Element.TypeName,
                    Level = levelName
                }
                ;
        }

        public Dictionary<string, string> GetEntityAttributes(IFeaturizedModelEntityProxy entity)
        {
            var entityName = entity.Name;
            if (string.IsNullOrEmpty(entityName)) entityName = entity.Element.Description;

            // Backward compatibility
            var featureName = entity.FeatureName ?? string.Empty;

            // Both casings of each key are written so that consumers using either naming get the
            // same value.
            return new Dictionary<string, string>
                {
                    // Backward compatibility
                    {"NAME", entityName},
                    {"Name", entityName},
                    {"FEATURENAME", featureName},
                    {"Feature Name", featureName},
                    {
                        "ExternalID",
                        string.IsNullOrEmpty(entity.SyncId) ? entity.GetExternalId() : entity.SyncId
                    }
                }
                .Merge(GetElementAttributes(entity.Element));
        }

        public Dictionary<string, string> GetMicroStationElementAttributes(IElementProxy element)
        {
            // Plain elements have no entity name, so the description, or an empty string, serves
            // as the name.
            var entityName = element.Description ?? string.Empty;

            return new Dictionary<string, string>
                {
                    {"Name", entityName}, // Backward compatibility
                    {"NAME", entityName}, // Backward compatibility
                    {"ExternalID", element.GetExternalId()},
                }
                .Merge(GetElementAttributes(element));
        }

        /// <summary>
        /// Collects the attributes common to every element, entity or not, and is merged into both
        /// public attribute maps.
        /// </summary>
        private Dictionary<string, string> GetElementAttributes(IElementProxy element)
        {
            var elementAttributes = new Dictionary<string, string>
            {
                {"Type Name", element.TypeName},
                {"Element Type", element.ElementType.ToString()},
                {"Element ID", element.ElementId.ToString()},

                // Internal IDs
                {"Internal ID", element.GetExternalId()},

                {"Description", element.Description ?? string.Empty},

                // Backward compatibility
                {"EC_LEVEL_ID", element.LevelId.ToString()},
                {"EC_DESC", element.Description ?? string.Empty},
                {"TYPENAME", element.TypeName},
                {"ELEMENT_ID", element.ElementId.ToString()},
                {"LEVEL_ID", element.LevelId.ToString()},
                {"ELTYPE", element.ElementType.ToString()}
            };

            var corridorName = GetCorridorName(element);
            // Added only for elements found in the corridor cache, so it depends on
            // BuildCorridorCache having run for the element's model.
            if (!string.IsNullOrEmpty(corridorName)) elementAttributes.Add("Corridor Name", corridorName);

            var levelHandle = GetLevelHandle(element.LevelId, element.DgnModel, element.DgnModelRef.GetDgnFile());
            // Level, level code and level-driven colour are all left out when the level lookup
            // fails.
            if (levelHandle.HasValue)
            {
                elementAttributes.Add("Level", levelHandle.Value.Item1);
                elementAttributes.Add("Level Code", levelHandle.Value.Item2);

                // A by-level colour is taken from the level's colour value; ColorSource is a
                // single value, so this and the by-cell branch below never both add "Color".
                if (element.ElementColor.Source == ColorSource.ByLevel)
                    elementAttributes.Add("Color", levelHandle.Value.Item3.ToString());
            }

            if (element.ElementColor.Source == ColorSource.ByCell)
                elementAttributes.Add("Color", element.ElementColor.Color.ToString());

            return elementAttributes;
        }

        /// <summary>
        /// A list is returned rather than a dictionary, so labels that repeat, such as members of
        /// the same struct type, are all kept.
        /// </summary>
        public List<KeyValuePair<string, string>> GetElementECPropertyAttributes(IElementProxy element,
            ECPropertySettings ecPropertySettings)
        {
            var attributes = new List<KeyValuePair<string, string>>();

            // The instance collection is disposed once all its instances are read; the flag asks
            // for every EC property rather than a reduced set.
            using (var instanceCollection = _dgnEcManager.GetElementProperties(element, ecPropertySettings.ExportAllECProperties))
            {
                foreach (var instance in instanceCollection.Instances)
                {
                    var ecClass = instance.ClassDefinition;
                    // The argument true takes in properties inherited from base classes as well.
                    foreach (var ecProperty in ecClass.Properties(true))
                    {
                        var propertyValue = instance.GetPropertyValue(ecProperty.Name);

                        // Properties with no value on this instance are skipped entirely, so they
                        // produce no "None" entry.
                        if (propertyValue == null) continue;

                        // Each top-level label starts with the marker and the class display label,
                        // e.g. "__ECPROP__:Pipe".
                        PopulateECPropertyAttributes(element, propertyValue, attributes, ecPropertySettings.EvaluateECExpressions,
                            $"__ECPROP__:{ecClass.DisplayLabel}");
                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// Reads the element's "Volume" EC property and converts it with a linear unit factor.
        /// </summary>
        public Dictionary<string, string> GetVolumeAttribute(IElementProxy element, double conversionParam)
        {
            var volume = 0.0;
            foreach (var instance in
                DgnECManager.Manager.GetElementProperties(
                    ((ElementProxy)element).BackingElement, // Intended hack to access backing element
                    ECQueryProcessFlags.AllBaseElementProperties)
            )
            {
                var val = instance.GetPropertyValue("Volume");
                // Stops at the first instance whose Volume can be read as a double; instances
                // without one are skipped.
                if (val == null || !val.TryGetDoubleValue(out volume)) continue;

                break;
            }

            // Volume is cubic, so the linear factor is applied three times, e.g. 2.0 with a factor
            // of 0.1 gives 0.002.
            volume = volume * conversionParam * conversionParam * conversionParam;
            return new Dictionary<string, string>
                {{"Volume", volume.ToString("G", CultureInfo.InvariantCulture)}};
        }

        /// <summary>
        /// Recursively flattens one property value into label/value pairs, growing the label with a
        /// backslash-separated path at each level.
        /// </summary>
        private void PopulateECPropertyAttributes(IElementProxy element, IECPropertyValueProxy propertyValue,
            List<KeyValuePair<string, string>> attributes, bool evaluateECExpressions, string propertyLabel)
        {
            // Each array item gets the array's display label and a 1-based index, e.g.
            // "__ECPROP__:Pipe\Points (2)" for the second item.
            if (propertyValue.IsArray)
            {
                var index = 1;
                foreach (var v in propertyValue.ContainedValues)
                {
                    var propName = propertyValue.Property.DisplayLabel;
                    var propLabel = propertyLabel + 
                        (propertyLabel == "__ECPROP__:" ? string.Empty : "\\") + 
                        propName + 
                        $" ({index})"; // Element::GetPropertyAccessString uses indexes starting from 1

                    PopulateECPropertyAttributes(element, v, attributes, evaluateECExpressions, propLabel);
                    index++;
                }
            }
            else if (propertyValue.IsStruct)
            {
                // Every struct member is passed the same label, ending in the struct type's label;
                // the member's own label is added in the primitive branch.
                foreach (var v in propertyValue.ContainedValues)
                {
                    var propLabel = propertyLabel + 
                        (propertyLabel == "__ECPROP__:" ? string.Empty : "\\") +
                        propertyValue.Type.DisplayLabel;

                    PopulateECPropertyAttributes(element, v, attributes, evaluateECExpressions, propLabel);
                }
            }
            else if (propertyValue.IsPrimitive)
            {
                // Calculated values are worked out only when expression evaluation is on and they
                // have not been calculated yet.
                if (propertyValue is IECCalculatedPropertyValueProxy calculatedPropertyValue && evaluateECExpressions)
                {
                    if (calculatedPropertyValue.State == CalculatedPropertyState.NotCalculatedYet)
                        calculatedPropertyValue.Calculate();

                    calculatedPropertyValue.ShouldCalculatePropertyValue = evaluateECExpressions;
                }

                propertyLabel = propertyLabel + 
                    (propertyLabel == "__ECPROP__:" ? string.Empty : "\\") +
                    propertyValue.Property.DisplayLabel;
                // Only values readable as strings are added; an empty string is written as "None".
                if (propertyValue.TryGetStringValue(out var propStringValue))
                {
                    // A "Level" property is written unchanged only if the element's own level
                    // resolves. Otherwise the value is read as a level ID, and its level
                    // attributes replace the pair.
                    if (propertyValue.Property.DisplayLabel == "Level")
                    {
                        var levelHandle = GetLevelHandle(element.LevelId, element.DgnModel, element.DgnModelRef.GetDgnFile());
                        if (!levelHandle.HasValue)
                        {
                            GetLevelFromECProperty(element, propStringValue, attributes);
                            return;
                        }

                        attributes.Add(new KeyValuePair<string, string>(propertyLabel, string.IsNullOrEmpty(propStringValue) ? "None" : propStringValue));
                    }
                    else attributes.Add(new KeyValuePair<string, string>(propertyLabel, string.IsNullOrEmpty(propStringValue) ? "None" : propStringValue));
                }
            }
            else // for a struct array ...
                throw new NotSupportedException("Property value is unsupported.");
        }

        /// <summary>
        /// Resolves a level from an EC property string that holds a numeric level ID and adds its
        /// name, code and by-level colour.
        /// </summary>
        private void GetLevelFromECProperty(IElementProxy element, string propertyValueString,
            List<KeyValuePair<string, string>> attributes)
        {
            int levelIdNumber;
            // A value that is not an integer, such as a level name, adds nothing.
            if (!int.TryParse(propertyValueString, out levelIdNumber)) return;

            // The level is looked up in the element's own model, through the same cache used
            // elsewhere.
            var levelId = new LevelIdProxy((LevelId)levelIdNumber);
            var levelHandle = GetLevelHandle(levelId, element.DgnModel, element.DgnModelRef.GetDgnFile());
            if (!levelHandle.HasValue) return;

            attributes.Add(new KeyValuePair<string, string>("Level", levelHandle.Value.Item1));
            attributes.Add(new KeyValuePair<string, string>("Level Code", levelHandle.Value.Item2));
            if (element.ElementColor.Source == ColorSource.ByLevel)
                attributes.Add(new KeyValuePair<string, string>("Color",
                    levelHandle.Value.Item3.ToString()));
        }

        /// <summary>
        /// Empties all three caches, so the next reads rebuild corridor membership and level data
        /// from the models.
        /// </summary>
        public void ClearEntityCache()
        {
            _corridorDependentCache.Clear();
            _corridorDependentCacheSet.Clear();
            _levelCache.Clear();
        }

        public void BuildCorridorCache(IGeometricModelProxy geometricModel)
        {
            // The key is the model ID and element ID of the geometric model; a repeated key means
            // this model was already scanned, so nothing is redone.
            var key = (geometricModel.Element.DgnModel.GetModelId(), geometricModel.Element.ElementId);
            if (!_corridorDependentCacheSet.Add(key)) return;

            // When a dependent hangs off more than one corridor, the corridor scanned last is the
            // one stored for it.
            foreach (var corridor in geometricModel.Corridors)
            foreach (var dependent in corridor.Element.GetDependents())
                if (dependent.TypeName != "Application Data")
                    _corridorDependentCache[dependent.GetExternalId()] = corridor;
        }

        private string GetCorridorName(IElementProxy elem)
        {
            // Elements not found in the cache get an empty name, which GetElementAttributes treats
            // as no corridor.
            return _corridorDependentCache.TryGetValue(elem.GetExternalId(), out var corridor)
                    ? corridor.Name
                    : string.Empty;
        }

        /// <summary>
        /// Caches per model and then per level ID, so equal level IDs in different models are
        /// resolved separately.
        /// </summary>
        private (string, string, int)? GetLevelHandle(ILevelIdProxy levelId, IDgnModelProxy model, IDgnFileProxy file)
        {
            return _levelCache
                .GetOrCreate(model.GetModelId())
                .GetOrCreate(levelId, () =>
                {
                    try
                    {
                        var levelHandle = model.GetLevelCache()
                            .GetLevel(levelId);
                        // A level counts only if its handle is valid and reports no error status;
                        // the colour is taken with the owning file passed in.
                        return levelHandle.IsValid && levelHandle.IsStatusNone()
                            ? (levelHandle.Name, levelHandle.LevelCode, levelHandle.GetColor(file))
                            : ((string, string, int)?)null;
                    }
                    catch (Exception e)
                    {
                        // A failing lookup is logged at debug level and treated like a missing
                        // level, so the export carries on without level attributes.
                        _logger.Log($"Error in retrieving level handle for levelId: {levelId}.", LogEntryType.Debug, e);
                    }
                    return null;
                });
        }
    }
}
