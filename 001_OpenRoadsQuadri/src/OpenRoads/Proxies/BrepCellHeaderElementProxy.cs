/*
 * Wraps a boundary-representation cell header element and keeps the typed element beside the base
 * ElementProxy. Each GetBRepDataEntity call wraps the entity the element returns in a new
 * SolidKernelEntityProxy.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class BrepCellHeaderElementProxy : ElementProxy, IBrepCellHeaderElementProxy
    {
        public BrepCellHeaderElement BackingBrepCell { get; }

        public BrepCellHeaderElementProxy(BrepCellHeaderElement element) : base(element)
        {
            BackingBrepCell = element;
        }

        public ISolidKernelEntityProxy GetBRepDataEntity()
        {
            return new SolidKernelEntityProxy(BackingBrepCell.GetBRepDataEntity());
        }
    }
}
