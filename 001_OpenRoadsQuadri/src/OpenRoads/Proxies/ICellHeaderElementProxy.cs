namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a cell header element.
    /// </summary>
    public interface ICellHeaderElementProxy : IElementProxy
    {
    }
}
