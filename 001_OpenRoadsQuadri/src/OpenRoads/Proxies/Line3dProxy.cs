/*
 * Wraps a 3D line from the linear-geometry SDK; its behaviour comes from ProfiledElementProxy, and
 * LinearElementProxy.ToProxy creates it for Line3d inputs.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.LinearGeometry;

    [ExcludeFromCodeCoverage]
    public class Line3dProxy : ProfiledElementProxy, ILine3dProxy
    {
        public Line3d BackingLine3d { get; }

        public Line3dProxy(Line3d line) : base(line)
        {
            this.BackingLine3d = line;
        }
    }
}
