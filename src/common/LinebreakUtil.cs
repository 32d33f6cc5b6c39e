using System;
using System.Collections.Generic;
using System.Text;

namespace TresGrep.src.common {
	/// <summary>
	/// Line breaks as the search sees them: CR, LF, VT, FF, LS, PS, NEL and NUL, with CRLF counted
	/// as one break.
	/// </summary>
	internal static class LinebreakUtil {
		internal static readonly char[] Chars = { '\r', '\n', '\u000B', '\u000C', '\u2028', '\u2029', '\u0085', '\0' };

		internal static bool IsMatch(char c) {
			return Array.IndexOf(Chars, c) >= 0;
		}

		internal static bool Contains(string s) {
			return s != null && s.IndexOfAny(Chars) >= 0;
		}

		/// <summary>
		/// Splits at every line break like string.Split; null gives an empty array.
		/// </summary>
		internal static string[] Split(string s, StringSplitOptions options) {
			List<string> lines = new List<string>();
			if (s == null) {
				return lines.ToArray();
			}
			int start = 0;
			int pos = 0;
			while (pos <= s.Length) {
				int next = Next(s, pos);
				if (next < 0) {
					next = s.Length;
					pos = s.Length + 1;
				} else {
					pos = next + (s[next] == '\r' && next + 1 < s.Length && s[next + 1] == '\n' ? 2 : 1);
				}
				if (next > start || options != StringSplitOptions.RemoveEmptyEntries) {
					lines.Add(s.Substring(start, next - start));
				}
				start = pos;
			}
			return lines.ToArray();
		}

		/// <summary>
		/// Replaces every line break with "\r\n".
		/// </summary>
		internal static string Replace(string s) {
			return Replace(s, "\r\n");
		}

		internal static string Replace(string s, string newline) {
			if (s == null) {
				return null;
			}
			StringBuilder sb = new StringBuilder(s.Length);
			int pos = 0;
			int next;
			while ((next = Next(s, pos)) >= 0) {
				sb.Append(s, pos, next - pos);
				sb.Append(newline);
				pos = next + (s[next] == '\r' && next + 1 < s.Length && s[next + 1] == '\n' ? 2 : 1);
			}
			sb.Append(s, pos, s.Length - pos);
			return sb.ToString();
		}

		static int Next(string s, int pos) {
			return pos < s.Length ? s.IndexOfAny(Chars, pos) : -1;
		}
	}
}
