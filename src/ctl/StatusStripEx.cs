using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// The status bar of the forms, which also holds their menu buttons.
	/// </summary>
	public class StatusStripEx : StatusStrip {
	}
}
