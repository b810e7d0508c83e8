namespace TBCQuadri.Proxies
{
    /// <summary>
    /// When VerticalElementCount is zero the linestring has no 3D elements.
    /// </summary>
    public interface ITbcLineStringProxy
    {
        /// <summary>
        /// Returns the Number of elements in this linestring that are 3 dimensional
        /// </summary>
        int VerticalElementCount { get; }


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
