namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a model entity from OpenRoads.
    /// </summary>
    public interface IModelEntityProxy : IConsensusItemProxy
    {
        /// <summary>
        /// Gets the sync id.
        /// </summary>
        string SyncId { get; }

        /// <summary>
        /// Gets the element.
        /// </summary>
        IElementProxy Element { get; }
    }
}
