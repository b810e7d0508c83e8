namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a consensus item from OpenRoads.
    /// </summary>
    public interface IConsensusItemProxy
    {
        /// <summary>
        /// Gets the model the item belongs to.
        /// </summary>
        IDgnModelProxy DgnModel { get; }
    }
}
