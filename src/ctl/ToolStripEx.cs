/*
 * Extends ToolStrip with a process-wide renderer that flattens the tool strip and overflow-button
 * gradients, and turns item tooltips off by default. Outside design mode it alters the result of
 * one window message. It also selects each enabled button, split button or drop-down button when
 * the mouse enters it.
 */
namespace TresGrep.src.ctl {
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// ToolStripコントロール
    /// </summary>
    /// <remarks>
    /// ToolStripをオーナードローしたい場合は、使用する。
    /// 
    /// OnItemAddedをオーバーライドしてアイテム追加時処理を追加した。
    /// </remarks>
    public class ToolStripEx : ToolStrip {
        /// <summary>
        /// Runs once, before the first ToolStripEx is used, and replaces ToolStripManager.Renderer
        /// for every strip that renders through the manager. Button backgrounds are handed to
        /// static handlers on ToolStripButton and ToolStripDropDownButton.
        /// </summary>
        static ToolStripEx() {
            var renderer = new ToolStripProfessionalRenderer(new AdjustedColorTable()) { RoundedEdges = false };
            ToolStripManager.Renderer = renderer;
            renderer.RenderButtonBackground += ToolStripButton.RenderButtonBackground;
            renderer.RenderDropDownButtonBackground += ToolStripDropDownButton.RenderDropDownButtonBackground;
        }

        protected override bool DefaultShowItemToolTips { get { return false; } }

        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            if (DesignMode) return;

            // After the base handling, a result of 2 for message 0x21 is replaced by 1; other
            // results pass through.
            if (m.Msg == 0x21 && (int)m.Result == 2) {
                m.Result = (IntPtr)1;
            }
        }

        /// <summary>
        /// All three tool strip gradient stops return MenuStripGradientBegin, and the overflow
        /// button's begin and middle return its end, so both paint as solid colors.
        /// </summary>
        private class AdjustedColorTable : ProfessionalColorTable {
            public override Color ToolStripGradientBegin {
                get {
                    return (MenuStripGradientBegin);
                }
            }
            public override Color ToolStripGradientMiddle {
                get {
                    return (MenuStripGradientBegin);
                }
            }
            public override Color ToolStripGradientEnd {
                get {
                    return (MenuStripGradientBegin);
                }
            }
            public override Color OverflowButtonGradientBegin {
                get {
                    return (OverflowButtonGradientEnd);
                }
            }
            public override Color OverflowButtonGradientMiddle {
                get {
                    return (OverflowButtonGradientEnd);
                }
            }
            public override Color OverflowButtonGradientEnd {
                get {
                    return (base.OverflowButtonGradientEnd);
                }
            }
            public override Color ToolStripBorder {
                get {
                    return (SystemColors.ControlDark);
                }
            }
        }

        #region[onitemadd]
        protected override void OnItemAdded(ToolStripItemEventArgs e) {
            base.OnItemAdded(e);

            if (e.Item is ToolStripButton || e.Item is ToolStripSplitButton || e.Item is ToolStripDropDownButton) {
                // The handler captures e, so it selects the item it was added for; disabled items
                // are not selected.
                e.Item.MouseEnter += (sender, e2) =>
                {
                    if (e.Item.Enabled)
                        e.Item.Select();
                };
            }
        }
        #endregion
    }
}
