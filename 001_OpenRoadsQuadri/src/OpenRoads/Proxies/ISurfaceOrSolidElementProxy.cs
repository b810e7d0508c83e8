namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a surface or solid element.
    /// </summary>
    public interface ISurfaceOrSolidElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the solid primitive of the element.
        /// </summary>
        ISolidPrimitiveProxy GetSolidPrimitive();
    }
}
