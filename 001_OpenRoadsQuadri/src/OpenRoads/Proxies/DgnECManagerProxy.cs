/*
 * Fetches the EC properties of an element through the DgnEC manager and wraps the resulting
 * instance collection in a proxy whose Dispose releases that collection.
 */
using Bentley.DgnPlatformNET.DgnEC;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    internal class DgnECManagerProxy : IDgnECManagerProxy
    {
        /// <summary>
        /// The element must be an ElementProxy, because its BackingElement is read after a cast.
        /// Setting allProperties adds RelatedInstance to the PrimaryInstance flag.
        /// </summary>
        public IDgnECInstanceCollectionProxy GetElementProperties(IElementProxy element, bool allProperties)
        {
            DgnECInstanceCollection properties;

            if (allProperties)
            {
                var flags = (ECQueryProcessFlags.PrimaryInstance |
                ECQueryProcessFlags.RelatedInstance);
                properties = DgnECManager.Manager.GetElementProperties(((ElementProxy)element).BackingElement, flags);
            }
            else
            {
                var flags = ECQueryProcessFlags.PrimaryInstance;
                properties = DgnECManager.Manager.GetElementProperties(((ElementProxy)element).BackingElement, flags);
            }

            return new DgnECInstanceCollectionProxy(properties);
        }
    }
}
