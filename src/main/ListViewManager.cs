/*
 * Drives a virtual-mode ListViewEx that shows result lines with configurable columns, sorting and
 * optional check marks. Set(DisplayMode) builds the columns and restores any remembered sort.
 * Set(items) loads the unsorted list, and Sort reorders Items while keeping the focus and the
 * selection. RetrieveVirtualItem renders each row on demand from Items and Columns. The menus
 * built by Sort() and ModifyColumn() change the same state, and width, order and sort choices are
 * saved through DisplayMode and DisplayItem. Checked rows are held as objects in CheckedItems
 * rather than as indexes, so they survive sorting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TresGrep.src.ctl;
using TresGrep.src.result;

namespace TresGrep.src.main
{
	///--------------------------------------------------------------

	/// ListView管理
	class ListViewManager<T> where T : class, IResultLine<T>
	{
		readonly ListViewEx           ListView;
		readonly string               Name;
		DisplayMode                   DisplayMode;
		/// <summary>
		/// Displayed columns in ListView.Columns index order, not display order; Columns[col]
		/// always pairs with ListView.Columns[col].
		/// </summary>
		IList<DisplayItem<T>>         Columns;
		DisplayItem<T>                Sorting;
		SortOrder                     SortOrder;
		bool                          PreserveSorting;
		/// <summary>
		/// The list exactly as passed to Set(items), used to restore the unsorted order.
		/// </summary>
		IList<T>                      DefaultItems;
		public readonly HashSet<T>    CheckedItems;
		/// <summary>
		/// Leading pseudo-column that exists only when the list had CheckBoxes at construction; its
		/// text is empty for checked items and null otherwise.
		/// </summary>
		readonly DisplayItem<T>       CheckBox;

		public Action<IList<T>>       ItemChecked;

		public ReadOnlyCollection<T> Items
		{
			get;
			private set;
		}

		public bool AllowSort
		{
			get;
			private set;
		}

		public int SelectedIndex
		{
			get
			{
				var item = ListView.FocusedItem;
				// Counts only a focused item that is also selected; otherwise -1.
				return item != null && item.Selected ? item.Index : -1;
			}
			set
			{
				ListView.SelectedIndices.Clear();
				// An out-of-range index just clears focus after the selection has been cleared.
				if (value < 0 || ListView.VirtualListSize <= value)
				{
					ListView.FocusedItem = null;
				}
				else
				{
					var item = ListView.Items[value];
					ListView.EnsureVisible(value);
					item.Focused = true;
					item.Selected = true;
					ListView.Refresh();
				}
			}
		}
		public T SelectedItem
		{
			get
			{
				int index = SelectedIndex;
				return 0 <= index ? Items[index] : null;
			}
			set
			{
				// An item not in Items gives -1, which clears the selection.
				SelectedIndex = Items.IndexOf(value);
			}
		}

		public List<T> SelectedItems
		{
			get
			{
				return SelectedIndices(ListView.SelectedIndices);
			}
		}

		List<T> SelectedIndices(ListView.SelectedIndexCollection sels)
		{
			var list = new List<T>(sels.Count);
			foreach (int index in sels)
				list.Add(Items[index]);
			return list;
		}


		internal ListViewManager(ListViewEx l)
		{
			this.Name = l.Name;

			this.ListView = l;
			l.FullRowSelect = true;
			l.GridLines = true;
			l.HideSelection = false;

			l.AllowColumnReorder = true;
			l.ColumnReordered += ColumnReordered;

			l.RetrieveVirtualItem += RetrieveVirtualItem;
			l.ColumnWidthChanged += ColumnWidthChanged;
			l.ColumnClick += ColumnClick;

			if (l.CheckBoxes)
			{
				CheckedItems = new HashSet<T>();

				CheckBox = new DisplayItem<T>(
					"選", 25, true, (value) => CheckedItems.Contains(value) ? string.Empty : null);

				ListView.MouseClick += MouseClick;
				ListView.MouseDoubleClick += MouseClick;
				ListView.KeyDown += KeyDown;
			}
		}

		private void MouseClick(object sender, MouseEventArgs e)
		{
			var item = ListView.GetItemAt(e.X, e.Y);
			// Only clicks on the first subitem, the check column, toggle the mark.
			if (item != null && item.GetSubItemAt(e.X, e.Y) == item.SubItems[0])
			{
				var value = Items[item.Index];
				if (CheckedItems.Contains(value))
					CheckedItems.Remove(value);
				else if (value != null)
					CheckedItems.Add(value);
				ListView.Invalidate();

				if (ItemChecked != null)
					ItemChecked(new T[] { value });
			}
		}

		void KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Space)
			{
				var selected = SelectedItems;
				// Space gives the whole selection the opposite of the focused item's state: if it
				// is checked, all selected rows are unchecked, otherwise all are checked.
				if (CheckedItems.Contains(SelectedItem))
					CheckedItems.ExceptWith(selected);
				else
					CheckedItems.UnionWith(selected);
				ListView.Invalidate();

				if (ItemChecked != null)
					ItemChecked(selected);
			}
		}

		/// 検索結果モードの列（名称、表示項目しか与えられない）を構築
		public void Set(DisplayMode DisplayMode)
		{
			this.DisplayMode = DisplayMode;
			ListView.SuspendLayout();

			// The list is emptied before the columns change, so no rows are fetched against the
			// old layout.
			this.Set(new T[0]);
			ListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			ListView.FocusedItem = null;

			this.ColumnHeader(DisplayMode.DisplayColumns<T>());
			// DisplayMode may overwrite Sorting and SortOrder through ref with the remembered sort
			// and returns whether that sort is kept.
			PreserveSorting = DisplayMode.PreserveSorting<T>(Name, ref Sorting, ref SortOrder);
			ListView.ResumeLayout();
		}

		/// 列ヘッダを更新
		void ColumnHeader(IList<DisplayItem<T>> cols)
		{
			ListView.SuspendLayout();
			ListView.Columns.Clear();
			this.Columns = new DisplayItem<T>[0];

			var columns = new List<DisplayItem<T>>();
			if (CheckBox != null)
				columns.Add(CheckBox);

			bool initColumn = false;
			// Columns follow DisplayMode.Items order; cols only decides membership and display
			// position. If nothing matches, the defaults are used and Name is passed as null.
			foreach (var item in DisplayMode.Items<T>())
			{
				if (cols.Contains(item))
					columns.Add(item);
			}
			if (columns.Count == 0)
			{
				columns.AddRange(DisplayMode.DefaultDisplayColumns<T>());
				initColumn = true;
			}
			Columns = columns;

			var headers = new List<ColumnHeader>();
			foreach (var item in columns)
			{
				var h = item.ColumnHeader(initColumn ? null : Name,
					item == Sorting && AllowSort ? SortOrder : SortOrder.None);
				// The display position is the column's index in cols; the check column is not in
				// cols and keeps its default position.
				for (int i = 0; i < cols.Count; i++)
				{
					if (item == cols[i])
					{
						h.DisplayIndex = i;
						break;
					}
				}
				headers.Add(h);
			}

			ListView.Columns.AddRange(headers.ToArray());
			ListView.RefreshScrollBar();
			ListView.ResumeLayout();
		}

		public void Set(IList<T> items)
		{
			int count = items == null ? 0 : items.Count;
			DefaultItems = items;
			this.Items   = new ReadOnlyCollection<T>(items);
			ListView.VirtualListSize = count;
			// Checks on items that are no longer listed are dropped.
			if( CheckBox != null)
				CheckedItems.IntersectWith(items);
		}

		/// ソートを実行
		public void Sort(IList<T> items)
		{
			// 前回フォーカスしているアイテムをメモ
			int index = SelectedIndex;
			T selection = 0 <= index ? Items[index] : null;

			IList<T> SelectedItems = null;
			var sels = ListView.SelectedIndices;
			// The selection is restored only when fewer than 100 rows are selected, because each
			// one needs an IndexOf over Items.
			if (sels.Count < 100)
				SelectedItems = SelectedIndices(sels);

			// ソートを実行
			ListView.SelectedIndices.Clear();
			// Sort(null) reorders the current list without reloading it; AllowSort and the header
			// style stay as they were.
			if (items != null)
			{
				Set(items);
				AllowSort = items != null && 1 < items.Count;
				ListView.HeaderStyle =
					AllowSort ? ColumnHeaderStyle.Clickable : ColumnHeaderStyle.Nonclickable;
			}

			// With no sort column or fewer than two items, the order passed to Set(items) returns
			// and the sort marker is cleared.
			if (Sorting == null || !AllowSort)
			{
				Items = new ReadOnlyCollection<T>(DefaultItems);
				SortOrder = SortOrder.None;
			}
			else if (SortOrder == SortOrder.Descending)
			{
				// OrderBy is stable, so ties keep the order Items had before this sort.
				Items = new ReadOnlyCollection<T>(Items.OrderByDescending(Sorting.ToSortKey).ToArray());
				SortOrder = SortOrder.Descending;
			}
			else
			{
				Items = new ReadOnlyCollection<T>(Items.OrderBy(Sorting.ToSortKey).ToArray());
				SortOrder = SortOrder.Ascending;
			}

			// フォーカス位置を戻す
			if (selection != null)
			{
				var i = Items.IndexOf(selection);
				if (0 <= i)
				{
					var item = ListView.Items[i];
					ListView.EnsureVisible(i);
					item.Focused = true;
					item.Selected = true;
				}
			}

			if (SelectedItems != null)
			{
				foreach (var item in SelectedItems)
				{
					var i = Items.IndexOf(item);
					if (0 <= i)
						ListView.SelectedIndices.Add(i);
				}
			}

			// Header texts are rebuilt so only the sort column shows the order marker.
			for (int col = 0; col < ListView.Columns.Count; col++)
			{
				var header = Columns[col].ColumnHeader(
					Columns[col] == Sorting && AllowSort ? SortOrder : SortOrder.None);
				ListView.Columns[col].Text = header;
			}
			ListView.Invalidate();
		}

		private void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			var t = Items[e.ItemIndex];
			var columns = new string[ListView.Columns.Count];
			for (int col = 0; col < columns.Length; col++)
				columns[col] = Columns[col].DisplayText(t);
			e.Item = new ListViewItem(columns);

			if (CheckedItems != null)
			{
				// Virtual items carry no check state of their own; it is taken from CheckedItems
				// on every retrieval.
				e.Item.Checked = true;
				if (!CheckedItems.Contains(t))
					e.Item.Checked = false;
			}

			var c = DisplayMode.Items<T>();
			e.Item.ForeColor = c.ForeColor(t);
			e.Item.BackColor = c.BackColor(t);

			Font f = null;
			// Rows for which Exists is false are drawn struck through.
			if (!c.Exists(t))
				f = new Font(ListView.Font, FontStyle.Strikeout);
			if (f != null)
				e.Item.Font = f;

			// When a row has a Default baseline, subitems are styled one by one and any cell whose
			// text differs from the baseline's text is bold.
			var baseline = Items[e.ItemIndex].Default;
			if (baseline != null)
			{
				if (f == null)
					f = ListView.Font;
				e.Item.UseItemStyleForSubItems = false;
				for (int col = 0; col < columns.Length; col++)
				{
					e.Item.SubItems[col].ForeColor = e.Item.ForeColor;
					e.Item.SubItems[col].BackColor = e.Item.BackColor;
					e.Item.SubItems[col].Font = f;
					try
					{
						if (columns[col] != Columns[col].DisplayText(baseline))
							e.Item.SubItems[col].Font = new Font(f, FontStyle.Bold);
					}
					catch (Exception) { }
				}
			}
		}

		/// 列幅変更時設定を保存
		void ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			DisplayItem<T>.ColumnHeader(Name, ListView);
		}

		/// 列表示順序変更時設定を保存
		void ColumnReordered(object sender, ColumnReorderedEventArgs e)
		{
			// Builds the columns in display order. The ColumnReordered event is raised before
			// DisplayIndex changes, so the move is applied by hand. For example, old 1 and new 3
			// shift headers 2 and 3 down one slot and put the moved header at 3.
			var headers = new DisplayItem<T>[ListView.Columns.Count];
			for (int i = 0; i < ListView.Columns.Count; i++)
			{
				var index = ListView.Columns[i].DisplayIndex;
				if (0 <= index && index < ListView.Columns.Count)
					headers[index] = Columns[i];
			}
			if (e != null)
			{
				// OldDisplayIndex が動かされた header
				var item = headers[e.OldDisplayIndex];
				var arrow = e.OldDisplayIndex < e.NewDisplayIndex ? +1 : -1;
				var position = e.OldDisplayIndex;
				while (position != e.NewDisplayIndex)
				{
					headers[position] = headers[position + arrow];
					position += arrow;
				}
				headers[e.NewDisplayIndex] = item;
			}
			// ModifyColumn calls this with e null to save the current order unchanged.
			DisplayMode.SaveDisplayColumns(headers);
		}

		/// 列行クリック
		void ColumnClick(object sender, ColumnClickEventArgs e)
		{
			var clicked = Columns[e.Column];

			// Clicking the sort column while it is ascending switches it to descending; any other
			// click sorts ascending.
			SortOrder = clicked == Sorting && SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			Sorting = clicked;
			Sort(null);

			DisplayMode.PreserveSorting(Name, PreserveSorting, Sorting, SortOrder);
		}


		/// 列選択メニュー項目生成
		public IEnumerable<ToolStripItem> Sort()
		{
			bool showToolHint = ToolHint.ShowItemToolTips(
				(ToolHintDisplayStyle)Properties.Settings.Default.ToolHintDisplayStyle);
			if (Sorting != null)
				yield return new ToolStripMenuItemEx("0) デフォルトに戻す", Sort)
				{
					ToolTipText = showToolHint ? "並べ替えソート順指定を解除します。" : null
				};

			yield return new ToolStripMenuItemEx("ソート順を記憶・維持(&Z)", Sort)
			{
				ToolTipText = showToolHint ?
				"チェックすると、次回以降の検索でも" + Environment.NewLine +
				"検索完了時に指定列で結果を並べ替えて表示します。" : null,
				Checked = PreserveSorting,
				CheckOnClick = true,
			};
			yield return new ToolStripSeparator() { Enabled = false };

			var toolhints = DisplayItemHint.GetItems();
			for (int col = 0; col < ListView.Columns.Count; col++)
			{
				var item = Columns[col];
				// Items are numbered 1 to 9 and then A to Y; later columns get no prefix.
				var name = (col < 9 ? (col + 1) + ") " :
					col < 9 + 25 ? ((char)('A' + (col - 9))) + ") " : "")
					+ item.Name;
				yield return new ToolStripMenuItemEx(name, Sort)
				{
					Tag = item,
					ToolTipText = showToolHint ? GetTooltipText(item, toolhints) : null,
					CheckState = Sorting == item ? CheckState.Checked : CheckState.Unchecked,
				};
			}
		}

		/// 右クリックメニュー列項目選択
		private void Sort(object sender, EventArgs e)
		{
			var menu = sender as ToolStripMenuItemEx;
			// Only the "keep sort order" item has CheckOnClick. The "default" item has no Tag, so
			// clicked is null, which clears Sorting and makes Sort(null) restore the unsorted
			// order.
			if (menu != null && menu.CheckOnClick)
			{
				PreserveSorting = menu.Checked;
			}
			else
			{
				var clicked = (menu == null ? null : menu.Tag) as DisplayItem<T>;
				SortOrder = clicked == Sorting && SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
				Sorting = clicked;
				Sort(null);
			}
			DisplayMode.PreserveSorting(Name, PreserveSorting, Sorting, SortOrder);
		}

		/// 列表示メニュー項目生成
		public IEnumerable<ToolStripItem> ModifyColumn()
		{
			bool showToolHint = ToolHint.ShowItemToolTips(
				(ToolHintDisplayStyle)Properties.Settings.Default.ToolHintDisplayStyle);
			yield return new ToolStripMenuItemEx("デフォルトに戻す(&0)", ModifyColumn)
			{
				ToolTipText = showToolHint ? "この検索タイプにおける一覧表示対象列を初期状態に戻します。" : null
			};
			yield return new ToolStripSeparator() { Enabled = false };

			var allColumns = DisplayMode.Items<T>();
			var toolhints = DisplayItemHint.GetItems();
			for (int col = 0; col < allColumns.Count; col++)
			{
				var item = allColumns[col];
				var name = item.Name + (col < 9 ? "(&" + (col + 1) + ")" :
					col < 9 + 26 ? "(&" + ((char)('A' + (col - 9))) + ")" : "");
				var listIndex = Columns.IndexOf(item);
				yield return new ToolStripMenuItemEx(name, ModifyColumn)
				{
					Tag = item,
					ToolTipText = showToolHint ? GetTooltipText(item, toolhints) : null,
					CheckOnClick = true,
					CheckState = listIndex >= 0 ?
						(ListView.Columns[listIndex].Width > 5 ?
							CheckState.Checked : CheckState.Indeterminate) : CheckState.Unchecked,
				};
			}
		}

		/// 表示項目の説明ツールチップを構築
		static string GetTooltipText(DisplayItem<T> column, Dictionary<string, DisplayItemHint> toolhints)
		{
			string toolTipText = null;
			DisplayItemHint hint = null;
			if (toolhints.TryGetValue(column.Name, out hint))
			{
				toolTipText = hint.Description;
				if (hint.HasDetails)
				{
					toolTipText =
						(string.IsNullOrEmpty(toolTipText) ? "" : toolTipText + Environment.NewLine) +
						"（詳細は「一覧表示列について」の各項目を参照）";
				}
			}
			return toolTipText;
		}

		/// 右クリックメニュー列項目選択
		private void ModifyColumn(object sender, EventArgs e)
		{
			var menu = sender as ToolStripMenuItemEx;
			var clicked = (menu == null ? null : menu.Tag) as DisplayItem<T>;
			if (clicked == null)
			{
				// The "default" item has no Tag; an empty list makes ColumnHeader fall back to the
				// default columns.
				this.ColumnHeader(new DisplayItem<T>[0]);
			}
			else
			{
				var listIndex = Columns.IndexOf(clicked);
				if (0 <= listIndex)
				{
					ListView.SuspendLayout();
					ListView.Columns.RemoveAt(listIndex);
					Columns.RemoveAt(listIndex);
					ListView.ResumeLayout(true);
				}
				else
				{
					ListView.SuspendLayout();
					int insertIndex = 0;
					int prevDisplayIndex = 0;
					// A new column goes after the shown columns that come before it in
					// DisplayMode.Items, and is displayed just after the last of them.
					foreach (var item in DisplayMode.Items<T>())
					{
						if (clicked == item)
							break;
						var precedingIndex = Columns.IndexOf(item);
						if (0 <= precedingIndex)
						{
							insertIndex++;
							prevDisplayIndex = ListView.Columns[precedingIndex].DisplayIndex + 1;
						}
					}
					Columns.Insert(insertIndex, clicked);
					var header = clicked.ColumnHeader(null, SortOrder.None);
					ListView.Columns.Insert(insertIndex, header);
					header.DisplayIndex = prevDisplayIndex;
					ListView.RefreshScrollBar();
					ListView.ResumeLayout(true);
				}
			}
			// Saves the resulting column set and order.
			ColumnReordered(sender, null);
		}
	}
}
