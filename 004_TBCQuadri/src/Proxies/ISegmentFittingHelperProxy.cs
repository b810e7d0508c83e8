/*
 * Reports the parabola radius through three points, returning success.
 */
namespace TBCQuadri.Proxies
{
    public interface ISegmentFittingHelperProxy
    {
        bool GetRadiusOfParabola(ITbcPoint3dProxy beginPoint, ITbcPoint3dProxy piPoint, ITbcPoint3dProxy endPoint, out double radius);
    }
}
