/*
 * Searches a whole text with one .NET regular expression, so a match may span several lines. It
 * walks the text line by line with Detect, giving each match the number of the line it starts on
 * and the text of every line it touches. Named groups 検索, 位置 and 備考 narrow the reported range and
 * fill Location and Remarks.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TresGrep.src.cond;
using TresGrep.src.common;

namespace TresGrep.src.grep {
	internal class MultiLineGrep : Grep {
		public readonly Regex Regex;
		internal readonly bool IgnoreZenhan;
		private readonly int captureResult;
		private readonly int captureLocation;
		private readonly int captureRemarks;

		public override string Text {
			get { return Regex.ToString(); }
		}

		internal MultiLineGrep(KeywordCond cond, RegexOptions option) {
			this.Regex = cond.CreateRegex(option);
			this.IgnoreZenhan = cond.IgnoreZenhan;
			// GroupNumberFromName returns -1 for a group the pattern does not define, so the >0
			// checks in GrepMatch test whether each name exists.
			captureResult = Regex.GroupNumberFromName("検索");
			captureLocation = Regex.GroupNumberFromName("位置");
			captureRemarks = Regex.GroupNumberFromName("備考");
		}

		internal override IEnumerable<result.GrepMatch.Match> Execute(result.GrepFile file, String text) {
			if (text == null) yield break;

			string grepText = (IgnoreZenhan) ? ZenkakuUtil.ToHankaku(text, false) : text;
			result.GrepLines Lines = new result.GrepLines(text.Length);

			string lineText = null;
			string location = null;

			int len = text.Length;
			int pos = 0;
			Match match = Regex.Match(grepText);
			LinePos detect = new LinePos();
			while (pos < len) {
				detect = Detect(text, ref pos, Lines);
				if (detect.Location(text)) {
					location = detect.LineText(text);
				}
				// Handles each match that starts on the current line; the inner loop detects more
				// lines until pos passes the match end. The next match is then tested against the
				// last line touched, so a match starting on the line where the previous one ended
				// is still found.
				while (match.Success && match.Index >= detect.Start && match.Index < pos) {
					int matchLineNo = Lines.Total;
					LinePos newLine = detect;
					while (pos < match.Index + match.Length) {
						newLine = Detect(text, ref pos, Lines);
						if (newLine.Location(text)) {
							location = newLine.LineText(text);
						}
					}
					// Extends the text to the end of the last line touched. For example, a match
					// at index 1 with length 3 in "ab", newline, "cd" ends on the second line, so
					// lineText covers both lines from detect.Start.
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
			// This line runs only when the caller enumerates to the end. Lines is stored only for
			// text-type character codes.
			if (file.CharCode is Hnx8.ReadJEnc.CharCode.Text) {
				file.Lines = Lines;
			}
		}

		protected result.GrepMatch.Match GrepMatch(Match match, string lineText, int lineNo, int lineStartPos, string Location) {
			int pos = match.Index;
			int length = match.Length;
			result.GrepMatch.Match m;
			if (captureResult > 0) {
				Group g = match.Groups["検索"];
				if (g.Success) {
					pos = g.Index;
					length = g.Length;
				}
			}
			m = new result.GrepMatch.Match(pos, lineNo, pos - lineStartPos, length, lineText);

			if (captureLocation > 0) {
				Group g = match.Groups["位置"];
				if (g.Success) {
					// Group indexes are positions in the whole text, so subtracting lineStartPos
					// gives the offset inside lineText. With lineStartPos 100 and a group at index
					// 104 of length 3, this is Substring(4, 3).
					m.Location = lineText.Substring(g.Index - lineStartPos, g.Length);
				}
			}
			if (captureRemarks > 0) {
				Group g = match.Groups["備考"];
				if (g.Success) {
					m.Remarks = lineText.Substring(g.Index - lineStartPos, g.Length);
				}
			}

			// A location line found during the walk overrides the 位置 group.
			if (Location != null) {
				m.Location = Location;
			}

			return m;
		}
	}
}
