/*
 * Wraps a TerrainModelNET DTM to expose its vertex and triangle counts, its boundary as point
 * proxies and its mesh as a mesh proxy. firstCall and maxMeshSize pass straight through to the
 * library.
 */
using Bentley.GeometryNET;
using Bentley.TerrainModelNET;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class DtmProxy : IDtmProxy
    {
        public DTM BackingDtm { get; }

        public DtmProxy(DTM dtm)
        {
            BackingDtm = dtm;
        }

        public long VerticesCount => BackingDtm.VerticesCount;

        public int TrianglesCount => BackingDtm.TrianglesCount;

        public IDPoint3dProxy[] GetBoundary()
        {
            // Copies the boundary into a new array of point proxies on each call; Cast only widens
            // each element to the interface type.
            return BackingDtm.GetBoundary().Select(pt => new DPoint3dProxy(pt)).Cast<IDPoint3dProxy>().ToArray();
        }

        public IMeshProxy GetMesh(bool firstCall, int maxMeshSize)
        {
            var backingMesh = BackingDtm.GetMesh(firstCall, maxMeshSize);

            // Null from the library becomes null here rather than a wrapper around null.
            return backingMesh == null ? null : new MeshProxy(backingMesh);
        }
    }
}
