namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a feature definition.
    /// </summary>
    public interface IFeatureDefinitionProxy : INamedModelEntityProxy
    {
    }
}
