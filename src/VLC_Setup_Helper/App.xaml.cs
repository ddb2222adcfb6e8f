/*
 * Runs a WPF app that sets up crash reporting and reads command-line switches into static flags
 * before showing its window. Main enables TLS protocols, configures NBug, scans the arguments, and
 * then returns at once if another instance already holds the Unique name, unless ignoreinstance
 * was passed. Otherwise it creates App and runs it, and the startup handler shows the main window.
 * SignalExternalCommandLineArgs, the ISingleInstanceApp callback, ignores the arguments passed to
 * it: it opens a window if none exists, or brings the current one forward.
 */
using System.Linq;
using Microsoft.Shell;
using System.Net;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Threading;
using Hobbyist_Core;
using NBug;
using NBug.Enums;

namespace VLC_Setup_Helper
{
  public partial class App : ISingleInstanceApp
  {
    const string Unique = "VLC Setup Helper";
    public static bool IgnoreSingleInstance; // ignoreinstance
    public static bool Configure; // configure_xxx
    public static bool World;    // configure_world or configure_local

    #region ISingleInstanceApp

    /// <summary>
    /// This returns true on both paths.
    /// </summary>
    public bool SignalExternalCommandLineArgs(IList<string> args)
    {
      if (Current.MainWindow == null)
      { 
        MainWindow = new MainWindow();

        // The icon is set only on Vista or newer, and if it fails to load the window keeps its
        // default icon.
        if (!OSVersion.OlderThanVista())
        {
          try
          {
            // Load the app icon.
            var uri = new Uri("pack://application:,,,/VLC Setup Helper;component/icon.ico",
                               UriKind.RelativeOrAbsolute);
            MainWindow.Icon = BitmapFrame.Create(uri);
          }
          catch
          {
            // ignored
          }
        }

        MainWindow.Show();
        ((MainWindow)Current.MainWindow).BringToTop();
        return true;
      }

      ((MainWindow)Current.MainWindow).BringToTop();
      return true;
    }

    #endregion

    [STAThread]
    public static void Main()
    {
      // This enables TLS 1.0, 1.1 and 1.2 for web requests made by this process.
      ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
      
      Settings.StoragePath = StoragePath.WindowsTemp;

      Settings.UIMode = UIMode.Full;
      Settings.UIProvider = UIProvider.WPF;

      // post to Redmine server (set ApiKey, CategoryId, etc. to appropriate values)
      Settings.Destination1 = "Type=Redmine;Url=https://redmine.example/;ProjectId=9;CategoryId=36;StatusId=1;TrackerId=1;AssignedToId=5;ApiKey=YOUR_API_KEY;";

      // set an app name
      Settings.AppName = Unique;

      // NBug keeps at most 29 queued reports.
      Settings.MaxQueuedReports = 29;

      // Matching is exact and case-sensitive, and the loop body runs only when the switch is
      // present.
      foreach (var unused in Environment.GetCommandLineArgs().Where(arg => arg == "ignoreinstance"))
      {
        IgnoreSingleInstance = true;
      }

      foreach (var unused in Environment.GetCommandLineArgs().Where(arg => arg == "configure_world"))
      {
        Configure = true;
        World = true;
      }
      // This loop runs after the configure_world one, so if both switches are given, World ends up
      // false.
      foreach (var unused in Environment.GetCommandLineArgs().Where(arg => arg == "configure_local"))
      {
        Configure = true;
        World = false;
      }

      // Run only a single instance unless told otherwise.
      if (!IgnoreSingleInstance && !SingleInstance<App>.InitializeAsFirstInstance(Unique)) return;

      var application = new App();
      application.InitializeComponent();
      // Run blocks until the application shuts down, and only then does the single-instance
      // cleanup run.
      application.Run();

      // Allow single instance code to perform cleanup operations
      SingleInstance<App>.Cleanup();
    }

    void ApplicationStartup(object sender, StartupEventArgs e)
    {
      MainWindow = new MainWindow();

      if (!OSVersion.OlderThanVista())
      {
        try
        {
          // Load the app icon.
          var uri = new Uri("pack://application:,,,/VLC Setup Helper;component/icon.ico",
                             UriKind.RelativeOrAbsolute);
          MainWindow.Icon = BitmapFrame.Create(uri);
        }
        catch
        {
          // ignored
        }
      }

      MainWindow.Show();
    }

    /// <summary>
    /// Dispatcher exceptions are passed to NBug's handler, which uses the settings made in Main.
    /// </summary>
    public void UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      Handler.DispatcherUnhandledException(sender, e);
    }
  }
}
