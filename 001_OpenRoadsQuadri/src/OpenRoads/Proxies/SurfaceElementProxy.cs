/*
 * Wraps a surface element; its behaviour is inherited from SurfaceOrSolidElementProxy, and this
 * class keeps only the typed backing reference.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET.Elements;

    [ExcludeFromCodeCoverage]
    internal class SurfaceElementProxy : SurfaceOrSolidElementProxy, ISurfaceElementProxy
    {
        public SurfaceElement BackingSurface { get; }

        public SurfaceElementProxy(SurfaceElement element) : base(element)
        {
            this.BackingSurface = element;
        }

    }
}
