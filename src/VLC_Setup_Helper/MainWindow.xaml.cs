/*
 * Main window of a helper that sets VLC up for remote control. The constructor fits the window to
 * the work area and shows the version and build time. It then makes sure firewall rules exist,
 * relaunching elevated and shutting down if they do not. After that it advertises a Bonjour
 * service on PORT_NUMBER and checks for updates. Buttons start VLC and open pairing, or run
 * ConfigureVLC, which closes VLC, adds firewall rules, writes each VLC folder's configuration and
 * restarts VLC. The static Password, the skipLoadSettings flag and App.Configure decide what each
 * window activation does: run a pending configuration, skip one refresh, or refresh the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Hobbyist_Core;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using VLC_Setup_Helper_Core;

namespace VLC_Setup_Helper {
    public partial class MainWindow : MetroWindow {
        /// <summary>
        /// Set before showing a modal dialog or message box, so the Activated event raised when
        /// that dialog closes skips RefreshUI once; MainWindow_OnActivated clears it.
        /// </summary>
        private bool skipLoadSettings;
        /// <summary>
        /// Port advertised over Bonjour and also passed into the connection help link.
        /// </summary>
        private const int PORT_NUMBER = 8080;

        public MainWindow() {
            InitializeComponent();
            // A window as large as or larger than the work area is shrunk to 10 units below it,
            // e.g. a 1300-wide window on a 1280-wide work area becomes 1270 wide.
            double maxWidth = SystemParameters.WorkArea.Width;
            double maxHeight = SystemParameters.WorkArea.Height;
            if (Width >= maxWidth) {
                Width = maxWidth - 10;
            }
            if (Height >= maxHeight) {
                Height = maxHeight - 10;
            }

            versionLabel.Text = "Version " + Version.VersionStr;
            // The build time shown is the last-write time of the running executable file.
            versionLabel.Text += ". Built on " + File.GetLastWriteTime(SettingsService.ApplicationSettings.GetApplicationExePath());

            // On false an elevated copy was started or elevation failed, so this instance shuts
            // down, and the return skips advertising and the update check.
            if (!AdjustFirewallSettings()) {
                Application.Current.Shutdown();
                return;
            }

            try {
                // Properties published with the service: the helper version and "windows,"
                // followed by the OS version number.
                var props = new Hashtable {
                                              {"helperVersion", Version.VersionStr},
                                              {
                                                  "platform", "windows," + Environment.OSVersion.Version
                                              }
                                          };
                // Any exception while advertising is swallowed, so the window still works without
                // the Bonjour service.
                BonjourService.Instance.Advertise(PORT_NUMBER, SettingsService.ApplicationSettings.GetMDNSResponderPath(), "_hs-ident._tcp", props);
            }
            catch {
            }
            Version.CheckForUpdates(false);
        }

        //called from constructor
        private static bool AdjustFirewallSettings() {
            // Returns true only when all three firewall checks pass; they short-circuit at the
            // first failure. On failure it launches the same executable with the "runas" verb and
            // returns false, whether the launch succeeded or threw Win32Exception, e.g. when the
            // elevation prompt is declined.
            if (!Firewall.Allow(SettingsService.ApplicationSettings.GetApplicationExePath(), "VLC Setup Helper") ||
                !Firewall.Allow(SettingsService.ApplicationSettings.GetMDNSResponderPath(), "VLC Setup Helper Bonjour Service") ||
                !Firewall.AllowBonjour()) {
                //then we need to exit and restart as admin
                var clientStart = new ProcessStartInfo {
                                                           UseShellExecute = true,
                                                           FileName = SettingsService.ApplicationSettings.GetApplicationExePath(),
                                                           Verb = "runas"
                                                       };
                try {
                    App.IgnoreSingleInstance = true;
                    Process.Start(clientStart);

                    return false;
                }
                catch (Win32Exception) {
                    return false;
                }
            }
            return true;
        }

        private void ButtonConnectionHelpClick(object sender, RoutedEventArgs e) {
            // Opens a help page built from the "vlcremote" name and the advertised port.
            BrowserHelper.OpenURL(ConnectionHelpRequestHelper.ConnectionHelpString("vlcremote", PORT_NUMBER));
        }

        public void BringToTop() {
            // Turning Topmost on and then off raises the window above others once without pinning
            // it on top.
            Topmost = true;
            Show();
            Focus();
            Topmost = false;
        }

        //called from startup page. navigates to external urls
        private void HyperlinkClick(object sender, RoutedEventArgs e) {
            // Only Hyperlink senders are handled; other senders are ignored.
            var hyperlink = sender as Hyperlink;
            if (hyperlink == null) {
                return;
            }

            //not an URL, custom link
            if (hyperlink.NavigateUri.Equals("hobbyist://update")) {
                // Here true is passed, unlike the constructor's update check, which passes false.
                Version.CheckForUpdates(true);
                return;
            }

            //not an URL, custom link
            if (hyperlink.NavigateUri.Equals("hobbyist://report")) {
                // The report is filled with the app name and version before the modal report
                // window, owned by this one, is shown.
                ProblemReportContents.Instance.SetAppSpecificData("VLC Setup Helper", Version.VersionStr, "");

                var problemReport = new ProblemReportWindow();
                problemReport.Owner = this;

                problemReport.ShowDialog();
                return;
            }

            try {
                // Tries the shell's default handler for the URI; on any exception it falls back to
                // launching iexplore.exe with it.
                Process.Start(hyperlink.NavigateUri.ToString());
            }
            catch {
                Process.Start("iexplore.exe", hyperlink.NavigateUri.ToString());
            }
        }

        private void ButtonPairingClick(object sender, RoutedEventArgs e) {
            // VLC is found and started only when it is not already running. The pairing dialog
            // opens once VLC runs or has just been launched. The lookup uses VLCFolder, and on
            // 64-bit machines falls back to VLCFolder64 when that is empty.
            if (!VLCFinder.VLCRunning()) {
                string path = VLCFinder.VLCFolder;
                if (VLCFinder.Is64Bit() && String.IsNullOrEmpty(path)) {
                    path = VLCFinder.VLCFolder64;
                }

                if (String.IsNullOrEmpty(path)) {
                    // With no folder found, it offers the VLC download page and returns without
                    // pairing, whatever the answer.
                    MetroMessageBoxDispatcher.Instance.Show("Setup was unable to find VLC. Do you want to be taken to VLC website for download?",
                                                            "VLC Setup Helper", MessageBoxMetro.MessageBoxType.YesNo, this);
                    if (MetroMessageBoxDispatcher.Instance.Answer == MessageBoxMetro.MessageBoxAnswer.Yes) {
                        try {
                            Process.Start("http://www.videolan.org/vlc/");
                        }
                        catch (Exception) {
                            Process.Start("iexplore.exe", "http://www.videolan.org/vlc/");
                        }
                    }

                    return;
                }

                try {
                    // VLC is launched through VLCExePath; a failure shows the exception message
                    // and cancels pairing.
                    Process.Start(VLCFinder.VLCExePath);
                }
                catch (Exception ex) {
                    MetroMessageBoxDispatcher.Instance.Show("Could not start VLC for the following reason: " + ex.Message, "VLC Setup Helper",
                                                            MessageBoxMetro.MessageBoxType.Ok, this);
                    return;
                }
            }

            var pairing = new PairingWindow();
            pairing.Owner = this;

            // Modal, so this handler resumes only after the pairing window closes.
            pairing.ShowDialog();
        }

        private void TakeToVLCDownload() {
            // Shared download prompt used by ConfigureVLC when a folder is empty or has no
            // vlc.exe.
            MetroMessageBoxDispatcher.Instance.Show("Setup was unable to find VLC, or you are running old version of VLC. Download VLC now?",
                                                    "VLC Setup Helper", MessageBoxMetro.MessageBoxType.YesNo, this);
            if (MetroMessageBoxDispatcher.Instance.Answer == MessageBoxMetro.MessageBoxAnswer.Yes) {
                try {
                    Process.Start("http://www.videolan.org/vlc/");
                }
                catch (Exception) {
                    Process.Start("iexplore.exe", "http://www.videolan.org/vlc/");
                }
            }
        }

        private static void UACRestart(string argument) {
            // Relaunches elevated with "ignoreinstance " plus the given argument, e.g.
            // "ignoreinstance configure_world", then shuts this instance down. If the launch
            // throws Win32Exception, this instance keeps running and nothing is shown.
            var clientStart = new ProcessStartInfo {
                                                       UseShellExecute = true,
                                                       FileName = SettingsService.ApplicationSettings.GetApplicationExePath(),
                                                       Verb = "runas",
                                                       Arguments = "ignoreinstance " + argument
                                                   };
            try {
                App.IgnoreSingleInstance = true;
                Process.Start(clientStart);

                Application.Current.Shutdown();
            }
            catch (Win32Exception) {
            }
        }

        private bool ConfigureVLC(bool world, string password) {
            // Returns true only when configuration completed without an early return and VLC was
            // restarted. Every failure path returns false after showing a message, offering a
            // download, or starting an elevated restart.
            try {


                // Argument for an elevated restart, telling the new copy which setup to repeat:
                // world true gives "configure_world", false gives "configure_local".
                string arg = world ? "configure_world" : "configure_local";
                Mouse.OverrideCursor = Cursors.Wait;
                if (VLCFinder.VLCRunning()) {
                    Mouse.OverrideCursor = null;
                    // Closing the message box reactivates the window; the flag makes that
                    // activation skip RefreshUI.
                    skipLoadSettings = true; //this will prevent el dialog closed
                    MetroMessageBoxDispatcher.Instance.Show("Setup needs to close VLC in order to continue. Close it now?", "VLC Setup Helper",
                                                            MessageBoxMetro.MessageBoxType.YesNo, this);
                    if (MetroMessageBoxDispatcher.Instance.Answer == MessageBoxMetro.MessageBoxAnswer.Yes) {
                        //kill VLC and wait
                        Mouse.OverrideCursor = Cursors.Wait;
                        VLCFinder.KillVLC();
                        // Spins until VLCRunning reports false, with the wait cursor shown.
                        while (VLCFinder.VLCRunning()) {
                        }
                        Mouse.OverrideCursor = null;
                    }
                    else {
                        // Declining leaves the configuration untouched and only refreshes the UI.
                        RefreshUI();
                        return false;
                    }
                }
                Mouse.OverrideCursor = null;
                var paths = new List<string>();
                // On 64-bit systems only non-empty folders are collected; if both are empty the
                // list is empty, the loop is skipped, noFiles stays true and the download prompt
                // appears. On 32-bit the 32-bit folder is added even when empty, so the loop
                // reaches the download prompt.
                if (VLCFinder.Is64Bit()) {
                    string path32 = VLCFinder.VLCFolder32;
                    string path64 = VLCFinder.VLCFolder64;
                    if (!String.IsNullOrEmpty(path32)) {
                        paths.Add(path32);
                    }
                    if (path64.Length > 0) {
                        paths.Add(path64);
                    }
                }
                else {
                    string path32 = VLCFinder.VLCFolder32;
                    paths.Add(path32);
                }
                bool noFiles = true;
                bool changedFiles = false;
                foreach (string vlcPath in paths) {
                    if (String.IsNullOrEmpty(vlcPath)) {
                        TakeToVLCDownload();
                        return false;
                    }
                    string exeFile = vlcPath + "\\vlc.exe";
                    // A folder without vlc.exe stops the loop. If an earlier folder was already
                    // changed, changedFiles clears noFiles below, so that partial run still
                    // reports success and restarts VLC.
                    if (!File.Exists(exeFile)) {
                        noFiles = true;
                        break;
                    }
                    // A missing firewall rule for this vlc.exe or for Bonjour leads to an elevated
                    // restart repeating the same setup, and this call returns false.
                    if (!Firewall.Allow(exeFile, "Videolan VLC") || !Firewall.AllowBonjour()) {
                        UACRestart(arg);
                        return false;
                    }

                    try {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // Writes this folder's VLC configuration with the given password and world
                        // flag.
                        VLCConfigurator.MakeChanges(world, vlcPath, password);
                        Mouse.OverrideCursor = null;
                    }
                    catch (UACException) {
                        // For both this exception and UnauthorizedAccessException, an elevated
                        // restart is started only if UACService reports elevation is needed;
                        // otherwise an error is shown. Folders changed earlier in the loop stay
                        // changed.
                        Mouse.OverrideCursor = null;
                        if (UACService.NeedUAC()) {
                            UACRestart(arg);
                        }
                        else {
                            MetroMessageBoxDispatcher.Instance.Show("Could not create VLC configuration file.", "VLC Setup Helper",
                                                                    MessageBoxMetro.MessageBoxType.Ok, this);
                        }

                        return false;
                    }
                    catch (UnauthorizedAccessException) {
                        Mouse.OverrideCursor = null;
                        if (UACService.NeedUAC()) {
                            UACRestart(arg);
                        }
                        else {
                            MetroMessageBoxDispatcher.Instance.Show("Could not create VLC configuration file.", "VLC Setup Helper",
                                                                    MessageBoxMetro.MessageBoxType.Ok, this);
                        }

                        return false;
                    }
                    changedFiles = true;
                }
                if (changedFiles) {
                    noFiles = false;
                    MetroMessageBoxDispatcher.Instance.Show("VLC configuration updated successfully.", "VLC Setup Helper",
                                                            MessageBoxMetro.MessageBoxType.Ok, this);
                }
                if (noFiles) {
                    TakeToVLCDownload();
                    return false;
                }
                else {
                    // Restart VLC. On 64-bit systems the 32-bit folder's vlc.exe is preferred when
                    // that path is non-empty, otherwise the 64-bit one; other systems use
                    // VLCExePath.
                    if (VLCFinder.Is64Bit()) {
                        string path32 = VLCFinder.VLCFolder32;
                        string path64 = VLCFinder.VLCFolder64;
                        if (path32.Length > 0) {
                            Process.Start(path32 + "\\vlc.exe");
                        }
                        else {
                            Process.Start(path64 + "\\vlc.exe");
                        }
                    }
                    else {
                        Process.Start(VLCFinder.VLCExePath);
                    }
                }
            }
            catch (Exception ex) {
                // Any other exception, including a failure to start VLC at the end, resets the
                // cursor, shows the system message and returns false.
                Mouse.OverrideCursor = null;
                MetroMessageBoxDispatcher.Instance.Show(
                                                        "Something went wrong during the setup process. It is very likely that VLC is still running (maybe on another user's account) and you should exit it manually. " +
                                                        "Windows says: " + ex.Message, "VLC Setup",
                                                        MessageBoxMetro.MessageBoxType.Ok, this);
                return false;
            }
            return true;
        }

        private void ButtonConfigureVLCClick(object sender, RoutedEventArgs e) {
            // Local setup with the current static password.
            ConfigureVLC(false, Password);
        }

        private void WindowClosed(object sender, EventArgs e) {
            // Withdraws the Bonjour advertisement made in the constructor.
            BonjourService.Instance.Deadvertise();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Static and shared with the handlers below; "vlcremote" is the default, and any other
        /// value counts as a custom password.
        /// </summary>
        private static string Password = "vlcremote";

        private void UpdateControlVisibility() {
            // Only an explicit false hides the password button; a checked or indeterminate (null)
            // box shows it and collapses the default-password notice.
            if (usePasswordCheck.IsChecked == false) {
                passwordButton.Visibility = Visibility.Hidden;
                DefaultPasswordNotice.Visibility = Visibility.Visible;
            }
            else {
                passwordButton.Visibility = Visibility.Visible;
                DefaultPasswordNotice.Visibility = Visibility.Collapsed;
            }
        }

        private void LoadSettings() {
            // Reads the password from the VLC configuration and ticks the checkbox when it differs
            // from "vlcremote".
            Password = VLCConfigurator.LoadPassword();
            usePasswordCheck.IsChecked = Password != "vlcremote";
            UpdateControlVisibility();
        }

        private void WindowKeyUp(object sender, KeyEventArgs e) {
            // Ctrl with no other modifier plus L reveals the send-log text; nothing in this window
            // hides it again.
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L) {
                textBlockSendLog.Visibility = Visibility.Visible;
            }
        }

        private void ButtonConfigureVLCWorldClick(object sender, RoutedEventArgs e) {
            ConfigureVLC(true, Password);
        }

        private void ButtonClick(object sender, RoutedEventArgs e) {
            // The static dialog value is read back after the modal dialog closes. It reconfigures
            // locally only for a non-empty, different password: from "vlcremote", a result of ""
            // does nothing, while "abc" sets Password to "abc" and calls ConfigureVLC(false,
            // "abc").
            PasswordDialog.Password = ""; //so that password page loads the settings
            var p = new PasswordDialog();
            p.Owner = this;
            skipLoadSettings = true;
            p.ShowDialog();
            if (PasswordDialog.Password != Password && PasswordDialog.Password.Length > 0) { //if changed, then do changes
                Password = PasswordDialog.Password;
                ConfigureVLC(false, Password);
            }
        }

        private void UsePasswordCheckClick(object sender, RoutedEventArgs e) {
            // Unticking with a custom password reverts to "vlcremote" and reconfigures locally;
            // ticking only shows the password button.
            UpdateControlVisibility();
            if (usePasswordCheck.IsChecked == false && Password != "vlcremote") {
                Password = "vlcremote";
                ConfigureVLC(false, Password);
            }
        }

        private void RefreshUI() {
            string path = VLCFinder.VLCFolder;
            if (VLCFinder.Is64Bit() && String.IsNullOrEmpty(path)) {
                path = VLCFinder.VLCFolder64;
            }
            // Only VLC version "2.1" gets the password panel and freshly loaded settings; any
            // other version gets the whole-Internet setup button instead.
            if (VLCFinder.version == "2.1") {
                LoadSettings();
                PasswordPanel.Visibility = Visibility.Visible;
                SetupWholeWorldButton.Visibility = Visibility.Collapsed;
                SetupWholeWorldText.Visibility = Visibility.Collapsed;
                Header.Text = "Set password";
            }
            else {
                PasswordPanel.Visibility = Visibility.Collapsed;
                SetupWholeWorldButton.Visibility = Visibility.Visible;
                SetupWholeWorldText.Visibility = Visibility.Visible;
                Header.Text = "Setup with access to the whole Internet";
            }
        }

        private void MainWindow_OnActivated(object sender, EventArgs e) {
            // The order matters. A pending App.Configure request runs first and is cleared so it
            // happens once, leaving skipLoadSettings untouched. A set skipLoadSettings then
            // swallows one activation. Otherwise the UI is refreshed, so each ordinary activation
            // re-reads VLC's state.
            if (App.Configure) {
                App.Configure = false;
                ConfigureVLC(App.World, Password);
                return;
            }
            if (skipLoadSettings == true) { //other wise there is an aftermath of previos dialog closing
                skipLoadSettings = false;
                return;
            }
            RefreshUI();
        }
    }

    public enum DeviceType {
        Apple,
        Other
    }
}
