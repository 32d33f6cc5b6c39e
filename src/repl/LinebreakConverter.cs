/*
 * Normalises every line break in each file to one chosen sequence, then optionally adjusts how the
 * text ends. NewLineConds and EndOfTextConds build fresh option arrays for selection, and the
 * chosen entries are stored and applied by Modify.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TresGrep.src.result;
using TresGrep.src.common;

namespace TresGrep.src.repl
{
    internal class LinebreakConverter : ConverterBase<ConvertResult>
    {
        #region フィールド
        internal readonly TypeSafeEnum<string> newline;
        /// <summary>
        /// Returns the adjusted text, or null to leave the end of the text as it is.
        /// </summary>
        internal readonly TypeSafeEnum<Func<string, string, string>> endOfText;
        #endregion

        internal static TypeSafeEnum<string>[] NewLineConds
        {
            get
            {
                return new TypeSafeEnum<string>[]{
                    new TypeSafeEnum<string>("CRLF（Windows）", "\r\n"),
                    new TypeSafeEnum<string>("LF（Unix）", "\n"),
                    new TypeSafeEnum<string>("CR（ClassicMacOS）", "\r"),
                    new TypeSafeEnum<string>("NEL（U+0085）", '\u0085'.ToString()),
                    new TypeSafeEnum<string>("LS（U+2028）", '\u2028'.ToString()),
                    new TypeSafeEnum<string>("PS（U+2029）", '\u2029'.ToString())
                };
            }
        }


        internal static TypeSafeEnum<Func<string, string, string>>[] EndOfTextConds
        {
            get
            {
                return new TypeSafeEnum<Func<string, string, string>>[]{
                    new TypeSafeEnum<Func<string, string, string>>("変更しない", (text,newline)=>null),
                    new TypeSafeEnum<Func<string, string, string>>("改行終わりに統一", (text,newline) => (!text.EndsWith(newline)) ? text + newline : null),
                    new TypeSafeEnum<Func<string, string, string>>("改行終わりに統一(空行除去)", (text,newline) => (!text.EndsWith(newline)) ? (text + newline) : ((text.EndsWith(newline + newline)) ? (text.TrimEnd(newline.ToCharArray()) + newline) : null)),
                    new TypeSafeEnum<Func<string, string, string>>("改行なしに統一", (text,newline) => (text.EndsWith(newline)) ? (text.TrimEnd(newline.ToCharArray())) : null)
                };
            }
        }

        protected override string Name { get { return "改行コード変換"; } }

        internal LinebreakConverter(Form form, IList<GrepFile> files, TypeSafeEnum<string> newline, TypeSafeEnum<Func<string, string, string>> endOfText)
            : base(form, files)
        {
            this.newline = newline;
            this.endOfText = endOfText;
        }

        protected override string Modify(GrepFile f, string text, out string message, out bool damaged, out GrepMatch.Match[] matches)
        {
            string buf = LinebreakUtil.Replace(text, newline.Value);
            message = "改行コード変換済";
            // Length only: "a\r\nb" to LF goes from 4 to 3 characters and counts as damaged; CR to
            // LF keeps the length and does not.
            damaged = (text.Length != buf.Length);   // 文字数一緒だから違いは改行コードだけか

            matches = null;

            // Applied after replacement, so the check sees the chosen newline.
            string endAdjusted = endOfText.Value(buf, newline.Value);
            if (endAdjusted != null)
            {
                damaged = true;
                return endAdjusted;
            }
            return buf;
        }
    }
}
