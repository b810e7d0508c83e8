namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a CifNET 3d line.
    /// </summary>
    public interface ILine3dProxy : IProfiledElementProxy
    {
    }
}
