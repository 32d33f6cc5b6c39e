using System;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// The preview browser, with the editing commands of its menu. Without a loaded document
	/// (Document is null, as always under Mono, which has no HTML engine) the commands do nothing
	/// and the selection is empty.
	/// </summary>
	public class WebBrowserEx : WebBrowser {
		/// <summary>
		/// Set once the preview document is ready; Find does nothing before.
		/// </summary>
		public bool EnableFind { get; set; }

		public void Copy() {
			if (Document != null) {
				Document.ExecCommand("Copy", false, null);
			}
		}

		public void SelectAll() {
			if (Document != null) {
				Document.ExecCommand("SelectAll", false, null);
			}
		}

		/// <summary>
		/// The selected text, or an empty string.
		/// </summary>
		public string SelectedText() {
			if (Document == null) {
				return string.Empty;
			}
			var text = Document.InvokeScript("eval", new object[] {
				"window.getSelection ? window.getSelection().toString() : document.selection.createRange().text"
			}) as string;
			return text ?? string.Empty;
		}

		public int SelectionLength {
			get { return SelectedText().Length; }
		}

		public bool Selected() {
			return SelectionLength > 0;
		}

		/// <summary>
		/// Opens the browser's own find dialog, as Ctrl+F in the browser does.
		/// </summary>
		public void Find() {
			if (EnableFind) {
				SendKeys("^f");
			}
		}

		/// <summary>
		/// Sends keys (SendKeys notation, such as "^{+}" for zoom) to the browser.
		/// </summary>
		public void SendKeys(string keys) {
			if (Document != null) {
				Focus();
				System.Windows.Forms.SendKeys.Send(keys);
			}
		}
	}
}
