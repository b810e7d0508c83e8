/*
 * Reads an attribute name-to-value map and a volume as a double from a mesh header element proxy.
 */
using System.Collections.Generic;
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IMeshSurfaceAttributesProvider
    {
        Dictionary<string, string> GetMeshSurfaceAttributes(IMeshHeaderElementProxy meshHeader);
        double GetMeshSurfaceVolume(IMeshHeaderElementProxy meshHeader);
    }
}
