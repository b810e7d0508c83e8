/*
 * Wraps a cone element and exposes its geometry as a solid primitive, building a new
 * SolidPrimitiveProxy around the element's solid primitive on each call.
 */
using Bentley.DgnPlatformNET.Elements;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class ConeElementProxy : ElementProxy, IConeElementProxy
    {
        public ConeElement BackingConeElement { get; }

        public ConeElementProxy(ConeElement element) : base(element)
        {
            BackingConeElement = element;
        }

        public ISolidPrimitiveProxy GetSolidPrimitive()
        {
            return new SolidPrimitiveProxy(BackingConeElement.GetSolidPrimitive());
        }
    }
}
