using System;
using System.Security.Principal;

namespace Hobbyist_Core
{
  public static class UACService
  {
    /// <summary>
    /// True on Vista or later when this process is not elevated.
    /// </summary>
    public static bool NeedUAC()
    {
      return !OSVersion.OlderThanVista() && Environment.OSVersion.Platform == PlatformID.Win32NT &&
             !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
    }
  }

  /// <summary>
  /// A change that Windows refused and that needs an elevated process.
  /// </summary>
  public class UACException : Exception
  {
    public UACException(string message, Exception innerException) : base(message, innerException)
    {
    }
  }
}
