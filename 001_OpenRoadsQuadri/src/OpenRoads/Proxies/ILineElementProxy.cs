namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a line element.
    /// </summary>
    public interface ILineElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the curve vector of the element.
        /// </summary>
        ICurveVectorProxy GetCurveVector();
    }
}
