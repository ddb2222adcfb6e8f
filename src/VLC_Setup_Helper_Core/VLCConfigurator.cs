using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hobbyist_Core;

namespace VLC_Setup_Helper_Core
{
  /// <summary>
  /// Sets up VLC's web interface: the access list in the install folder and the user's settings.
  /// </summary>
  public static class VLCConfigurator
  {
    const string DefaultPassword = "vlcremote";

    static readonly string[] LocalHosts =
    {
      "::1", "127.0.0.1", "10.0.0.0/8", "172.16.0.0/12", "192.168.0.0/16", "169.254.0.0/16", "fc00::/7", "fe80::/10"
    };

    static readonly string[] WorldHosts = { "0.0.0.0/0", "::/0" };

    static string SettingsFile
    {
      get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "vlc", "vlcrc"); }
    }

    /// <summary>
    /// Lets the web interface of the VLC in vlcPath answer the local network, or every address
    /// when world, and starts it with VLC, asking for password.
    /// </summary>
    public static void MakeChanges(bool world, string vlcPath, string password)
    {
      string hosts = Path.Combine(vlcPath, "lua", "http", ".hosts");
      try
      {
        File.WriteAllLines(hosts, world ? LocalHosts.Concat(WorldHosts) : LocalHosts);
      }
      catch (UnauthorizedAccessException ex)
      {
        throw new UACException("Windows refused to write " + hosts, ex);
      }

      string settings = SettingsFile;
      var lines = File.Exists(settings) ? File.ReadAllLines(settings).ToList() : new List<string>();
      Set(lines, "extraintf", "http");
      Set(lines, "http-password", password);
      Directory.CreateDirectory(Path.GetDirectoryName(settings));
      File.WriteAllLines(settings, lines);
    }

    /// <summary>
    /// The http-password in VLC's settings, or the default when none is set.
    /// </summary>
    public static string LoadPassword()
    {
      string settings = SettingsFile;
      if (!File.Exists(settings)) return DefaultPassword;
      string line = File.ReadAllLines(settings).FirstOrDefault(l => l.StartsWith("http-password="));
      string password = line == null ? "" : line.Substring("http-password=".Length);
      return password.Length > 0 ? password : DefaultPassword;
    }

    /// <summary>
    /// Replaces the key's line, set or commented out, or adds one.
    /// </summary>
    static void Set(List<string> lines, string key, string value)
    {
      int index = lines.FindIndex(l => l.StartsWith(key + "=") || l.StartsWith("#" + key + "="));
      if (index < 0)
      {
        lines.Add(key + "=" + value);
      }
      else
      {
        lines[index] = key + "=" + value;
      }
    }
  }
}
