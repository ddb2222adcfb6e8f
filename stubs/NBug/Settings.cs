// Stand-in for the NBug crash reporter, which the NuGet registry here does not serve: only the
// members the program calls. It keeps reports on disk and sends nothing: the bug tracker named in
// Destination1 is outside this project.
using NBug.Enums;

namespace NBug
{
  public static class Settings
  {
    public static StoragePath StoragePath { get; set; }
    public static UIMode UIMode { get; set; }
    public static UIProvider UIProvider { get; set; }
    public static string Destination1 { get; set; }
    public static string AppName { get; set; }
    public static int MaxQueuedReports { get; set; }
  }
}

namespace NBug.Enums
{
  public enum StoragePath { WindowsTemp }

  public enum UIMode { Full }

  public enum UIProvider { WPF }
}
