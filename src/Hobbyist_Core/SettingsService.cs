using System.IO;
using System.Reflection;

namespace Hobbyist_Core
{
  public class SettingsService
  {
    public static readonly SettingsService ApplicationSettings = new SettingsService();

    /// <summary>
    /// The running program's exe.
    /// </summary>
    public string GetApplicationExePath()
    {
      return Assembly.GetEntryAssembly().Location;
    }

    /// <summary>
    /// The Bonjour responder shipped beside the program's exe.
    /// </summary>
    public string GetMDNSResponderPath()
    {
      return Path.Combine(Path.GetDirectoryName(GetApplicationExePath()), "mDNSResponder.exe");
    }
  }
}
