/*
 * Holds a search keyword and its option flags, and turns them into a regular expression pattern.
 * The keyword is split into one alternative per line, or kept whole for multi-line searches.
 * Unless regex mode is active, each alternative is escaped; Deploy then turns wildcard characters
 * into regex syntax and expands '&'-joined terms into every ordering. ToHistoryString and Parse
 * move the flags and keyword to and from one line of text. Equality and hashing use only the
 * keyword text, so two conditions that differ only in flags compare equal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TresGrep.src.common;

namespace TresGrep.src.cond
{
	//--------------------------------

	class KeywordCond : ICond
	{
		internal string Keyword = null;
		internal bool IgnoreCase = false;
		internal bool IgnoreZenhan = false;
		internal bool IgnoreWhitespace = false;
		internal bool KeywordRegex = false;
		internal bool RegexPlus = false;
		internal bool WildcardQuestion = false;
		internal bool WildcardAsterlisk = false;
		internal bool WildcardOr = false;
		internal bool WildcardAnd = false;
		internal bool WordSearch = false;
		internal bool IgnorePatternWhitespace = false;
		internal bool OnigmoAscii = false;

		/// <summary>
		/// Ignoring whitespace forces the escaping path even when KeywordRegex is set, because
		/// whitespace tolerance is injected by Escape.
		/// </summary>
		private bool EnableKeywordRegex { get { return KeywordRegex && !IgnoreWhitespace; } }

		//--------------------------------

		public override int GetHashCode() { return ToString().GetHashCode(); }
		public override bool Equals(object obj) { return obj is KeywordCond && ToString().Equals(obj.ToString()); }
		public override string ToString() { return Keyword; }

		/// <summary>
		/// Example: IgnoreCase and KeywordRegex with keyword "ab" give "英正=YWI="; Base64 keeps line
		/// breaks and '=' in the keyword from clashing with the separator.
		/// </summary>
		public string ToHistoryString() {
			return OptionString() + "=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(Keyword));
		}

		public string OptionString() {
			StringBuilder sb = new StringBuilder();
			if (IgnoreCase) { sb.Append('英'); }
			if (IgnoreZenhan) { sb.Append('全'); }
			if (IgnoreWhitespace) { sb.Append('空'); }
			if (KeywordRegex) { sb.Append('正'); }
			if (RegexPlus) { sb.Append('＋'); }
			if (WildcardQuestion) { sb.Append('？'); }
			if (WildcardAsterlisk) { sb.Append('＊'); }
			if (WildcardAnd) { sb.Append('＆'); }
			if (WildcardOr) { sb.Append('｜'); }
			if (WordSearch) { sb.Append('語'); }
			if (IgnorePatternWhitespace) { sb.Append('＃'); }
			if (OnigmoAscii) { sb.Append("鬼a"); }
			return sb.ToString();
		}

		internal static KeywordCond Parse(string text) {
			// The first '=' is the separator, because no option marker is '='; any later '='
			// belongs to Base64 padding.
			int eq = text.IndexOf('=');
			// With no '=' (eq = -1) or a leading '=', no options are read, and Substring(eq + 1)
			// decodes from the first character or from just after the '='.
			string optStr = eq > 0 ? text.Substring(0, eq) : string.Empty;
			string keyword;
			try {
				// Text that is not valid Base64 yields an empty keyword, which CreateRegex later
				// rejects.
				keyword = Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(eq + 1)));
			} catch (Exception) { keyword = string.Empty; }
			return new KeywordCond() {
				Keyword = keyword,
				IgnoreCase = optStr.IndexOf('英') >= 0,
				IgnoreZenhan = optStr.IndexOf('全') >= 0,
				IgnoreWhitespace = optStr.IndexOf('空') >= 0,
				KeywordRegex = optStr.IndexOf('正') >= 0,
				RegexPlus = optStr.IndexOf('＋') >= 0,
				WildcardQuestion = optStr.IndexOf('？') >= 0,
				WildcardAsterlisk = optStr.IndexOf('＊') >= 0,
				WildcardOr = optStr.IndexOf('｜') >= 0,
				WildcardAnd = optStr.IndexOf('＆') >= 0,
				WordSearch = optStr.IndexOf('語') >= 0,
				IgnorePatternWhitespace = optStr.IndexOf('＃') >= 0,
				OnigmoAscii = optStr.IndexOf("鬼a") >= 0,
			};
		}

		//--------------------------------

		public Regex CreateRegex(RegexOptions options) {
			try {
				// The ref overload runs first and may add IgnoreCase or IgnorePatternWhitespace to
				// options before the Regex constructor reads it.
				return new Regex(CreateRegex(ref options), options);
			} catch (Exception e) {
				string msg = e.Message;
				// Keeps only the text after the first " - ": "A - B" becomes "B". CondExceptions
				// thrown inside are caught and wrapped here as well.
				int pos = msg.IndexOf(" - ");
				if (pos > 0) { msg = msg.Substring(pos + 3); }
				throw new CondException(msg, "キーワード正規表現", e);
			}
		}
		public string CreateRegex(ref RegexOptions options, bool forOnigumo = false) {
			string ret;
			// Raw regex with pattern whitespace allowed is used verbatim, so line breaks in it are
			// not turned into alternatives.
			if (EnableKeywordRegex && !RegexPlus && IgnorePatternWhitespace) {
				options |= RegexOptions.IgnorePatternWhitespace;
				ret = Keyword;
			} else {
				// A multi-line search keeps the keyword as one alternative with normalized line
				// breaks; otherwise each non-empty line becomes an alternative, so "foo\r\nbar"
				// becomes "foo|bar".
				string[] splited = (options & RegexOptions.Multiline) == RegexOptions.Multiline
						? new string[] { LinebreakUtil.Replace(Keyword, "\n") }
						: LinebreakUtil.Split(Keyword, StringSplitOptions.RemoveEmptyEntries);
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < splited.Length; i++) {
					string word = splited[i];
					if (!EnableKeywordRegex) { word = Escape(word, IgnoreWhitespace); }
					// Deploy runs once per word in either case: here when RegexPlus is set, or at
					// the end of Escape when it is not.
					if (RegexPlus) { word = Deploy(word); }
					if (sb.Length > 0) { sb.Append('|'); }
					sb.Append(word);
				}
				ret = sb.ToString();
				if ((options & RegexOptions.Multiline) == RegexOptions.Multiline) {
					// The .NET form spells out CR LF, a lone CR, LF, VT, FF, U+2028, U+2029,
					// U+0085 and NUL; the Onigmo form uses \R plus NUL.
					string lb = forOnigumo ? @"(\R|\x{0})"
							: @"(\r\n|\r(?!\n)|\n|\u000B|\u000C|\u2028|\u2029|\u0085|\u0000)";
					ret = LinebreakUtil.Replace(ret, lb);
				}
			}
			// Applied to the finished pattern, so escapes and the line-break group pass through
			// ToHankaku too.
			if (IgnoreZenhan) { ret = ZenkakuUtil.ToHankaku(ret, true); }
			if (IgnoreCase) {
				options |= RegexOptions.IgnoreCase;
			}
			// Empty input, or input made only of blank lines, ends up here.
			if (string.IsNullOrEmpty(ret)) {
				throw new CondException("検索文字列がありません。", "キーワード");
			}
			return ret;
		}

		/// <summary>
		/// Maps a pattern back toward keyword text: with WildcardAsterlisk and not RegexPlus,
		/// "a.*?b" becomes "a*b"; with WordSearch, \b markers are dropped.
		/// </summary>
		internal string Unescape() {
			string keyword = Keyword;
			if (!RegexPlus && WildcardAsterlisk) { keyword = Regex.Replace(keyword, @"\.\*(\?)?", "*"); }
			if (!RegexPlus && WildcardQuestion) { keyword = keyword.Replace(".", "?"); }
			if (WildcardAsterlisk) { keyword = keyword.Replace(@"\*", "**"); }
			if (WildcardOr) { keyword = keyword.Replace(@"\|", "||"); }
			if (WildcardAnd) { keyword = keyword.Replace(@"\x26", "&&"); }
			if (WordSearch) { keyword = keyword.Replace(@"\b", ""); }
			return Regex.Unescape(keyword);
		}

		internal string Escape() {
			return Escape(Keyword, false);
		}

		//--------------------------------

		private string Escape(string keyword, bool injectIgnoreWhitespace) {
			StringBuilder sb = new StringBuilder();
			int pos = 0;
			char c;
			bool isWs = false;
			while (pos < keyword.Length) {
				c = keyword[pos];
				string s = null;
				switch (c) {
				case '$': case '(': case ')': case '+': case '.':
				case '[': case '\\': case '^': case '{':
					s = "\\" + c; break;
				// A single '*' stays bare so Deploy makes it ".*?"; "**" becomes \* and consumes
				// both characters.
				case '*':
					if (!WildcardAsterlisk) { s = @"\*"; }
					else if (pos + 1 < keyword.Length && keyword[pos + 1] == '*') {
						s = @"\*"; pos++;
					} else { s = "*"; }
					break;
				case '?':
					if (!WildcardQuestion) { s = @"\?"; } else { s = "?"; }
					break;
				case '|':
					if (!WildcardOr) { s = @"\|"; }
					else if (pos + 1 < keyword.Length && keyword[pos + 1] == '|') {
						s = @"\|"; pos++;
					} else { sb.Append(c); isWs = false; }
					break;
				case '&':
					// Even with the AND wildcard off, '&' gets no escape because it is not a regex
					// metacharacter; "&&" becomes \x26, which Deploy copies as an escape pair.
					if (!WildcardAnd) { s = "&"; }
					else if (pos + 1 < keyword.Length && keyword[pos + 1] == '&') {
						s = @"\x26"; pos++;
					} else { sb.Append(c); isWs = false; }
					break;
				default: s = c.ToString(); break;
				}
				pos++;
				if (s != null) {
					// Puts \s{0,} between consecutive emitted characters: "ab" becomes "a\s{0,}b".
					// After a single '|' or '&' operator no gap is added, so "a|b" stays "a|b".
					if (injectIgnoreWhitespace) {
						if (isWs) { sb.Append(@"\s{0,}"); }
						isWs = true;
					}
					sb.Append(s);
				}
			}
			string escaped = sb.ToString();
			return RegexPlus ? escaped : Deploy(escaped);
		}

		private string Deploy(string keyword) {
			int pos = 0;
			string deployed = Deploy(keyword, ref pos);
			// The recursive Deploy stops early only at a ')' with no matching '(', which leaves
			// pos short of the end.
			if (pos != keyword.Length) { throw new CondException("開きカッコがありません。", "キーワード正規表現"); }
			return deployed;
		}

		/// <summary>
		/// Rewrites wildcards into regex syntax for one level of parentheses and recurses for each
		/// '(' group. It stops at a ')' and leaves pos on it for the caller. andPos records where
		/// each '&amp;' segment starts in sb.
		/// </summary>
		private string Deploy(string keyword, ref int pos) {
			StringBuilder sb = new StringBuilder();
			List<int> andPos = new List<int> { sb.Length };
			// Word boundaries wrap only the outermost call; nested groups start with pos > 0.
			bool isWord = WordSearch && pos == 0;
			while (pos < keyword.Length) {
				char c = keyword[pos++];
				if (c == '\\') {
					if (pos >= keyword.Length) { throw new CondException("末尾「\\」エスケープシーケンス未指定です。", "キーワード正規表現"); }
					// Escape pairs are copied untouched, so \* and \| from Escape stay literal.
					sb.Append(c); sb.Append(keyword[pos]); pos++;
				} else if (c == '*' && WildcardAsterlisk) { sb.Append(isEscape(keyword, ref pos) ? @"\*" : ".*?");
				} else if (c == '?' && WildcardQuestion) { sb.Append(".");
				} else if (c == '|' && WildcardOr) {
					if (isEscape(keyword, ref pos)) { sb.Append(@"\|");
					} else {
						// The AND segments collected so far are expanded before the '|' closes
						// this alternative.
						if (WildcardAnd) { extractAmpersand(sb, andPos); }
						sb.Append(isWord ? @"\b|\b" : "|");
					}
				} else if (c == '|' && WildcardAnd && !WildcardOr && EnableKeywordRegex) {
					extractAmpersand(sb, andPos);
					sb.Append('|');
				} else if (c == '&' && WildcardAnd) {
					if (isEscape(keyword, ref pos)) { sb.Append("&");
					} else { andPos.Add(sb.Length); }
				} else if (c == '(' && EnableKeywordRegex) {
					sb.Append('(');
					sb.Append(Deploy(keyword, ref pos));
					if (pos < keyword.Length && keyword[pos] == ')') {
						sb.Append(')'); pos++;
					} else { throw new CondException("閉じカッコがありません。", "キーワード正規表現"); }
				} else if (c == ')' && EnableKeywordRegex) {
					pos--; break;
				} else { sb.Append(c); }
			}
			// Expands whatever AND segments remain at the end of this level or group.
			extractAmpersand(sb, andPos);
			if (isWord) { sb.Insert(0, @"\b"); sb.Append(@"\b"); }
			return sb.ToString();
		}

		/// <summary>
		/// Cuts sb at the recorded positions into non-empty segments, truncates sb to the first
		/// position, and writes every ordering of the segments. Each reset leaves one position at
		/// sb.Length + 1, so the next segment begins after the '|' that the callers append next.
		/// </summary>
		private static void extractAmpersand(StringBuilder sb, List<int> ampPos) {
			List<string> splited = new List<string>();
			ampPos.Add(sb.Length);
			for (int i = 0; i < ampPos.Count - 1; i++) {
				if (ampPos[i] < ampPos[i + 1]) {
					splited.Add(sb.ToString(ampPos[i], ampPos[i + 1] - ampPos[i]));
				}
			}
			if (ampPos.Count >= 1) {
				sb.Length = ampPos[0]; //つなぎ込むね
				extractAmpersand(sb, splited, int.MinValue);
			}
			ampPos.Clear();
			ampPos.Add(sb.Length + 1);
		}

		/// <summary>
		/// Writes the segment at selectedIndex, then the orderings of the remaining segments after
		/// ".*?". Example: ["a","b"] gives "a.*?b|b.*?a", and three segments give
		/// "a.*?(b.*?c|c.*?b)|…". The output grows with n! orderings.
		/// </summary>
		private static void extractAmpersand(StringBuilder sb, List<string> splited, int selectedIndex) {
			string prevSelector = null;
			if (selectedIndex >= 0 && selectedIndex < splited.Count) {
				prevSelector = splited[selectedIndex];
				splited[selectedIndex] = null;
				sb.Append(prevSelector);
			}
			int selected = int.MinValue;
			for (int i = 0; i < splited.Count; i++) {
				// The result is MinValue when no segment is left, the index when exactly one is
				// left, and MaxValue when several are left.
				if (splited[i] != null) { selected = selected == int.MinValue ? i : int.MaxValue; }
			}
			if (selected == int.MaxValue) {
				if (prevSelector != null) { sb.Append(".*?("); }
				bool isFirst = true;
				for (int i = 0; i < splited.Count; i++) {
					if (splited[i] != null) {
						if (isFirst) { isFirst = false; } else { sb.Append("|"); }
						extractAmpersand(sb, splited, i);
					}
				}
				if (prevSelector != null) { sb.Append(')'); }
			} else if (selected >= 0) {
				if (prevSelector != null) { sb.Append(".*?"); }
				sb.Append(splited[selected]);
			}
			// Puts the segment back so later calls on sibling orderings still see it.
			if (prevSelector != null) { splited[selectedIndex] = prevSelector; } //戻しておけ
		}

		/// <summary>
		/// True when the character just consumed repeats; both are consumed so the pair means one
		/// literal character.
		/// </summary>
		private bool isEscape(string keyword, ref int pos) {
			if (pos < keyword.Length && keyword[pos] == keyword[pos - 1]) {
				pos++; return true;
			} else { return false; }
		}
	}
}
