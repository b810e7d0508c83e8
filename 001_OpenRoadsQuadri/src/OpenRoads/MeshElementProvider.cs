/*
 * Unwraps a mesh header's polyface data into a MeshElement proxy. GetMeshData must return a
 * PolyfaceHeaderProxy, or the cast throws.
 */
namespace OpenRoadsQuadri.OpenRoads
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.CifNET.Geometry;
    using Proxies;

    [ExcludeFromCodeCoverage]
    internal class MeshElementProvider : IMeshElementProvider
    {
        public IMeshElementProxy ExtractMeshElement(IMeshHeaderElementProxy header)
        {
            return new MeshElementProxy(new MeshElement(((PolyfaceHeaderProxy) header.GetMeshData()).BackingPolyfaceHeader));
        }
    }
}
