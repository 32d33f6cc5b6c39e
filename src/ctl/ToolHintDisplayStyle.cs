/*
 * Bit flags for the parts of a tool hint that are shown, combined with OR.
 */
using System;
namespace TresGrep.src.ctl {
	[FlagsAttribute]
	 public enum ToolHintDisplayStyle {
		None			= 0x00,
		ToolTipTitle	= 0x01,
		ShortcutKeys	= 0x02,
		Description		= 0x04,
		MenuItem		= 0x08,
		AccessKey		= 0x10,
	}
}
