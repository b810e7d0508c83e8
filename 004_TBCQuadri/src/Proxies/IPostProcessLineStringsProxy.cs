/*
 * Returns a polyseg with its zero-length elements filtered out.
 */
namespace TBCQuadri.Proxies
{
    public interface IPostProcessLineStringsProxy
    {
        IPolySegProxy FilterZeroLengthElements(IPolySegProxy seg);
    }
}
