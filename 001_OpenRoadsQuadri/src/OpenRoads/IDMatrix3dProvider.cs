/*
 * Builds a matrix proxy whose rows are the three given local axis vectors.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    public interface IDMatrix3dProvider
    {
        IDMatrix3dProxy FromRows(IDVector3dProxy localXAxis, IDVector3dProxy localYAxis, IDVector3dProxy localZAxis);
    }
}
