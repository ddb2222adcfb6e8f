/*
 * Runs a TCP pairing server on one thread until a device sends the right app name and passcode,
 * runPairing is cleared, or five minutes pass. The caller fills AppName and Passcode first; other
 * threads read PairingStage and pairingTimeout. Clients are served one at a time, each with a
 * ten-second read limit, and are answered OK or WRONG.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VLC_Setup_Helper_Core;

namespace VLC_Setup_Helper
{
  /// <summary>
  /// The pairing server: a device connects on PairingPort and sends "AppName Passcode".
  /// </summary>
  public static class PairingHelper
  {
    public const int PairingPort = 8081;
    const int TimeoutMinutes = 5;

    public static string AppName;
    public static string Passcode;
    /// <summary>
    /// 0: waiting, 1: a device contacted this computer, 2: pairing succeeded.
    /// </summary>
    public static volatile int PairingStage;
    public static volatile bool pairingTimeout;

    public static void PairingThread()
    {
      PairingStage = 0;
      pairingTimeout = false;
      var listener = new TcpListener(IPAddress.Any, PairingPort);
      listener.Start();
      try
      {
        var elapsed = Stopwatch.StartNew();
        // runPairing is checked on each pass, so clearing it ends the loop within about 100 ms
        // while no client waits.
        while (PairingStage != 2 && Pairing.Instance.runPairing)
        {
          if (elapsed.Elapsed.TotalMinutes >= TimeoutMinutes)
          {
            pairingTimeout = true;
            return;
          }
          // Pending polls instead of blocking in AcceptTcpClient, so the timeout and runPairing
          // keep being checked.
          if (!listener.Pending())
          {
            Thread.Sleep(100);
            continue;
          }
          try
          {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream))
            using (var writer = new StreamWriter(stream) { AutoFlush = true })
            {
              PairingStage = 1;
              stream.ReadTimeout = 10000;
              // A null line from a closed connection never matches, so it counts as WRONG.
              bool right = reader.ReadLine() == AppName + " " + Passcode;
              if (right) PairingStage = 2;
              writer.WriteLine(right ? "OK" : "WRONG");
            }
          }
          catch (IOException)
          {
            // The device went silent or away: wait for its next try.
          }
        }
      }
      finally
      {
        listener.Stop();
      }
    }
  }
}
