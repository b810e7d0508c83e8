/*
 * Export-list entry for corridor components, which carries the corridor's name, type and design
 * stage and reports its group as "Corridors".
 */
namespace OpenRoadsQuadri.Entities.Export
{
    public class CorridorInformation
    {
        public string CorridorName { get; set; }

        public string CorridorType { get; set; }

        public string CorridorDesignStage { get; set; }
    }

    class CorridorComponentExportEntityInformation : ExportEntityInformation
    {
        public CorridorInformation CorridorInformation { get; set; }

        public override string EntityType => "Corridors";
    }
}
