/*
 * An owner-drawn combo box that paints each item itself, lets callers choose each item's color and
 * font through delegates, shows a watermark by sending a window message, and adds its own keys for
 * select-all, closing the list and Escape. Font and bounds changes run inside a
 * CancelSelectionReset scope: it saves the edit selection, selected index and drop state, and puts
 * them back afterwards. Text changes drop line breaks unless Multiline is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using TresGrep.src.common;

namespace TresGrep.src.ctl {
	/// <summary>機能追加、改良したComboBoxです。</summary>
	public class ComboBoxEx : ComboBox {
		private static class Win32API {
			[DllImport("user32.dll")]
			public static extern bool SendMessage(IntPtr hwnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)]string lParam);
		}

		private string _watermarkText = string.Empty;
		/// <summary>
		/// When set, it picks the text color of each enabled item. Disabled items use GrayText and
		/// never call it.
		/// </summary>
		public Func<DrawItemEventArgs, Color> OwnerDrawColorDecisionMethod = null;
		public Func<DrawItemEventArgs, Font> OwnerDrawFontDecisionMethod = null;

		public ComboBoxEx() {
			// Fixed owner draw is what makes OnDrawItem run, and the DrawMode property below
			// ignores assignments so nothing can switch it off.
			base.DrawMode = DrawMode.OwnerDrawFixed;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DefaultValue(DrawMode.OwnerDrawFixed)]
		public new DrawMode DrawMode {
			get { return base.DrawMode; }
			set { }
		}

		protected override void OnDrawItem(DrawItemEventArgs e) {
			// Index -1 draws nothing, not even a focus rectangle.
			if (e.Index == -1)
				return;

			Object Item = (e.Index >= 0 && e.Index < this.Items.Count) ? this.Items[e.Index] : null;
			System.Drawing.Color foreColor = this.ForeColor;
			if ((e.State & DrawItemState.Disabled) == DrawItemState.Disabled) {
				foreColor = System.Drawing.SystemColors.GrayText;
			} else if (OwnerDrawColorDecisionMethod != null) {
				foreColor = OwnerDrawColorDecisionMethod(e);
			}

			if ((e.State & DrawItemState.Disabled) != DrawItemState.Disabled) {
				// The background is the window color, blended toward the text color for a selected
				// item: 27/32 window plus 5/32 text. A white window with black text gives
				// (255*27)>>5 = 215, a light gray, in place of the system highlight.
				int r = SystemColors.Window.R, g = SystemColors.Window.G, b = SystemColors.Window.B;
				if ((e.State & DrawItemState.Selected) == DrawItemState.Selected) {
					r = (r * 27 + (foreColor.R * 5)) >> 5;
					g = (g * 27 + (foreColor.G * 5)) >> 5;
					b = (b * 27 + (foreColor.B * 5)) >> 5;
				}
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(r, g, b))) {
					e.Graphics.FillRectangle(brush, e.Bounds);
				}
			}

			Font font = e.Font;
			if (OwnerDrawFontDecisionMethod != null) {
				font = OwnerDrawFontDecisionMethod(e);
			}

			if (Item != null && font != null) {
				String text = this.GetItemText(Item);
				// Line breaks are removed so an item stays on one row. NoPrefix keeps '&' from
				// turning into a mnemonic underline. The rectangle is raised one pixel and the
				// text is aligned to its bottom.
				text = text.Replace("\r", "").Replace("\n", "");
				TextFormatFlags flags = TextFormatFlags.Bottom | TextFormatFlags.NoPrefix;
				Rectangle rect = new Rectangle(e.Bounds.X, e.Bounds.Y - 1, e.Bounds.Width, e.Bounds.Height);
				TextRenderer.DrawText(e.Graphics, text, font, rect, foreColor, flags);
			}
			e.DrawFocusRectangle();
		}

		[Category("表示")]
		[DefaultValue("")]
		[Description("テキストが空の場合に表示する文字列です。")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public string WatermarkText {
			get { return _watermarkText; }
			set {
				_watermarkText = value;
				setWatermarkText();
			}
		}

		private void setWatermarkText() {
			// Reading Handle creates the window handle if it does not exist yet, so setting the
			// property before the control is shown still reaches the native control.
			Win32API.SendMessage(this.Handle, 0x1703, 0, _watermarkText);
		}

		protected override void WndProc(ref Message m) {
			// Message 0x0201 arriving while the right mouse button is held is dropped before base
			// handling sees it.
			if (m.Msg == 0x0201 && ((MouseButtons & MouseButtons.Right) == MouseButtons.Right)) {
				return;
			}

			base.WndProc(ref m);

			//WM_PAINT
			if (m.Msg == WinMSG.WM_PAINT && FlatStyle == FlatStyle.Flat) {
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(this.Handle)) {
					System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, this.Width, this.Height);
					ControlPaint.DrawBorder(
						g,
						r,
						System.Drawing.SystemColors.ControlDarkDark,
						ButtonBorderStyle.Solid
					);
				}
			}
		}

		public override Font Font {
			get { return base.Font; }
			set {
				if (value != this.Font) {
					using (CancelSelectionReset csr = new CancelSelectionReset(this)) {
						base.Font = value;
					}
				}
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			using (CancelSelectionReset csr = new CancelSelectionReset(this)) {
				base.SetBoundsCore(x, y, width, height, specified);
			}
		}

		/// <summary>
		/// Wraps one operation: the constructor takes a snapshot and Dispose restores it. When the
		/// handle exists, nothing is selected and the style is DropDown, the items are copied out
		/// and cleared for the duration. Afterwards the text selection is restored first and then
		/// the items are re-added.
		/// </summary>
		private class CancelSelectionReset : IDisposable {
			private readonly ComboBox ComboBox;

			internal int SelectionStart;
			internal int SelectionLength;
			private readonly int SelectedIndex;
			private readonly bool DroppedDown;
			private readonly object[] Items;

			public CancelSelectionReset(ComboBox ComboBox) {
				this.ComboBox = ComboBox;
				SelectionStart = ComboBox.SelectionStart;
				SelectionLength = ComboBox.SelectionLength;
				DroppedDown = ComboBox.DroppedDown;
				SelectedIndex = ComboBox.SelectedIndex;
				if (ComboBox.IsHandleCreated && ComboBox.SelectedIndex == -1 && ComboBox.DropDownStyle == ComboBoxStyle.DropDown) {
					ComboBox.SuspendLayout();
					Items = new object[ComboBox.Items.Count];
					ComboBox.Items.CopyTo(Items, 0);
					ComboBox.Items.Clear();
				}
			}

			public void Dispose() {
				if (Items != null) {
					ComboBox.Select(SelectionStart, SelectionLength);
					ComboBox.Items.AddRange(Items);
					ComboBox.ResumeLayout();
				} else {
					// The index is checked again after DroppedDown is restored, so the saved index
					// is what remains even if changing the drop state moved it.
					if (ComboBox.SelectedIndex != SelectedIndex) ComboBox.SelectedIndex = SelectedIndex;
					if (ComboBox.DroppedDown != DroppedDown) ComboBox.DroppedDown = DroppedDown;
					if (ComboBox.SelectedIndex != SelectedIndex) ComboBox.SelectedIndex = SelectedIndex;
				}
			}
		}

		protected override bool ProcessCmdKey(ref Message m, Keys keyData) {
			// Edit keys return false here so they reach the edit box through normal processing.
			if (XShortcutKeys.IsEditKey(keyData))
				return false;
			switch (keyData) {
				case Keys.A | Keys.Control: //全選択
					this.SelectAll();
					return true;

				case Keys.Back | Keys.Control: //直前の単語を消去
					System.Windows.Forms.SendKeys.Send("+{LEFT}{DEL}");
					return true;

				case Keys.F4:
				case Keys.Alt | Keys.Down:
				case Keys.Alt | Keys.Up:
					// Only closing is handled here. With the list closed, false leaves the key to
					// the default handling.
					if (this.DroppedDown) {
						this.DroppedDown = false;
						return true;
					}
					return false;

				default:
					// In DropDownList style, closing with Escape can leave no selection. The index
					// saved before closing is put back so Escape does not clear the value.
					if (keyData == Keys.Escape && this.DroppedDown) {
						int idx = this.SelectedIndex;
						this.DroppedDown = false;
						if (this.SelectedIndex == -1 && idx != -1 && this.DropDownStyle == ComboBoxStyle.DropDownList)
							this.SelectedIndex = idx;
						return true;
					}
					return base.ProcessCmdKey(ref m, keyData);
			}
		}

		/// <summary>AutoCompleteを確定させます。</summary>
		public void CommitAutoCompleteText() {
			try {
				// Calls the non-public ComboBox.SetAutoComplete(bool, bool) through reflection. If
				// the method is absent, Invoke on null throws, and that exception, like any other
				// here, is swallowed.
				MethodInfo methodInfo = typeof(ComboBox).GetMethod("SetAutoComplete", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(bool), typeof(bool) }, null);
				methodInfo.Invoke(this, new object[] { false, false });
			} catch (Exception) { }
		}

		[Category("動作")]
		[DefaultValue(false)]
		[Description("改行コードを含む内容のテキストを保持するかどうかを示す値を取得または設定します。")]
		public bool Multiline {
			get;
			set;
		}

		protected override void OnTextChanged(EventArgs e) {
			// Setting Text raises TextChanged again, and that second call, now free of line
			// breaks, reaches base. Listeners therefore only see the cleaned text.
			if (this.DropDownStyle != ComboBoxStyle.DropDownList
					&& !Multiline
					&& LinebreakUtil.Contains(this.Text)) {
				this.Text = LinebreakUtil.Replace(this.Text, "");
				return;
			}
			base.OnTextChanged(e);
		}
	}
}
