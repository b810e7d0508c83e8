namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a mesh face.
    /// </summary>
    public interface IMeshFaceProxy
    {
        /// <summary>
        /// Gets the mesh point index at the given position.
        /// </summary>
        int GetMeshPointIndex(int index);
    }
}
