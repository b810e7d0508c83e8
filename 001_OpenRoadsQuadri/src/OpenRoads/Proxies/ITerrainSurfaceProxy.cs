namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the TerrainSurface object from OpenRoads.
    /// </summary>
    public interface ITerrainSurfaceProxy : ISurfaceEntityProxy, IFeaturizedModelEntityProxy, INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the DTM.
        /// </summary>
        IDtmProxy DTM { get; }
    }
}
