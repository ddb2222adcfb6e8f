using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Microsoft.Shell
{
  /// <summary>
  /// Lets one instance of T run per user. A later launch hands its command line to the first one
  /// over an IPC channel and ends.
  /// </summary>
  public static class SingleInstance<T> where T : Application, ISingleInstanceApp
  {
    const string ServiceName = "SingleInstanceService";
    static Mutex _mutex;
    static IpcServerChannel _channel;

    public static bool InitializeAsFirstInstance(string uniqueName)
    {
      // Per user: the same name under another account is another instance.
      string identifier = uniqueName + Environment.UserName;
      string channelName = identifier + ".IPC";

      bool first;
      _mutex = new Mutex(true, identifier, out first);
      if (first)
      {
        _channel = new IpcServerChannel(channelName, channelName);
        ChannelServices.RegisterChannel(_channel, true);
        RemotingServices.Marshal(new RemoteService(), ServiceName);
      }
      else
      {
        ChannelServices.RegisterChannel(new IpcClientChannel(), true);
        var service = (RemoteService)RemotingServices.Connect(typeof(RemoteService), "ipc://" + channelName + "/" + ServiceName);
        service.Signal(NativeMethods.CommandLineToArgvW(Environment.CommandLine));
      }
      return first;
    }

    public static void Cleanup()
    {
      if (_mutex != null)
      {
        _mutex.ReleaseMutex();
        _mutex.Close();
        _mutex = null;
      }
      if (_channel != null)
      {
        ChannelServices.UnregisterChannel(_channel);
        _channel = null;
      }
    }

    class RemoteService : MarshalByRefObject
    {
      /// <summary>
      /// Runs in the first instance; the arguments go to the application on its UI thread, once
      /// it runs.
      /// </summary>
      public void Signal(IList<string> args)
      {
        if (Application.Current == null) return;
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                   new Action(() => ((T)Application.Current).SignalExternalCommandLineArgs(args)));
      }

      /// <summary>
      /// Lives as long as the channel, not for the default lease.
      /// </summary>
      public override object InitializeLifetimeService()
      {
        return null;
      }
    }
  }
}
