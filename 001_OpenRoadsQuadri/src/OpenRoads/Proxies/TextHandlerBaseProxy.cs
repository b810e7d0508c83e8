/*
 * Common base for text element proxies that lists text part ids and reads a text part by id.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using Bentley.DgnPlatformNET.Elements;

    public class TextHandlerBaseProxy : ElementProxy, ITextHandlerBaseProxy
    {
        public TextHandlerBase BackingTextHandlerBase { get; }

        public TextHandlerBaseProxy(TextHandlerBase element) : base(element)
        {
            this.BackingTextHandlerBase = element;
        }

        public ITextBlockProxy GetTextPart(ITextPartIdProxy textPartId)
        {
            // The id must be a TextPartIdProxy, such as one from GetTextPartIds; any other
            // implementation fails the cast.
            var id = ((TextPartIdProxy)textPartId).BackingTextPartId;
            return new TextBlockProxy(BackingTextHandlerBase.GetTextPart(id));
        }

        public ITextPartIdCollectionProxy GetTextPartIds()
        {
            // Uses default query options; the returned collection is disposable and should be
            // disposed once its ids have been read.
            return new TextPartIdCollectionProxy(BackingTextHandlerBase.GetTextPartIds(new Bentley.DgnPlatformNET.TextQueryOptions()));
        }
    }
}
