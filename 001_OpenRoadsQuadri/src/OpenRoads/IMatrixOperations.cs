/*
 * Derives a world-to-local transform from a local Z axis and an origin point.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IMatrixOperations
    {
        IDTransform3dProxy GetWorldToLocalTransformation(IDVector3dProxy localZAxis, IDPoint3dProxy origin);
    }
}
