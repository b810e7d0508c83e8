/*
 * Export-list entry whose group label is "Non Linears".
 */
namespace OpenRoadsQuadri.Entities.Export
{
    class NonLinearExportEntityInformation : ExportEntityInformation
    {
        public override string EntityType => "Non Linears";
    }
}
