/*
 * A circle given by its centre point and radius.
 */
namespace TBCQuadri.Proxies
{
    public interface ITbcCircleProxy
    {
        ITbcPoint3dProxy CenterPoint { get; }
        double Radius { get; }
    }
}
