/*
 * Wraps a disposable collection of text part ids and turns each id into a TextPartIdProxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Collections.Generic;
    using Bentley.DgnPlatformNET;

    public class TextPartIdCollectionProxy : ITextPartIdCollectionProxy
    {
        public TextPartIdCollection BackingTextPartIdCollection { get; }

        public TextPartIdCollectionProxy(TextPartIdCollection collection)
        {
            this.BackingTextPartIdCollection = collection;
        }

        /// <summary>
        /// Releases the backing collection; read TextPartIds before calling this.
        /// </summary>
        public void Dispose()
        {
            this.BackingTextPartIdCollection.Dispose();
        }

        public IEnumerable<ITextPartIdProxy> TextPartIds
        {
            get
            {
                // Each read walks the whole backing collection again and builds a new list, so a
                // caller that needs the ids twice should keep the first result.
                var result = new List<TextPartIdProxy>();

                foreach (var textPartId in this.BackingTextPartIdCollection)
                {
                    result.Add(new TextPartIdProxy(textPartId));
                }

                return result;
            }
        }
    }
}
