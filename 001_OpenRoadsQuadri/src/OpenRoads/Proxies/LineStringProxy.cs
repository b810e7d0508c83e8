/*
 * Wraps a line string and passes the vertex count and vertex reads straight to the SDK object.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.LinearGeometry;
    using Bentley.GeometryNET;

    [ExcludeFromCodeCoverage]
    public class LineStringProxy : LinearElementProxy, ILineStringProxy
    {
        public LineString BackingLineString { get; }

        public int VerticesCount => this.BackingLineString.VerticesCount;

        public LineStringProxy(LineString lineString) : base(lineString)
        {
            this.BackingLineString = lineString;
        }

        /// <summary>
        /// The proxy does no range check of its own; callers should keep index below VerticesCount.
        /// </summary>
        public DPoint3d Vertex(int index) => this.BackingLineString.Vertex(index);

        public DPoint3d[] GetVertices() => this.BackingLineString.GetVertices();
    }
}
