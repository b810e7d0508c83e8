/*
 * Factory that opens an IBentleyConnection for the active DGN model.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IBentleyConnectionProvider
    {
        IBentleyConnection GetConnectionToActiveDgnModel();
    }
}
