/*
 * Wraps a shared cell element; everything beyond the typed backing reference comes from
 * ElementProxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET.Elements;

    [ExcludeFromCodeCoverage]
    internal class SharedCellElementProxy : ElementProxy, ISharedCellElementProxy
    {
        public SharedCellElement BackingCell { get; }

        public SharedCellElementProxy(SharedCellElement element) : base(element)
        {
            this.BackingCell = element;
        }
    }
}
