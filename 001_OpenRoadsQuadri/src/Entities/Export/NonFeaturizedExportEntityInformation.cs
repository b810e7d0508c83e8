/*
 * Export-list entry for non-featurized items that also records a level.
 */
namespace OpenRoadsQuadri.Entities.Export
{
    class NonFeaturizedExportEntityInformation : ExportEntityInformation
    {
        public string Level { get; set; }

        public override string EntityType => "NonFeaturized";
    }
}
