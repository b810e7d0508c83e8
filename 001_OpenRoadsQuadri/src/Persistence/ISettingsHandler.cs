using OpenRoadsQuadri.Quadri;

namespace OpenRoadsQuadri.Persistence
{
    /// <summary>
    /// Represents the mechanics of handling the connector settings.
    /// </summary>
    internal interface ISettingsHandler
    {
        /// <summary>
        /// Saves settings.
        /// </summary>
        /// <param name="settings">The settings to save</param>
        void Save(QuadriConnectorSettings settings);

        /// <summary>
        /// Loads settings.
        /// </summary>
        /// <returns>The loaded settings</returns>
        OpenRoadsQuadri.Quadri.QuadriConnectorSettings Load();
    }
}
