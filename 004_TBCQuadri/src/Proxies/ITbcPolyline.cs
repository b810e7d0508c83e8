using Trimble.Vce.Coordinates;

using Trimble.Vce.Gem;

namespace TBCQuadri.Proxies
{
    /// <summary>
    /// Polyline read back as a polyseg.
    /// </summary>
    public interface ITbcPolyline
    {
        /// <summary>
        /// Computes a IPolySegProxy
        /// </summary>
        IPolySegProxy ComputePolySeg();
    }
}
