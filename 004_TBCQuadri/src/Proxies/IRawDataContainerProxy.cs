/*
 * Adds a new raw data block to a project and returns it.
 */
using Trimble.Vce.Interfaces.Client;

namespace TBCQuadri.Proxies
{
    public interface IRawDataContainerProxy
    {
        IRawDataBlockProxy AddRawDataBlock(IProject project);
    }
}
