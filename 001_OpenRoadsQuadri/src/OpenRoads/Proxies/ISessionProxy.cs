namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    /// <summary>
    /// Wrapper for the application session.
    /// </summary>
    internal interface ISessionProxy
    {
        /// <summary>
        /// Gets the active file name.
        /// </summary>
        string ActiveDgnFileName { get; }

        /// <summary>
        /// Gets the active model info.
        /// </summary>
        IModelInfoProxy ActiveDgnModelInfo { get; }

        /// <summary>
        /// Gets a value indicating whether the active model is read only.
        /// </summary>
        bool ActiveDgnModelReadOnly { get; }

        /// <summary>
        /// Gets the active model.
        /// </summary>
        IDgnModelProxy ActiveDgnModel { get; }

        /// <summary>
        /// Gets the active file.
        /// </summary>
        IDgnFileProxy ActiveDgnFile { get; }

        /// <summary>
        /// Processes the dependencies.
        /// </summary>
        void ProcessDependencies();
    }
}
