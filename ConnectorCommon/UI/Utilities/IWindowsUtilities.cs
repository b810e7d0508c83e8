using System.Windows;
using Trimble.Quadri.ConnectorCommon.Logging;

namespace Trimble.Quadri.ConnectorCommon.UI.Utilities
{
    /// <summary>
    /// Window handling the connector's forms share: the window chrome, bringing a window back to
    /// the front, closing it once, and bringing the model server's window to the front. Windows are
    /// passed as DependencyObject (WindowsBase), so the interface loads where WPF's windows do not.
    /// </summary>
    public interface IWindowsUtilities
    {
        void HideControlBox(DependencyObject window);

        bool CanBringToFront(DependencyObject window);

        void EnsureClosed(DependencyObject window);

        void BringQuadriToFront(ILogger logger);
    }
}
