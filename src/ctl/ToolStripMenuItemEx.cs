using System;
using System.Drawing;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A menu item with maintenance sub-items (edit, delete and so on). The sub-items are reached
	/// by a right-click on the item (see ContextMenuStripEx.OnMouseUp), or by their keys while the
	/// item is selected; only with DisplaySubItemsArrowAlways do they show as an ordinary submenu.
	/// </summary>
	public class ToolStripMenuItemEx : ToolStripMenuItem {
		private ToolStripMenuSubItem[] subItems;
		private bool displaySubItemsArrowAlways;

		public ToolStripMenuItemEx() : base() {
			Init();
		}

		public ToolStripMenuItemEx(string text) : base(text) {
			Init();
		}

		public ToolStripMenuItemEx(string text, EventHandler onClick) : base(text, null, onClick) {
			Init();
		}

		public ToolStripMenuItemEx(string text, Image image) : base(text, image) {
			Init();
		}

		public ToolStripMenuItemEx(string text, Image image, EventHandler onClick) : base(text, image, onClick) {
			Init();
		}

		private void Init() {
			// Sub-items shown by a right-click are taken away again when their submenu closes.
			DropDownClosed += (sender, e) => RefreshSubItemsArrow(false);
		}

		/// <summary>
		/// Raised for each key pressed while this item is selected in its open menu, modifier keys
		/// alone included.
		/// </summary>
		public event KeyEventHandler KeyDown;

		/// <summary>
		/// One array may be shared by many items; each sub-item acts on the item it is shown or
		/// invoked from, whose Tag it takes.
		/// </summary>
		public ToolStripMenuSubItem[] SubItems {
			get { return subItems; }
			set {
				subItems = value;
				RefreshSubItemsArrow(false);
			}
		}

		/// <summary>
		/// Shows the sub-items as a submenu with its arrow at all times, for the current entry.
		/// </summary>
		public bool DisplaySubItemsArrowAlways {
			get { return displaySubItemsArrowAlways; }
			set {
				displaySubItemsArrowAlways = value;
				RefreshSubItemsArrow(false);
			}
		}

		/// <summary>
		/// Puts the sub-items into this item's submenu when show is true or DisplaySubItemsArrowAlways
		/// is set, and takes them out otherwise. Returns true when the submenu has items to show.
		/// Items without sub-items are left alone, since their submenu may be a shared drop-down.
		/// </summary>
		public bool RefreshSubItemsArrow(bool show) {
			if (subItems == null) {
				return false;
			}
			DropDownItems.Clear();
			if (show || displaySubItemsArrowAlways) {
				foreach (var item in subItems) {
					// A shared sub-item may still sit in another item's submenu. The framework moves
					// it on Windows but not under Mono, so it is taken out here.
					if (item.Owner != null) {
						item.Owner.Items.Remove(item);
					}
					item.Tag = Tag;
				}
				DropDownItems.AddRange(subItems);
			}
			return HasDropDownItems;
		}

		/// <summary>
		/// While this item is selected, a key is first passed to KeyDown and then fires the sub-item
		/// registered for it.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			if (Selected) {
				var e = new KeyEventArgs(keyData);
				var handler = KeyDown;
				if (handler != null) {
					handler(this, e);
				}
				if (e.Handled) {
					return true;
				}
				if (subItems != null) {
					foreach (var item in subItems) {
						if (item.Enabled && item.IsShortcut(keyData)) {
							item.PerformClick(this);
							return true;
						}
					}
				}
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
