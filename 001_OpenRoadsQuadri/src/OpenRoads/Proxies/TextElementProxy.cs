/*
 * Wraps a single text element; reading its text parts is inherited from TextHandlerBaseProxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET.Elements;

    [ExcludeFromCodeCoverage]
    public class TextElementProxy : TextHandlerBaseProxy, ITextElementProxy
    {
        public TextElement BackingTextElement { get; }

        public TextElementProxy(TextElement element) : base(element)
        {
            this.BackingTextElement = element;
        }
    }
}
