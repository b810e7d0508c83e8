/*
 * Wraps a mesh header element and exposes its mesh data as a polyface proxy.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.DgnPlatformNET.Elements;

    [ExcludeFromCodeCoverage]
    public class MeshHeaderElementProxy : ElementProxy, IMeshHeaderElementProxy
    {
        public MeshHeaderElement BackingMeshHeader { get; }

        public MeshHeaderElementProxy(MeshHeaderElement mesh) : base(mesh)
        {
            this.BackingMeshHeader = mesh;
        }

        public IPolyfaceHeaderProxy GetMeshData()
        {
            var data = this.BackingMeshHeader.GetMeshData();

            // Returns null, not a proxy around null, when the element yields no mesh data; callers
            // must check before use.
            if (data == null)
            {
                return null;
            }

            return new PolyfaceHeaderProxy(data);
        }
    }
}
