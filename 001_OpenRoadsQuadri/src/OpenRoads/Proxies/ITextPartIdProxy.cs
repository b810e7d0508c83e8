namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a text part id.
    /// </summary>
    public interface ITextPartIdProxy
    {
    }
}
