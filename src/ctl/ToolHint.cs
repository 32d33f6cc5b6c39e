/*
 * A ToolHint attaches a title, a description and optional remarks or a live value to one control
 * or tool strip item. A Manager, a collection keyed by that component, subscribes the component's
 * mouse events as each hint is added, so hovering shows the hint in the manager's single shared
 * ToolTip. Mouse down, mouse leave, an opening drop-down or a move of more than 24 pixels hides it
 * again. Which parts appear depends on the static Manager.ToolHintDisplayStyle flags, and holding
 * Ctrl shows them all, remarks included, for up to a minute. A hint must be in a Manager before
 * Show runs, since Show uses the manager reference set on insertion.
 */
namespace TresGrep.src.ctl {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Collections.ObjectModel;

    public class ToolHint : IComponent {
        public readonly Component Component;
        private Manager manager;

        /// <summary>
        /// For buttons, drop-down buttons and split buttons whose text is non-empty and has no "(",
        /// Title puts the item's text in 【】 before the name. Text Save and name Export give
        /// 【Save】Export. ToolTipTitle keeps the plain name.
        /// </summary>
        public ToolHint(Component c, string name, string text) {
            Component = c;
            ToolTipTitle = name;
            Title = name;
            if (c is ToolStripButton || c is ToolStripDropDownButton || c is ToolStripSplitButton) {
                var tsi = c as ToolStripItem;
                if (!string.IsNullOrEmpty(tsi.Text) && !tsi.Text.Contains("(")) {
                    Title = "【" + tsi.Text + "】" + name;
                }
            }
            Description = text;
        }

        /// <summary>
        /// Shown in place of Remarks when the hint has remarks but Ctrl is not held; with Ctrl, the
        /// remarks themselves follow a dashed line.
        /// </summary>
        public const string SupplementText = "(Ctrl補足有)";

        public static bool ShowItemToolTips(ToolHintDisplayStyle style) {
            return (
                ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                ||
                 style.HasFlag(ToolHintDisplayStyle.MenuItem)
            );
        }

        private void KeyDown(object sender, KeyEventArgs e) {
            // LButton | ShiftKey make up ControlKey, so this matches pressing the Ctrl key itself,
            // which shows the hint in its Ctrl form.
            if (e.KeyData == (Keys.LButton | Keys.ShiftKey | Keys.Control)) {
                Show();
            }
        }

        private void MouseHover(object sender, EventArgs e) {
            // Mono's menu raises MouseHover even after it has closed; an item of a strip no longer
            // shown gets no hint, whose DoEvents would take the quit message of a window closed
            // from that menu.
            if ((sender as ToolStripItem)?.Owner?.Visible == false)
                return;
            if ((Control.ModifierKeys & Keys.Alt) == 0)//Alt時はアクセスキー表示中なので、通常のバルーン表示はしない
                Show();
        }

        internal void Show() {
            // A hint already up in Ctrl form is not shown again; that is the only way animation is
            // off while Active still points here, since Hide clears Active.
            if (manager.Active == this && manager.ToolTip.Active && !manager.ToolTip.UseAnimation)
                return;
            var popupMenu = (Control.ModifierKeys & Keys.Control) == Keys.Control;//Ctrlキーを押した時は、個別設定での除外となっていても、ポップアップメニューをバルーンヘルプ表示します
            var tsi = Component as ToolStripItem;
            // Tool strip items show their hint over the owning strip and other components over
            // themselves; the result is null for a component that is neither.
            var control = tsi == null ? Component as Control : tsi.Owner;
            // Without Ctrl, no hint appears for a drop-down item whose drop-down is open.
            if (!popupMenu) {
                if (tsi is ToolStripDropDownItem && (tsi as ToolStripDropDownItem).HasDropDownItems && (tsi as ToolStripDropDownItem).DropDown.Visible)
                    return;
            }

            var title = new StringBuilder();
            // Menu items never put the title or shortcut into the title; only GetValue can give
            // them one.
            if (!(Component is ToolStripMenuItem)) {
                if (popupMenu ||
                    ((Manager.ToolHintDisplayStyle & ToolHintDisplayStyle.ToolTipTitle) == ToolHintDisplayStyle.ToolTipTitle)) {
                    if (ToolTipTitle != null)
                        title.Append(ToolTipTitle);
                }
                if (popupMenu ||
                    ((Manager.ToolHintDisplayStyle & ToolHintDisplayStyle.ShortcutKeys) == ToolHintDisplayStyle.ShortcutKeys)) {
                    // The shortcut is looked up only when the form is a FormEx.
                    var sk = control.FindForm() as FormEx;
                    var key = sk != null ? sk.ShortcutKeys.Get(Component) : null;
                    string ks = key != null ? key.ShortcutKeyDisplayString() : null;
                    if (!string.IsNullOrEmpty(ks))
                        title.Append(" (" + ks + ")");
                }
            }
            // The live value follows " = ", so a title T and value V read "T = V", and with no
            // title just "V".
            if (GetValue != null) {
                string value = GetValue();
                if (!string.IsNullOrEmpty(value)) {
                    if (title.Length > 0)
                        title.Append(" = ");
                    title.Append(value);
                }
            }

            string text = "";
            // Body text comes from Description when Ctrl is held or the style flag matches,
            // MenuItem for menu items and Description for the rest. Otherwise a hint with no title
            // shows nothing.
            if (popupMenu ||
                (Component is ToolStripMenuItem ? (Manager.ToolHintDisplayStyle & ToolHintDisplayStyle.MenuItem) == ToolHintDisplayStyle.MenuItem
                                                : (Manager.ToolHintDisplayStyle & ToolHintDisplayStyle.Description) == ToolHintDisplayStyle.Description)) {
                text = Description;
                if (!string.IsNullOrEmpty(Remarks)) {
                    if (popupMenu)
                        text = (string.IsNullOrEmpty(text) ? "" : text + Environment.NewLine + "--------" + Environment.NewLine) + Remarks;
                    else
                        text = (string.IsNullOrEmpty(text) ? "" : text + Environment.NewLine) + SupplementText;
                }
            } else {
                if (title.Length == 0)
                    return;
            }
            // Tab pages show no tooltip here. The text is stored as the page's ToolTipText, which
            // the TabControl displays because insertion turned its ShowToolTips on.
            if (control is TabPage) {
                (control as TabPage).ToolTipText = (title.Length > 0 ? title.ToString() + Environment.NewLine : "") + text;
            } else if (control != null) {
                // The hint sits 2 pixels right of the pointer and below the cursor image; a
                // 32-pixel cursor with its hotspot at row 0 moves it 32 pixels down.
                var point = new Point(
                    Cursor.Position.X + 2,
                    Cursor.Position.Y);
                if (Cursor.Current != null) {
                    point.Y = point.Y + (Cursor.Current.Size.Height - Cursor.Current.HotSpot.Y);
                }
                if (tsi is ToolStripMenuItem) {
                    Application.DoEvents();
                }
                // With no body text the title is moved into the body, so the tooltip shows it
                // without a separate title.
                if (string.IsNullOrEmpty(text)) {
                    text = title.ToString();
                    title.Length = 0;
                }
                // Mono shows a positioned tooltip only over a control inside a Form, so there a
                // menu's hint is shown over the form that owns the menu.
                if (!(control.TopLevelControl is Form) && Type.GetType("Mono.Runtime") != null) {
                    while (control is ToolStripDropDown && (control as ToolStripDropDown).OwnerItem != null && (control as ToolStripDropDown).OwnerItem.Owner != null)
                        control = (control as ToolStripDropDown).OwnerItem.Owner;
                    control = control.FindForm() ?? Form.ActiveForm;
                    if (control == null)
                        return;
                }
                manager.ToolTip.ToolTipTitle = title.ToString();
                // Ctrl hints appear without animation and stay 60000 ms, and their recorded
                // position of Point.Empty stops MouseMove from hiding them. Other hints use
                // AutoPopDelay and remember the pointer for the 24-pixel check.
                manager.ToolTip.UseAnimation = !popupMenu;
                manager.ToolTip.Active = true;
                manager.ToolTip.Show(
                     // trim()はMacとかwinとかで全角空白が取れなくなるので入れない事
                    text + " ",
                    control,
                    control.PointToClient(point),
                    popupMenu ? 60000 : manager.ToolTip.AutoPopDelay
                );
                manager.MousePosition = popupMenu ? Point.Empty : Control.MousePosition;
                manager.Active = this;
            }
        }

        #region[Toolhint登録するとこじゃなかったっけ？]
        /// <summary>
        /// コントロールの使用状態を管理します。　
        /// </summary>
        public class Manager : KeyedCollection<Component, ToolHint>, IDisposable, IComponent {
            /// <summary>
            /// One ToolTip is shared by all hints of this manager, so showing one hint replaces the
            /// last.
            /// </summary>
            internal readonly ToolTip ToolTip;
            /// <summary>
            /// Static, so the flags apply to every manager at once.
            /// </summary>
            public static ToolHintDisplayStyle ToolHintDisplayStyle { get; set; }
            /// <summary>
            /// The hint currently shown, or null; Show and Hide keep it in step with the ToolTip.
            /// </summary>
            internal ToolHint Active;

            /// <summary>
            /// Screen position of the pointer when the hint was shown; Point.Empty turns off hiding
            /// on movement.
            /// </summary>
            internal Point MousePosition;

            public Manager() {
                ToolTip = new ToolTip();
            }

            public void AddRange(IEnumerable<ToolHint> items) {
                foreach (var item in items) {
                    Add(item);
                }
            }

            internal bool IsAccesskeyVisible { get { return AccessKey != null; } }

            /// <summary>
            /// Non-null only while access-key badges are shown. ShowAccessKey and HideAccessKey
            /// swap it with Interlocked, so only one badge set exists at a time.
            /// </summary>
            private List<ToolTip> AccessKey;
            private Font Font;
            private Size ToolTipSize;



            /// <summary>
            /// Returns false without showing anything when badges are already up; the current hint
            /// is hidden first either way.
            /// </summary>
            internal bool ShowAccessKey(Form form, IEnumerable<ShortcutKeys> keys) {
                Hide();
                var AccessKey = new List<ToolTip>();
                if (Interlocked.CompareExchange(ref this.AccessKey, AccessKey, null) != null)
                    return (false);
                var fcolor = System.Drawing.SystemColors.Window;
                var bcolor = System.Drawing.SystemColors.WindowFrame;
                // Enabled badges use Window text on a WindowFrame background, and disabled ones
                // use blends. With a white window and a black frame, the text becomes (255*3 + 0)
                // / 4 = 191 and the background (255 + 0*3) / 4 = 63.
                var focolor = Color.FromArgb((fcolor.R * 3 + bcolor.R) / 4, (fcolor.G * 3 + bcolor.G) / 4, (fcolor.B * 3 + bcolor.B) / 4);
                var xfocolor = Color.FromArgb((fcolor.R + bcolor.R * 3) / 4, (fcolor.G + bcolor.G * 3) / 4, (fcolor.B + bcolor.B * 3) / 4);
                if (Font == null)
                    Font = new Font("Consolas", 10.5f, FontStyle.Bold);
                using (var graphics = form.CreateGraphics()) {
                    // Badge size is 12 by 16 at 96 DPI, scaled with one added to the height, so at
                    // 144 DPI it is 18 by 25.
                    ToolTipSize = new Size((int)(12.0f * graphics.DpiX / 96.0f), (int)(16.0f * graphics.DpiY / 96.0f) + 1);
                }

                foreach (var x in keys) {
                    // The first key bound with Alt as its only modifier is reduced to its key code
                    // and shown as text with quotes trimmed. Only a single-character result gets a
                    // badge.
                    var k = XShortcutKeys.ShortcutKeyDisplayString(x.Keys.Where(c => (c & Keys.Modifiers) == Keys.Alt).FirstOrDefault() & Keys.KeyCode).Trim('\'');
                    if (k.Length == 1) {
                        var control = x.Component as Control;
                        var top = 0;
                        var left = 0;
                        var enabled = control != null ? control.Enabled : false;
                        // A tab page's badge goes on its tab header at the tab's left edge, three
                        // quarters down its height, relative to the TabControl.
                        if (control is TabPage) {
                            var tabPage = control as TabPage;
                            control = tabPage.Parent;
                            var rectangle = (control as TabControl).GetTabRect((control as TabControl).TabPages.IndexOf(tabPage));
                            left = rectangle.Left;
                            top = rectangle.Height * 3 / 4;
                        }
                        if (x.Component is ToolStripItem) {
                            var item = x.Component as ToolStripItem;
                            // Available non-menu strip items place the badge on the owning strip
                            // at the item's X, seven tenths down. Menu items keep no Control and
                            // get no badge.
                            if (!(item is ToolStripMenuItem) && item.Available) {
                                control = item.Owner;
                                left = item.Bounds.X;
                                top = item.Bounds.Height * 7 / 10;
                                enabled = item.Enabled;
                            }
                        }
                        if (control != null && control.Visible) {
                            // The control's screen position is made relative to the form's
                            // location before the left and top offsets are added.
                            var location = control.Parent.PointToScreen(control.Location);
                            var tooltip = new ToolTip();
                            tooltip.UseFading = false;
                            tooltip.BackColor = enabled ? bcolor : xfocolor;
                            tooltip.ForeColor = enabled ? fcolor : focolor;
                            tooltip.OwnerDraw = true;
                            tooltip.Draw += OwnerDraw;
                            tooltip.Popup += Popup;
                            tooltip.Show(k, form, new Point(location.X + left - form.Location.X, location.Y + top - form.Location.Y));
                            AccessKey.Add(tooltip);
                        }
                    }
                }
                return (true);
            }

            private void Popup(object sender, PopupEventArgs e) {
                // サイズを固定値でセットし、ウィンドウの影を消す
                e.ToolTipSize = this.ToolTipSize;
                // The tooltip handle is not public, so it is read by reflection. The class style
                // is then changed to remove CS_DROPSHADOW (0x20000) at index GCL_STYLE (-26).
                // Where the framework has no such property (Mono), the shadow is left as it is.
                var handle = typeof(ToolTip).GetProperty("Handle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (handle == null)
                    return;
                var hwnd = (IntPtr)handle.GetValue(sender);
                int style = GetClassLong(hwnd, -26);
                if ((style & 0x20000) == 0x20000) {
                    style = style & ~0x20000;
                    SetClassLong(hwnd, -26, style);
                }
            }
            [DllImport("user32.dll", EntryPoint = "GetClassLong")]
            private static extern int GetClassLong(IntPtr hWnd, int nIndex);
            [DllImport("user32.dll", EntryPoint = "SetClassLong")]
            private static extern int SetClassLong(IntPtr hWnd, int nIndex, int dwNewLong);
            private void OwnerDraw(object sender, DrawToolTipEventArgs e) {
                e.DrawBackground();
                // Text starts at (-1, -1) in the badge's own ForeColor, which ShowAccessKey chose
                // by enabled state.
                TextRenderer.DrawText(e.Graphics, e.ToolTipText, Font, new Point(-1, -1), (sender as ToolTip).ForeColor);
            }

            /// <summary>
            /// Takes the badge list atomically, so a second call finds null and does nothing.
            /// Badges are hidden only when a form is given, but always disposed.
            /// </summary>
            internal void HideAccessKey(Form form) {
                var AccessKey = Interlocked.Exchange(ref this.AccessKey, null);
                if (AccessKey != null) {
                    foreach (var x in AccessKey) {
                        if (form != null)
                            x.Hide(form);
                        x.Dispose();
                    }
                }
            }

            /// <summary>
            /// Hides the shared ToolTip over the active component's owner and clears Active.
            /// Setting ToolTip.Active to false keeps the ToolTip from popping up on its own until
            /// Show turns it back on.
            /// </summary>
            internal void Hide() {
                if (Active != null) {
                    var tsi = Active.Component as ToolStripItem;
                    var c = tsi != null ? tsi.Owner : Active.Component as Control;
                    if (c != null) {
                        ToolTip.UseAnimation = false;
                        ToolTip.Hide(c);
                    }
                    Active = null;
                }
                ToolTip.Active = false;
            }

            public event EventHandler Disposed;

            /// <summary>
            /// Disposes the shared ToolTip and the badge font, then raises Disposed.
            /// </summary>
            public void Dispose() {
                ToolTip.Dispose();
                if (Font != null)
                    Font.Dispose();
                var handler = Disposed;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
            #region[IComponent メンバー]
            public ISite Site { get; set; }
            #endregion

            #region[KeyedCollection メンバー]
            /// <summary>
            /// Each hint is keyed by its component, so a component carries at most one hint per
            /// manager; adding a second throws, as KeyedCollection does for duplicate keys.
            /// </summary>
            protected override Component GetKeyForItem(ToolHint item) {
                if (item == null)
                    return (null);
                return (item.Component);
            }
            /// <summary>
            /// Wires the item's event handlers when it is added; SetItem, RemoveItem and ClearItems
            /// unhook the old items first, so handlers are never left on replaced or removed components.
            /// </summary>
            protected override void InsertItem(int index, ToolHint item) {
                base.InsertItem(index, item);
                InsertItem(item);
            }
            /// <summary>
            /// The replaced hint is unhooked before the new one is stored and hooked.
            /// </summary>
            protected override void SetItem(int index, ToolHint item) {
                RemoveItem(Items[index]);
                base.SetItem(index, item);
                InsertItem(item);
            }
            protected override void RemoveItem(int index) {
                RemoveItem(Items[index]);
                base.RemoveItem(index);
            }
            protected override void ClearItems() {
                foreach (var item in Items)
                    RemoveItem(item);
                base.ClearItems();
            }

            /// <summary>
            /// Sets the back reference that Show needs, then hooks events by component kind. Strip
            /// items show on hover and hide on mouse down, move, leave or an opened drop-down. A
            /// WebBrowser only hides on document clicks, and a TabPage shows on its TabControl's
            /// hover and hides on clicks in its child controls. Any other control hooks its
            /// mouse-event target.
            /// </summary>
            private void InsertItem(ToolHint item) {
                if (item != null) {
                    item.manager = this;
                    var control = item.Component as Control;
                    var tsi = item.Component as ToolStripItem;
                    if (tsi != null) {
                        tsi.MouseHover += item.MouseHover;
                        // Mono raises an item's MouseHover only on a strip that shows item tooltips,
                        // which these strips do not; there the hint is shown on MouseEnter.
                        if (Type.GetType("Mono.Runtime") != null)
                            tsi.MouseEnter += item.MouseHover;
                        tsi.MouseDown += MouseDown;
                        tsi.MouseMove += MouseMove;
                        tsi.MouseLeave += MouseLeave;

                        if (tsi is ToolStripDropDownItem)
                            (tsi as ToolStripDropDownItem).DropDownOpened += MouseDown;
                        if (tsi is ToolStripMenuItemEx) {
                            (tsi as ToolStripMenuItemEx).KeyDown += item.KeyDown;
                        }
                    } else {
                        if (control is WebBrowser) {
                            modifyMouseDownEvent(control, item);
                        } else if (control is TabPage) {
                            (control as TabPage).Parent.MouseHover += item.MouseHover;
                            if ((control as TabPage).Parent is TabControl) {
                                (((control as TabPage).Parent as TabControl)).ShowToolTips = true;
                            }
                            foreach (var c in control.Controls) {
                                modifyMouseDownEvent(c as Control, item);
                            }
                        } else if (control != null) {
                            control = GetMouseEventTargetControl(control);
                            control.MouseHover += item.MouseHover;
                            control.MouseDown += MouseDown;
                            control.MouseMove += MouseMove;
                            control.MouseLeave += MouseLeave;
                        }
                    }
                }
            }

            /// <summary>
            /// Mirrors InsertItem. MouseEnter is removed even where it was never added, which does
            /// nothing for an absent handler.
            /// </summary>
            private void RemoveItem(ToolHint item) {
                if (item != null) {
                    var control = item.Component as Control;
                    var tsi = item.Component as ToolStripItem;
                    if (tsi != null) {
                        tsi.MouseHover -= item.MouseHover;
                        tsi.MouseEnter -= item.MouseHover;
                        tsi.MouseDown -= MouseDown;
                        tsi.MouseMove -= MouseMove;
                        tsi.MouseLeave -= MouseLeave;

                        if (tsi is ToolStripDropDownItem)
                            (tsi as ToolStripDropDownItem).DropDownOpened -= MouseDown;
                        if (tsi is ToolStripMenuItemEx) {
                            (tsi as ToolStripMenuItemEx).KeyDown -= item.KeyDown;
                        }
                    } else {
                        if (control is WebBrowser) {
                            modifyMouseDownEvent(control, item, false);
                        } else if (control is TabPage) {
                            (control as TabPage).Parent.MouseHover -= item.MouseHover;
                            foreach (var c in control.Controls) {
                                modifyMouseDownEvent(c as Control, item, false);
                            }
                        } else if (control != null) {
                            control = GetMouseEventTargetControl(control);
                            control.MouseHover -= item.MouseHover;
                            control.MouseDown -= MouseDown;
                            control.MouseMove -= MouseMove;
                            control.MouseLeave -= MouseLeave;
                        }
                    }
                }
            }
            /// <summary>
            /// For a NumericUpDown, the first inner TextBox receives the handlers, since the mouse
            /// over the text area reaches that child rather than the NumericUpDown.
            /// </summary>
            private Control GetMouseEventTargetControl(Control c) {
                if (c is NumericUpDown) {
                    foreach (Control cc in c.Controls) {
                        if (cc is TextBox) {
                            return (cc);
                        }
                    }
                }
                return (c);
            }

            /// <summary>
            /// With append false the hide handler is only removed. For a WebBrowser, the handlers
            /// are attached to the Document current at each ProgressChanged event, removed first so
            /// each is subscribed once.
            /// </summary>
            private void modifyMouseDownEvent(Control c, ToolHint item, bool append = true) {
                if (c is WebBrowser) {
                    var wb = c as WebBrowser;
                    wb.ProgressChanged += (
                        object sender,
                        WebBrowserProgressChangedEventArgs e) => {
                            // 二重登録されるとイベントハンドラが２回呼ばれるので、一度外してから登録する
                            wb.Document.MouseDown -= this.MouseDown;
                            wb.Document.Focusing -= this.MouseDown;
                            if (append) {
                                wb.Document.MouseDown += this.MouseDown;
                                wb.Document.Focusing += this.MouseDown;
                            }
                        };
                } else {
                    // 二重登録されるとイベントハンドラが２回呼ばれるので、一度外してから登録する
                    c.MouseDown -= this.MouseDown;
                    if (append) {
                        c.MouseDown += this.MouseDown;
                    }
                }
            }

            private void MouseMove(object sender, EventArgs e) {
                var location = Control.MousePosition;
                // Y is checked only when X is non-zero, so a recorded zero on either axis disables
                // the check. Otherwise a move over 24 pixels on one axis hides the hint: shown at
                // (100, 100), a move to (125, 100) hides it.
                if (MousePosition.X != Point.Empty.X) {
                    if (MousePosition.Y != Point.Empty.Y)
                        if (Math.Abs(MousePosition.X - location.X) > 24 || Math.Abs(MousePosition.Y - location.Y) > 24)
                            Hide();
                }
            }

            private void MouseLeave(object sender, EventArgs e) {
                Hide();
            }

            /// <summary>
            /// Also serves DropDownOpened and document Focusing, so any click or opened drop-down
            /// removes both the access-key badges and the hint.
            /// </summary>
            private void MouseDown(object sender, EventArgs e) {
                HideAccessKey(null);
                Hide();
            }
            #endregion
        }
        #endregion[Toolhint登録するとこじゃなかったっけ？]

        /// <summary>
        /// Shown as the tooltip title; Title keeps the button-text prefix added by the constructor.
        /// </summary>
        public string ToolTipTitle { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Remarks { get; set; }
        /// <summary>
        /// Called on each Show; a null or empty result adds nothing.
        /// </summary>
        public Func<string> GetValue { get; set; }

        #region[IComponent メンバー]
        /// <summary>
        /// Only raises Disposed; the manager removes the event hooks when the hint leaves it.
        /// </summary>
        public void Dispose() {
            var handler = Disposed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        public event EventHandler Disposed;

        public ISite Site { get; set; }
        #endregion
    }
}
