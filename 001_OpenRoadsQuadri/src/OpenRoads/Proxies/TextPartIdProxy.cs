/*
 * Holds a text part id so it can be passed back to TextHandlerBaseProxy.GetTextPart, which unwraps
 * it.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET;

    public class TextPartIdProxy : ITextPartIdProxy
    {
        public TextPartId BackingTextPartId { get; }

        public TextPartIdProxy(TextPartId textPartId)
        {
            this.BackingTextPartId = textPartId;
        }
    }
}
