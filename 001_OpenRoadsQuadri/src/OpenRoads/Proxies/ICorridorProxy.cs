using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the Corridor object from OpenRoads.
    /// </summary>
    public interface ICorridorProxy : INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the alignment of the corridor.
        /// </summary>
        IAlignmentProxy CorridorAlignment { get; }

        /// <summary>
        /// Gets the surfaces of the corridor.
        /// </summary>
        IEnumerable<ICorridorSurfaceProxy> CorridorSurfaces { get; }
    }
}
