namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the CorridorSurface object from OpenRoads.
    /// </summary>
    public interface ICorridorSurfaceProxy : IFeaturizedModelEntityProxy, INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the type of the surface.
        /// </summary>
        string Type { get; }

        /// <summary>
        /// Gets a value indicating whether the surface is a top mesh.
        /// </summary>
        bool IsTopMesh { get; }

        /// <summary>
        /// Gets a value indicating whether the surface is a bottom mesh.
        /// </summary>
        bool IsBottomMesh { get; }

        /// <summary>
        /// Gets a value indicating whether the surface is closed.
        /// </summary>
        bool IsClosed { get; }

        /// <summary>
        /// Gets the description of the surface.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the start station of the surface.
        /// </summary>
        string StartStation { get; }

        /// <summary>
        /// Gets the end station of the surface.
        /// </summary>
        string EndStation { get; }
    }
}
