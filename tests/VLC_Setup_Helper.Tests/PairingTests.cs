/*
 * Drives the pairing server over loopback. xUnit builds a new instance per test, so each test gets
 * a fresh passcode and its own server thread, and Send retries until that thread listens.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VLC_Setup_Helper_Core;
using Xunit;

namespace VLC_Setup_Helper.Tests
{
  public class PairingTests
  {
    /// <summary>
    /// A background thread, so a server still polling cannot keep the test process alive.
    /// </summary>
    readonly Thread _server = new Thread(PairingHelper.PairingThread) { IsBackground = true };

    public PairingTests()
    {
      Pairing.Instance.Initialize();
      PairingHelper.AppName = "vlcRemote";
      PairingHelper.Passcode = Pairing.Instance.PassCode;
      _server.Start();
    }

    [Fact]
    public void DeviceSendingAWrongThenTheRightPasscodePairs()
    {
      // A five-digit code never equals the four-digit passcode, yet the contact still sets
      // PairingStage to 1.
      Assert.Equal("WRONG", Send("vlcRemote 12345"));
      Assert.Equal(1, PairingHelper.PairingStage);

      Assert.Equal("OK", Send("vlcRemote " + Pairing.Instance.PassCode));
      Assert.Equal(2, PairingHelper.PairingStage);
      // Stage 2 ends the server loop, so the thread must finish.
      Assert.True(_server.Join(5000));
    }

    [Fact]
    public void ClosingThePairingWindowEndsTheServer()
    {
      // Lets the thread start listening before pairing is called off.
      Thread.Sleep(300);
      Pairing.Instance.runPairing = false;

      Assert.True(_server.Join(5000));
      Assert.False(PairingHelper.pairingTimeout);
      // After listener.Stop nothing listens on the port, so the connection is refused.
      Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, PairingHelper.PairingPort));
    }

    /// <summary>
    /// Sends a line as a device does, once the server listens, and reads the answer.
    /// </summary>
    static string Send(string line)
    {
      // Refused connections are retried 100 ms apart: 50 retries, about five seconds, then the
      // next SocketException reaches the test.
      for (int tries = 0;; tries++)
      {
        try
        {
          using (var device = new TcpClient())
          {
            device.Connect(IPAddress.Loopback, PairingHelper.PairingPort);
            var stream = device.GetStream();
            new StreamWriter(stream) { AutoFlush = true }.WriteLine(line);
            return new StreamReader(stream).ReadLine();
          }
        }
        catch (SocketException) when (tries < 50)
        {
          Thread.Sleep(100);
        }
      }
    }
  }
}
