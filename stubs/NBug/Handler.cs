// Stand-in for the NBug crash reporter (see Settings.cs): writes the crash report and tells the
// user where it is; the report is not sent anywhere.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NBug.Enums;

namespace NBug
{
  public static class Handler
  {
    public static void DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      // StoragePath.WindowsTemp, the only storage this stand-in knows, is the system temp folder.
      string folder = Path.GetTempPath();
      string prefix = Settings.AppName + " crash ";
      string report = Path.Combine(folder, prefix + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
      File.WriteAllText(report, Settings.AppName + Environment.NewLine + DateTime.Now.ToString("o") + Environment.NewLine + e.Exception);

      // Keeps the newest MaxQueuedReports reports; the time in their names sorts them.
      foreach (var old in new DirectoryInfo(folder).GetFiles(prefix + "*.txt")
                                                   .OrderByDescending(f => f.Name)
                                                   .Skip(Settings.MaxQueuedReports))
      {
        old.Delete();
      }

      if (Settings.UIMode == UIMode.Full)
      {
        MessageBox.Show(Settings.AppName + " has stopped because of an error. A report was saved in " + report,
                        Settings.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
      }
      // e.Handled stays false, so the exception ends the program as it would without the handler.
    }
  }
}
