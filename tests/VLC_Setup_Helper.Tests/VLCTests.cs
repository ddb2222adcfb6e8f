/*
 * Tests VLCConfigurator and VLCFinder against real files, the registry and a running process. Each
 * test gets its own temp folder, which serves as the VLC install folder and, through
 * XDG_CONFIG_HOME, as the home of VLC's settings. Dispose deletes that folder afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Hobbyist_Core;
using Microsoft.Win32;
using VLC_Setup_Helper_Core;
using Xunit;

namespace VLC_Setup_Helper.Tests
{
  public class VLCTests : IDisposable
  {
    /// <summary>
    /// A new GUID per instance, and xUnit makes one instance per test, so no two tests share files.
    /// </summary>
    readonly string _vlc = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    readonly string _vlcrc;

    public VLCTests()
    {
      // The lua/http folders must exist, since MakeChanges writes .hosts there without creating
      // them.
      Directory.CreateDirectory(Path.Combine(_vlc, "lua", "http"));
      // VLC's settings under an application-data folder of the test's own; Mono takes that folder from XDG_CONFIG_HOME.
      Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_vlc, "appdata"));
      _vlcrc = Path.Combine(_vlc, "appdata", "vlc", "vlcrc");
    }

    public void Dispose()
    {
      Directory.Delete(_vlc, true);
    }

    [Fact]
    public void MakeChangesOpensTheWebInterfaceLocallyThenToTheWorld()
    {
      // No vlcrc exists yet, so LoadPassword falls back to the default.
      Assert.Equal("vlcremote", VLCConfigurator.LoadPassword());

      VLCConfigurator.MakeChanges(false, _vlc, "secret");
      string[] hosts = File.ReadAllLines(Path.Combine(_vlc, "lua", "http", ".hosts"));
      Assert.Equal(new[] { "::1", "127.0.0.1", "10.0.0.0/8", "172.16.0.0/12", "192.168.0.0/16", "169.254.0.0/16", "fc00::/7", "fe80::/10" }, hosts);
      // With no vlcrc, Set finds neither key and appends each one, in the order MakeChanges sets
      // them.
      Assert.Equal(new[] { "extraintf=http", "http-password=secret" }, File.ReadAllLines(_vlcrc));
      Assert.Equal("secret", VLCConfigurator.LoadPassword());

      VLCConfigurator.MakeChanges(true, _vlc, "other");
      string[] worldHosts = File.ReadAllLines(Path.Combine(_vlc, "lua", "http", ".hosts"));
      // World adds the two catch-all ranges after the eight local entries, 8 + 2 = 10 lines; the
      // file is rewritten, not appended to.
      Assert.Equal(hosts.Length + 2, worldHosts.Length);
      Assert.Contains("0.0.0.0/0", worldHosts);
      Assert.Contains("::/0", worldHosts);
      Assert.Equal("other", VLCConfigurator.LoadPassword());
    }

    [Fact]
    public void MakeChangesReplacesExistingAndCommentedOutSettings()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(_vlcrc));
      // "#extraintf=" matches as a commented-out setting and is replaced in place, so the section
      // headers keep their positions.
      File.WriteAllLines(_vlcrc, new[] { "[core]", "#extraintf=", "[lua]", "http-password=old" });

      VLCConfigurator.MakeChanges(false, _vlc, "new");

      Assert.Equal(new[] { "[core]", "extraintf=http", "[lua]", "http-password=new" }, File.ReadAllLines(_vlcrc));
    }

    [Fact]
    public void RefusedWriteIntoTheInstallFolderAsksForElevation()
    {
      // A folder in the access list's place refuses the write, as a protected install folder does.
      Directory.CreateDirectory(Path.Combine(_vlc, "lua", "http", ".hosts"));

      // Writing a file over a directory path throws UnauthorizedAccessException, which MakeChanges
      // turns into UACException.
      Assert.Throws<UACException>(() => VLCConfigurator.MakeChanges(false, _vlc, "secret"));
    }

    [Fact]
    public void FinderReadsTheInstallFromTheRegistry()
    {
      const string key = @"SOFTWARE\VideoLAN\VLC";
      // The key is the test's own: it is deleted at the end, so no installed VLC may have it.
      Assert.Null(Registry.LocalMachine.OpenSubKey(key));
      using (var vlc = Registry.LocalMachine.CreateSubKey(key))
      {
        vlc.SetValue("InstallDir", _vlc);
        vlc.SetValue("Version", "2.1.5");
      }
      try
      {
        Assert.Equal(_vlc, VLCFinder.VLCFolder);
        // "2.1.5" splits into three parts, and Read keeps the first two: "2.1".
        Assert.Equal("2.1", VLCFinder.version);
        // VLCFolder is set, so VLCExePath uses it without the 64-bit fallback.
        Assert.Equal(Path.Combine(_vlc, "vlc.exe"), VLCFinder.VLCExePath);
      }
      finally
      {
        Registry.LocalMachine.DeleteSubKeyTree(key);
      }

      // With the key deleted, Read finds no InstallDir, so it returns "" and resets version to ""
      // as well.
      Assert.Equal("", VLCFinder.VLCFolder);
      Assert.Equal("", VLCFinder.version);
    }

    [Fact]
    public void KillVLCEndsARunningVLC()
    {
      string vlc = Path.Combine(_vlc, "vlc");
      // A copy of sleep named vlc gives a process that GetProcessesByName("vlc") finds, and it
      // lives 60 seconds unless killed.
      File.Copy("/bin/sleep", vlc);

      using (var process = Process.Start(vlc, "60"))
      {
        Assert.True(SpinWait.SpinUntil(VLCFinder.VLCRunning, 5000));
        VLCFinder.KillVLC();
        // WaitForExit(5000) returns true only if KillVLC ended the process well before its 60
        // seconds ran out.
        Assert.True(process.WaitForExit(5000));
      }
      Assert.False(VLCFinder.VLCRunning());
    }
  }
}
