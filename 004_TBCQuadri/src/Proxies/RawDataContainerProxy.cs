/*
 * Adds a new raw data block to a project's raw data container and returns it wrapped in a
 * RawDataBlockProxy.
 */
namespace TBCQuadri.Proxies;

using System.Diagnostics.CodeAnalysis;
using Trimble.Vce.Core.Components;
using Trimble.Vce.Data.RawData;
using Trimble.Vce.Interfaces.Client;

[ExcludeFromCodeCoverage]
internal class RawDataContainerProxy : IRawDataContainerProxy
{
    public IRawDataBlockProxy AddRawDataBlock(IProject project)
    {
        RawDataContainer container = RawDataContainer.ProvideRawDataContainer(project);

        // The container's Add takes the block type and returns a base entity, which is cast back
        // to RawDataBlock.
        return new RawDataBlockProxy((RawDataBlock)((EntityContainerBase)container).Add(typeof(RawDataBlock)));
    }
}
