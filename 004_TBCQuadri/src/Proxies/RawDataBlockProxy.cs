/*
 * Wraps a host raw data block and passes its file properties, unique ID and related objects
 * straight through.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Data.RawData;
using Trimble.Vce.Interfaces.Data;
using Trimble.Vce.Interfaces.SnapIn;

[ExcludeFromCodeCoverage]
internal class RawDataBlockProxy(RawDataBlock dataBlock) : IRawDataBlockProxy
{
    public RawDataBlock BackingRawDataBlock { get; } = dataBlock;

    public IFileProperties FileProperties => BackingRawDataBlock.FileProperties;

    public string UniqueId
    {
        get => BackingRawDataBlock.UniqueID;
        // The setter writes to the backing block, so the new ID lives on the host block itself,
        // not on this wrapper.
        set => BackingRawDataBlock.UniqueID = value;
    }

    public ISelectionOfEntities RelatedObjects => BackingRawDataBlock.RelatedObjects;
}
