using OpenRoadsQuadri.Quadri;

namespace OpenRoadsQuadri.UI
{
    /// <summary>
    /// Represents the Settings Form user interface.
    /// </summary>
    internal interface ISettingsForm
    {
        /// <summary>
        /// Gets the current settings in the interface.
        /// </summary>
        QuadriConnectorSettings Settings { get; }

        /// <summary>
        /// Chows the settings dialog.
        /// </summary>
        /// <returns>The dialog result</returns>
        bool? ShowDialog();
    }
}
