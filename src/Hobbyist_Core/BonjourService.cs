using System;
using System.Collections;
using System.Diagnostics;
using System.Text;

namespace Hobbyist_Core
{
  /// <summary>
  /// Publishes a service over Bonjour through the responder program, which publishes it while it
  /// runs.
  /// </summary>
  public class BonjourService
  {
    public static readonly BonjourService Instance = new BonjourService();
    Process _responder;

    /// <summary>
    /// Starts the responder with the service in dns-sd's register form; a missing responder throws.
    /// </summary>
    public void Advertise(int port, string responderPath, string regType, IDictionary txtRecord)
    {
      var arguments = new StringBuilder("-R \"" + Environment.MachineName + "\" " + regType + " local " + port);
      foreach (DictionaryEntry pair in txtRecord)
      {
        arguments.Append(" \"" + pair.Key + "=" + pair.Value + "\"");
      }
      _responder = Process.Start(new ProcessStartInfo(responderPath, arguments.ToString()) { UseShellExecute = false, CreateNoWindow = true });
    }

    public void Deadvertise()
    {
      if (_responder == null) return;
      if (!_responder.HasExited)
      {
        _responder.Kill();
        _responder.WaitForExit();
      }
      _responder.Dispose();
      _responder = null;
    }
  }
}
