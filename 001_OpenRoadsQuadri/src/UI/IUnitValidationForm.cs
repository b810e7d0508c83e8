using System.Windows;

namespace OpenRoadsQuadri.UI
{
    /// <summary>
    /// Represents the unit validation form user interface.
    /// </summary>
    internal interface IUnitValidationForm
    {
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>The dialog result</returns>
        bool? ShowDialog();
    }
}
