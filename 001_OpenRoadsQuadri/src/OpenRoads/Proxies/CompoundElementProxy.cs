/*
 * Wraps a compound linear element from the civil geometry library, building on
 * ProfiledElementProxy and adding typed access to the compound element.
 */
using Bentley.CifNET.LinearGeometry;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class CompoundElementProxy : ProfiledElementProxy, ICompoundElementProxy
    {
        public CompoundElement BackingCompoundElement { get; }

        public CompoundElementProxy(CompoundElement element) : base(element)
        {
            BackingCompoundElement = element;
        }
    }
}
