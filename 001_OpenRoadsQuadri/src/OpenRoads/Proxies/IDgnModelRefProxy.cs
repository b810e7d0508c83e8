namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the DgnModelRef class.
    /// </summary>
    public interface IDgnModelRefProxy
    {
        /// <summary>
        /// Gets the file of the model.
        /// </summary>
        IDgnFileProxy GetDgnFile();

        /// <summary>
        /// Gets the model info.
        /// </summary>
        IModelInfoProxy GetModelInfo();

        /// <summary>
        /// Gets the level cache.
        /// </summary>
        ILevelCacheProxy GetLevelCache();
    }
}
