/*
 * Wraps a parametric cell element and keeps a typed reference next to the one held by the element
 * proxy base.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.DgnPlatformNET.Elements;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ParametricCellElementProxy : ElementProxy, IParametricCellElementProxy
    {
        public ParametricCellElement BackingParametricCell { get; }

        public ParametricCellElementProxy(ParametricCellElement cell) : base(cell)
        {
            BackingParametricCell = cell;
        }
    }
}
