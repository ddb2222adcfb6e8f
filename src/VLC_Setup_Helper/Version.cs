/*
 * Formats the assembly version for display and starts a NetSparkle update check against a fixed
 * feed.
 */
using System.Reflection;
using System;
using AppLimit.NetSparkle;

namespace VLC_Setup_Helper
{
  public static class Version
  {
    const string CheckUrl = "https://updates.example/Downloads/VLCRemote/win-ver.xml";

    public static string VersionStr
    {
      get
      {
        System.Version version = Assembly.GetExecutingAssembly().GetName().Version;

        // The minor number is padded to two digits, so version 2.5 shows as "2.05".
        return version.Major + "." + string.Format("{0:00}", version.Minor);
      }
    }

    public static void CheckForUpdates(bool verbose)
    {
      var sparkle = new Sparkle(CheckUrl);

      sparkle.StartLoop(true, false, verbose);
    }
  }
}
