namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a grouped hole element.
    /// </summary>
    public interface IGroupedHoleElementProxy : IElementProxy
    {
    }
}
