/*
 * Starts a command elevated through the shell and waits for it to exit. It also loads the shell's
 * stock shield icon through shell32.
 */
using System;
using System.Runtime.InteropServices;

namespace TresGrep.src.common {
  using System.Diagnostics;
  using System.Drawing;
  using System.Windows.Forms;

  class UacUtil {

    /// <summary>
    /// Blocks the caller until the process exits. Returns false when starting throws
    /// Win32Exception, and true otherwise.
    /// </summary>
    internal static bool Execute(Form owner, ProcessWindowStyle style, string command, string args) {
      var processInfo = new ProcessStartInfo();
      processInfo.UseShellExecute = true;
      processInfo.FileName = command;
      processInfo.Verb = "runas";
      processInfo.Arguments = args;
      // With an owner, start errors are shown in a dialog parented to the owner's window.
      if (owner != null) {
        processInfo.ErrorDialog = true;
        processInfo.ErrorDialogParentHandle = owner.Handle;
      }
      processInfo.WindowStyle = style;
      try {
        Process.Start(processInfo).WaitForExit();
      } catch (System.ComponentModel.Win32Exception) {
        return false;
      }
      return true;
    }

    #region

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct SHSTOCKICONINFO {
      public int cbSize;
      public IntPtr hIcon;
      public int iSysImageIndex;
      public int iIcon;

      /// <summary>
      /// A fixed inline 260-character buffer, so the managed layout matches the native struct.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
      public string szPath;
    }

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern void SHGetStockIconInfo(uint siid, uint uFlags, ref SHSTOCKICONINFO sii);
    internal static Icon GetShieldIcon(bool small) {
      var info = new SHSTOCKICONINFO();
      // The native call reads cbSize to know the struct size, so it must be set first.
      info.cbSize = Marshal.SizeOf(info);
      SHGetStockIconInfo(77, small ? 0x0101u : 0x0100u, ref info);
      // A zero handle means no icon came back, and the method then returns null.
      if (info.hIcon != IntPtr.Zero) {
        return Icon.FromHandle(info.hIcon);
      }
      return null;
    }

    #endregion
  }
}
