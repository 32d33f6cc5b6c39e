using System;
using System.Linq;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A maintenance sub-item of a ToolStripMenuItemEx. Its handler is called with the owning item
	/// as sender, so it reads the owner's Tag, and its keys fire it while the owner is selected in
	/// the list ("一覧でF2" means F2 in the list).
	/// </summary>
	public class ToolStripMenuSubItem : ToolStripMenuItem {
		private readonly EventHandler onClick;
		private readonly Keys[] keys;

		public ToolStripMenuSubItem(string text, EventHandler onClick) : this(text, onClick, new Keys[0], null) {
		}

		public ToolStripMenuSubItem(string text, EventHandler onClick, Keys key, string keyDisplay) : this(text, onClick, new Keys[] { key }, keyDisplay) {
		}

		public ToolStripMenuSubItem(string text, EventHandler onClick, Keys[] keys, string keyDisplay) : base(text) {
			this.onClick = onClick;
			this.keys = keys ?? new Keys[0];
			ShortcutKeyDisplayString = keyDisplay;
		}

		internal bool IsShortcut(Keys keyData) {
			return keys.Contains(keyData);
		}

		protected override void OnClick(EventArgs e) {
			base.OnClick(e);
			var owner = OwnerItem as ToolStripMenuItem;
			if (onClick != null) {
				if (owner != null) {
					Tag = owner.Tag;
				}
				onClick(owner ?? (object)this, e);
			}
		}

		/// <summary>
		/// Fires the sub-item from its key. The menus are closed first, as a click closes them,
		/// since handlers that change the list open the menu again to rebuild it.
		/// </summary>
		internal void PerformClick(ToolStripMenuItem owner) {
			var dropDown = owner.Owner as ToolStripDropDown;
			while (dropDown != null && dropDown.OwnerItem != null && dropDown.OwnerItem.Owner is ToolStripDropDown) {
				dropDown = dropDown.OwnerItem.Owner as ToolStripDropDown;
			}
			if (dropDown != null) {
				dropDown.Close(ToolStripDropDownCloseReason.ItemClicked);
			}
			Tag = owner.Tag;
			if (onClick != null) {
				onClick(owner, EventArgs.Empty);
			}
		}
	}
}
