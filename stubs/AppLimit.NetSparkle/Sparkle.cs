// Stand-in for the AppLimit.NetSparkle updater, which the NuGet registry here does not serve: only
// the members the program calls. It checks the appcast once, on a background thread.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml.Linq;

namespace AppLimit.NetSparkle
{
  public class Sparkle
  {
    static readonly XNamespace SparkleNs = "http://www.andymatuschak.org/xml-namespaces/sparkle";
    readonly string _appcastUrl;

    public Sparkle(string appcastUrl)
    {
      _appcastUrl = appcastUrl;
    }

    /// <summary>
    /// forceInitialCheck is ignored and at most one check runs, on a background thread;
    /// NetSparkle's own StartLoop keeps checking on a schedule.
    /// </summary>
    public void StartLoop(bool doInitialCheck, bool forceInitialCheck, bool verbose)
    {
      if (!doInitialCheck) return;
      new Thread(() => Check(verbose)) { IsBackground = true }.Start();
    }

    void Check(bool verbose)
    {
      string title = Assembly.GetEntryAssembly().GetName().Name;
      try
      {
        string appcast;
        using (var client = new WebClient()) appcast = client.DownloadString(_appcastUrl);

        // The newest enclosure of the feed's items.
        var newest = XDocument.Parse(appcast).Descendants("enclosure")
                              .Select(e => new { Url = (string)e.Attribute("url"), Version = new Version((string)e.Attribute(SparkleNs + "version")) })
                              .OrderByDescending(e => e.Version).FirstOrDefault();

        if (newest != null && newest.Version > Assembly.GetEntryAssembly().GetName().Version)
        {
          if (MessageBox.Show("Version " + newest.Version + " is available. Download it now?", title,
                              MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
          {
            Process.Start(newest.Url);
          }
        }
        else if (verbose)
        {
          MessageBox.Show("You are running the latest version.", title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
      }
      catch (Exception ex)
      {
        if (verbose) MessageBox.Show("Could not check for updates: " + ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
      }
    }
  }
}
