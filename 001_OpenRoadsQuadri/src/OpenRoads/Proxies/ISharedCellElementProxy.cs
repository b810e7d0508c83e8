namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a shared cell element.
    /// </summary>
    public interface ISharedCellElementProxy : IElementProxy
    {
    }
}
