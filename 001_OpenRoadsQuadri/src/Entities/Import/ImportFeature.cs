/*
 * Import result that wraps a featurized model entity.
 */
using Bentley.CifNET.GeometryModel.SDK;
namespace OpenRoadsQuadri.Entities.Import
{
    internal class ImportFeature : ImportObject
    {
        public FeaturizedModelEntity Entity { get; set; }
    }
}
