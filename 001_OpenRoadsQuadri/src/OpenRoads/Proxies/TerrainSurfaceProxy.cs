/*
 * Wraps a terrain surface and exposes its DTM as a proxy.
 */
using System.Diagnostics.CodeAnalysis;
using Bentley.CifNET.GeometryModel.SDK;
using OpenRoadsQuadri.Entities;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    [ExcludeFromCodeCoverage]
    public class TerrainSurfaceProxy : SurfaceEntityProxy, ITerrainSurfaceProxy
    {
        public TerrainSurface BackingTerrainSurface { get; }

        public TerrainSurfaceProxy(TerrainSurface surface) : base(surface)
        {
            BackingTerrainSurface = surface;
        }

        /// <summary>
        /// Reads the DTM, checks it for null, then reads it again to wrap it. The result is null
        /// when the terrain has no DTM, and a new DtmProxy on each access otherwise.
        /// </summary>
        public IDtmProxy DTM
        {
            get
            {
                if(BackingTerrainSurface.DTM == null)
                {
                    return null;
                }
                return new DtmProxy(BackingTerrainSurface.DTM);
            }
        }
    }
}
