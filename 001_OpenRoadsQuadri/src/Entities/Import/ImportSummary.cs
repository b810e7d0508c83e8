/*
 * Gathers what an import produced and turns it into summary rows. ToSummary walks FeaturesInfo and
 * makes one row per entry under its Quadri type. It uses GetUniqueName so that repeated names
 * under the same type can still be told apart. The Objects map is not read here.
 */
using System.Collections.Generic;
using System.Linq;
using Trimble.Quadri.ConnectorCommon.UI.Models;
using OpenRoadsQuadri.Utilities;
namespace OpenRoadsQuadri.Entities.Import
{
    internal class ImportedEntityInformation
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string QuadriType { get; set; }

        public EntityProcessedStatus Status { get; set; }
    }

    internal class ImportedData
    {
        /// <summary>
        /// Keyed by an integer id; each value becomes one summary row.
        /// </summary>
        public Dictionary<int, ImportedEntityInformation> FeaturesInfo { get; set; } = new Dictionary<int, ImportedEntityInformation>();

        public Dictionary<string, List<ImportObject>> Objects { get; set; } = new Dictionary<string, List<ImportObject>>();
        /// <summary>
        /// Builds one row per FeaturesInfo entry, in dictionary order, with the Quadri type as the
        /// single parent node.
        /// </summary>
        public List<SummaryData> ToSummary()
        {
            List<SummaryData> summaryDatas = new List<SummaryData>();

            // get count for each name (we will append the name with the count if more than one)
            Dictionary<string, int> nameCount = new Dictionary<string, int>();
            foreach(var pair in FeaturesInfo)
            {
                ImportedEntityInformation importInfo = pair.Value;
                SummaryData summaryData = new SummaryData
                {
                    Name = importInfo.Name,
                    Status = importInfo.Status,
                    ParentNodes = new List<string> { importInfo.QuadriType }
                };
                // The key joins the parent path and the name, so the same name under different
                // Quadri types is counted separately.
                string uniqueName = string.Join("\\", summaryData.ParentNodes) + "\\" + summaryData.Name;
                // Raises the count stored for this key, with 0 as the starting value for a key not
                // seen before.
                nameCount[uniqueName] = nameCount.GetOrAdd(uniqueName, 0) + 1;
                // The rename uses the count as it stands now, so earlier rows keep their names.
                // For example, three entries named "A" under "Road" become "A", "A (1)" and "A
                // (2)".
                summaryData.Name = GetUniqueName(uniqueName, summaryData.Name, nameCount);
                summaryDatas.Add(summaryData);
            }
            return summaryDatas;
        }

        /// <summary>
        /// Adds " (n)" with n = count - 1 only when the key has been seen more than once, so the
        /// first occurrence keeps its plain name.
        /// </summary>
        private static string GetUniqueName(string longName, string name, Dictionary<string, int> importCounts)
        {
            var result = name;
            if(importCounts.TryGetValue(longName, out int count) && count > 1)
            {
                result += string.Format(" ({0})", count - 1);
            }
            return result;
        }
    }
}
