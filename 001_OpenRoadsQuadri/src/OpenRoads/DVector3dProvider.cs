/*
 * Supplies vector proxies: the unit axes, a vector taken from a point's coordinates, and the unit
 * direction from one point to another. Each axis property creates a new proxy on every get.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.GeometryNET;
    using Proxies;

    [ExcludeFromCodeCoverage]
    internal class DVector3dProvider : IDVector3dProvider
    {
        public IDVector3dProxy UnitX => new DVector3dProxy(DVector3d.UnitX);
        public IDVector3dProxy UnitY => new DVector3dProxy(DVector3d.UnitY);
        public IDVector3dProxy UnitZ => new DVector3dProxy(DVector3d.UnitZ);
        public IDVector3dProxy CreateFromPoint(IDPoint3dProxy point)
        {
            var backingPoint = ((DPoint3dProxy)point).BackingPoint;
            return new DVector3dProxy(new DVector3d(backingPoint));
        }

        public bool TryNormalizeToTarget(IDPoint3dProxy pointA, IDPoint3dProxy pointB, out IDVector3dProxy unitVector)
        {
            var backingPoint3dA = ((DPoint3dProxy)pointA).BackingPoint;
            var backingPoint3dB = ((DPoint3dProxy)pointB).BackingPoint;
            // The proxy is returned even when normalization fails, for example for identical
            // points. Callers must check the returned bool before using unitVector.
            var success = DVector3d.TryNormalizeToTarget(backingPoint3dA, backingPoint3dB, out var vector3d);
            unitVector = new DVector3dProxy(vector3d);
            return success;
        }
    }
}
