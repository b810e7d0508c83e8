/*
 * Wraps a polyface mesh behind an interface. It exposes its points, indices and triangulation
 * state, and forwards triangulation and transformation to the wrapped mesh.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Bentley.GeometryNET;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class PolyfaceHeaderProxy : IPolyfaceHeaderProxy
    {
        public PolyfaceHeader BackingPolyfaceHeader { get; }

        public PolyfaceHeaderProxy(PolyfaceHeader header)
        {
            BackingPolyfaceHeader = header;
        }

        public bool IsTriangulated => BackingPolyfaceHeader.IsTriangulated;

        /// <summary>
        /// Lazily projected, so each enumeration wraps every point in a new proxy.
        /// </summary>
        public IEnumerable<IDPoint3dProxy> Point => BackingPolyfaceHeader.Point.Select((pt) => new DPoint3dProxy(pt));

        public IEnumerable<int> PointIndex => BackingPolyfaceHeader.PointIndex;

        public bool Triangulate()
        {
            // Returns the wrapped mesh's own success flag; the mesh is changed in place.
            return BackingPolyfaceHeader.Triangulate();
        }

        public bool IsMeshStyleIndexedFaceLoops()
        {
            return BackingPolyfaceHeader.GetMeshStyle() == MeshStyle.IndexedFaceLoops;
        }

        /// <summary>
        /// Works only with a DTransform3dProxy argument; any other implementation makes the cast
        /// throw. The transform is copied into a local because the wrapped call takes it by ref.
        /// </summary>
        public void Transform(IDTransform3dProxy transform, bool reverseIndexesIfMirrored)
        {
            DTransform3d backingTransform = ((DTransform3dProxy)transform).BackingDTransform3d;
            BackingPolyfaceHeader.Transform(ref backingTransform, reverseIndexesIfMirrored);
        }
    }
}
