namespace TresGrep.src.common {
	/// <summary>
	/// Window message numbers (WM_*) compared against Message.Msg.
	/// </summary>
	internal static class WinMSG {
		internal const int WM_PAINT = 0x000F;
		internal const int WM_KEYDOWN = 0x0100;
		internal const int WM_KEYUP = 0x0101;
		internal const int WM_SYSKEYUP = 0x0105;
	}
}
