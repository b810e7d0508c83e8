/*
 * Wraps a complex shape element; its curve vector comes from ChainHeaderElementProxy, and this
 * class adds only typed access to the shape element.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ComplexShapeElementProxy : ChainHeaderElementProxy, IComplexShapeElementProxy
    {
        public ComplexShapeElement BackingComplexShapeElement { get; }

        public ComplexShapeElementProxy(ComplexShapeElement element) : base(element)
        {
            BackingComplexShapeElement = element;
        }
    }
}
