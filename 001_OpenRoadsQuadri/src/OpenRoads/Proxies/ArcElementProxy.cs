/*
 * Wraps an ArcElement by passing it to the elliptic arc base proxy and also keeping it under its
 * own type as BackingArcElement.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET.Elements;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ArcElementProxy : EllipticArcBaseElementProxy, IArcElementProxy
    {
        public ArcElement BackingArcElement { get; }

        public ArcElementProxy(ArcElement element) : base(element)
        {
            BackingArcElement = element;
        }
    }
}
