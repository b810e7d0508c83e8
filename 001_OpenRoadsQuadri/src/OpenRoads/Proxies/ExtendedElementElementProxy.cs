/*
 * Keeps the typed ExtendedElementElement alongside the base element proxy. ElementProxy.ToProxy
 * returns it for extended elements.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ExtendedElementElementProxy : ElementProxy, IExtendedElementElementProxy
    {
        public ExtendedElementElement BackingExtendedElement { get;}
        
        public ExtendedElementElementProxy(ExtendedElementElement element) : base(element)
        {
            BackingExtendedElement = element;
        }
    }
}
