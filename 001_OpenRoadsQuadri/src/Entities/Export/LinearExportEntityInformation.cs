/*
 * Export-list entry whose group label is "Linears".
 */
namespace OpenRoadsQuadri.Entities.Export
{
    class LinearExportEntityInformation : ExportEntityInformation
    {
        public override string EntityType => "Linears";
    }
}
