namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a geometric space.
    /// </summary>
    public interface IGeometricSpaceProxy : IModelEntityProxy
    {
    }
}
