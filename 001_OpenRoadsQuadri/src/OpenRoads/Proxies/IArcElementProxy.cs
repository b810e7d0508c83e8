namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for an arc element.
    /// </summary>
    public interface IArcElementProxy : IEllipticArcBaseElementProxy
    {
    }
}
