/*
 * Wraps a complex string element; its curve vector comes from ChainHeaderElementProxy, and this
 * class adds only typed access to the string element.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ComplexStringElementProxy : ChainHeaderElementProxy, IComplexStringElementProxy
    {
        public ComplexStringElement BackingComplexString { get; }

        public ComplexStringElementProxy(ComplexStringElement element) : base(element)
        {
            BackingComplexString = element;
        }
    }
}
