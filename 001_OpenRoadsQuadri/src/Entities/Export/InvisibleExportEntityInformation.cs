/*
 * Export-list entry whose group label is "Invisible".
 */
namespace OpenRoadsQuadri.Entities.Export
{
    class InvisibleExportEntityInformation : ExportEntityInformation
    {
        public override string EntityType => "Invisible";
    }
}
