/*
 * Adds access to the backing EllipseElement on top of the elliptic-arc base proxy.
 * ElementProxy.ToProxy creates it for ellipse elements.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class EllipseElementProxy : EllipticArcBaseElementProxy, IEllipseElementProxy
    {
        public EllipseElement BackingEllipse { get; }

        public EllipseElementProxy(EllipseElement element) : base(element)
        {
            BackingEllipse = element;
        }
    }
}
