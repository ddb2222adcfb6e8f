using System.Diagnostics;

namespace Hobbyist_Core
{
  public static class BrowserHelper
  {
    /// <summary>
    /// Opens the url in the default browser, or in Internet Explorer when the shell has no handler.
    /// </summary>
    public static void OpenURL(string url)
    {
      try
      {
        Process.Start(url);
      }
      catch
      {
        Process.Start("iexplore.exe", url);
      }
    }
  }
}
