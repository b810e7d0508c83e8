/*
 * Wraps a 3D line string and exposes its vertices on top of ProfiledElementProxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.LinearGeometry;
    using Bentley.GeometryNET;

    [ExcludeFromCodeCoverage]
    public class LineString3dProxy : ProfiledElementProxy, ILineString3dProxy
    {
        public LineString3d BackingLineString3d { get; }

        /// <summary>
        /// Returns raw DPoint3d values from the SDK rather than point proxies, unlike
        /// MeshProxy.GetPoint.
        /// </summary>
        public DPoint3d[] Vertices => this.BackingLineString3d.Vertices;

        public LineString3dProxy(LineString3d line) : base(line)
        {
            this.BackingLineString3d = line;
        }
    }
}
