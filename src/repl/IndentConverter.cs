/*
 * Rewrites each line's leading whitespace as a column width, then emits it as spaces, or as tabs
 * plus spaces. It can also treat full-width and other Unicode spaces as indentation and trim
 * trailing whitespace and whitespace-only lines. Modify makes a single pass over the characters
 * into a StringBuilder, with IsWhiteSpace both classifying each character and advancing the width.
 * Save reuses the base save and, in the Indent display mode, inspects the saved text again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TresGrep.src.cond;
using TresGrep.src.result;
using TresGrep.src.grep;
using TresGrep.src.common;
using System.Text;
using System.Linq;

namespace TresGrep.src.repl
{
    internal class IndentConverter : ConverterBase<ConvertResult>
    {
        /// <summary>
        /// Tab stop width; 0 stops tabs from adding width and stops Space2Tab from producing tabs.
        /// </summary>
        internal int IndentSize;
        internal bool Space2Tab;
        internal bool ConvertFullWidthSpace, ConvertNbspEtc, TrimIndentOnlyLine, TrimTrailingWhiteSpace;

        protected override string Name { get { return "インデント変換"; } }

        internal IndentConverter(Form form, IList<GrepFile> files)
            : base(form, files)
        {
        }

        protected override string Modify(GrepFile f, string text, out string message, out bool damaged, out GrepMatch.Match[] matches)
        {
            var sb = new StringBuilder();
            Action<int> AddIndent = length =>
            {
                if (Space2Tab && IndentSize > 0)
                {
                    // E.g. IndentSize 4 and width 10 give two tabs followed by two spaces.
                    sb.Append('\t', length / IndentSize);
                    sb.Append(' ', length % IndentSize);
                }
                else sb.Append(' ', length);
            };
            bool indent = true;
            int indentLength = 0;
            foreach (char ch in text)
            {
                if (indent)
                {
                    if (IsWhiteSpace(ch, ref indentLength)) continue;   // 行頭インデントの場合無視してループ継続
                    if (indentLength > 0)
                    {
                        // With TrimIndentOnlyLine, the indent is dropped when the line holds
                        // nothing but whitespace before its break.
                        if (!TrimIndentOnlyLine || !LinebreakUtil.IsMatch(ch))
                            AddIndent(indentLength);
                    }
                    indent = false;
                    indentLength = 0;
                }
                // 行処理終了
                if (LinebreakUtil.IsMatch(ch))
                {
                    indent = true;
                    indentLength = 0;

                    int c = 0;
                    // c is a discard counter; IsWhiteSpace is used only to classify. The break has
                    // not been appended yet, so this trims the end of the line just finished.
                    while (TrimTrailingWhiteSpace && sb.Length > 0 && IsWhiteSpace(sb[sb.Length - 1], ref c))
                    {
                        // 末尾の空白を除去
                        sb.Length--;
                    }
                }
                sb.Append(ch);
            }
            // The last line has no line break after it, so its trailing whitespace is trimmed here.
            int t = 0;
            while (TrimTrailingWhiteSpace && sb.Length > 0 && IsWhiteSpace(sb[sb.Length - 1], ref t))
                sb.Length--;
            // A final whitespace-only line with no break after it keeps its indent only when
            // neither trimming option is on.
            if ((indentLength > 0) && !TrimIndentOnlyLine && !TrimTrailingWhiteSpace)
                AddIndent(indentLength);

            string buf = sb.ToString();
            message = "インデント変換済";
            damaged = (text != buf);
            matches = null;
            return buf;
        }
        private bool IsWhiteSpace(char ch, ref int indentLength)
        {
            // Advances to the next tab stop: with IndentSize 4, width 5 becomes 8. With IndentSize
            // 0 a tab still counts as whitespace but adds nothing.
            if (ch == '\t') { if (IndentSize > 0) indentLength = ((indentLength / IndentSize) + 1) * IndentSize; return true; }
            if (ch == ' ') { indentLength += 1; return true; }
            // A full-width space counts as two columns.
            if (ConvertFullWidthSpace && ch == '　') { indentLength += 2; return true; }
            if (ConvertNbspEtc)
                switch (ch)
                {
                    case '\u00A0':      // ノーブレークスペース . NBSP
                    case '\u1680':      // オガム文字の空白記号
                    case char w when w >= '\u2000' && w <= '\u200D':
                    case '\u202F':      // 細いノーブレークスペース
                    case '\u205F':      // 数学記号用中アキ  数学記号の左右にスペースを入れるときに使う
                    case '\u180E':      // モンゴル語の母音字区切り文字
                    case '\u2060':      // 単語連結子（ゼロ幅のノーブレークスペース）
                    case '\uFEFF':      // ゼロ幅のノーブレークスペース  BOM（＝U+2060）
                        indentLength += 1;
                        return true;
                }
            return false;
        }

        protected override bool Save(GrepFile f, string text, string message, bool damaged, GrepMatch.Match[] matches)
        {
            var result = base.Save(f, text, message, damaged, matches);
            if (result)
            {
                if (f.Root.Cond.GrepMode.DisplayMode == DisplayMode.Indent)
                {
                    using (var li = new LineInspect())
                    {
                        string note = f.Remarks;
                        // ToArray runs the inspection to the end. Remarks is saved and restored
                        // around it so the note on the file after saving is kept.
                        li.Execute(f, text).ToArray();
                        f.Remarks = note;
                    }
                }
            }
            return result;
        }
    }
}
