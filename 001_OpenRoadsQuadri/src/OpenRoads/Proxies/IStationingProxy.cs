using System.Collections.Generic;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the Stationing object from OpenRoads.
    /// </summary>
    public interface IStationingProxy : IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the distance along.
        /// </summary>
        double DistanceAlong { get; }

        /// <summary>
        /// Gets the start station.
        /// </summary>
        double StartStation { get; }

        /// <summary>
        /// Gets the station equations.
        /// </summary>
        IEnumerable<IStationEquationProxy> StationEquations { get; }
    }
}
