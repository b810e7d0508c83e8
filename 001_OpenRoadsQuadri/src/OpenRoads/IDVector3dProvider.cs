/*
 * Supplies vector proxies: the three unit axes, a vector from a point, and a try-style unit vector
 * from one point toward another that reports success through its bool result.
 */
using OpenRoadsQuadri.OpenRoads.Proxies;

namespace OpenRoadsQuadri.OpenRoads
{
    public interface IDVector3dProvider
    {
        IDVector3dProxy UnitX { get;  }
        IDVector3dProxy UnitY { get; }
        IDVector3dProxy UnitZ { get; }
        IDVector3dProxy CreateFromPoint(IDPoint3dProxy point);
        bool TryNormalizeToTarget(IDPoint3dProxy pointA, IDPoint3dProxy pointB, out IDVector3dProxy unitVector);
    }
}
