/*
 * Wraps a terrain mesh, giving its counts and indexed access to its points and faces as proxies.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Diagnostics.CodeAnalysis;
    using Bentley.TerrainModelNET;

    [ExcludeFromCodeCoverage]
    public class MeshProxy : IMeshProxy
    {
        public Mesh BackingMesh { get; }

        public MeshProxy(Mesh mesh)
        {
            this.BackingMesh = mesh;
        }

        public int PointCount => this.BackingMesh.PointCount;
        public int FaceCount => this.BackingMesh.FaceCount;

        /// <summary>
        /// Each call wraps the point in a new DPoint3dProxy; index checks are left to the SDK.
        /// </summary>
        public IDPoint3dProxy GetPoint(int index)
        {
            return new DPoint3dProxy(BackingMesh.GetPoint(index));
        }

        public int EdgeCount => BackingMesh.EdgeCount;

        public IMeshFaceProxy GetFace(int index)
        {
            var face = this.BackingMesh.GetFace(index);
            // A missing face comes back as null rather than as a wrapped null.
            if (face == null)
            {
                return null;
            }

            return new MeshFaceProxy(face);
        }
    }
}
