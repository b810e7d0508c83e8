/*
 * Builds a tree of exportable entities from ExportedData.FeaturesInfo so they can be shown and
 * selected. ExportedElements creates six featurized groups and two other groups, then routes each
 * FeaturesInfo entry by its runtime type into nested dictionaries; non-featurized entries are
 * grouped by level and then by QuadriType instead. Every leaf is an ElementToExport holding only a
 * display name, stored under the entity's FeaturesInfo key, so that key links the tree back to the
 * exported data. GetDefaultSelectionValues then walks the featurized groups to collect the keys
 * that start out selected.
 */
using System.Collections.Generic;
using OpenRoadsQuadri.Entities.Export;
using OpenRoadsQuadri.Utilities;

namespace OpenRoadsQuadri.Elements
{
    /// <summary>
    /// Featurized group with a flat map from entity key to leaf; ExportedElements fills it, but
    /// GetDefaultSelectionValues does not read it.
    /// </summary>
    class SurfaceTemplates : FeaturizedElement
    {
        public SurfaceTemplates(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, ElementToExport> SurfaceTemplatesToExport { get; } = new Dictionary<string, ElementToExport>();
    }

    /// <summary>
    /// Group for plain MicroStation elements; each leaf keeps the category from the entity
    /// information next to its name.
    /// </summary>
    class MicroStationElement : OtherElement
    {
        public MicroStationElement(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, MicroStationElementToExport> ElementToExport { get; } = new Dictionary<string, MicroStationElementToExport>();
    }

    /// <summary>
    /// Leaf variant created only for MicroStation element entries, so the category survives into
    /// the tree.
    /// </summary>
    class MicroStationElementToExport : ElementToExport
    {
        public MicroStationElementToExport(string name, MicroStationElementCategory category) : base(name)
        {
            Category = category;
        }

        public MicroStationElementCategory Category { get; }
    }

    /// <summary>
    /// Two-level group: the outer key is the terrain entity's EntityGroupName and the inner key is
    /// the entity key.
    /// </summary>
    class TerrainModels : FeaturizedElement
    {
        public TerrainModels(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, Dictionary<string, ElementToExport>> TerrainModelToExport { get; } = new Dictionary<string, Dictionary<string, ElementToExport>>();
    }

    class Alignments : FeaturizedElement
    {
        public Alignments(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, ElementToExport> AlignmentToExport { get; } = new Dictionary<string, ElementToExport>();
    }

    /// <summary>
    /// Middle level of the corridor tree, named after a design stage and keyed by corridor name.
    /// </summary>
    class CorridorDesignStage : FeaturizedElement
    {
        public CorridorDesignStage(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, CorridorName> CorridorNames { get; } = new Dictionary<string, CorridorName>();
    }

    /// <summary>
    /// Lowest corridor group: the outer key is the corridor type and the inner key is the entity
    /// key.
    /// </summary>
    class CorridorName : FeaturizedElement
    {
        public CorridorName(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, Dictionary<string, ElementToExport>> CorridorToExport { get; } = new Dictionary<string, Dictionary<string, ElementToExport>>();
    }

    /// <summary>
    /// Root of the corridor tree, keyed by design stage; a component ends up at
    /// CorridorDesignStages[stage].CorridorNames[name].CorridorToExport[type][key].
    /// </summary>
    class Corridors : FeaturizedElement
    {
        public Corridors(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, CorridorDesignStage> CorridorDesignStages { get; } = new Dictionary<string, CorridorDesignStage>();
    }

    /// <summary>
    /// Leaf node; the entity key is not kept here but is the dictionary key the leaf is stored
    /// under.
    /// </summary>
    class ElementToExport
    {
        public ElementToExport(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Base of the groups held in ExportedElements.FeaturizedElements and of the corridor
    /// sub-nodes; every instance built in this file passes false for isMutualExclusive.
    /// </summary>
    class FeaturizedElement
    {
        public FeaturizedElement(string name, bool isMutualExclusive)
        {
            Name = name;
            IsMutualExclusive = isMutualExclusive;
        }

        public bool IsMutualExclusive { get; }
        public string Name { get; }
    }

    /// <summary>
    /// Flat map from entity key to leaf for entries that arrive as invisible export information.
    /// </summary>
    class InvisibleElement : OtherElement
    {
        public InvisibleElement(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, ElementToExport> ElementToExport { get; } = new Dictionary<string, ElementToExport>();
    }

    class Linears : FeaturizedElement
    {
        public Linears(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, ElementToExport> LinearToExport { get; } = new Dictionary<string, ElementToExport>();
    }

    /// <summary>
    /// Carries no name of its own: its level is the key under which
    /// ExportedElements.NonFeaturizedElements stores it, and its outer dictionary is keyed by
    /// QuadriType.
    /// </summary>
    class NonFeaturizedElement 
    {
        public Dictionary<string, Dictionary<string, ElementToExport>> ElementToExport { get; } = new Dictionary<string, Dictionary<string, ElementToExport>>();
    }

    class NonLinears : FeaturizedElement
    {
        public NonLinears(string name, bool isMutualExclusive) : base(name, isMutualExclusive)
        {
        }

        public Dictionary<string, ElementToExport> NonLinearToExport { get; } = new Dictionary<string, ElementToExport>();
    }

    /// <summary>
    /// Base of the invisible and MicroStation groups, both constructed with
    /// Constants.IsOtherElementSelected as the flag.
    /// </summary>
    class OtherElement 
    {
        public OtherElement(string name, bool isMutualExclusive)
        {
            Name = name;
            IsMutualExclusive = isMutualExclusive;
        }

        public bool IsMutualExclusive { get; }
        public string Name { get; }
    }

    class ExportedElements
    {
        /// <summary>
        /// Order is fixed by the constructor: alignments, terrain models, corridors, non-linears,
        /// linears, surface templates.
        /// </summary>
        public List<FeaturizedElement> FeaturizedElements { get; } = new List<FeaturizedElement>();
        /// <summary>
        /// Keyed by level; a level's group appears only once an entry with that level is routed
        /// here.
        /// </summary>
        public Dictionary<string, NonFeaturizedElement> NonFeaturizedElements { get; } = new Dictionary<string, NonFeaturizedElement>();
        public List<OtherElement> OtherElements { get; } = new List<OtherElement>();

        /// <summary>
        /// Groups are created before the loop and held in locals so the switch below can fill them
        /// directly.
        /// </summary>
        public ExportedElements(ExportedData exportedData)
        {
            var alignments = new Alignments(Constants.Alignments, false);
            FeaturizedElements.Add(alignments);
            var terrainModels = new TerrainModels(Constants.TerrainModels, false);
            FeaturizedElements.Add(terrainModels);
            var corridors = new Corridors(Constants.Corridors, false);
            FeaturizedElements.Add(corridors);
            var nonLinear = new NonLinears(Constants.NonLinears, false);
            FeaturizedElements.Add(nonLinear);
            var linear = new Linears(Constants.Linears, false);
            FeaturizedElements.Add(linear);
            var surfaceTemplates = new SurfaceTemplates(Constants.SurfaceTemplates, false);
            FeaturizedElements.Add(surfaceTemplates);

            var invisible = new InvisibleElement(Constants.Invisible, Constants.IsOtherElementSelected);
            OtherElements.Add(invisible);
            var microStation = new MicroStationElement(Constants.MicroStationElements, Constants.IsOtherElementSelected);
            OtherElements.Add(microStation);

            // FeaturesInfo keys are unique and each entry is handled once, so every entity lands
            // in at most one leaf and the indexer assignments never replace one another in a run.
            foreach (var exportEntity in exportedData.FeaturesInfo)
            {
                var key = exportEntity.Key;
                var entityInformation = exportEntity.Value;

                // The first matching case wins; an entry whose type matches no case is left out of
                // the tree.
                switch (entityInformation)
                {
                    // For example, an entry with level "L1" and QuadriType "Pipe" ends up at
                    // NonFeaturizedElements["L1"].ElementToExport["Pipe"][key].
                    case NonFeaturizedExportEntityInformation feature:
                        NonFeaturizedElements
                            .GetOrCreate(feature.Level)
                            .ElementToExport
                            .GetOrCreate(entityInformation.QuadriType)[key] = new ElementToExport(entityInformation.Name);
                        break;
                    case InvisibleExportEntityInformation _:
                        invisible.ElementToExport[key] = new ElementToExport(entityInformation.Name);
                        break;
                    case MicroStationElementExportEntityInformation microStationElementExportEntityInformation:
                        microStation.ElementToExport[key] =
                            new MicroStationElementToExport(entityInformation.Name,
                                microStationElementExportEntityInformation.Category);
                        break;
                    case AlignmentExportEntityInformation _:
                        alignments.AlignmentToExport[key] = new ElementToExport(entityInformation.Name);
                        break;
                    // Terrain entries get one extra level, their EntityGroupName, between the
                    // group and the entity key.
                    case TerrainModelExportEntityInformation terrainModelExportEntityInformation:
                        terrainModels.TerrainModelToExport
                            .GetOrCreate(terrainModelExportEntityInformation.EntityGroupName)
                            [key] = new ElementToExport(entityInformation.Name);
                        break;
                    // The factories give new stage and name nodes their names from the corridor
                    // information; the type level uses the single-argument GetOrCreate like the
                    // other plain dictionaries here.
                    case CorridorComponentExportEntityInformation corridorSurfaceEntityInfo:
                        corridors.CorridorDesignStages
                            .GetOrCreate(corridorSurfaceEntityInfo.CorridorInformation.CorridorDesignStage,
                                () => new CorridorDesignStage(
                                    corridorSurfaceEntityInfo.CorridorInformation.CorridorDesignStage,
                                    false))
                            .CorridorNames
                            .GetOrCreate(corridorSurfaceEntityInfo.CorridorInformation.CorridorName,
                                () => new CorridorName(corridorSurfaceEntityInfo.CorridorInformation.CorridorName,
                                    false))
                            .CorridorToExport
                            .GetOrCreate(corridorSurfaceEntityInfo.CorridorInformation.CorridorType)
                            [key] = new ElementToExport(entityInformation.Name);
                        break;
                    case LinearExportEntityInformation _:
                        linear.LinearToExport[key] = new ElementToExport(entityInformation.Name);
                        break;
                    case NonLinearExportEntityInformation _:
                        nonLinear.NonLinearToExport[key] = new ElementToExport(entityInformation.Name);
                        break;
                    case SurfaceTemplateExportEntityInformation _:
                        surfaceTemplates.SurfaceTemplatesToExport[key] = new ElementToExport(entityInformation.Name);
                        break;
                }
            }
        }

        /// <summary>
        /// Collects entity keys from alignments, corridors, terrain models, non-linears and
        /// linears; surface templates, non-featurized and other groups add none, so they start
        /// unselected, and an empty tree yields an empty set.
        /// </summary>
        public HashSet<string> GetDefaultSelectionValues()
        {
            var selectedEntities = new HashSet<string>();

            foreach (var featurizedElement in FeaturizedElements)
            {
                switch (featurizedElement)
                {
                    case Alignments a:
                        foreach (var alignment in a.AlignmentToExport)
                            selectedEntities.Add(alignment.Key);
                        break;
                    case Corridors corridors:
                        // Flattens the four corridor levels down to the component keys.
                        foreach (var corridorDesignStage in corridors.CorridorDesignStages)
                            foreach (var corridorName in corridorDesignStage.Value.CorridorNames)
                                foreach (var corridorType in corridorName.Value.CorridorToExport)
                                    foreach (var component in corridorType.Value)
                                        selectedEntities.Add(component.Key);

                        break;
                    case TerrainModels terrainModels:
                        foreach (var surfaceGroup in terrainModels.TerrainModelToExport)
                            foreach (var surface in surfaceGroup.Value)
                                selectedEntities.Add(surface.Key);
                        break;
                    case NonLinears nonLinear:
                        foreach (var nonLinearElement in nonLinear.NonLinearToExport)
                            selectedEntities.Add(nonLinearElement.Key);
                        break;
                    case Linears linear:
                        foreach (var linearElement in linear.LinearToExport)
                            selectedEntities.Add(linearElement.Key);
                        break;
                }
            }

            return selectedEntities;
        }
    }
}
