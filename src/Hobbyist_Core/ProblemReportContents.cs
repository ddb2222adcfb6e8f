using System;

namespace Hobbyist_Core
{
  /// <summary>
  /// What a problem report tells besides the user's description.
  /// </summary>
  public class ProblemReportContents
  {
    const string SupportAddress = "support@hobbyist.example";
    public static readonly ProblemReportContents Instance = new ProblemReportContents();
    string _appName, _version, _extra;

    public void SetAppSpecificData(string appName, string version, string extra)
    {
      _appName = appName;
      _version = version;
      _extra = extra;
    }

    /// <summary>
    /// The mailto: link of the report with this description.
    /// </summary>
    public string MailToLink(string description)
    {
      string body = description + "\r\n\r\nApplication: " + _appName + " " + _version + "\r\n" + _extra +
                    "\r\nWindows: " + Environment.OSVersion + "\r\n.NET: " + Environment.Version;
      return "mailto:" + SupportAddress + "?subject=" + Uri.EscapeDataString("Problem report: " + _appName + " " + _version) +
             "&body=" + Uri.EscapeDataString(body);
    }
  }
}
