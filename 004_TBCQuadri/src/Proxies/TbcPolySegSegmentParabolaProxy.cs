/*
 * Wraps a parabola segment of a PolySeg and exposes its begin, control and end points, along with
 * its slope angle at a given location.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Geometry.PolySeg.Segment;

[ExcludeFromCodeCoverage]
internal class TbcPolySegSegmentParabolaProxy(Parabola parabola) : ITbcPolySegSegmentParabolaProxy
{
    private readonly Parabola _parabola = parabola;

    public ITbcPoint3dProxy BeginPoint => new TbcPoint3dProxy(_parabola.BeginPoint);

    public ITbcPoint3dProxy ControlPoint => new TbcPoint3dProxy(_parabola.ControlPoint);

    public ITbcPoint3dProxy EndPoint => new TbcPoint3dProxy(_parabola.EndPoint);

    public double GetAngleAtLocation(double location)
    {
        // Takes the angle of the slope's unit vector at the location and multiplies it by the
        // fixed factor 15.91549, so an angle of 0.1 gives 1.591549.
        _parabola.Slope(location, out var unitVector);

        return unitVector.Angle * 15.91549;
    }
}
