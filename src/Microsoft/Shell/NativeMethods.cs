/*
 * Splits a Windows command line into arguments by calling the shell's CommandLineToArgvW, copying
 * each native wide string into a managed array, and releasing the native block with LocalFree in a
 * finally. The file also declares a message-handler delegate and the WM enum it takes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Shell
{
  /// <summary>
  /// Window message numbers, as MessageHandler receives them.
  /// </summary>
  public enum WM
  {
  }

  [SuppressUnmanagedCodeSecurity]
  static class NativeMethods
  {
    public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

    [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
    static extern IntPtr _CommandLineToArgvW(
        [MarshalAs(UnmanagedType.LPWStr)] string cmdLine,
        out int numArgs);

    [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
    private static extern IntPtr _LocalFree(IntPtr hMem);

    public static string[] CommandLineToArgvW(string cmdLine)
    {
      IntPtr argv = IntPtr.Zero;
      try
      {
        int numArgs = 0;

        argv = _CommandLineToArgvW(cmdLine, out numArgs);
        if (argv == IntPtr.Zero)
        {
          // A null result means the shell call failed, and it is reported as a Win32Exception.
          throw new Win32Exception();
        }

        var result = new string[numArgs];

        for (int i = 0; i < numArgs; i++)
        {
          // argv points to a block of numArgs string pointers. Entry i sits at i times the pointer
          // size, so on 64-bit the third argument's pointer is read at offset 16.
          IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
          result[i] = Marshal.PtrToStringUni(currArg);
        }

        return result;
      }
      finally
      {
        _LocalFree(argv);
      }
    }
  }
}
