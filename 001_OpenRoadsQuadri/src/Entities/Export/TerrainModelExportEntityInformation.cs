/*
 * Export-list entry for terrain models that also records an entity group name.
 */
namespace OpenRoadsQuadri.Entities.Export
{
    class TerrainModelExportEntityInformation : ExportEntityInformation
    {
        public string EntityGroupName { get; set; }

        public override string EntityType => "Terrain Models";
    }
}
