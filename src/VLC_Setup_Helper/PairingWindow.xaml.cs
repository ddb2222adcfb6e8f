/*
 * Shows the pairing passcode and ticks off pairing progress while a background thread does the
 * pairing. The constructor initializes the Pairing singleton, gives its passcode and an app name
 * to PairingHelper, starts PairingHelper.PairingThread, and starts a 500 ms timer. Each tick reads
 * PairingHelper's shared pairingTimeout and PairingStage and updates the controls on the UI
 * thread. Closing the window stops the timer and clears runPairing on the Pairing instance.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls;
using System;
using System.Timers;
using System.Threading;
using Hobbyist_Core;
using Timer = System.Timers.Timer;

namespace VLC_Setup_Helper
{
  public partial class PairingWindow : MetroWindow
  {
    readonly Timer _uiUpdateTimer = new Timer();
    readonly Thread _pairingThread = new Thread(PairingHelper.PairingThread);

    public PairingWindow()
    {
      InitializeComponent();

      VLC_Setup_Helper_Core.Pairing.Instance.Initialize();

      textBlockPasscode.Text = VLC_Setup_Helper_Core.Pairing.Instance.PassCode;

      // These values are set before the pairing thread is started below.
      PairingHelper.AppName = "vlcRemote";
      PairingHelper.Passcode = VLC_Setup_Helper_Core.Pairing.Instance.PassCode;

      // As a background thread, it does not keep the process alive once the app exits.
      _pairingThread.IsBackground = true;
      _pairingThread.Start();

      _uiUpdateTimer.Interval = 500;
      _uiUpdateTimer.Elapsed += UIUpdateTimerOnElapsed;
      _uiUpdateTimer.Start();
    }

    /// <summary>
    /// Elapsed fires on a thread-pool thread, so all control access goes through Dispatcher.Invoke,
    /// and any exception in the update is swallowed.
    /// </summary>
    private void UIUpdateTimerOnElapsed(object sender, ElapsedEventArgs e)
    {
      Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
        delegate
        {
          try
          {
            if (PairingHelper.pairingTimeout)
            {
              labelContacted.Text = "Stopped checking whether device has contacted server";
            }

            switch (PairingHelper.PairingStage)
            {
              // Stage 1 ticks the first image, and stage 2 ticks the second and shows the success
              // text. Any other stage value leaves the UI unchanged.
              case 1:

                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                    imageStage1.Source = new BitmapImage(new Uri("/tick.png", UriKind.Relative))));
                break;
              case 2:

                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                                                                                                  {
                                                                                                    imageStage2.Source = new BitmapImage(new Uri("/tick.png", UriKind.Relative));
                                                                                                    textBlockSuccess.Visibility = Visibility.Visible;
                                                                                                  }));
                break;
            }
          }
          catch
          {
            // ignored
          }
        }));
    }

    void WindowClosed(object sender, EventArgs e)
    {
      _uiUpdateTimer.Stop();
      VLC_Setup_Helper_Core.Pairing.Instance.runPairing = false;
    }

    void ButtonCloseClick(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
