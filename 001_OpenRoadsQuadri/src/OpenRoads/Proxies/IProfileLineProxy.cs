namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a profile line.
    /// </summary>
    public interface IProfileLineProxy : IProfileElementProxy
    {
    }
}
