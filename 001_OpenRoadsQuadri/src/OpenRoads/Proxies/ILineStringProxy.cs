using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the LineString object from OpenRoads.
    /// </summary>
    public interface ILineStringProxy : ILinearElementProxy
    {
        /// <summary>
        /// Gets the number of vertices.
        /// </summary>
        int VerticesCount { get; }

        /// <summary>
        /// Gets the vertex at the given index.
        /// </summary>
        DPoint3d Vertex(int index);

        /// <summary>
        /// Gets the vertices.
        /// </summary>
        DPoint3d[] GetVertices();
    }
}
