namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ProfileComplex object from OpenRoads.
    /// </summary>
    public interface IProfileComplexProxy : ILinearElementProxy
    {
        /// <summary>
        /// Gets the sub profile elements.
        /// </summary>
        IProfileElementProxy[] GetSubProfileElements();
    }
}
