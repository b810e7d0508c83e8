namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for a level handle.
    /// </summary>
    public interface ILevelHandleProxy
    {
        /// <summary>
        /// Gets the level name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets a value indicating whether the level is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets the level code.
        /// </summary>
        string LevelCode { get; }

        /// <summary>
        /// Gets a value indicating whether the level status is none.
        /// </summary>
        bool IsStatusNone();

        /// <summary>
        /// Gets the color of the level.
        /// </summary>
        int GetColor(IDgnFileProxy dgnFile);
    }
}
