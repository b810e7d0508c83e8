namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the level cache.
    /// </summary>
    public interface ILevelCacheProxy
    {
        /// <summary>
        /// Gets the level with the given id.
        /// </summary>
        ILevelHandleProxy GetLevel(ILevelIdProxy levelId);
    }
}
