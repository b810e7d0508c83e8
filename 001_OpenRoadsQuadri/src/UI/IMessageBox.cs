namespace OpenRoadsQuadri.UI
{
    using System.Windows;

    /// <summary>
    /// Represents a message box.
    /// </summary>
    internal interface IMessageBox
    {
        /// <summary>
        /// Shows a messabe box with the given text.
        /// </summary>
        /// <param name="messageBoxText">The text.</param>
        /// <returns>THe result of the message box.</returns>
        MessageBoxResult Show(string messageBoxText);

        /// <summary>
        /// Shows a message box with the given parameters.
        /// </summary>
        /// <param name="messageBoxText">The text</param>
        /// <param name="caption">The caption.</param>
        /// <param name="button">The buttons</param>
        /// <returns>The result.</returns>
        MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button);
    }
}
