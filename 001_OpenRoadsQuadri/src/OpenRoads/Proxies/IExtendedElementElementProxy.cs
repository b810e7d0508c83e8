namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for an extended element.
    /// </summary>
    public interface IExtendedElementElementProxy : IElementProxy
    {
    }
}
