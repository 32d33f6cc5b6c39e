// Stands in for the outside library Hnx8.BregonigDotNet (a wrapper of the native bregonig.dll, Onigmo).
// Written on System.Text.RegularExpressions from its callers (OniGrep.cs, Replace.cs, KeywordCond.cs);
// only the members they use are here.
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Hnx8.BregonigDotNet {
	/// <summary>
	/// An Onigmo-style regex. Flags: 'a' (ASCII \w \d \s \b) or 'u' (Unicode), 'R' (CRLF is a line
	/// break as well as LF), 'i' (ignore case), 'm' (^ $ at line breaks), 's' (dot matches a line
	/// break), 'x' (pattern whitespace and # comments). The pattern is translated to .NET syntax.
	/// </summary>
	public class BregonigRegex : IDisposable {
		private readonly string pattern;
		private readonly Regex regex;

		// ASCII sets for the 'a' flag, written as class items so they work inside and outside [...].
		private const string AsciiWord = "a-zA-Z0-9_";
		private const string AsciiNonWord = @"\u0000-\u002F\u003A-\u0040\u005B-\u005E\u0060\u007B-\uFFFF";
		private const string AsciiDigit = "0-9";
		private const string AsciiNonDigit = @"\u0000-\u002F\u003A-\uFFFF";
		private const string AsciiSpace = @"\u0009-\u000D\u0020";
		private const string AsciiNonSpace = @"\u0000-\u0008\u000E-\u001F\u0021-\uFFFF";

		/// <summary>Throws ArgumentException for a bad pattern.</summary>
		public BregonigRegex(string pattern, string flags) {
			this.pattern = pattern;
			RegexOptions options = RegexOptions.None;
			if (flags.IndexOf('i') >= 0) options |= RegexOptions.IgnoreCase;
			if (flags.IndexOf('m') >= 0) options |= RegexOptions.Multiline;
			if (flags.IndexOf('s') >= 0) options |= RegexOptions.Singleline;
			if (flags.IndexOf('x') >= 0) options |= RegexOptions.IgnorePatternWhitespace;
			regex = new Regex(Translate(pattern, flags.IndexOf('a') >= 0, flags.IndexOf('R') >= 0, options), options);
		}

		/// <summary>The first hit at or after start, or null.</summary>
		public Matched Match(string input, int start) {
			return Matched.Of(regex.Match(input, start));
		}

		/// <summary>
		/// The first hit inside [start, start+length), with anchors at the range ends; or null.
		/// </summary>
		public Matched Match(string input, int start, int length) {
			return Matched.Of(regex.Match(input, start, length));
		}

		public override string ToString() {
			return pattern;
		}

		/// <summary>Nothing to release: no native regex behind this one.</summary>
		public void Dispose() {
		}

		/// <summary>
		/// Rewrites the Onigmo forms the callers write (\R, \x{HHHH}, the 'a' and 'R' meanings) into
		/// .NET syntax; everything else is passed on as written.
		/// </summary>
		private static string Translate(string p, bool ascii, bool crlf, RegexOptions options) {
			bool multiline = (options & RegexOptions.Multiline) != 0;
			bool dotAll = (options & RegexOptions.Singleline) != 0;
			bool extended = (options & RegexOptions.IgnorePatternWhitespace) != 0;
			StringBuilder sb = new StringBuilder(p.Length);
			bool inClass = false;
			int i = 0;
			while (i < p.Length) {
				char c = p[i++];
				if (c == '\\' && i < p.Length) {
					char e = p[i++];
					string set = ascii ? AsciiSet(e) : null;
					int end = e == 'x' && i < p.Length && p[i] == '{' ? p.IndexOf('}', i) : -1;
					int code;
					if (set != null) {
						sb.Append(inClass ? set : "[" + set + "]");
					} else if (end > i + 1 && int.TryParse(p.Substring(i + 1, end - i - 1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code)) {
						// \x{HHHH}: a code point; beyond U+FFFF it becomes a surrogate pair.
						foreach (char u in char.ConvertFromUtf32(code)) {
							sb.Append(@"\u").Append(((int)u).ToString("X4"));
						}
						i = end + 1;
					} else if (inClass) {
						sb.Append(c).Append(e);
					} else if (e == 'R') {
						sb.Append(@"(?>\r\n|[\n\v\f\r\u0085\u2028\u2029])");
					} else if (ascii && e == 'b') {
						sb.Append(@"(?:(?<=[" + AsciiWord + "])(?![" + AsciiWord + "])|(?<![" + AsciiWord + "])(?=[" + AsciiWord + "]))");
					} else if (ascii && e == 'B') {
						sb.Append(@"(?:(?<=[" + AsciiWord + "])(?=[" + AsciiWord + "])|(?<![" + AsciiWord + "])(?![" + AsciiWord + "]))");
					} else if (crlf && e == 'Z') {
						sb.Append(@"(?=(?:\r\n|\n)?\z)");
					} else {
						sb.Append(c).Append(e);
					}
				} else if (inClass) {
					if (c == ']') inClass = false;
					sb.Append(c);
				} else if (c == '[') {
					// A ']' right after "[" or "[^" is a literal, not the end of the class.
					inClass = true;
					sb.Append(c);
					if (i < p.Length && p[i] == '^') sb.Append(p[i++]);
					if (i < p.Length && p[i] == ']') sb.Append(p[i++]);
				} else if (c == '(' && i + 1 < p.Length && p[i] == '?' && p[i + 1] == '#') {
					// A (?#...) comment is copied as is, so brackets in it are not read as a class.
					int close = p.IndexOf(')', i);
					if (close < 0) close = p.Length - 1;
					sb.Append(p, i - 1, close - i + 2);
					i = close + 1;
				} else if (c == '#' && extended) {
					// With 'x' the rest of the line is a comment.
					int eol = p.IndexOf('\n', i);
					if (eol < 0) eol = p.Length - 1;
					sb.Append(p, i - 1, eol - i + 2);
					i = eol + 1;
				} else if (c == '.' && crlf && !dotAll) {
					sb.Append(@"(?:(?!\r\n)[^\n])");
				} else if (c == '$' && crlf) {
					sb.Append(multiline ? @"(?=\r\n|\n|\z)" : @"(?=(?:\r\n|\n)?\z)");
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		private static string AsciiSet(char e) {
			switch (e) {
			case 'w': return AsciiWord;
			case 'W': return AsciiNonWord;
			case 'd': return AsciiDigit;
			case 'D': return AsciiNonDigit;
			case 's': return AsciiSpace;
			case 'S': return AsciiNonSpace;
			default: return null;
			}
		}

		/// <summary>One hit; Index and Length are positions in the whole input.</summary>
		public class Matched {
			private readonly Match match;

			private Matched(Match match) {
				this.match = match;
			}

			internal static Matched Of(Match match) {
				return match.Success ? new Matched(match) : null;
			}

			public int Index { get { return match.Index; } }
			public int Length { get { return match.Length; } }

			/// <summary>The next hit in the same input and range, or null.</summary>
			public Matched NextMatch() {
				return Of(match.NextMatch());
			}

			/// <summary>
			/// Expands a replacement template for this hit: $n, $&amp;, $+, ${name} and the \n form of
			/// $n. A "\\" pair is left as it is.
			/// </summary>
			public string Result(string replacement) {
				StringBuilder sb = new StringBuilder(replacement.Length);
				for (int i = 0; i < replacement.Length; i++) {
					char c = replacement[i];
					if (c == '\\' && i + 1 < replacement.Length && replacement[i + 1] >= '0' && replacement[i + 1] <= '9') {
						sb.Append("${").Append(replacement[++i]).Append('}');
					} else if (c == '\\' && i + 1 < replacement.Length && replacement[i + 1] == '\\') {
						sb.Append(c).Append(replacement[++i]);
					} else {
						sb.Append(c);
					}
				}
				return match.Result(sb.ToString());
			}
		}
	}
}
