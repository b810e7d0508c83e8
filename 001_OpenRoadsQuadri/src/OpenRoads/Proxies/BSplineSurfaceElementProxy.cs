/*
 * Wraps a B-spline surface element behind IBSplineSurfaceElementProxy and keeps the typed element
 * beside the base ElementProxy.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class BSplineSurfaceElementProxy : ElementProxy, IBSplineSurfaceElementProxy
    {
        public BSplineSurfaceElement BackingBSplineElement { get; }

        public BSplineSurfaceElementProxy(BSplineSurfaceElement element) : base(element)
        {
            BackingBSplineElement = element;
        }

        public IMicroStationBSplineSurfaceProxy GetSplineSurface()
        {
            // Each call wraps the surface that the element returns in a new proxy; nothing is
            // cached between calls.
            return new MicroStationBSplineSurfaceProxy(BackingBSplineElement.GetBsplineSurface());
        }
    }
}
