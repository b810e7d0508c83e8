namespace TBCQuadri.Proxies
{
    /// <summary>
    /// Arc read as a polyseg, so it can be handled like any other segment chain.
    /// </summary>
    public interface ITbcArcProxy
    {
        /// <summary>
        /// Computes a IPolySegProxy
        /// </summary>
        IPolySegProxy ComputePolySeg();
    }
}
