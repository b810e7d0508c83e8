namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the StationEquation object from OpenRoads.
    /// </summary>
    public interface IStationEquationProxy : IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the distance along.
        /// </summary>
        double DistanceAlong { get; }

        /// <summary>
        /// Gets the equivalent station.
        /// </summary>
        double EquivalentStation { get; }
    }
}
