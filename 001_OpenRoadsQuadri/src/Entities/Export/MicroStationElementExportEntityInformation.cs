/*
 * Export-list entry for MicroStation elements that also carries their category.
 */
namespace OpenRoadsQuadri.Entities.Export
{
    class MicroStationElementExportEntityInformation : ExportEntityInformation
    {
        public override string EntityType => "MicroStation Elements";
        public MicroStationElementCategory Category { get; set; }
    }
}
