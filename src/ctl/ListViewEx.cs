using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// The result list: a virtual list in details view, whose rows ListViewManager supplies through
	/// RetrieveVirtualItem.
	/// </summary>
	public class ListViewEx : ListView {
		public ListViewEx() {
			VirtualMode = true;
			View = View.Details;
		}

		/// <summary>
		/// Selects every row. A virtual list has no Items to walk, so the rows are selected by index.
		/// </summary>
		public void SelectAll() {
			BeginUpdate();
			try {
				for (int i = 0; i < VirtualListSize; i++) {
					SelectedIndices.Add(i);
				}
			} finally {
				EndUpdate();
			}
		}

		/// <summary>
		/// Ctrl+A selects every row; the shortcut list shows it as a key the list handles itself.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			if (e.KeyData == (Keys.Control | Keys.A)) {
				SelectAll();
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Makes the list recompute its scroll bars after its columns changed, which it otherwise
		/// does only on the next resize: the width is changed by one pixel and back.
		/// </summary>
		public void RefreshScrollBar() {
			if (IsHandleCreated) {
				Width = Width + 1;
				Width = Width - 1;
			}
		}
	}
}
