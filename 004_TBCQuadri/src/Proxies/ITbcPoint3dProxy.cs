/*
 * Read-only point coordinates with 2D and 3D flags and a plan distance.
 */
namespace TBCQuadri.Proxies
{
    public interface ITbcPoint3dProxy
    {
        double X { get; }
        double Y { get; }
        double Z { get; }

        bool Is2D { get; }

        bool Is3D { get; }

        double Distance2D(ITbcPoint3dProxy other);
    }
}
