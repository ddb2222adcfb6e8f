using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace VLC_Setup_Helper_Core
{
  /// <summary>
  /// Finds VLC from the key its Windows installer writes.
  /// </summary>
  public static class VLCFinder
  {
    const string VLCKey = @"SOFTWARE\VideoLAN\VLC";

    /// <summary>
    /// The major.minor version of the install last read, like "2.1", or "" when none was found.
    /// </summary>
    public static string version = "";

    public static string VLCFolder
    {
      get { return Read(RegistryView.Default); }
    }

    public static string VLCFolder32
    {
      get { return Read(RegistryView.Registry32); }
    }

    public static string VLCFolder64
    {
      get { return Read(RegistryView.Registry64); }
    }

    /// <summary>
    /// vlc.exe in VLCFolder, or in VLCFolder64 when that is the only install on 64-bit Windows.
    /// </summary>
    public static string VLCExePath
    {
      get
      {
        string folder = VLCFolder;
        if (Is64Bit() && String.IsNullOrEmpty(folder))
        {
          folder = VLCFolder64;
        }
        return Path.Combine(folder, "vlc.exe");
      }
    }

    public static bool Is64Bit()
    {
      return Environment.Is64BitOperatingSystem;
    }

    public static bool VLCRunning()
    {
      return Process.GetProcessesByName("vlc").Length > 0;
    }

    public static void KillVLC()
    {
      foreach (var process in Process.GetProcessesByName("vlc"))
      {
        process.Kill();
      }
    }

    /// <summary>
    /// The install folder in this registry view, or ""; sets version.
    /// </summary>
    static string Read(RegistryView view)
    {
      using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
      using (var key = machine.OpenSubKey(VLCKey))
      {
        string folder = key == null ? null : key.GetValue("InstallDir") as string;
        if (String.IsNullOrEmpty(folder))
        {
          version = "";
          return "";
        }
        string[] parts = ((key.GetValue("Version") as string) ?? "").Split('.');
        version = parts.Length > 1 ? parts[0] + "." + parts[1] : parts[0];
        return folder;
      }
    }
  }
}
