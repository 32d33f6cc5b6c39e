/*
 * Matches a regular expression line by line, yielding one match per hit or, when All is false, one
 * match per line spanning from its first hit to its last. Lines come from Detect, so line
 * statistics are gathered on the way, and a line of the form "[...]" becomes the location label of
 * the matches after it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TresGrep.src.common;
using TresGrep.src.cond;
using TresGrep.src.result;

namespace TresGrep.src.grep {
	class LineGrep : MultiLineGrep {
		readonly bool canSkipEmptyLine;
		readonly bool All;

		internal LineGrep(KeywordCond cond, bool all)
			: base(cond, RegexOptions.None) {
			string pattern = this.Regex.ToString();
			// Indent-only lines may be skipped only when the pattern has no literal or escaped
			// space or tab, since such a pattern could match inside indentation.
			this.canSkipEmptyLine =
				pattern.IndexOf(TAB) == -1
				&& pattern.IndexOf(SPACE) == -1
				&& pattern.IndexOf(@"\t") == -1
				&& pattern.IndexOf(@"\s") == -1
				&& pattern.IndexOf(@"\x09") == -1
				&& pattern.IndexOf(@"\x20") == -1
				&& pattern.IndexOf(@"\u0009") == -1
				&& pattern.IndexOf(@"\u0020") == -1
				;
			this.All = all;
		}

		internal override IEnumerable<GrepMatch.Match> Execute(GrepFile file, string text) {
			if (text == null) {
				yield break;
			}
			// The regex runs on the converted copy while positions and line text come from the
			// original text, so the code relies on both having the same length.
			string grepText = this.IgnoreZenhan ? ZenkakuUtil.ToHankaku(text, false) : text;
			GrepLines Lines = new GrepLines(text.Length);
			int len = text.Length;
			int pos = 0;
			string lineText = null;
			string location = null;
			while (pos < len) {
				LinePos linePos = Detect(text, ref pos, Lines);
				if (linePos.Location(text)) {
					location = linePos.LineText(text);
				}
				if (linePos.IndentEnd < linePos.End || ( ! this.canSkipEmptyLine && linePos.Start < linePos.End)) {
					Match match = this.Regex.Match(grepText, linePos.Start, linePos.End - linePos.Start);
					if (match.Success) {
						string lt = linePos.LineText(text);
						if (lineText != lt) {
							lineText = lt;
						}
						// Zero-length hits are skipped, so a pattern that can match empty still
						// reports only real text.
						while (match.Success && match.Length == 0) {
							match = match.NextMatch();
						}
						if (this.All) {
							while (match.Success) {
								if (match.Length > 0) {
									yield return this.GrepMatch(match, lineText, Lines.Total, linePos.Start, location);
								}
								match = match.NextMatch();
							}
						} else if (match.Success) {
							// Later hits stretch the first one. Example: hits at CharPos 2 and 7,
							// each of length 2, become one match at 2 of length 7.
							GrepMatch.Match grepMatch = this.GrepMatch(match, lineText, Lines.Total, linePos.Start, location);
							match = match.NextMatch();
							while (match.Success) {
								if (match.Length > 0) {
									GrepMatch.Match m = this.GrepMatch(match, lineText, Lines.Total, linePos.Start, location);
									grepMatch.Length = m.CharPos + m.Length - grepMatch.CharPos;
								}
								match = match.NextMatch();
							}
							yield return grepMatch;
						}
					}
				}
			}
			// Line statistics are kept only for files detected as text.
			if (file.CharCode is Hnx8.ReadJEnc.CharCode.Text) {
				file.Lines = Lines;
			}
		}
	}
}
