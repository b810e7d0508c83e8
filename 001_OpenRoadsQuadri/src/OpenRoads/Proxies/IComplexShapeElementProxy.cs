namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a complex shape element.
    /// </summary>
    public interface IComplexShapeElementProxy : IChainHeaderElementProxy
    {
    }
}
