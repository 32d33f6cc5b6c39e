namespace TresGrep.src.ctl {
	/// <summary>
	/// The status bar text of the forms.
	/// </summary>
	public class ToolStripStatusLabel : System.Windows.Forms.ToolStripStatusLabel {
	}
}
