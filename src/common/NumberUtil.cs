using System;
using System.Globalization;

namespace TresGrep.src.common {
	internal static class NumberUtil {
		/// <summary>
		/// Reads an integer at pos and moves pos past it. ',' is taken as a group separator when a
		/// digit follows it, so the "1,000" written by XFormat reads back as 1000. A leading '-' is
		/// read only when signed is true. With no number at pos, or one too large for int, null is
		/// returned and pos is left as it was.
		/// </summary>
		internal static int? TryParse(string text, ref int pos, bool signed) {
			if (text == null) {
				return null;
			}
			int p = pos;
			if (signed && p < text.Length && text[p] == '-') {
				p++;
			}
			int digits = p;
			while (IsDigit(text, p) || p > digits && IsDigit(text, p + 1) && text[p] == ',') {
				p++;
			}
			if (p == digits || !int.TryParse(text.Substring(pos, p - pos).Replace(",", ""), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out int value)) {
				return null;
			}
			pos = p;
			return value;
		}

		static bool IsDigit(string text, int p) {
			return p < text.Length && '0' <= text[p] && text[p] <= '9';
		}

		/// <summary>
		/// Reads the whole text as an integer; null, "" and text with anything after the number give
		/// null.
		/// </summary>
		internal static int? TryParse(string text, bool signed) {
			int pos = 0;
			int? value = TryParse(text, ref pos, signed);
			return text != null && pos == text.Length ? value : null;
		}

		/// <summary>
		/// Reads the whole string as an unsigned integer, as TryParse(s, false).
		/// </summary>
		internal static int? TryParse(this string s) {
			return TryParse(s, false);
		}
	}
}
