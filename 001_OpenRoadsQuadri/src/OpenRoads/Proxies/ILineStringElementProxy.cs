namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a line string element.
    /// </summary>
    public interface ILineStringElementProxy : ILineStringBaseElementProxy
    {
    }
}
