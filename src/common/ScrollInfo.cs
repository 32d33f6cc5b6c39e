using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TresGrep.src.common {
	/// <summary>
	/// The SCROLLINFO of a window's scroll bar. For a multiline edit control the vertical nPos is
	/// the first visible line and nPage the number of visible lines.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct ScrollInfo {
		public uint cbSize;
		public uint fMask;
		public int nMin;
		public int nMax;
		public uint nPage;
		public int nPos;
		public int nTrackPos;

		private const uint SIF_ALL = 0x17;
		private const int SB_HORZ = 0;
		private const int SB_VERT = 1;

		[DllImport("user32.dll", EntryPoint = "GetScrollInfo")]
		private static extern bool NativeGetScrollInfo(IntPtr hwnd, int fnBar, ref ScrollInfo lpsi);

		/// <summary>
		/// Set once user32 GetScrollInfo turns out to be missing (Mono on Linux), so the failed
		/// call is not repeated on every repaint.
		/// </summary>
		private static bool nativeMissing;

		internal static ScrollInfo GetScrollInfo(IntPtr hwnd, Orientation orientation) {
			var si = new ScrollInfo();
			si.cbSize = (uint)Marshal.SizeOf(typeof(ScrollInfo));
			si.fMask = SIF_ALL;
			if (!nativeMissing) {
				try {
					NativeGetScrollInfo(hwnd, orientation == Orientation.Vertical ? SB_VERT : SB_HORZ, ref si);
					return si;
				} catch (EntryPointNotFoundException) {
					nativeMissing = true;
				} catch (DllNotFoundException) {
					nativeMissing = true;
				}
			}
			// Without the API the values are worked out from the text box itself: how far its first
			// character has scrolled out of view, and how many lines or pixels its client area holds.
			var textBox = Control.FromHandle(hwnd) as TextBoxBase;
			if (textBox != null) {
				Point origin = textBox.GetPositionFromCharIndex(0);
				if (orientation == Orientation.Vertical) {
					int lineHeight = Math.Max(1, textBox.Font.Height);
					si.nPos = Math.Max(0, (int)Math.Round(-(double)origin.Y / lineHeight));
					si.nPage = (uint)(textBox.ClientSize.Height / lineHeight);
				} else {
					si.nPos = Math.Max(0, -origin.X);
					si.nPage = (uint)textBox.ClientSize.Width;
				}
			}
			return si;
		}
	}
}
