using System.Diagnostics;

namespace Hobbyist_Core
{
  /// <summary>
  /// Inbound allow rules of Windows Firewall, through netsh. Adding one needs an elevated process.
  /// </summary>
  public static class Firewall
  {
    const string BonjourRule = "Bonjour (UDP 5353)";

    /// <summary>
    /// True when the rule exists or was added; false when adding it was refused.
    /// </summary>
    public static bool Allow(string programPath, string ruleName)
    {
      return Exists(ruleName) || Add(ruleName, "program=\"" + programPath + "\"");
    }

    public static bool AllowBonjour()
    {
      return Exists(BonjourRule) || Add(BonjourRule, "protocol=UDP localport=5353");
    }

    static bool Exists(string ruleName)
    {
      return Netsh("advfirewall firewall show rule name=\"" + ruleName + "\"") == 0;
    }

    static bool Add(string ruleName, string match)
    {
      return Netsh("advfirewall firewall add rule name=\"" + ruleName + "\" dir=in action=allow " + match) == 0;
    }

    static int Netsh(string arguments)
    {
      var start = new ProcessStartInfo("netsh", arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true };
      using (var process = Process.Start(start))
      {
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return process.ExitCode;
      }
    }
  }
}
