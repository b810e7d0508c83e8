namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the Profile object from OpenRoads.
    /// </summary>
    public interface IProfileProxy : IFeaturizedModelEntityProxy, INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the profile geometry.
        /// </summary>
        IProfileElementProxy ProfileGeometry { get; }
    }
}
