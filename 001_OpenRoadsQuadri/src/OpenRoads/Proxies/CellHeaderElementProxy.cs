/*
 * Wraps a cell header element as an internal ICellHeaderElementProxy and adds only typed access to
 * that element on top of ElementProxy.
 */
using Bentley.CifNET.LinearGeometry;
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class CellHeaderElementProxy : ElementProxy, ICellHeaderElementProxy
    {
        public CellHeaderElement BackingCell { get; }

        public CellHeaderElementProxy(CellHeaderElement element) : base(element)
        {
            BackingCell = element;
        }


    }
}
