/*
 * Wraps a collection of EC instances for internal use, listing each instance as a
 * DgnECInstanceProxy and passing Dispose through to the backing collection.
 */
using Bentley.DgnPlatformNET.DgnEC;
using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    internal class DgnECInstanceCollectionProxy : IDgnECInstanceCollectionProxy
    {
        public DgnECInstanceCollection BackingDgnEcInstanceCollection { get; }

        public DgnECInstanceCollectionProxy(DgnECInstanceCollection collection)
        {
            BackingDgnEcInstanceCollection = collection;
        }

        public void Dispose()
        {
            BackingDgnEcInstanceCollection.Dispose();
        }

        public IEnumerable<IDgnECInstanceProxy> Instances
        {
            get
            {
                // Each read walks the backing collection again and returns a new, fully built
                // list, so later changes to that list do not touch the collection.
                List<IDgnECInstanceProxy> proxyList = new List<IDgnECInstanceProxy>();
                foreach (IDgnECInstance instance in BackingDgnEcInstanceCollection)
                {
                    proxyList.Add(new DgnECInstanceProxy(instance));
                }

                return proxyList;
            }
        }
    }
}
