/*
 * Wraps a CifNET MeshElement and passes its volume and area values through unchanged.
 */
using Bentley.CifNET.Geometry;
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    internal class MeshElementProxy : IMeshElementProxy
    {
        public MeshElement BackingMesh { get; }
        
        public MeshElementProxy(MeshElement mesh)
        {
            BackingMesh = mesh;
        }

        /// <summary>
        /// Nothing is cached; each property read goes to the backing MeshElement.
        /// </summary>
        public double PolyfaceVolume => BackingMesh.PolyfaceVolume;
        public double VolumeNoToleranceCheck => BackingMesh.VolumeNoToleranceCheck;
        public double SlopedArea => BackingMesh.SlopedArea;
        public double PlanarArea => BackingMesh.PlanarArea;
        public double PolyfaceArea => BackingMesh.PolyfaceArea;
    }
}
