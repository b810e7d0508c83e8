/*
 * Captures an element's color source and ARGB color once, when the proxy is built from the
 * element.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    public class ElementColorProxy : IElementColorProxy
    {
        public Bentley.DgnPlatformNET.ElementColor BackingElementColor;

        public ColorSource Source { get; }

        public int Color { get; }
        
        public ElementColorProxy(Bentley.DgnPlatformNET.Elements.Element element)
        {
            BackingElementColor = new Bentley.DgnPlatformNET.ElementColor(element);
            // The source is cast by numeric value, so ColorSource must match the library's source
            // values.
            Source = (ColorSource)BackingElementColor.Source;
            // Color is read here only, so later changes to the element are not reflected in this
            // proxy.
            Color = BackingElementColor.Rgb.ToArgb();
        }
    }
}
