/*
 * Startup takes a named mutex, kept in a static field so it stays held, and shuts the application
 * down when another process already created it.
 */
using System.Windows;
using System.Threading;

namespace NovapointConnector
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App  : Application
  {
    private static Mutex _mutex = null;

    protected override void OnStartup(StartupEventArgs e)
    {
      bool createdNew;
      _mutex = new Mutex(true, "MyAppName", out createdNew);
      if (!createdNew)
      {
        Current.Shutdown();
      }
      base.OnStartup(e);
    }
  }
}
