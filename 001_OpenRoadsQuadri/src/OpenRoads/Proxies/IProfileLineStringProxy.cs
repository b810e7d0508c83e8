using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the ProfileLineString object from OpenRoads.
    /// </summary>
    public interface IProfileLineStringProxy : IProfileElementProxy, ILinearElementProxy
    {
        /// <summary>
        /// Gets the number of vertices.
        /// </summary>
        int VerticesCount { get; }

        /// <summary>
        /// Gets the vertices.
        /// </summary>
        DPoint3d[] GetVertices();
    }
}
