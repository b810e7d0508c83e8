using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the GeometricModel object from OpenRoads.
    /// </summary>
    public interface IGeometricModelProxy : IGeometricSpaceProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the alignments.
        /// </summary>
        IEnumerable<IAlignmentProxy> Alignments { get; }

        /// <summary>
        /// Gets the linear entities 3d.
        /// </summary>
        IEnumerable<ILinearEntity3dProxy> LinearEntities3d { get; }

        /// <summary>
        /// Gets the corridor surfaces.
        /// </summary>
        IEnumerable<ICorridorSurfaceProxy> CorridorSurfaces { get; }

        /// <summary>
        /// Gets the corridors.
        /// </summary>
        IEnumerable<ICorridorProxy> Corridors { get; }

        /// <summary>
        /// Gets the terrain surfaces.
        /// </summary>
        IEnumerable<ITerrainSurfaceProxy> TerrainSurfaces { get; }

        /// <summary>
        /// Gets the point entities 2d.
        /// </summary>
        IEnumerable<IPointEntity2dProxy> PointEntities2d { get; }

        /// <summary>
        /// Gets the active surface.
        /// </summary>
        ISurfaceEntityProxy ActiveSurface { get; }
    }
}
