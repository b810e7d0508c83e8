/*
 * Gets the mesh element proxy from a mesh header element proxy.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    public interface IMeshElementProvider
    {
        IMeshElementProxy ExtractMeshElement(IMeshHeaderElementProxy header);
    }
}
