namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a parametric cell element.
    /// </summary>
    public interface IParametricCellElementProxy : IElementProxy
    {
    }
}
