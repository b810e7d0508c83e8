using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Trimble.Quadri.ConnectorCommon.Logging;

namespace Trimble.Quadri.ConnectorCommon.UI.Utilities
{
    public class WindowsUtilities : IWindowsUtilities
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        private const string QuadriProcessName = "quadri";

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Removes the system menu with its close button from the title bar. The window must have
        /// its handle, i.e. be loaded.
        /// </summary>
        public void HideControlBox(DependencyObject window)
        {
            IntPtr handle = new WindowInteropHelper((Window)window).Handle;
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
        }

        /// <summary>
        /// Brings an open window to the front; false when the window is not open (never shown or
        /// already closed), so the caller builds a new one.
        /// </summary>
        public bool CanBringToFront(DependencyObject dependencyObject)
        {
            var window = (Window)dependencyObject;
            if (PresentationSource.FromVisual(window) == null)
            {
                return false;
            }

            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Activate();
            return true;
        }

        /// <summary>
        /// Closes the window if it is open; a window that is already closed is left alone.
        /// </summary>
        public void EnsureClosed(DependencyObject dependencyObject)
        {
            var window = (Window)dependencyObject;
            if (PresentationSource.FromVisual(window) != null)
            {
                window.Close();
            }
        }

        public void BringQuadriToFront(ILogger logger)
        {
            try
            {
                Process quadri = Process.GetProcessesByName(QuadriProcessName).FirstOrDefault();
                if (quadri == null)
                {
                    logger.Log("Quadri is not running, it cannot be brought to the front.", LogEntryType.Warning);
                    return;
                }

                SetForegroundWindow(quadri.MainWindowHandle);
            }
            catch (Exception e)
            {
                logger.Log("Could not bring Quadri to the front: " + e.Message, LogEntryType.Warning, e);
            }
        }
    }
}
