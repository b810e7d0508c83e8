namespace TBCQuadri.Proxies
{
    /// <summary>
    /// Wraps a host object that gives both a plan polyseg and a 3D polyseg.
    /// </summary>
    public interface ITbcIPolySegProxy
    {
        /// <summary>
        /// Computes a IPolySegProxy
        /// </summary>
        IPolySegProxy ComputePolySeg();

        /// <summary>
        /// Computes a IPolySegProxy in 3D
        /// </summary>
        IPolySegProxy ComputeVerticalPolySeg();
    }
}
