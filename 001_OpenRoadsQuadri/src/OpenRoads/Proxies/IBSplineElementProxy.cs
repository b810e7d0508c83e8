namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a B-spline element.
    /// </summary>
    public interface IBSplineElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the curve vector of the element.
        /// </summary>
        /// <returns>The curve vector</returns>
        ICurveVectorProxy GetCurveVector();
    }
}
