namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a chain header element.
    /// </summary>
    public interface IChainHeaderElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the curve vector of the element.
        /// </summary>
        /// <returns>The curve vector</returns>
        ICurveVectorProxy GetCurveVector();
    }
}
