namespace TresGrep.src.ctl {
	/// <summary>
	/// A split button of this library, so that ToolHint and ToolStripEx treat it as one.
	/// </summary>
	public class ToolStripSplitButton : System.Windows.Forms.ToolStripSplitButton {
	}
}
