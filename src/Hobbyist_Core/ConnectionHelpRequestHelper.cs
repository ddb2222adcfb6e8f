using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Hobbyist_Core
{
  public static class ConnectionHelpRequestHelper
  {
    const string HelpPage = "https://help.example/connection";

    /// <summary>
    /// The connection help page's url for the app on this port, with this computer's IPv4
    /// addresses other than loopback.
    /// </summary>
    public static string ConnectionHelpString(string appName, int port)
    {
      var addresses = NetworkInterface.GetAllNetworkInterfaces()
                                      .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                                      .Select(a => a.Address)
                                      .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !System.Net.IPAddress.IsLoopback(a));
      return HelpPage + "?app=" + Uri.EscapeDataString(appName) + "&port=" + port +
             "&ip=" + Uri.EscapeDataString(string.Join(",", addresses));
    }
  }
}
