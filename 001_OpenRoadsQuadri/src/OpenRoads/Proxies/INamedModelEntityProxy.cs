namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a named model entity from OpenRoads.
    /// </summary>
    public interface INamedModelEntityProxy : IModelEntityProxy, IConsensusItemProxy
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }
    }
}
