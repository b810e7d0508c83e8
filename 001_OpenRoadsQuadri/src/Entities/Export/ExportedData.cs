/*
 * Carries the results of collecting model data for export: per-entity information keyed by entity
 * key, feature and alignment lists keyed by string, and a set of skipped elements. ToSummary turns
 * the selected entities into summary rows, giving each a parent path chosen by its entity type,
 * and keeps names apart among rows that share the same path and name by appending a running
 * number.
 */
using System.Collections.Generic;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using OpenRoadsQuadri.Utilities;

namespace OpenRoadsQuadri.Entities.Export
{
    public class ExportedData
    {
        /// <summary>
        /// Read both by ToSummary and by ExportedElements when it builds the export tree.
        /// </summary>
        public Dictionary<string, ExportEntityInformation> FeaturesInfo { get; set; } = new Dictionary<string, ExportEntityInformation>();
        public Dictionary<string, List<ExportFeature>> Features { get; set; } = new Dictionary<string, List<ExportFeature>>();
        public Dictionary<string, List<ExportAlignment>> Alignments { get; set; } = new Dictionary<string, List<ExportAlignment>>();
        public HashSet<string> SkippedElements { get; set; } = new HashSet<string>();

        /// <summary>
        /// Only entries with Selected set produce a row, and rows follow FeaturesInfo's enumeration
        /// order.
        /// </summary>
        public List<SummaryData> ToSummary()
        {
            var dataSummary = new List<SummaryData>();
            Dictionary<string, int> exportCounts = new Dictionary<string, int>();

            foreach (var featureInfo in FeaturesInfo)
            {
                var entity = featureInfo.Value;
                if (entity.Selected)
                {
                    var summaryData = ToSummary(entity);

                    // Parent path and name joined with backslashes, e.g. parents A and B with name
                    // X give A\B\X; this serves only as the duplicate-counting key.
                    var longName = $"{string.Join("\\", summaryData.ParentNodes)}\\{summaryData.Name}";
                    // Running count per long name: the first X keeps its name, the second becomes
                    // X (1) and the third X (2).
                    int count = exportCounts.GetOrAdd(longName, 0) + 1;
                    exportCounts[longName] = count;
                    summaryData.Name = GetUniqueName(longName, summaryData.Name, exportCounts);
                    dataSummary.Add(summaryData);
                }
            }

            return dataSummary;
        }

        /// <summary>
        /// Appends the count minus one once a long name has been seen more than once; a long name
        /// absent from the map leaves the name unchanged.
        /// </summary>
        private static string GetUniqueName(string longName, string name, Dictionary<string, int> exportCounts)
        {
            var uniqueName = name;
            if (exportCounts.TryGetValue(longName, out var count) && count > 1)
                uniqueName += $" ({(count - 1)})";

            return uniqueName;
        }

        /// <summary>
        /// Path depth depends on the entity type: one level for alignments, invisible and linear
        /// entities; two for non-linears, terrain models, MicroStation elements and surface
        /// templates; three for non-featurized entities; four for corridor components. An entity
        /// matching no case keeps the ParentNodes value SummaryData starts with.
        /// </summary>
        private static SummaryData ToSummary(ExportEntityInformation entity)
        {
            var summaryData = new SummaryData { Status = entity.Status, Name = entity.Name };

            switch (entity)
            {
                case AlignmentExportEntityInformation _:
                case InvisibleExportEntityInformation _:
                case LinearExportEntityInformation _:
                    summaryData.ParentNodes = new List<string> { entity.EntityType };
                    break;
                case CorridorComponentExportEntityInformation corridorComponent:
                    summaryData.ParentNodes = new List<string>
                    {
                        corridorComponent.EntityType,
                        corridorComponent.CorridorInformation.CorridorDesignStage,
                        corridorComponent.CorridorInformation.CorridorName,
                        corridorComponent.CorridorInformation.CorridorType
                    };
                    break;
                case NonLinearExportEntityInformation nonLinearExportEntityInformation:
                    summaryData.ParentNodes = new List<string> { nonLinearExportEntityInformation.EntityType, nonLinearExportEntityInformation.TypeName };
                    break;
                case TerrainModelExportEntityInformation terrainModelExportEntityInformation:
                    summaryData.ParentNodes = new List<string> { terrainModelExportEntityInformation.EntityType, terrainModelExportEntityInformation.EntityGroupName };
                    break;
                case NonFeaturizedExportEntityInformation nonFeaturizedExportEntityInformation:
                    summaryData.ParentNodes = new List<string> { nonFeaturizedExportEntityInformation.EntityType, nonFeaturizedExportEntityInformation.Level, nonFeaturizedExportEntityInformation.QuadriType };
                    break;
                case MicroStationElementExportEntityInformation microStationExportEntityInformation:
                    // The category level shows the GetDescription text of the enum value, not its
                    // identifier.
                    summaryData.ParentNodes = new List<string> { entity.EntityType, microStationExportEntityInformation.Category.GetDescription() };
                    break;
                case SurfaceTemplateExportEntityInformation surfaceEntity:
                    summaryData.ParentNodes = new List<string> { surfaceEntity.EntityType, surfaceEntity.TypeName };
                    break;
            }

            return summaryData;
        }
    }
}
