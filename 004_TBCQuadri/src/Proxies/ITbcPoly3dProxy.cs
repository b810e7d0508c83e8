using Trimble.Vce.Gem;

using Trimble.Vce.Interfaces;
using Trimble.Vce.Interfaces.SnapIn;


namespace TBCQuadri.Proxies
{
    /// <summary>
    /// A 3D polyline read back as a polyseg.
    /// </summary>
    public interface ITbcPoly3dProxy
    {
        /// <summary>
        /// Computes a IPolySegProxy from this poly3d
        /// </summary>
        IPolySegProxy ComputePolySeg();
    }
}
