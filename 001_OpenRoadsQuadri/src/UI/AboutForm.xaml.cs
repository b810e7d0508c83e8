using System.Windows;
using IWindowsUtilities = Trimble.Quadri.ConnectorCommon.UI.Utilities.IWindowsUtilities;

namespace OpenRoadsQuadri.UI
{
    /// <summary>
    /// Shows information about the Quadri RM Bridge such as version info.
    /// IMPORTANT: This dialog is implemented in XAML/WPF to allow styling.
    /// </summary>
    internal partial class AboutForm : Window, IAboutForm
    {
        /// <summary>
        /// Abstraction over window handling, so the dialog keeps no direct window-handle code of
        /// its own.
        /// </summary>
        private readonly IWindowsUtilities _windowsUtilities;

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutForm"/> class.
        /// </summary>
        /// <param name="windowsUtilities">
        /// The windows abstraction with all methods needed to control the dialog.
        /// </param>
        /// <param name="model">The model filled with the relevant information.</param>
        public AboutForm(IWindowsUtilities windowsUtilities, Models.AboutModel model)
        {
            _windowsUtilities = windowsUtilities;
            InitializeComponent();
            // The XAML binds against this model, so every displayed value comes from the object
            // passed in.
            DataContext = model;

            // The control box is hidden on Loaded rather than in the constructor, because the
            // window must exist before its chrome can be changed.
            Loaded += AboutForm_Loaded;
        }

        /// <summary>
        /// The event handler for the form's Loaded event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments</param>
        private void AboutForm_Loaded(object sender, RoutedEventArgs e)
        {
            _windowsUtilities.HideControlBox(this);
        }

        /// <summary>
        /// Event handler for clicking OK.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments</param>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true; it is only valid while the window
            // is shown modally.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Workaround: implement IAboutForm because of problems when instantiating the dialog
        /// generically. The WPF dialog is a Window rather than a Form.
        /// </summary>
        /// <returns>See <see cref="Window.ShowDialog()"/>.</returns>
        bool? IAboutForm.ShowDialog()
        {
            // Calls the Window's own ShowDialog; the explicit interface member only forwards it so
            // callers can hold an IAboutForm.
            return ShowDialog();
        }
    }
}
