namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DTM class.
    /// </summary>
    public interface IDtmProxy
    {
        /// <summary>
        /// Gets the number of vertices.
        /// </summary>
        long VerticesCount { get; }

        /// <summary>
        /// Gets the number of triangles.
        /// </summary>
        int TrianglesCount { get; }

        /// <summary>
        /// Gets the boundary points.
        /// </summary>
        IDPoint3dProxy[] GetBoundary();

        /// <summary>
        /// Gets a mesh of the DTM.
        /// </summary>
        IMeshProxy GetMesh(bool firstCall, int maxMeshSize);
    }
}
