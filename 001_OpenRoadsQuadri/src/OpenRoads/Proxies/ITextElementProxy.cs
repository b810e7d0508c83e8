namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a text element.
    /// </summary>
    public interface ITextElementProxy : ITextHandlerBaseProxy, IElementProxy
    {
    }
}
