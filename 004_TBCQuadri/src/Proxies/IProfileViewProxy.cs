/*
 * Gives a profile view's horizontal and vertical polysegs.
 */
namespace TBCQuadri.Proxies
{
    public interface IProfileViewProxy
    {
        IPolySegProxy ComputePolySeg();

        IPolySegProxy ComputeVerticalPolySeg();
    }
}
