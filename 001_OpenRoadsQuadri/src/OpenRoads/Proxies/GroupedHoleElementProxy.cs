/*
 * Keeps the typed GroupedHoleElement next to the base element proxy. ElementProxy.ToProxy returns
 * it for grouped-hole elements.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class GroupedHoleElementProxy : ElementProxy, IGroupedHoleElementProxy
    {
        public GroupedHoleElement BackingGroupedHoleElement { get;  }

        public GroupedHoleElementProxy(GroupedHoleElement element) : base(element)
        {
            BackingGroupedHoleElement = element;
        }
    }
}
