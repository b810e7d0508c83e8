/*
 * Proxy for surface entities, with a factory that picks the terrain-specific wrapper when it
 * applies. Callers use ToProxy because the constructor is protected.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.GeometryModel.SDK;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class SurfaceEntityProxy : FeaturizedModelEntityProxy, ISurfaceEntityProxy
    {
        public SurfaceEntity BackingSurfaceEntity { get; }

        /// <summary>
        /// Null input returns null. A TerrainSurface gets a TerrainSurfaceProxy, so it exposes its
        /// DTM. Any other surface gets this base wrapper.
        /// </summary>
        public static ISurfaceEntityProxy ToProxy(SurfaceEntity surfaceEntity)
        {
            if(surfaceEntity == null)
            {
                return null;
            }
            if(surfaceEntity is TerrainSurface terrain)
            {
                return new TerrainSurfaceProxy(terrain);
            }
            return new SurfaceEntityProxy(surfaceEntity);
        }

        protected SurfaceEntityProxy(SurfaceEntity surface) : base(surface)
        {
            BackingSurfaceEntity = surface;
        }
    }
}
