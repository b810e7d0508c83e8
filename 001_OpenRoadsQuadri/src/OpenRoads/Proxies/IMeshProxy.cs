namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a mesh.
    /// </summary>
    public interface IMeshProxy
    {
        /// <summary>
        /// Gets the number of points.
        /// </summary>
        int PointCount { get; }

        /// <summary>
        /// Gets the number of faces.
        /// </summary>
        int FaceCount { get; }

        /// <summary>
        /// Gets the point at the given index.
        /// </summary>
        IDPoint3dProxy GetPoint(int index);

        /// <summary>
        /// Gets the face at the given index.
        /// </summary>
        IMeshFaceProxy GetFace(int index);

        /// <summary>
        /// Gets the number of edges.
        /// </summary>
        int EdgeCount { get; }
    }
}
