/*
 * Converts files to a chosen character encoding without changing their text. Modify passes the
 * text through with damaged false, so every file reaches Save, which writes it with the target
 * CharCode. When characters cannot be encoded, the user may retry with them replaced by the
 * configured replacement string or, if a replacing encoding cannot be built, with UTF-8 instead.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Hnx8.ReadJEnc;
using TresGrep.src.cond;
using TresGrep.src.result;
using TresGrep.src.grep;
using TresGrep.src.common;
using System.Text;

namespace TresGrep.src.repl
{
    public class EncodingConverter : ConverterBase<ConvertResult>
    {
        #region フィールド
        /// <summary>
        /// Target encoding for every file.
        /// </summary>
        private readonly CharCode charCode;
        /// <summary>
        /// Text written in place of characters the target encoding cannot hold.
        /// </summary>
        private readonly string replacement;

        #endregion

        protected override string Name { get { return "文字エンコーディング変換"; } }

        public EncodingConverter(Form form, IList<GrepFile> files, CharCode charCode, string replacement)
            : base(form, files)
        {
            this.charCode = charCode;
            this.replacement = replacement;
        }

        protected override string Modify(GrepFile f, string text, out string message, out bool damaged, out GrepMatch.Match[] matches)
        {
            message = charCode.Name + "へ変換済";
            // The text is not altered here; Save sets damaged to true only when replacement
            // characters are used.
            damaged = false;
            matches = null;
            return text;
        }

        protected override bool Save(GrepFile f, string text, string message, bool damaged, GrepMatch.Match[] matches)
        {
            // Local copy, so a UTF-8 fallback applies to this file only.
            var charCode = this.charCode;
            for (; ; )
            {
                try
                {
                    f.Refresh(text, null, message, damaged, charCode);
                    return true;
                }
                catch (EncoderFallbackException efex)
                {
                    string replacedText = null;
                    try
                    {
                        // This encodes with the target code page but replaces characters it can't
                        // encode, then decodes back, so the retry text holds the replacement
                        // string in their place. If building the encoding throws, replacedText
                        // stays null and the retry falls back to UTF-8.
                        // A replacement the code page cannot hold throws here (EncoderFallbackException
                        // is an ArgumentException); Mono's I18N encoders would recurse on it until the
                        // process dies.
                        this.charCode.GetEncoding().GetBytes(replacement);
                        Encoding myEncoding = Encoding.GetEncoding(this.charCode.CodePage
                            , new EncoderReplacementFallback(replacement), new DecoderExceptionFallback());
                        replacedText = myEncoding.GetString(myEncoding.GetBytes(text));
                    }
                    catch (ArgumentException)
                    {
                        // 一度も発生しないはず
                    }
                    string ss = (efex.IsUnknownSurrogate()) ? ("『" + efex.CharUnknownHigh + efex.CharUnknownLow + "』") : ("「" + efex.CharUnknown.ToString() + "」");
                    // The Retry wording depends on whether a replaced text could be built.
                    DialogResult dr = MessageBox(
                        (efex.Index + 1).ToString() + "文字目" + ss + "などの文字は、" + Environment.NewLine
                        + "文字エンコード" + charCode.Name + "ではテキスト保存できません。" + Environment.NewLine
                        + f.FileInfo.FullName + Environment.NewLine
                        + Environment.NewLine + "　中止：" + Name + "を中止します。" + Environment.NewLine
                        + (replacedText != null ? ("　再試行：そのような文字は「" + replacement + "」に置き換えて保存を試みます。") : ("　再試行：UTF-8でこのファイルの保存を試みます。")) + Environment.NewLine
                        + "　無視：このファイルは処理対象外とします。（次のファイルへ）"
                        , MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
                    if (dr == DialogResult.Abort) throw new OperationCanceledException(Name + "中止(文字エンコード)");
                    else if (dr == DialogResult.Ignore) { f.Remarks = Name + "失敗（" + charCode.Name + "不可文字）"; return false; }

                    if (replacedText != null)
                    {
                        // The next loop iteration writes the replaced text with the same target
                        // encoding.
                        text = replacedText;
                        damaged = true;
                        message = message + "（不可文字は「" + replacement + "」で代替）";
                    }
                    else
                    {
                        // Message is replaced rather than appended, and the next iteration writes
                        // UTF-8.
                        message = CharCode.UTF8.Name + "へ変換（" + charCode.Name + "不可）";
                        charCode = CharCode.UTF8;
                    }
                    // 繰り返しループしてリトライ
                }
                catch (Exception ex)
                {
                    DialogResult dr = MessageBox(
                        "ファイルを上書きできません。" + Environment.NewLine
                        + "（" + ex.Message + "）" + Environment.NewLine
                        + f.FileInfo.FullName + Environment.NewLine
                        + Environment.NewLine + "　中止：" + Name + "を中止します。" + Environment.NewLine
                        + "　再試行：もう一度このファイルの書き込みを試みます。" + Environment.NewLine
                        + "　無視：このファイルは処理対象外とします。（次のファイルへ）"
                        , MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
                    if (dr == DialogResult.Abort) throw new OperationCanceledException(Name + "中止(上書き不能)");
                    else if (dr == DialogResult.Ignore) { f.Remarks = Name + "失敗（上書き不能）"; return false; }
                    // Retries the same write unchanged.
                    continue;
                }
            }
        }
    }
}
