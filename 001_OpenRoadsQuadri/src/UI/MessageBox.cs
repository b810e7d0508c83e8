/*
 * Thin wrapper that forwards both Show overloads to the WPF System.Windows.MessageBox, so callers
 * can work through IMessageBox.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace OpenRoadsQuadri.UI
{
    [ExcludeFromCodeCoverage]
    internal class MessageBox : IMessageBox
    {
        public MessageBoxResult Show(string messageBoxText) =>
            System.Windows.MessageBox.Show(messageBoxText);

        public MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) =>
            System.Windows.MessageBox.Show(messageBoxText, caption, button);
    }
}
