using System;
using System.Windows.Forms;

namespace TresGrep.src.common {
	internal static class ThreadUtil {
		/// <summary>
		/// Runs d on the control's UI thread and returns its result; on the UI thread itself d is
		/// called directly.
		/// </summary>
		internal static object Invoke(Control control, Delegate d) {
			return control.InvokeRequired ? control.Invoke(d) : d.DynamicInvoke();
		}
	}
}
