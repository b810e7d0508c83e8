using System.Windows;

namespace OpenRoadsQuadri.UI
{
    /// <summary>
    /// Represents the user interface to the about form.
    /// </summary>
    internal interface IAboutForm
    {
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>The dialog result</returns>
        bool? ShowDialog();
    }
}
