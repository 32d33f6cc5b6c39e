using System;
using System.Windows.Forms;
using TresGrep.src.common;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A form with shortcuts and tool hints. While Alt is held alone, the access keys of the
	/// shortcut table are shown as badges over their controls, if the display style asks for them.
	/// </summary>
	public class FormEx2 : FormEx {
		/// <summary>
		/// Filled by each form's own InitToolHint; disposed with the form.
		/// </summary>
		internal ToolHint.Manager ToolHint { get; private set; }

		public FormEx2() {
			ToolHint = new ToolHint.Manager();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (keyData == (Keys.Menu | Keys.Alt)
				&& (TresGrep.src.ctl.ToolHint.Manager.ToolHintDisplayStyle & ToolHintDisplayStyle.AccessKey) == ToolHintDisplayStyle.AccessKey) {
				ToolHint.ShowAccessKey(this, ShortcutKeys);
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Key-ups go to the focused control, so releasing Alt is seen here, where every child passes
		/// its key messages first.
		/// </summary>
		protected override bool ProcessKeyPreview(ref Message m) {
			if ((m.Msg == WinMSG.WM_KEYUP || m.Msg == WinMSG.WM_SYSKEYUP) && (int)(long)m.WParam == WinKey.VK_MENU) {
				ToolHint.HideAccessKey(this);
			}
			return base.ProcessKeyPreview(ref m);
		}

		protected override void OnDeactivate(EventArgs e) {
			ToolHint.HideAccessKey(this);
			base.OnDeactivate(e);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				ToolHint.HideAccessKey(null);
				ToolHint.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
