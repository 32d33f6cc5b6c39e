using System;
using System.Text;

namespace TresGrep.src.common {
	internal static class TextUtil {
		/// <summary>
		/// A one-line form for display: each run of white space and line breaks becomes one space,
		/// then the text is cut to at most max characters. No ellipsis is added; null gives "".
		/// </summary>
		internal static string Compress(string text, int max) {
			if (text == null) {
				return string.Empty;
			}
			StringBuilder sb = new StringBuilder(Math.Min(text.Length, max));
			bool space = false;
			for (int i = 0; i < text.Length && sb.Length < max; i++) {
				char c = text[i];
				if (char.IsWhiteSpace(c) || LinebreakUtil.IsMatch(c)) {
					if (!space) {
						sb.Append(' ');
					}
					space = true;
				} else {
					sb.Append(c);
					space = false;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// True for a character that takes two columns. ASCII, Latin-1 and the half-width forms
		/// (half-width kana included) take one.
		/// </summary>
		internal static bool IsFullWidth(char c) {
			return !(c < '\u0100' || ('\uFF61' <= c && c <= '\uFFDC') || ('\uFFE8' <= c && c <= '\uFFEE'));
		}

		/// <summary>
		/// Width in half-width columns: a full-width character counts 2, and a tab moves on to the
		/// next multiple of tabLength.
		/// </summary>
		internal static int HalfWidthLength(string text, int tabLength) {
			int length = 0;
			foreach (char c in text) {
				if (c == '\t') {
					length = (length / tabLength + 1) * tabLength;
				} else {
					length += IsFullWidth(c) ? 2 : 1;
				}
			}
			return length;
		}

		/// <summary>
		/// Keeps only the characters found in allowedChars, for example Correct("1a2", "0123456789")
		/// gives "12".
		/// </summary>
		internal static string Correct(string text, string allowedChars) {
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text) {
				if (allowedChars.IndexOf(c) >= 0) {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
