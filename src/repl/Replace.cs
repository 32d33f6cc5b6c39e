/*
 * Runs a bulk replace over grep results. The converter visits each file that holds a selected
 * match, in full-path order. For each file, ReplacedFile rebuilds the text as the search saw it
 * (Text.Origin) from the current text (Text.Before). It then writes the result to Text.After,
 * using one of three modes: rewriting the selected match spans, deleting their lines, or keeping
 * only their lines. The match positions, columns and line numbers are then recomputed against the
 * new text. A ReplacedFile must be built and then have Replace called once; every step reads and
 * writes the shared Text and Matches states. A failure in any file raises
 * OperationCanceledException, which ends the whole run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace TresGrep.src.repl
{
    /// <summary>
    /// Converter that applies a ReplCond to every file it was given and records which matches ended
    /// up in saved files.
    /// </summary>
    internal class Replace : ConverterBase<ReplResult>
    {
        private readonly ReplCond ReplCond;

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal Replace(ReplCond c, Form f)
            : base(f, result.GrepMatch.Distinct<result.GrepFile>(c.GrepMatch).OrderBy(file => file.FileInfo.FullName).ToArray())
        {
            this.ReplCond = c;
        }

        protected override string Name { get { return "一括置換"; } }

        /// <summary>
        /// Builds the prompt for files changed since the search; a null filename yields the general
        /// wording for several files, otherwise the single file's path is appended, and the user
        /// answers Yes, No or Cancel.
        /// </summary>
        protected override DialogResult ComfirmDetectedFile(string filename = null)
        {
            string message = filename == null ? "検索実行後に更新されているファイルがあります。" : "検索実行後にファイルが更新されています。" + Environment.NewLine + filename;
            return MessageBox(message + Environment.NewLine + "このようなファイルも可能な限り" + this.Name + "しますか？" + Environment.NewLine + Environment.NewLine + "　はい：マッチ箇所が改変されていなければ置換します。" + Environment.NewLine + "　いいえ：そのようなファイルは処理対象外とします。", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Returns the new text for one file, with the remarks, damaged flag and recomputed matches
        /// as out values. A false result from ReplacedFile.Replace, or any recorded exception, is
        /// treated as fatal for the run. This includes a regex substitution error, which still
        /// produces text.
        /// </summary>
        protected override string Modify(result.GrepFile f, string text, out string message, out bool damaged, out result.GrepMatch.Match[] matches)
        {
            ReplacedFile replacedFile = new ReplacedFile(f, text);
            if (!replacedFile.Replace(this.ReplCond) || replacedFile.Exception != null)
            {
                string reason = "詳細理由不明";
                // Only CondException carries a usable source and message; any other exception
                // leaves the generic reason in place.
                cond.CondException ce = replacedFile.Exception as cond.CondException;
                if (ce != null)
                {
                    reason = ce.Source + ":" + ce.Message;
                }
                MessageBox("テキスト内容を置換できません。" + Environment.NewLine + "（" + reason + "）" + Environment.NewLine + f.FileInfo.FullName + Environment.NewLine + "一括置換を打ち切ります。", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // The failure's own message is kept; the default text is used only when none is set.
                f.Remarks = (replacedFile.Message ?? "置換失敗（正規表現置換）");
                // The failed count is raised before throwing so the result reflects this file even
                // though the run stops here.
                this.Result.FailedFileCount++;

                // Throwing instead of returning stops the converter from processing any remaining
                // files; the inner exception keeps the underlying cause.
                throw new OperationCanceledException(f.Remarks, replacedFile.Exception);
            }

            message = replacedFile.Remarks;
            damaged = replacedFile.Damaged;
            matches = replacedFile.GrepMatch;
            return replacedFile.Text.After;
        }

        /// <summary>
        /// Delegates the write to the base class and, only when it reports success, records this
        /// file's selected matches as replaced.
        /// </summary>
        protected override bool Save(result.GrepFile f, string text, string message, bool damaged, result.GrepMatch.Match[] matches)
        {
            bool ret = base.Save(f, text, message, damaged, matches);
            if (ret)
            {
                // The entries added are the ones from the condition's selection set for this file,
                // not the recomputed matches returned by Modify.
                this.Result.Replaced.AddRange(this.ReplCond.GrepMatch.Where(m => (m.File == f)));
            }
            return ret;
        }
    }

    /// <summary>
    /// Selection and mode of one replace run. GrepMatch is the set of chosen matches. A null
    /// ReplKeywordCond means restore the original text. Remove selects the mode: null rewrites the
    /// match text, true deletes the matched lines, and false keeps only the matched lines.
    /// </summary>
    internal class ReplCond
    {
        internal HashSet<result.GrepMatch> GrepMatch;
        internal ReplKeywordCond ReplKeywordCond;
        internal grep.Grep RegexGrep;
        internal bool? Remove;
    }

    internal class ReplKeywordCond : cond.ICond
    {
        internal bool KeywordRegex;
        internal string ReplText = string.Empty;

        /// <summary>
        /// Hashes the display string; two objects equal by history string have the same flag and
        /// text, so their display strings and hashes agree.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is ReplKeywordCond) && this.ToHistoryString().Equals((obj as ReplKeywordCond).ToHistoryString());
        }

        /// <summary>
        /// Display form: the text compressed to 24 characters, with an ellipsis only when that
        /// limit was hit by longer input. A regex marker is placed in front, and an empty-text
        /// marker is added when the text is null or empty.
        /// </summary>
        public override string ToString()
        {
            string ret = common.TextUtil.Compress(this.ReplText, 24);
            if (ret.Length == 24 && this.ReplText.Length > 24)
            {
                ret = ret + "...";
            }
            if (this.KeywordRegex)
            {
                ret = "[正規]" + ret;
            }

            if (string.IsNullOrEmpty(this.ReplText))
            {
                ret = ret + "(空文字)";
            }
            return ret;
        }

        /// <summary>
        /// History form is an optional regex flag character, then '=', then the UTF-8 bytes of the
        /// text in Base64, so any characters, including '=', survive a round trip through Parse.
        /// </summary>
        public string ToHistoryString()
        {
            StringBuilder sb = new StringBuilder();
            if (this.KeywordRegex)
            {
                sb.Append('正');
            }
            return sb.ToString() + "=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.ReplText));
        }

        internal static ReplKeywordCond Parse(string text)
        {
            // Without '=' the index is -1, so the flags are empty and the whole string is decoded
            // as Base64.
            int i0 = text.IndexOf('=');
            string flags = i0 > 0 ? text.Substring(0, i0) : string.Empty;
            string keyword;
            try
            {
                keyword = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(i0 + 1)));
            }
            catch (Exception)
            {
                keyword = string.Empty;
            }

            return new ReplKeywordCond { ReplText = keyword, KeywordRegex = flags.IndexOf('正') >= 0 };
        }
    }

    /// <summary>
    /// Computes the replaced text and matches for one file. Origin is the text reconstructed as it
    /// was at search time, Before is the current file text, and After is the result.
    /// </summary>
    internal class ReplacedFile
    {
        internal readonly result.GrepFile GrepFile;
        internal result.GrepMatch.Match[] GrepMatch { get; private set; }
        internal string Message { get; private set; }
        internal Exception Exception { get; private set; }
        internal string Remarks { get; private set; }
        internal bool Damaged { get; private set; }
        /// <summary>
        /// Reads the file again and passes its current text to the main constructor.
        /// </summary>
        internal ReplacedFile(result.GrepFile f) : this(f, f.Refresh(true)) { }

        internal readonly State<string> Text = new State<string>();
        internal readonly State<viewer.PreviewHtmlUtil.Match[]> Matches = new State<viewer.PreviewHtmlUtil.Match[]>();

        /// <summary>
        /// Rebuilds Origin from the current text by putting each match's search-time text back in
        /// place. When a check fails, Matches.Origin stays null, which Replace later reports as an
        /// error.
        /// </summary>
        internal ReplacedFile(result.GrepFile f, string text)
        {
            this.GrepFile = f;
            this.Text.Before = text;

            if (!f.Exists)
            {
                this.Message = "ファイルは移動または削除されました。";
                return;
            }
            if (string.IsNullOrEmpty(text))
            {
                this.Message = "ファイル内容が読み出せません。";
                return;
            }
            if (f.Damaged)
            {
                this.Message = "ファイル内容が改変されており置換できません。";
                return;
            }
            // A file changed after the search is only flagged here; processing continues, so
            // matches are still located by their recorded positions.
            if (f.Detect)
            {
                this.Message = "検索実行後にファイルが更新されています。";
            }

            this.Matches.Before = new viewer.PreviewHtmlUtil.Match[f.GrepMatch.Length];
            this.Matches.Origin = new viewer.PreviewHtmlUtil.Match[f.GrepMatch.Length];
            int i = 0;
            StringBuilder sb = new StringBuilder();

            for (int j = 0; j < f.GrepMatch.Length; j++)
            {
                result.GrepMatch m = f.GrepMatch[j];

                this.Matches.Before[j] = new viewer.PreviewHtmlUtil.Match { Index = m.CharPos, Length = m.Length, CssClass = "match" };
                // Copies the current text between the previous match end and this match, so
                // untouched text comes from the file as it is now.
                sb.Append(text, i, m.CharPos - i);

                // Default holds the matches as first found, when present; its entries line up
                // index by index with the file's current matches.
                result.GrepMatch defm = (f.Default ?? f).GrepMatch[j];
                DeleteLineMatch dlm = m.Instance as DeleteLineMatch;
                // A line removed by an earlier run is put back whole, followed by the line break
                // stored when it was deleted.
                if (dlm != null)
                {
                    sb.Append(defm.LineText);
                    sb.Append(dlm.LineBreakChar);
                }
                else
                {
                    sb.Append(defm.LineText.Substring(defm.Column, defm.Length));
                }
                this.Matches.Origin[j] = new viewer.PreviewHtmlUtil.Match { Index = defm.CharPos, Length = defm.Length, CssClass = "match" };
                // Positions here are in the current text; for example, a match at 40 of length 6
                // moves the copy start to 46.
                i = m.CharPos + m.Length;
            }
            if (i < text.Length)
            {
                sb.Append(text, i, text.Length - i);
            }

            this.Text.Origin = sb.ToString();
            // Until Replace runs, the result equals the current text, so an unprocessed file is
            // left unchanged.
            this.Text.After = this.Text.Before;
            this.Matches.After = this.Matches.Before;
        }

        /// <summary>
        /// Builds Text.After by replaying Origin: selected matches get new text, and unselected
        /// ones keep their current text so earlier edits survive. The return value is false when
        /// the file could not be prepared or any substitution failed.
        /// </summary>
        internal bool Replace(ReplCond c)
        {
            if (this.Matches.Origin == null)
            {
                this.Exception = new cond.CondException("置換箇所が把握できません。", "置換対象ファイル");
                return false;
            }

            if (c.Remove.HasValue)
            {
                if (c.Remove.GetValueOrDefault(true))
                {
                    Remove(c);
                }
                else
                {
                    Keep(c);
                }
                // Line modes build their own text and matches and never set Exception here, so
                // they always report success.
                return true;
            }

            viewer.PreviewHtmlUtil.Match[] afterMatches = new viewer.PreviewHtmlUtil.Match[this.Matches.Origin.Length];
            int i = 0;
            StringBuilder sb = new StringBuilder();
            // k is the running length change caused by the matches written so far, used to shift
            // later positions into the new text.
            int k = 0;

            for (int j = 0; j < this.Matches.Origin.Length; j++)
            {
                result.GrepMatch m = (this.GrepFile.Default ?? this.GrepFile).GrepMatch[j];
                sb.Append(this.Text.Origin, i, m.CharPos - i);

                bool isReplace = c.GrepMatch.Contains(this.GrepFile.GrepMatch[j]);
                string replText;
                if (isReplace)
                {
                    if (c.ReplKeywordCond == null)
                    {
                        // With no keyword condition a selected match gets its search-time text
                        // back, which undoes an earlier replace.
                        replText = this.Text.Origin.Substring(this.Matches.Origin[j].Index, this.Matches.Origin[j].Length);
                    }
                    else if (c.RegexGrep is grep.MultiLineGrep)
                    {
                        System.Text.RegularExpressions.Match re = FindMatch(j, c.RegexGrep as grep.MultiLineGrep, m);
                        replText = Replace(re == null ? (Func<string>)null : () => re.Result(c.ReplKeywordCond.ReplText));
                    }
                    else if (c.RegexGrep is grep.OnigMultiLineGrep)
                    {
                        Hnx8.BregonigDotNet.BregonigRegex.Matched mb = FindMatch(j, c.RegexGrep as grep.OnigMultiLineGrep, m);
                        replText = Replace(mb == null ? (Func<string>)null : () => mb.Result(c.ReplKeywordCond.ReplText));
                    }
                    else
                    {
                        // Non-regex greps insert the replacement text literally.
                        replText = c.ReplKeywordCond.ReplText;
                    }

                    // Line breaks in the replacement are converted to the style found in the file:
                    // LF when LF is present, CR when only CR is present, otherwise the utility's
                    // default.
                    if (common.LinebreakUtil.Contains(replText))
                    {
                        result.EolIndentEnum eol = this.GrepFile.Lines.EolIndent;
                        if (eol.HasFlag(result.EolIndentEnum.LF))
                        {
                            replText = common.LinebreakUtil.Replace(replText, "\n");
                        }
                        else if (eol.HasFlag(result.EolIndentEnum.CR) && !(eol.HasFlag(result.EolIndentEnum.CRLF)))
                        {
                            replText = common.LinebreakUtil.Replace(replText, "\r");
                        }
                        else
                        {
                            replText = common.LinebreakUtil.Replace(replText);
                        }
                    }
                }
                else
                {
                    // Unselected matches keep the text they have in the current file, which may
                    // differ in length from the search-time text.
                    replText = this.Text.Before.Substring(this.Matches.Before[j].Index, this.Matches.Before[j].Length);
                }
                sb.Append(replText);
                afterMatches[j] = new viewer.PreviewHtmlUtil.Match { Index = m.CharPos + k, Length = replText.Length, CssClass = isReplace ? "repl" : "match" };
                // For example, a 3-character match replaced by 5 characters adds 2, so a later
                // match at origin position 20 lands at 22.
                k = k + replText.Length - m.Length;
                i = m.CharPos + m.Length;
            }
            if (i < this.Text.Origin.Length)
            {
                sb.Append(this.Text.Origin, i, this.Text.Origin.Length - i);
            }

            this.Text.After = sb.ToString();
            this.Matches.After = afterMatches;
            // Derives the result matches from the finished After text and its shifted spans.
            this.GrepMatch = Replace();
            this.Remarks = "置換済";
            return this.Exception == null;
        }

        /// <summary>
        /// Finds the regex match that produced origin match i. The first attempt searches only the
        /// match span. If it fails, starts too far in, or has a different length, the search is
        /// repeated over a wider range so the surrounding text is visible. The result is accepted
        /// only when it starts exactly at the recorded position.
        /// </summary>
        private System.Text.RegularExpressions.Match FindMatch(int i, grep.MultiLineGrep grep, result.GrepMatch originGM)
        {
            System.Text.RegularExpressions.Match re = grep.Regex.Match(this.Text.Origin, originGM.CharPos, originGM.Length);
            if (re == null || !re.Success || re.Index > originGM.CharPos || re.Length != originGM.Length)
            {
                int grepStart, grepEnd;
                FindMatch(i, originGM, grep is src.grep.LineGrep, out grepStart, out grepEnd);
                re = grep.Regex.Match(this.Text.Origin, grepStart, grepEnd - grepStart);
            }
            return (re != null && re.Success && re.Index == originGM.CharPos) ? re : null;
        }

        /// <summary>
        /// Same lookup for the Oniguruma-based grep; a null result stands for no match, so there is
        /// no separate success check.
        /// </summary>
        private Hnx8.BregonigDotNet.BregonigRegex.Matched FindMatch(int i, grep.OnigMultiLineGrep grep, result.GrepMatch originGM)
        {
            Hnx8.BregonigDotNet.BregonigRegex.Matched mb = grep.Regex.Match(this.Text.Origin, originGM.CharPos, originGM.Length);
            if (mb == null || mb.Index > originGM.CharPos || mb.Length != originGM.Length)
            {
                int grepStart, grepEnd;
                FindMatch(i, originGM, grep is src.grep.OnigLineGrep, out grepStart, out grepEnd);
                mb = grep.Regex.Match(this.Text.Origin, grepStart, grepEnd - grepStart);
            }
            return (mb != null && mb.Index == originGM.CharPos) ? mb : null;
        }

        /// <summary>
        /// Computes the wider search range: from the end of the previous origin match (or 0) to the
        /// end of the text.
        /// </summary>
        private void FindMatch(int i, result.GrepMatch originGM, bool isLineGrep, out int grepStart, out int grepEnd)
        {
            grepStart = 0;
            grepEnd = this.Text.Origin.Length;
            if (i > 0)
            {
                grepStart = this.Matches.Origin[i - 1].Index + this.Matches.Origin[i - 1].Length;
            }
            if (isLineGrep)
            {
                // For line greps the range is narrowed to the match's own line, as the search saw
                // it: from the line start to the end of LineText.
                grepStart = Math.Max(grepStart, originGM.CharPos - originGM.Column);
                grepEnd = originGM.CharPos - originGM.Column + originGM.LineText.Length;
            }
        }

        /// <summary>
        /// Runs a substitution and turns failures into marker text in brackets so the preview still
        /// shows where the problem is. Exception and Message keep only the first failure for the
        /// file.
        /// </summary>
        private string Replace(Func<string> replaceMethod)
        {
            string text;
            if (replaceMethod != null)
            {
                try
                {
                    text = replaceMethod();
                }
                catch (Exception ae)
                {
                    string tip = ae.Message;
                    // When the error text contains " - ", only the part after it is kept; for
                    // example "A - B" becomes "B", wrapped in a CondException.
                    int p = tip.IndexOf(" - ");
                    if (p > 0)
                    {
                        tip = tip.Substring(p + 3);
                        ae = new cond.CondException(tip, "置換正規表現");
                    }
                    this.Exception = this.Exception ?? ae;
                    this.Message = this.Message ?? "置換正規表現に誤りがあります。";
                    text = "【" + tip + "】";
                }
            }
            else
            {
                // A null delegate means the original match could not be found again in Origin.
                string message = "置換前マッチ箇所が検出できません。";
                cond.CondException ce = new cond.CondException(message, "検索正規表現");
                this.Exception = this.Exception ?? ce;
                this.Message = this.Message ?? message;
                text = "【" + message + "】";
            }
            return text;
        }

        /// <summary>
        /// Turns the shifted spans in After into grep matches by finding the full line or lines
        /// around each span.
        /// </summary>
        private result.GrepMatch.Match[] Replace()
        {
            string text = this.Text.After;
            string line = null;

            int l = 0;
            result.GrepMatch.Match[] afterMatches = new result.GrepMatch.Match[this.Matches.After.Length];
            for (int i = 0; i < this.Matches.After.Length; i++)
            {
                result.GrepMatch bm = (this.GrepFile.Default ?? this.GrepFile).GrepMatch[i];
                result.GrepMatch am = this.GrepFile.GrepMatch[i];
                viewer.PreviewHtmlUtil.Match m = this.Matches.After[i];

                int si = m.Index;
                while (si > 0 && !common.LinebreakUtil.IsMatch(text[si - 1])) si--;
                int ei = m.Index + m.Length;
                // A span ending on a line break already ends its line; only a '\n' after a closing
                // '\r' is added. Otherwise the end runs forward to the next break.
                if (m.Length >= 1 && common.LinebreakUtil.IsMatch(text[ei - 1]))
                {
                    if (ei < text.Length && text[ei - 1] == '\r' && text[ei] == '\n') ei++;
                }
                else
                {
                    while (ei < text.Length && !common.LinebreakUtil.IsMatch(text[ei])) ei++;
                }

                string afterLine = text.Substring(si, ei - si);
                if (line != afterLine)
                {
                    line = afterLine;
                }

                afterMatches[i] = new result.GrepMatch.Match(m.Index, bm.Line + l, m.Index - si, m.Length, line) { Location = am.Location, Remarks = am.Remarks };
                if (m.CssClass == "repl")
                {
                    string drep0 = bm.LineText.Substring(bm.Column, bm.Length);
                    string drep1 = line.Substring(afterMatches[i].Column, afterMatches[i].Length);
                    // A replaced span whose text equals the search-time text is marked as
                    // unchanged instead of replaced.
                    afterMatches[i].Remarks = string.Equals(drep0, drep1, StringComparison.Ordinal) ? "（変更なし）" : "置換済";
                }
                // l collects the line-count change so later line numbers shift. For example, a
                // one-line match whose new line text splits into two lines adds 1 to every
                // following match's line number.
                l = l + common.LinebreakUtil.Split(afterMatches[i].LineText, StringSplitOptions.None).Length - common.LinebreakUtil.Split(bm.LineText, StringSplitOptions.None).Length;
            }
            return afterMatches;
        }

        /// <summary>
        /// Line-delete mode. Each selected line is removed together with its line break, while
        /// unselected lines are copied from Origin. Restore cases rebuild lines that were deleted
        /// before. The line break of each removed line is stored so a later run can put the line
        /// back.
        /// </summary>
        private void Remove(ReplCond c)
        {
            viewer.PreviewHtmlUtil.Match[] afterMatches = new viewer.PreviewHtmlUtil.Match[this.Matches.Origin.Length];
            result.GrepMatch.Match[] resultMatches = new result.GrepMatch.Match[afterMatches.Length];
            int i = 0;
            StringBuilder sb = new StringBuilder();
            int k = 0;
            int l = 0;

            for (int j = 0; j < this.Matches.Origin.Length; j++)
            {
                result.GrepMatch bm = (this.GrepFile.Default ?? this.GrepFile).GrepMatch[j];
                result.GrepMatch gm = this.GrepFile.GrepMatch[j];

                // le is the start of the match's line in Origin, found from its position minus its
                // column.
                int le = bm.CharPos - bm.Column;
                sb.Append(this.Text.Origin, i, le - i);

                bool r = c.GrepMatch.Contains(gm);
                bool delete = r;
                // A selected line with no keyword condition is restored instead of deleted.
                if (r && c.ReplKeywordCond == null)
                {
                    delete = false;
                }
                else if (gm.Instance is DeleteLineMatch)
                {
                    // 置換済の場合。
                    delete = true;
                }

                if (delete)
                {
                    int dle0 = le + bm.LineText.Length;
                    int dle1 = dle0;
                    // At most one line break is taken after the line text, with "\r\n" counted as
                    // one break.
                    if (dle1 < this.Text.Origin.Length && common.LinebreakUtil.IsMatch(this.Text.Origin[dle1]))
                    {
                        dle1++;
                        if (this.Text.Origin[dle0] == '\r' && dle1 < this.Text.Origin.Length && this.Text.Origin[dle1] == '\n') dle1++;
                    }
                    afterMatches[j] = new viewer.PreviewHtmlUtil.Match { Index = le + k, Length = 0, CssClass = "repl" };
                    resultMatches[j] = new DeleteLineMatch(le + k, bm.Line + l) { Location = bm.Location, Remarks = r ? "行削除" : gm.Remarks, LineBreakChar = this.Text.Origin.Substring(dle0, dle1 - dle0) };
                    // For example, deleting a 9-character line plus "\r\n" starting at 30 lowers k
                    // by 11, so later positions move back 11.
                    k -= dle1 - le;
                    l -= common.LinebreakUtil.Split(bm.LineText, StringSplitOptions.None).Length;

                    i = dle1;
                }
                else
                {
                    sb.Append(bm.LineText);
                    afterMatches[j] = new viewer.PreviewHtmlUtil.Match { Index = bm.CharPos + k, Length = bm.Length, CssClass = "match" };
                    resultMatches[j] = new result.GrepMatch.Match(bm.CharPos + k, bm.Line + l, bm.Column, bm.Length, bm.LineText) { Location = bm.Location, Remarks = r ? "行削除戻し" : gm.Remarks };

                    // The line break after a kept line is not copied here; it is copied next time,
                    // as part of the text before the next line or the tail.
                    i = le + bm.LineText.Length;
                }
            }
            if (i < this.Text.Origin.Length)
            {
                sb.Append(this.Text.Origin, i, this.Text.Origin.Length - i);
            }

            this.Text.After = sb.ToString();
            this.Matches.After = afterMatches;
            this.GrepMatch = resultMatches;
            this.Remarks = "置換済（行削除）";
        }

        /// <summary>
        /// Keep-only mode. Each selected line and its line break are kept, and all text outside
        /// those lines is dropped, including the text after the last kept line.
        /// </summary>
        private void Keep(ReplCond c)
        {
            viewer.PreviewHtmlUtil.Match[] afterMatches = new viewer.PreviewHtmlUtil.Match[this.Matches.Origin.Length];
            result.GrepMatch.Match[] resultMatches = new result.GrepMatch.Match[afterMatches.Length];
            int i = 0;
            StringBuilder sb = new StringBuilder();
            int k = 0;
            int l = 0;

            for (int j = 0; j < this.Matches.Origin.Length; j++)
            {
                result.GrepMatch bm = (this.GrepFile.Default ?? this.GrepFile).GrepMatch[j];
                int le = bm.CharPos - bm.Column;
                // The gap between the end of the last kept line and this line's start is dropped;
                // for example, the first kept line starting at 50 gives k = -50, so a match at 55
                // moves to 5.
                k -= le - i;

                if (c.GrepMatch.Contains(this.GrepFile.GrepMatch[j]))
                {
                    sb.Append(bm.LineText);

                    int dle0 = le + bm.LineText.Length;
                    int dle1 = dle0;
                    if (dle1 < this.Text.Origin.Length && common.LinebreakUtil.IsMatch(this.Text.Origin[dle1]))
                    {
                        sb.Append(this.Text.Origin[dle0]);
                        dle1++;
                        if (this.Text.Origin[dle0] == '\r' && dle1 < this.Text.Origin.Length && this.Text.Origin[dle1] == '\n')
                        {
                            sb.Append(this.Text.Origin[dle1]);
                            dle1++;
                        }
                    }
                    afterMatches[j] = new viewer.PreviewHtmlUtil.Match { Index = bm.CharPos + k, Length = bm.Length, CssClass = "match" };
                    l++;
                    resultMatches[j] = new result.GrepMatch.Match(bm.CharPos + k, bm.Line, bm.Column, bm.Length, bm.LineText) { Location = bm.Location, Remarks = "他全削除" };

                    i = dle1;
                }
                else
                {
                    // Unselected matches become zero-length markers at the spot where their
                    // dropped line was.
                    afterMatches[j] = new viewer.PreviewHtmlUtil.Match { Index = le + k, Length = 0, CssClass = "repl" };
                    resultMatches[j] = new result.GrepMatch.Match(le + k, bm.Line, 0, 0, string.Empty) { Location = bm.Location, Remarks = bm.Remarks };
                }
            }

            // A file with no selected line is left untouched and keeps its current matches, so it
            // is never emptied.
            if (l > 0)
            {
                this.Text.After = sb.ToString();
                this.Matches.After = afterMatches;
                this.GrepMatch = resultMatches;
                this.Remarks = "置換済（他全削除）";
                this.Damaged = true;
            }
            else
            {
                this.Text.After = this.Text.Before;
                this.Matches.After = this.Matches.Before;
                for (int j = 0; j < resultMatches.Length; j++)
                {
                    resultMatches[j] = (this.GrepFile.GrepMatch[j]).Instance;
                }
                this.GrepMatch = resultMatches;
            }
        }

        /// <summary>
        /// Zero-length match marking a deleted line; LineBreakChar keeps the removed break so the
        /// constructor can restore the line exactly.
        /// </summary>
        private class DeleteLineMatch : result.GrepMatch.Match
        {
            internal string LineBreakChar;
            internal DeleteLineMatch(int CharPos, int Line) : base(CharPos, Line, 0, 0, string.Empty) { }
        }

        internal class State<T>
        {
            internal T Origin;
            internal T Before;
            internal T After;
        }
    }

    /// <summary>
    /// Converter result that also lists the selected matches of every file that was saved.
    /// </summary>
    internal class ReplResult : ConvertResult
    {
        internal readonly List<result.GrepMatch> Replaced = new List<result.GrepMatch>();
    }
}
