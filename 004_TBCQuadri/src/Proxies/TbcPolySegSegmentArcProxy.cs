/*
 * Wraps an arc segment of a PolySeg and exposes its radius, its delta, and its begin, end and
 * intersection points.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Geometry;
using Trimble.Vce.Geometry.PolySeg.Segment;

[ExcludeFromCodeCoverage]
internal class TbcPolySegSegmentArcProxy(Trimble.Vce.Geometry.PolySeg.Segment.Arc arc) : ITbcPolySegSegmentArcProxy
{
    private readonly Trimble.Vce.Geometry.PolySeg.Segment.Arc _arc = arc;

    public double Radius => _arc.Radius;

    public double Delta => _arc.Delta;

    /// <summary>
    /// Each point property creates a new TbcPoint3dProxy every time it is read.
    /// </summary>
    public ITbcPoint3dProxy BeginPoint => new TbcPoint3dProxy(_arc.BeginPoint);

    public ITbcPoint3dProxy EndPoint => new TbcPoint3dProxy(_arc.EndPoint);

    public ITbcPoint3dProxy PointOfIntersection => new TbcPoint3dProxy(_arc.PointOfIntersection);

    /// <summary>
    /// Returns true only for Side.Left; every other side value gives false.
    /// </summary>
    public bool IsSideLeft() => (_arc.Side == Side.Left);
}
