namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the LinearComplex object from OpenRoads.
    /// </summary>
    public interface ILinearComplexProxy : ILinearElementProxy
    {
        /// <summary>
        /// Gets the sub linear elements.
        /// </summary>
        ILinearElementProxy[] GetSubLinearElements();

        /// <summary>
        /// Gets the nested sub linear elements.
        /// </summary>
        ILinearElementProxy[] GetNestedSubLinearElements();
    }
}
