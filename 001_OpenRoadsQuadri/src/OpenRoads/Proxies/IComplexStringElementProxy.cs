namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a complex string element.
    /// </summary>
    public interface IComplexStringElementProxy : IChainHeaderElementProxy
    {
    }
}
