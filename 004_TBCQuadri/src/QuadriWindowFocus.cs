/*
 * Tries to bring the main window of the first running process named "quadri" to the front; any
 * failure, including no such process, is silently ignored.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

#nullable enable
namespace TBCQuadri
{
  internal static class QuadriWindowFocus
  {
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    public static void BringQuadriToFront()
    {
      try
      {
        QuadriWindowFocus.SetForegroundWindow(Process.GetProcessesByName("quadri")[0].MainWindowHandle);
      }
      catch (Exception)
      {
      }
    }
  }
}
