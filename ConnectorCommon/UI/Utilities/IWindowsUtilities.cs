using System.Windows;
using Trimble.Quadri.ConnectorCommon.Logging;

namespace Trimble.Quadri.ConnectorCommon.UI.Utilities
{
    /// <summary>
    /// Window handling the connector's forms share: the window chrome, bringing a window back to
    /// the front, closing it once, and bringing the model server's window to the front.
    /// </summary>
    public interface IWindowsUtilities
    {
        void HideControlBox(Window window);

        bool CanBringToFront(Window window);

        void EnsureClosed(Window window);

        void BringQuadriToFront(ILogger logger);
    }
}
