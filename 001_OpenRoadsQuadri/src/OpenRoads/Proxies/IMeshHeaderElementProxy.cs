namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a mesh header element.
    /// </summary>
    public interface IMeshHeaderElementProxy : IElementProxy
    {
        /// <summary>
        /// Gets the mesh data.
        /// </summary>
        IPolyfaceHeaderProxy GetMeshData();
    }
}
