/*
 * Creates transform proxies: the identity, or a world-to-local transform from an orientation
 * matrix and a translation vector.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    internal interface IDTransform3dProvider
    {
        IDTransform3dProxy CreateIdentity();
        IDTransform3dProxy GetWorldToLocalTransformation(IDMatrix3dProxy orientationMatrix, IDVector3dProxy translationAsDVector3d);
    }
}
