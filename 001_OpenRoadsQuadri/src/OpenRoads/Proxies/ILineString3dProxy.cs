using Bentley.GeometryNET;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the LineString3d object from OpenRoads.
    /// </summary>
    public interface ILineString3dProxy : IProfiledElementProxy, ILinearElementProxy
    {
        /// <summary>
        /// Gets the vertices.
        /// </summary>
        DPoint3d[] Vertices { get; }
    }
}
