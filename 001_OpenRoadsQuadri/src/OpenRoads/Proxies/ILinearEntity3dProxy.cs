namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the LinearEntity3d object from OpenRoads.
    /// </summary>
    public interface ILinearEntity3dProxy : IFeaturizedModelEntityProxy, INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the alignment.
        /// </summary>
        IAlignmentProxy Alignment { get; }

        /// <summary>
        /// Gets the linear geometry.
        /// </summary>
        ILinearElementProxy LinearGeometry { get; }
    }
}
