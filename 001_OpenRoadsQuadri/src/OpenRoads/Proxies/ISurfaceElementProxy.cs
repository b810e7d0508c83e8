namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a surface element.
    /// </summary>
    public interface ISurfaceElementProxy : ISurfaceOrSolidElementProxy
    {
    }
}
