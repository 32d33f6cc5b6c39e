using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A drop-down button that can be checked, to show that the condition it sets is in use.
	/// </summary>
	public class ToolStripDropDownButton : System.Windows.Forms.ToolStripDropDownButton {
		private bool _checked;

		public bool Checked {
			get { return _checked; }
			set {
				_checked = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The texts of the checked or indeterminate entries of the drop-down, joined by ", ", with
		/// the access-key marks ("&amp;Z) " before, "(&amp;B)" after) taken off. The drop-down is
		/// shared and rebuilt by DropDownOpening, so it is rebuilt here first unless it is open.
		/// </summary>
		public string SelectedText {
			get {
				if (!DropDown.Visible) {
					OnDropDownShow(EventArgs.Empty);
				}
				var texts = new List<string>();
				foreach (ToolStripItem item in DropDownItems) {
					var menuItem = item as ToolStripMenuItem;
					if (menuItem != null && menuItem.CheckState != CheckState.Unchecked) {
						texts.Add(Regex.Replace(menuItem.Text, @"^&.\) |\(&.\)$", "").Replace("&&", "&").Trim('　', ' '));
					}
				}
				return string.Join(", ", texts);
			}
		}

		/// <summary>
		/// Hooked on the application-wide renderer (ToolStripEx); a checked button of this class is
		/// drawn like a checked ToolStripButton.
		/// </summary>
		internal static void RenderDropDownButtonBackground(object sender, ToolStripItemRenderEventArgs e) {
			var item = e.Item as ToolStripDropDownButton;
			if (item != null && item.Checked && !item.Pressed) {
				ToolStripButton.RenderCheckedBackground(sender, e);
			}
		}
	}
}
