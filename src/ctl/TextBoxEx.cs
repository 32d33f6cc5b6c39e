/*
 * Extends the TextBox by painting over the native control after each WM_PAINT. While the text is
 * empty it paints a gray watermark; otherwise it can paint marks on each tab and line break in
 * view, and invalidates the control after scroll, key, click and wheel messages so the marks
 * follow the text. A mark color of Transparent turns that mark off. Tab stops are re-sent whenever
 * the handle or font changes, an assigned BackColor applies only while enabled, and line breaks
 * are normalized on each text change.
 */
namespace TresGrep.src.ctl {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using TresGrep.src.common;

    /// <summary>
    /// TextBoxコントロール
    /// </summary>
    /// <remarks>
    /// 入力された文字列に変換や制限を加えたTextBoxを作成したい場合は、TextBoxExのサブクラスを作成すると良い。
    /// </remarks>
    public class TextBoxEx : TextBox {
        public TextBoxEx() : base() {
        }

        #region[Watermark]
        private String _watermarkText = "";
        /// <summary>
        /// 背景に表示するテキストを取得・設定します。
        /// </summary>
        /// <remarks>
        /// SystemColors.GrayTextの色で表示します。
        /// </remarks>
        [Category("表示"), DefaultValue("")]
        [Description("テキストが空の場合に表示する文字列です。")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public String WatermarkText {
            get {
                return (_watermarkText);
            }
            set {
                _watermarkText = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The base handler runs first so the native painting is done before anything is drawn on
        /// top. Marks are drawn only when the text is non-empty or no watermark is set.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            // WM_PAINT
            if (m.Msg == WinMSG.WM_PAINT && String.IsNullOrEmpty(this.Text) && !String.IsNullOrEmpty(WatermarkText)) {
                // テキストが空の場合はWatermarkTextを表示する
                using (Graphics graphics = Graphics.FromHwnd(Handle)) {
                    Rectangle rect = ClientRectangle;

                    // With the extra offset below, wrapped multiline text starts at (3, 2) from
                    // the client corner and other text at (1, 1).
                    rect.Offset(1, 1);
                    TextFormatFlags flags = TextFormatFlags.NoPrefix;

                    if (Multiline && WordWrap) {
                        flags |= TextFormatFlags.WordBreak;
                        rect.Offset(2, 1);
                    }

                    TextRenderer.DrawText(graphics, WatermarkText, this.Font, rect, SystemColors.GrayText, flags);
                }
            } else if (m.Msg == WinMSG.WM_PAINT) {
                // 改行マーク、タブマークを描画する
                if (this.Multiline && this._showEOL) {
                    TryDraw(SymbolEolColor, '\n', '↵');
                }
                if (_showTab) {
                    TryDraw(SymbolTabColor, '\t', '˪');
                }
            } else if (_showTab || this.Multiline && this._showEOL) {
                // スクロール、キー入力、クリック、ホイール時はマークを再描画する
                if (m.Msg == 276 ||
                    m.Msg == 277 ||
                    m.Msg == WinMSG.WM_KEYDOWN ||
                    m.Msg == 514 ||
                    m.Msg == 522) {
                    // The forced WM_PAINT draws the marks again at the positions the text now has.
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Finds each occurrence of ch with IndexOf and draws dispChar at the client position of
        /// every one on a visible line. With no occurrence it returns before creating a Graphics.
        /// </summary>
        private void TryDraw(Color color, Char ch, Char dispChar) {
            var s = base.Text;
            var index = s.IndexOf(ch);
            if (index < 0) return;
            //フォント長を取得する
            using (var g = CreateGraphics()) {
                // nPos and nPage are used as line counts. With FontHeight 15 and 5 lines scrolled
                // off, character 0 sits near Y -75, so the visible range starts near 0 and spans
                // nPage lines, its end exclusive.
                ScrollInfo scInfo = ScrollInfo.GetScrollInfo(Handle,Orientation.Vertical);
                Int32 fh = TextRenderer.MeasureText(g, "■", Font).Height;

                // スクロール位置を取得
                var firstline = GetPositionFromCharIndex(0).Y + scInfo.nPos * FontHeight;
                var endline = firstline + (Int32)scInfo.nPage * FontHeight;

                while (index >= 0) {
                    //文字位置に対応する表示位置を出し表示する
                    Point pt = GetPositionFromCharIndex(index);
                    if (pt.Y >= firstline && pt.Y < endline) {
                        var flags = TextFormatFlags.NoPrefix;
                        pt.X--;
                        TextRenderer.DrawText( g, dispChar.ToString(), Font, pt, color, flags);
                    }
                    // Searching from index + 1 skips the current match; IndexOf returns -1 after
                    // the last one, which ends the loop.
                    index = s.IndexOf(ch, index + 1);
                }
            }
        }
        #endregion

        #region[タブ挙動]
        private Boolean _showTab;
        private Boolean _showEOL;
        private class Win32API {
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 msg, Int32 wParam, Int32[] lParam);
        };

        private Color _symbolTabColor = Color.Transparent;

        [Category("表示"), DefaultValue(typeof(Color), "Transparent")]
        [Description("TAB入力文字を表示する際の表示色を取得・設定します。（既定値の透明色Color.Transparentが指定されている場合はTabマークを表示しません）")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color SymbolTabColor {
            get { return (_symbolTabColor); }
            // Any color but Transparent turns tab marks on; line-break marks also need Multiline.
            set { _symbolTabColor = value; _showTab = value != Color.Transparent; Invalidate(); }
        }

        private Color _symbolEolColor = Color.Transparent;

        [Category("表示"), DefaultValue(typeof(Color), "Transparent")]
        [Description("複数行入力時に改行マークを表示する際の表示色を取得・設定します。（既定値の透明色Color.Transparentが指定されている場合は改行マークを表示しません）")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color SymbolEolColor {
            get { return _symbolEolColor; }
            set { _symbolEolColor = value; _showEOL = value != Color.Transparent; Invalidate(); }
        }

        private Int32 _tabIndent = 8;

        [Category("表示"), DefaultValue(8)]
        [Description("タブのインデント文字数です。複数行エディット コントロールだけに適用されます。")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Int32 TabIndent {
            get { return (_tabIndent); }
            set {
                // EM_SETTABSTOPS takes dialog units, four per average character width, so the
                // default 8 becomes 32, a stop every eight characters.
                _tabIndent = value;
                // EM_SETTABSTOPS
                Win32API.SendMessage(Handle, 0xCB, 1, new Int32[] { _tabIndent * 4 });
                Invalidate();
            }
        }

        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            // The dialog units depend on the font, so the value is sent again; OnHandleCreated
            // does the same for a new native window.
            TabIndent = TabIndent;
        }

        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            TabIndent = TabIndent;
        }
        #endregion

        #region[背景色]
        private Color _BackColor=Color.Empty;

        public override Color BackColor {
            get {
                return base.BackColor;
            }

            set {
                _BackColor=value;
                if (Enabled) {
                    base.BackColor=_BackColor;
                }
            }
        }

        /// <summary>
        /// A disabled box gets Color.Empty so the default color shows, and the BackColor getter
        /// reports that color. Enabling restores the stored color before EnabledChanged handlers
        /// run.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e) {
            if (Enabled) {
                base.BackColor=_BackColor;
            } else {
                base.BackColor=Color.Empty;
            }
            base.OnEnabledChanged(e);
        }
        #endregion
        #region[テキスト変更時の処理]
        /// <summary>
        /// If normalizing line breaks changes the text, assigning Text re-enters this method. Only
        /// the pass where nothing changes raises TextChanged, so handlers see just the final text.
        /// Without both Multiline and AcceptsReturn, line breaks are removed.
        /// </summary>
        protected override void OnTextChanged(EventArgs e) {
            var t0 = Text;
            var t1 = Multiline && AcceptsReturn ? LinebreakUtil.Replace(t0, Environment.NewLine) : LinebreakUtil.Replace(t0,string.Empty);
            if (t0 != t1) {
                Text = t1;
            } else {
                base.OnTextChanged(e);
            }
        }
        #endregion

        #region[編集キーの除外処理]
        /// <summary>
        /// このコントロールで編集専用のショートカットが押された時に制御を行うかを判定する
        /// </summary>
        /// <param name="m"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message m, Keys keyData) {
            // Keys that XShortcutKeys.IsEditKey reports return false, so they are not taken as
            // command keys and reach the box as normal input.
            if (XShortcutKeys.IsEditKey(keyData)) {
                return (false);
            }
            if (keyData == (Keys.Control | Keys.Back)) {
                // Shift+Left then Delete removes the character left of the caret; returning true
                // stops the default handling.
                SendKeys.Send("+{LEFT}{DEL}");
                return true;
            } else if (keyData == (Keys.Control | Keys.A)) {
                this.SelectAll();
                return true;
            }
            return base.ProcessCmdKey(ref m, keyData);
        }
        #endregion

        #region[推奨サイズ]
        /// <summary>
        /// For wrapped text past one line, the measured text height is replaced by the line count
        /// times FontHeight. With base 60, text 30, last line index 2 and FontHeight 15, the result
        /// is 60 - 30 + 45 = 75. That is capped at MaximumSize.Height only when the maximum is
        /// above zero.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize) {
            var size = base.GetPreferredSize(proposedSize);
            if (Multiline && WordWrap) {
                var lastLine = GetLineFromCharIndex(Text.Length);
                if (lastLine > 0) {
                    var linesHeight = (lastLine + 1) * FontHeight;
                    var textHeight = TextRenderer.MeasureText(Text, Font, proposedSize, TextFormatFlags.NoPrefix).Height;
                    size.Height = size.Height - textHeight + linesHeight;
                    if (size.Height > MaximumSize.Height) {
                        if (MaximumSize.Height > 0) {
                            size.Height = MaximumSize.Height;
                        }
                    }
                }
            }
            return size;
        }
        #endregion
    }
}
