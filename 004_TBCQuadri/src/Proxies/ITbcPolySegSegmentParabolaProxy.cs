/*
 * A parabola segment by begin, control and end points, with angle at a location.
 */
namespace TBCQuadri.Proxies
{
    public interface ITbcPolySegSegmentParabolaProxy
    {
        ITbcPoint3dProxy BeginPoint { get; }

        ITbcPoint3dProxy ControlPoint { get; }

        ITbcPoint3dProxy EndPoint { get; }

        double GetAngleAtLocation(double location);
    }
}
