/*
 * Runs searches with a bregonig regex. OnigMultiLineGrep compiles the keyword condition into a
 * BregonigRegex and walks the whole text line by line, reporting each match with its start line
 * and the lines it spans. OnigLineGrep reuses that regex and GrepMatch but matches each line's
 * range on its own, reporting either every match or one merged span per line. The native regex is
 * released in Dispose, and a flag keeps that release to a single run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Hnx8.BregonigDotNet;
using System.Text.RegularExpressions;
using TresGrep.src.cond;
using TresGrep.src.common;

namespace TresGrep.src.grep {
	/// <summary>バッファ一致の鬼車行Grepです。</summary>
	internal class OnigLineGrep : OnigMultiLineGrep {
		private readonly bool canSkipEmptyLine;
		private readonly bool All;

		internal OnigLineGrep(KeywordCond cond, bool all)
				: base(cond, RegexOptions.None)
		{
			string txt = Regex.ToString();
			// Pattern text with no tab or space, written directly or escaped, is treated as unable
			// to match whitespace. That lets lines with nothing after their indent be skipped.
			canSkipEmptyLine = txt.IndexOf('\t') == -1 && txt.IndexOf(' ') == -1
				&& txt.IndexOf("\\t") == -1 && txt.IndexOf("\\s") == -1
				&& txt.IndexOf("\\x09") == -1 && txt.IndexOf("\\x20") == -1
				&& txt.IndexOf("\\u0009") == -1 && txt.IndexOf("\\u0020") == -1;
			All = all;
		}

		/// <summary>ファイル、またはテキストから、行ごとに正規表現を評価し、結果リストを得ます。</summary>
		/// <param name="file">検索対象のファイル</param>
		/// <param name="text">検索するテキスト</param>
		/// <returns>結果リストのIEnumerable</returns>
		internal override IEnumerable<result.GrepMatch.Match> Execute(result.GrepFile file, String text) {
			if (text == null) yield break;

			string grepText = (IgnoreZenhan) ? ZenkakuUtil.ToHankaku(text, false) : text;
			result.GrepLines Lines = new result.GrepLines(text.Length);

			string lineText = null;
			string location = null;
			int len = text.Length;
			int pos = 0;
			while (pos < len) {
				LinePos detect = Detect(text, ref pos, Lines);
				if (detect.Location(text)) {
					location = detect.LineText(text);
				}
				// A line is searched when it has content past IndentEnd, or, when the pattern may
				// match whitespace, whenever it is non-empty. Matching is limited to that line's
				// range of grepText.
				if ((detect.IndentEnd < detect.End) || (!canSkipEmptyLine && detect.Start < detect.End)) {
					BregonigRegex.Matched match = Regex.Match(grepText, detect.Start, detect.End - detect.Start);
					if (match != null) {
						var l = detect.LineText(text);
						if (lineText != l) {
							lineText = l;
						}
						while (match != null && match.Length == 0) match = match.NextMatch(); //Match.Emptyの時はfirstをnullに
						if (All) {       //全て一致を行う場合
							while (match != null) {
								if (match.Length > 0) {
									yield return GrepMatch(match, lineText, Lines.Total, detect.Start, location);
								}
								match = match.NextMatch();
							}
						} else {   //長い方に一致を行う場合
							if (match != null) {
								// Without All, later matches stretch the single first entry. A
								// first match at CharPos 2 with length 3 and a later one at
								// CharPos 10 with length 2 give Length (10+2)-2 = 10: one span
								// from the first start to the last end.
								List<result.GrepMatch.Match> firstMatches = new List<result.GrepMatch.Match> { GrepMatch(match, lineText, Lines.Total, detect.Start, location) };
								match = match.NextMatch();
								while (match != null) {
									if (match.Length > 0){
										var m = GrepMatch(match, lineText, Lines.Total, detect.Start, location);
										firstMatches.Last().Length = (m.CharPos + m.Length) - firstMatches.Last().CharPos;
									}
									match = match.NextMatch();
								}

								foreach (result.GrepMatch.Match itm in firstMatches) {
									yield return itm;
								}
							}
						}
					}
				}
			}
			if (file.CharCode is Hnx8.ReadJEnc.CharCode.Text) {
				file.Lines = Lines;
			}
		}
	}

	/// <summary>バッファ一致の鬼車Grepです。</summary>
	internal class OnigMultiLineGrep : Grep {
		public readonly BregonigRegex Regex;
		internal readonly bool IgnoreZenhan;

		private bool disposed = false;

		public override string Text {
			get { return Regex.ToString(); }
		}

		internal OnigMultiLineGrep(KeywordCond cond, RegexOptions option, bool optionR = false) {
			// CreateRegex returns the pattern text and may change option through ref, so the flags
			// are read after this call.
			string r = cond.CreateRegex(ref option, true);
			try {
				StringBuilder flag = new StringBuilder();
				// The flag string starts with a when OnigmoAscii is set and u otherwise, then adds
				// R, i, m, s and x as they apply. For example, u with IgnoreCase and Multiline
				// gives "uim".
				flag.Append(cond.OnigmoAscii ? 'a' : 'u');
				if (optionR) flag.Append('R');
				if (option.HasFlag(RegexOptions.IgnoreCase)) flag.Append('i');
				if (option.HasFlag(RegexOptions.Multiline)) flag.Append('m');
				if (option.HasFlag(RegexOptions.Singleline)) flag.Append('s');
				if (option.HasFlag(RegexOptions.IgnorePatternWhitespace)) flag.Append('x');
				Regex = new BregonigRegex(r, flag.ToString());
			} catch (ArgumentException ex) {
				// Compile and load failures become CondException, with a message naming the
				// keyword regex or a missing, wrong-bitness or mismatched dll.
				throw new CondException(ex.Message, "キーワード正規表現");
			} catch (DllNotFoundException ex) {
				throw new CondException("dllがありません。TresGrep.exeと同一フォルダにbregonig.dllを配置してください。", "鬼雲dll読込エラー", ex);
			} catch (BadImageFormatException ex) {
				throw new CondException("dllが32bit版ではありません。正しいbregonig.dllをTresGrep.exeと同一フォルダに配置してください。", "鬼雲dll読込エラー", ex);
			} catch (TypeLoadException ex) {
				throw new CondException(ex.Message + "正しいbregonig.dllをTresGrep.exeと同一フォルダに配置してください。", "鬼雲dll読込エラー", ex);
			}
			this.IgnoreZenhan = cond.IgnoreZenhan;
		}

		protected override void Dispose(bool disposing) {
			if (this.disposed) return;
			// The disposed flag ensures the native regex is released at most once, whether Dispose
			// or the finalizer reaches it first.
			if (Regex != null) Regex.Dispose();
			disposed = true;
			base.Dispose(disposing);
		}

		~OnigMultiLineGrep() {
			this.Dispose(false);
		}

		/// <summary>ファイル、またはテキストから、正規表現を評価し、結果リストを得ます。</summary>
		/// <param name="file">検索対象のファイル</param>
		/// <param name="text">検索するテキスト</param>
		/// <returns>結果リストのIEnumerable</returns>
		internal override IEnumerable<result.GrepMatch.Match> Execute(result.GrepFile file, String text) {
			if (text == null) yield break;

			string grepText = (IgnoreZenhan) ? ZenkakuUtil.ToHankaku(text, false) : text;
			result.GrepLines Lines = new result.GrepLines(text.Length);

			string lineText = null;
			string location = null;

			int len = text.Length;
			int pos = 0;
			BregonigRegex.Matched match = Regex.Match(grepText, 0);
			LinePos detect = new LinePos();
			while (pos < len) {
				detect = Detect(text, ref pos, Lines);
				if (detect.Location(text)) {
					location = detect.LineText(text);
				}
				// The line walk is the same as the .NET multi-line search: matches starting on the
				// current line are handled, lines are detected until pos passes each match's end,
				// and NextMatch continues from the native match.
				while (match != null && match.Index >= detect.Start && match.Index < pos) {
					int matchLineNo = Lines.Total;
					LinePos newLine = detect;
					while (pos < match.Index + match.Length) {
						newLine = Detect(text, ref pos, Lines);
						if (newLine.Location(text)) {
							location = newLine.LineText(text);
						}
					}
					int matchEndPos = Math.Max(match.Index + match.Length, newLine.End);
					string newLineText = text.Substring(detect.Start, matchEndPos - detect.Start);
					if (lineText != newLineText) {
						lineText = newLineText;
					}
					if (match.Length > 0) {
						yield return GrepMatch(match, lineText, matchLineNo, detect.Start, location);
					}
					match = match.NextMatch();
					detect = newLine;
				}
			}
			if (file.CharCode is Hnx8.ReadJEnc.CharCode.Text) {
				file.Lines = Lines;
			}
		}

		protected result.GrepMatch.Match GrepMatch(BregonigRegex.Matched m, string lineText, int lineNo, int lineStartPos, string Location) {
			int pos = m.Index;
			int len = m.Length;
			result.GrepMatch.Match ret = new result.GrepMatch.Match(pos, lineNo, pos - lineStartPos, len, lineText);
			// Named groups are not read here; only the location line found during the walk is
			// applied.
			if (Location != null) {
				ret.Location = Location;
			}

			return ret;
		}
	}
}
