/*
 * Creates transform proxies: an identity transform, and one built from a rotation matrix plus a
 * translation.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.GeometryNET;
    using Proxies;

    [ExcludeFromCodeCoverage]
    internal class DTransform3dProvider : IDTransform3dProvider
    {
        public IDTransform3dProxy CreateIdentity()
        {
            return new DTransform3dProxy(DTransform3d.Identity);
        }

        public IDTransform3dProxy GetWorldToLocalTransformation(IDMatrix3dProxy orientationMatrix,
            IDVector3dProxy translationAsDVector3d)
        {
            // The matrix becomes the linear part and the vector is then set as the translation, so
            // a point p maps to M·p + t. For a world-to-local transform with origin o, t is −M·o,
            // which sends o to zero.
            var newBackingDTransform3d = new DTransform3d(((DMatrix3dProxy)orientationMatrix).BackingMatrix) { TranslationAsDVector3d = ((DVector3dProxy)translationAsDVector3d).BackingVector };
            return new DTransform3dProxy(newBackingDTransform3d);
        }
    }
}
