namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a text node element.
    /// </summary>
    public interface ITextNodeElementProxy : ITextHandlerBaseProxy, IElementProxy
    {
    }
}
