namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a surface entity.
    /// </summary>
    public interface ISurfaceEntityProxy : IFeaturizedModelEntityProxy
    {
    }
}
