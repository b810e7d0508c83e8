/*
 * Wraps an SDK geometric model so callers see only proxy interfaces. Each collection property maps
 * the model's items through LINQ Select into new proxy objects, and ActiveSurface goes through
 * SurfaceEntityProxy.ToProxy. The constructor passes the same model to the base class, so the
 * GeometricSpaceProxy and ModelEntityProxy layers wrap it too.
 */
namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Bentley.CifNET.GeometryModel.SDK;

    [ExcludeFromCodeCoverage]
    public class GeometricModelProxy : GeometricSpaceProxy, IGeometricModelProxy
    {
        public GeometricModel BackingGeometricModel { get; }

        /// <summary>
        /// Select is lazy, so the model's collection is read only when the sequence is enumerated,
        /// and each pass builds fresh proxies; two passes give different proxy instances for the
        /// same item.
        /// </summary>
        public IEnumerable<IAlignmentProxy> Alignments => BackingGeometricModel.Alignments.Select(alignment => new BentleyAlignmentProxy(alignment));
        public IEnumerable<ILinearEntity3dProxy> LinearEntities3d => BackingGeometricModel.LinearEntities3d.Select(linearEntity3d => new LinearEntity3dProxy(linearEntity3d));

        public IEnumerable<ICorridorSurfaceProxy> CorridorSurfaces => BackingGeometricModel.CorridorSurfaces.Select(surface => new CorridorSurfaceProxy(surface));

        public IEnumerable<ICorridorProxy> Corridors => BackingGeometricModel.Corridors.Select(corridor => new CorridorProxy(corridor));

        public IEnumerable<ITerrainSurfaceProxy> TerrainSurfaces => BackingGeometricModel.TerrainSurfaces.Select(surface => new TerrainSurfaceProxy(surface));

        public IEnumerable<IPointEntity2dProxy> PointEntities2d => BackingGeometricModel.PointEntities2d.Select(point => new PointEntity2dProxy(point));

        public ISurfaceEntityProxy ActiveSurface => SurfaceEntityProxy.ToProxy(BackingGeometricModel.ActiveSurface);

        public GeometricModelProxy(GeometricModel model) : base(model)
        {
            this.BackingGeometricModel = model;
        }
    }
}
