namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a cone element.
    /// </summary>
    public interface IConeElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the solid primitive of the element.
        /// </summary>
        /// <returns>The solid primitive</returns>
        ISolidPrimitiveProxy GetSolidPrimitive();
    }
}
