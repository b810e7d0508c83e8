namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a shape element.
    /// </summary>
    public interface IShapeElementProxy : ILineStringBaseElementProxy
    {
    }
}
