/*
 * A context menu that handles key input while the IME is active and scrolls long menus by wheel
 * and Page Up/Down through non-public ToolStripDropDownMenu members. It keeps the menu open when a
 * check-on-click item is clicked, and opens a ToolStripMenuItemEx submenu when the right button is
 * released. Scrolling and reselection go through reflection and do nothing if those members are
 * not found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TresGrep.src.common;

namespace TresGrep.src.ctl {
	public class ContextMenuStripEx : ContextMenuStrip {
		private static class Win32API {
			[System.Runtime.InteropServices.DllImport("user32.dll")]
			public static extern uint MapVirtualKey(
				uint uCode,     // virtual-key code or scan code
				uint uMapType   // translation to perform
				);
		}

		public ContextMenuStripEx() { }

		public ContextMenuStripEx(IContainer container, params ToolStripItem[] items) : base(container) {
			this.SuspendLayout();
			this.Items.AddRange(items);
			this.ResumeLayout(false);
		}

		//IME打鍵対策
		public override bool PreProcessMessage(ref Message msg) {
			// Keys taken by the IME arrive as VK_PROCESSKEY. The upper 16 bits of LParam, which
			// carry the scan code, are mapped to a character, passed to ProcessDialogChar, and the
			// message is consumed.
			if (msg.Msg == WinMSG.WM_KEYDOWN
				&& msg.WParam == (IntPtr)WinKey.VK_PROCESSKEY) {
				uint c = Win32API.MapVirtualKey((uint)msg.LParam >> 16 & 0xFFFF, 3);
				this.ProcessDialogChar((char)c);
				return true;
			}
			return base.PreProcessMessage(ref msg);
		}

		protected override bool ProcessDialogKey(Keys keyData) {
			if (keyData == Keys.Escape) {
				this.Close();
				return true;
			}
			// If base handling of Left or Right leaves this menu hidden, the whole menu is closed.
			bool ret = base.ProcessDialogKey(keyData);
			if (!this.Visible) {
				if (keyData == Keys.Left || keyData == Keys.Right) {
					this.Close();
					return true;
				}
			}
			return ret;
		}

		protected override void OnMouseUp(MouseEventArgs mea) {
			// A right-button release never reaches base, so it does not click the item. It only
			// opens the submenu, and only when RefreshSubItemsArrow(true) returns true.
			if (mea.Button == MouseButtons.Right) {
				ToolStripMenuItemEx item = SelectedItem as ToolStripMenuItemEx;
				if (item != null && item.RefreshSubItemsArrow(true)) {
					item.ShowDropDown();
				}
			} else {
				base.OnMouseUp(mea);
			}
		}

		protected override void OnItemClicked(ToolStripItemClickedEventArgs e) {
			// AutoClose is off only while base handles a check-on-click item, so toggling a check
			// keeps the menu open. The saved value is restored afterwards.
			bool autoClose = this.AutoClose;
			if (e.ClickedItem is ToolStripMenuItem
					&& (e.ClickedItem as ToolStripMenuItem).CheckOnClick) {
				e.ClickedItem.Select();
				this.AutoClose = false;
			}
			base.OnItemClicked(e);
			this.AutoClose = autoClose;
		}

		//マウスが乗っている場合はOnMouseEnterを呼ぶ。
		protected override void OnOpened(EventArgs e) {
			base.OnOpened(e);
			if (this.Bounds.Contains(Cursor.Position)) {
				this.OnMouseEnter(e);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e) {
			// Each wheel event scrolls five steps: up for a positive Delta, down otherwise.
			ScrollBy(e.Delta > 0, 5);
			base.OnMouseWheel(e);
		}

		protected override void OnKeyUp(KeyEventArgs e) {
			ToolStripItem selItm = this.SelectedItem;
			Rectangle rect = this.RectangleToClient(this.Bounds);

			switch (e.KeyCode) {
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Apps:
					break;
				case Keys.Prior:
					this.ScrollBy(true, 10);
					// If the old selection scrolled out of view, the lowest visible selectable
					// item is chosen by scanning from the end. Page Down below scans from the
					// start and picks the highest.
					if (selItm != null && !rect.Contains(selItm.Bounds)) {
						for (int i = this.Items.Count - 1; 0 <= i; i--) {
							selItm = this.Items[i];
							if (rect.Contains(selItm.Bounds) && selItm.CanSelect) {
								selItm.Select();
								break;
							}
						}
					}
					break;
				case Keys.Next:
					this.ScrollBy(false, 10);
					if (selItm != null && !rect.Contains(selItm.Bounds)) {
						for (int i = 0; i < this.Items.Count; i++) {
							selItm = this.Items[i];
							if (rect.Contains(selItm.Bounds) && selItm.CanSelect) {
								selItm.Select();
								break;
							}
						}
					}
					break;
				default:
					// For other keys, a selection that is out of view is applied again through the
					// SelectedItem setter.
					if (selItm != null && !rect.Contains(selItm.Bounds))
						this.SelectedItem = selItm;
					break;
			}
			base.OnKeyUp(e);
		}

		private void ScrollBy(bool up, int count) {
			Type t = typeof(ToolStripDropDownMenu);
			FieldInfo fiUpDownBtn = t.GetField((up) ? "upScrollButton" : "downScrollButton", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField);
			if (fiUpDownBtn != null) {
				ToolStripControlHost host = fiUpDownBtn.GetValue(this) as ToolStripControlHost;
				MethodInfo miScroll = t.GetMethod("ScrollInternal", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, new Type[] { typeof(bool) }, null);

				for (int i = 0; i < count; i++) {
					// Visible and Enabled are checked on every step, so the remaining steps do
					// nothing once the scroll button is hidden or disabled.
					if (host != null && host.Visible && host.Enabled && miScroll != null)
						miScroll.Invoke(this, new object[] { up });
				}
			}
		}

		internal ToolStripItem SelectedItem {
			get {
				foreach (ToolStripItem item in this.Items) {
					if (item.Selected) {
						return item;
					}
				}
				return null;
			}
			set {
				// Select marks the item, and the non-public ChangeSelection is also invoked when
				// it exists.
				value.Select();
				MethodInfo mi = typeof(System.Windows.Forms.ToolStripDropDownMenu).GetMethod(
					"ChangeSelection",
					BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
					null,
					new Type[] { typeof(ToolStripItem) },
					null
				);
				if (mi != null) {
					mi.Invoke(this, new object[] { value });
				}
			}
		}
	}
}
