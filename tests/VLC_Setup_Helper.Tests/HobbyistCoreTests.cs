/*
 * Tests the firewall, Bonjour, help-link and problem-report helpers against real processes and
 * files. The static constructor puts the stubs folder first on PATH so that netsh, started by
 * name, resolves there. Each test names a fresh temp file in an environment variable, which child
 * processes inherit. These variables and the shared singletons are process-wide.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Hobbyist_Core;
using Xunit;

// The tests share environment variables, the registry and ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VLC_Setup_Helper.Tests
{
  public class HobbyistCoreTests
  {
    /// <summary>
    /// The stand-ins for Windows programs, netsh and mDNSResponder.
    /// </summary>
    static readonly string Stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs");

    static HobbyistCoreTests()
    {
      // Prepending puts the stubs folder's netsh ahead of the system's own, and the change lasts
      // for the whole test process.
      Environment.SetEnvironmentVariable("PATH", Stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }

    [Fact]
    public void FirewallAddsAMissingRuleOnceAndFindsItAfterwards()
    {
      string rules = Path.GetTempFileName();
      Environment.SetEnvironmentVariable("NETSH_RULES", rules);

      Assert.True(Firewall.Allow(@"C:\VLC\vlc.exe", "Videolan VLC"));
      // The second call must find the rule and not add it again; the file check below expects just
      // one line per rule.
      Assert.True(Firewall.Allow(@"C:\VLC\vlc.exe", "Videolan VLC"));
      Assert.True(Firewall.AllowBonjour());
      Assert.True(Firewall.AllowBonjour());

      // Expects one line per added rule, its arguments as tab-separated fields in order, without
      // the quotes Add puts around names and paths.
      Assert.Equal(new[]
                   {
                     "name=Videolan VLC\tdir=in\taction=allow\tprogram=C:\\VLC\\vlc.exe",
                     "name=Bonjour (UDP 5353)\tdir=in\taction=allow\tprotocol=UDP\tlocalport=5353"
                   }, File.ReadAllLines(rules));
    }

    [Fact]
    public void FirewallIsFalseWhenAddingARuleIsRefused()
    {
      // netsh cannot write its rules into a folder, as it cannot add a rule unelevated.
      Environment.SetEnvironmentVariable("NETSH_RULES", Path.GetTempPath());

      // Exists fails here too, so Allow goes on to Add, and its nonzero netsh exit code makes the
      // result false.
      Assert.False(Firewall.Allow(@"C:\VLC\vlc.exe", "Videolan VLC"));
    }

    [Fact]
    public void AdvertisedServiceRunsUntilDeadvertised()
    {
      string published = Path.GetTempFileName();
      Environment.SetEnvironmentVariable("MDNS_PUBLISHED", published);

      // Hashtable order is not fixed, so the checks below look for each TXT pair separately rather
      // than for the whole line.
      BonjourService.Instance.Advertise(8080, Path.Combine(Stubs, "mDNSResponder"), "_hs-ident._tcp",
                                        new Hashtable { { "helperVersion", "1.00" }, { "platform", "windows,6.1" } });
      // The responder runs on its own, so the test polls the published file for up to five seconds
      // until it fills.
      Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(published).Length > 0, 5000));
      string line = File.ReadAllText(published);
      Assert.Contains(" publishes " + Environment.MachineName + "._hs-ident._tcp.local port 8080 txt ", line);
      Assert.Contains("helperVersion=1.00", line);
      Assert.Contains("platform=windows,6.1", line);

      BonjourService.Instance.Deadvertise();
      // The first word of the published line is the responder's process id; after Deadvertise,
      // GetProcessById throws ArgumentException because no such process runs.
      Assert.Throws<ArgumentException>(() => Process.GetProcessById(int.Parse(line.Split(' ')[0])));
    }

    [Fact]
    public void AdvertiseThrowsWhenTheResponderIsMissing()
    {
      // Process.Start with UseShellExecute off throws Win32Exception for a file that does not
      // exist; Advertise lets it through before setting _responder.
      Assert.Throws<Win32Exception>(() => BonjourService.Instance.Advertise(8080, Path.Combine(Stubs, "missing.exe"), "_hs-ident._tcp", new Hashtable()));
    }

    [Fact]
    public void ConnectionHelpUrlCarriesEscapedValues()
    {
      string url = ConnectionHelpRequestHelper.ConnectionHelpString("vlc remote&co", 8080);

      // EscapeDataString turns the space into %20 and the & into %26, so the app name cannot end
      // the query early.
      Assert.StartsWith("https://help.example/connection?app=vlc%20remote%26co&port=8080&ip=", url);
      Assert.DoesNotContain("127.0.0.1", url);
    }

    [Fact]
    public void ProblemReportMailLinkCarriesEscapedValues()
    {
      // Instance is shared, and MailToLink reads the fields this call fills, so it has to run
      // first.
      ProblemReportContents.Instance.SetAppSpecificData("VLC Setup Helper", "1.00", "a&b=c");

      string link = ProblemReportContents.Instance.MailToLink("It stops & shows nothing");

      // The \r\n after the description becomes %0D%0A.
      Assert.StartsWith("mailto:support@hobbyist.example?subject=Problem%20report%3A%20VLC%20Setup%20Helper%201.00" +
                        "&body=It%20stops%20%26%20shows%20nothing%0D%0A", link);
      Assert.Contains("a%26b%3Dc", link);
      // No raw space may remain, because the whole body, including the Windows and .NET version
      // strings, goes through EscapeDataString.
      Assert.DoesNotContain(" ", link);
    }
  }
}
