namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for an elliptic arc element.
    /// </summary>
    public interface IEllipticArcBaseElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the curve vector of the element.
        /// </summary>
        ICurveVectorProxy GetCurveVector();
    }
}
