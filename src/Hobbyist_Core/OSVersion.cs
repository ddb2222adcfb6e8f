using System;

namespace Hobbyist_Core
{
  public static class OSVersion
  {
    /// <summary>
    /// True on Windows before Vista, whose NT major version is 6.
    /// </summary>
    public static bool OlderThanVista()
    {
      return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major < 6;
    }
  }
}
