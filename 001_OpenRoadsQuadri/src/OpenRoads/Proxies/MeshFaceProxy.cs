/*
 * Wraps a terrain mesh face and passes point-index lookups straight through, with no range check
 * of its own.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.TerrainModelNET;

    [ExcludeFromCodeCoverage]
    public class MeshFaceProxy : IMeshFaceProxy
    {
        public MeshFace BackingMeshFace { get; }

        public MeshFaceProxy(MeshFace face)
        {
            this.BackingMeshFace = face;
        }

        public int GetMeshPointIndex(int index)
        {
            return this.BackingMeshFace.GetMeshPointIndex(index);
        }
    }
}
