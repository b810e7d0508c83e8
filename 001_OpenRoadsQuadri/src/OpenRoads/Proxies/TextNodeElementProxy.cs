/*
 * Wraps a text node element; text part access comes from TextHandlerBaseProxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using Bentley.DgnPlatformNET.Elements;

    internal class TextNodeElementProxy : TextHandlerBaseProxy, ITextNodeElementProxy
    {
        public TextNodeElement BackingTextElement { get; }

        public TextNodeElementProxy(TextNodeElement element) : base(element)
        {
            this.BackingTextElement = element;
        }
    }
}
