namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a solid element.
    /// </summary>
    public interface ISolidElementProxy : ISurfaceOrSolidElementProxy
    {
    }
}
