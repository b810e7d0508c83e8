namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a CifNET compound element.
    /// </summary>
    public interface ICompoundElementProxy : IProfiledElementProxy
    {
    }
}
