namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a CifNET line.
    /// </summary>
    public interface ILineProxy : ILinearElementProxy
    {
    }
}
