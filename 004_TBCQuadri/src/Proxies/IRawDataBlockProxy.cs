/*
 * Exposes a raw data block's file properties, its settable unique id and its related entities.
 */
using Trimble.Vce.Interfaces.Data;
using Trimble.Vce.Interfaces.SnapIn;

namespace TBCQuadri.Proxies
{
    public interface IRawDataBlockProxy
    {
        IFileProperties FileProperties { get; }
        string UniqueId { get; set; }
        ISelectionOfEntities RelatedObjects { get; }
    }
}
