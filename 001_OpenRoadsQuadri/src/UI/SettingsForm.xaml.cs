using System.Windows;
using OpenRoadsQuadri.Quadri;
using IWindowsUtilities = Trimble.Quadri.ConnectorCommon.UI.Utilities.IWindowsUtilities;

namespace OpenRoadsQuadri.UI
{
    /// <summary>
    /// Displays the settings dialog for the RM Bridge. IMPORTANT: This dialog is
    /// implemented in XAML/WPF to allow styling.
    /// </summary>
    internal partial class SettingsForm : Window, ISettingsForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsForm"/> class.
        /// </summary>
        /// <param name="windowsUtilities">
        /// The windows abstraction with all methods needed to control the dialog.
        /// </param>
        /// <param name="settings">The settings menu.</param>
        public SettingsForm(IWindowsUtilities windowsUtilities, QuadriConnectorSettings settings)
        {
            // The control box is hidden later in SettingsForm_Loaded, once the window exists.
            _windowsUtilities = windowsUtilities;
            InitializeComponent();
            // Binds to a copy, so edits made in the dialog leave the caller's settings untouched
            // when it is cancelled; the caller reads Settings after OK to take them over.
            DataContext = settings.Clone();

            Loaded += SettingsForm_Loaded;
        }

        private readonly IWindowsUtilities _windowsUtilities;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public QuadriConnectorSettings Settings
        {
            // Returns the edited copy, not the instance passed to the constructor; it reflects
            // changes even after Cancel, so callers check the dialog result first.
            get { return (QuadriConnectorSettings) DataContext; }
        }

        /// <summary>
        /// The event handler for the form's Loaded event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments</param>
        private void SettingsForm_Loaded(object sender, RoutedEventArgs e)
        {
            // Done on Loaded because the window must exist before its chrome can be changed.
            _windowsUtilities.HideControlBox(this);
        }

        /// <summary>
        /// Event handler for clicking OK.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments</param>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns true, telling the caller to read Settings.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Event handler for clicking Cancel.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments</param>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog returns false, so the caller discards the edited copy.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Workaround: implement ISettingsForm because of problems when instantiating the dialog
        /// generically. The WPF dialog is a Window rather than a Form.
        /// </summary>
        /// <returns>See <see cref="Window.ShowDialog()"/>.</returns>
        bool? ISettingsForm.ShowDialog()
        {
            // Forwards to Window.ShowDialog so callers can hold an ISettingsForm.
            return ShowDialog();
        }
    }
}
