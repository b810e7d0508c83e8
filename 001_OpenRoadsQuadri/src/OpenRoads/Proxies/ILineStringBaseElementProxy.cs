namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a line string element.
    /// </summary>
    public interface ILineStringBaseElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the curve vector of the element.
        /// </summary>
        ICurveVectorProxy GetCurveVector();
    }
}
