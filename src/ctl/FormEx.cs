using System;
using System.Linq;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A form with its own keyboard shortcut table.
	/// </summary>
	public class FormEx : Form {
		internal ShortcutKeys.Manager ShortcutKeys { get; private set; }

		public FormEx() {
			ShortcutKeys = new ShortcutKeys.Manager();
		}

		/// <summary>
		/// Entries are tried in registration order. An entry is skipped while its conditions are false
		/// or its component is disabled or hidden, so a key shared by several components reaches the
		/// first one that can take it.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			foreach (var shortcut in ShortcutKeys) {
				if (shortcut.Keys.Contains(keyData) && shortcut.IsEnabled && Perform(shortcut.Component)) {
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Buttons and items are clicked, drop-downs opened, and input controls and tab pages
		/// selected. Returns false, leaving the key unhandled, when the component cannot act.
		/// </summary>
		private bool Perform(object component) {
			var item = component as ToolStripItem;
			if (item != null) {
				// Available rather than Visible, because an item of a closed menu is not visible.
				if (!item.Enabled || !item.Available) {
					return false;
				}
				var dropDownItem = item as ToolStripDropDownItem;
				if (item is ToolStripControlHost) {
					(item as ToolStripControlHost).Focus();
				} else if (item is System.Windows.Forms.ToolStripSplitButton) {
					(item as System.Windows.Forms.ToolStripSplitButton).PerformButtonClick();
				} else if (dropDownItem != null && (!(item is ToolStripMenuItem) || dropDownItem.HasDropDownItems)) {
					dropDownItem.ShowDropDown();
				} else {
					item.PerformClick();
				}
				return true;
			}
			var tabPage = component as TabPage;
			if (tabPage != null) {
				// A tab page that is not the selected one is never Visible, so its tab control is
				// tested instead.
				var tabControl = tabPage.Parent as TabControl;
				if (!tabPage.Enabled || tabControl == null || !tabControl.Enabled || !tabControl.Visible) {
					return false;
				}
				tabControl.SelectedTab = tabPage;
				if (!tabPage.SelectNextControl(null, true, true, true, false)) {
					tabControl.Focus();
				}
				return true;
			}
			var control = component as Control;
			if (control != null) {
				if (!control.Enabled || !control.Visible) {
					return false;
				}
				if (control is ButtonBase) {
					// Clicks buttons, and toggles check boxes as a mouse click would.
					InvokeOnClick(control, EventArgs.Empty);
				} else {
					control.Focus();
				}
				return true;
			}
			return false;
		}
	}
}
