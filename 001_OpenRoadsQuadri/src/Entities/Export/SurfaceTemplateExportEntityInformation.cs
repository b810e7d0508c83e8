/*
 * Export-list entry whose group label is "Surface Template".
 */
namespace OpenRoadsQuadri.Entities.Export
{
    class SurfaceTemplateExportEntityInformation : ExportEntityInformation
    {
        public override string EntityType => "Surface Template";
    }
}
