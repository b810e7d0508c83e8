/*
 * Exposes a GeometryNET DSegment3d's endpoints as point proxies, wrapping a fresh DPoint3dProxy on
 * every read of StartPoint or EndPoint.
 */
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class DSegment3dProxy : IDSegment3dProxy
    {
        public Bentley.GeometryNET.DSegment3d BackingSegment { get; }
        public IDPoint3dProxy StartPoint => new DPoint3dProxy(BackingSegment.StartPoint);
        public IDPoint3dProxy EndPoint => new DPoint3dProxy(BackingSegment.EndPoint);

        public DSegment3dProxy(Bentley.GeometryNET.DSegment3d segment)
        {
            BackingSegment = segment;
        }
    }
}
