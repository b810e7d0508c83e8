namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for an ellipse element.
    /// </summary>
    public interface IEllipseElementProxy : IEllipticArcBaseElementProxy
    {
    }
}
