/*
 * Adds terrain-model access to the element proxy by wrapping the DTMElement's DTM. A missing DTM
 * is reported as null, not as an empty wrapper.
 */
using Bentley.TerrainModelNET;
using Bentley.TerrainModelNET.Element;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DtmElementProxy : ElementProxy, IDtmElementProxy
    {
        public DTMElement BackingDtmElement { get; }

        public DtmElementProxy(DTMElement element) : base(element)
        {
            BackingDtmElement = element;
        }

        public IDtmProxy GetDTM()
        {
            DTM backingDtm = BackingDtmElement.GetDTM();

            // Every call wraps the DTM in a new DtmProxy, so callers should not compare the
            // returned proxies by reference.
            return backingDtm == null ? null : new DtmProxy(backingDtm);
        }
    }
}
