namespace TresGrep.src.common {
	/// <summary>
	/// Virtual-key codes (VK_*) compared against a key message's WParam.
	/// </summary>
	internal static class WinKey {
		internal const int VK_MENU = 0x12;
		/// <summary>
		/// Sent in place of the real key while an IME is composing.
		/// </summary>
		internal const int VK_PROCESSKEY = 0xE5;
	}
}
