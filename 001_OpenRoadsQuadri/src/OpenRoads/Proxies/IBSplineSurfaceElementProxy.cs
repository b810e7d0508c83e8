namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a B-spline surface element.
    /// </summary>
    public interface IBSplineSurfaceElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the spline surface of the element.
        /// </summary>
        /// <returns>The spline surface</returns>
        IMicroStationBSplineSurfaceProxy GetSplineSurface();
    }
}
