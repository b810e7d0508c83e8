using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the Alignment object from OpenRoads.
    /// </summary>
    public interface IAlignmentProxy : IFeaturizedModelEntityProxy, INamedModelEntityProxy, IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the linear geometry of the alignment.
        /// </summary>
        ILinearElementProxy LinearGeometry { get; }

        /// <summary>
        /// Gets the stationing of the alignment.
        /// </summary>
        IStationingProxy Stationing { get; }

        /// <summary>
        /// Gets the active profile of the alignment.
        /// </summary>
        IProfileProxy ActiveProfile { get; }

        /// <summary>
        /// Gets the active linear entity 3d of the alignment.
        /// </summary>
        ILinearEntity3dProxy ActiveLinearEntity3d { get; }

        /// <summary>
        /// Gets the profiles of the alignment.
        /// </summary>
        IEnumerable<IProfileProxy> Profiles { get; }
    }
}
