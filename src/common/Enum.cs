/*
 * Caches the public static fields of an enum type by reflection and parses strings into its
 * values. GetFields fills the Names and Values arrays on first use, and GetValues, GetNames and
 * the single-argument TryParse rely on those arrays. The other TryParse overloads hand the string
 * straight to the framework parser.
 */
using System;

namespace TresGrep.src.common {
	public static class Enum<TEnum> where TEnum : struct, IComparable, IFormattable, IConvertible{
		private static string[] Names;
		private static TEnum[] Values;

		/// <summary>
		/// Builds both arrays from the same field list, so Names[i] and Values[i] describe the same
		/// constant.
		/// </summary>
		private static void GetFields() {
			if (Names == null) {
				var fields = typeof(TEnum).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
				var names = new string[fields.Length];
				for (int i = 0; i < fields.Length; i++) {
					names[i] = fields[i].Name;
				}
				var values = new TEnum[fields.Length];
				for (int i = 0; i < fields.Length; i++) {
					values[i] = (TEnum)fields[i].GetValue(null);
				}
				Values = values;
				// Names is set last, so a thread that sees it set also sees Values.
				Names = names;
			}
		}
		/// <summary>
		/// 文字列を変換して返す。変換できない場合はデフォルト値を返す。
		/// </summary>
		public static bool TryParse(string value, out TEnum result) {
			return Enum.TryParse(value, out result);
		}
		/// <summary>
		/// 文字列を変換して返す。変換できない場合はデフォルト値を返す。
		/// </summary>
		public static TEnum TryParse(string value, TEnum defaultValue) {
			return !string.IsNullOrEmpty(value) && TryParse(value, out var v) ? v : defaultValue;
		}
		/// <summary>
		/// When parsing fails, returns the first entry of the cached Values array; it returns
		/// default only when the enum has no fields.
		/// </summary>
		public static TEnum TryParse(string value) {
			if (!TryParse(value, out var v)) {
				GetFields();
				if(Values.Length > 0) {
					return Values[0];   //初回の要素を返す
				}
			}
			return v;
		}
		public static TEnum[] GetValues() {
            GetFields();
            return Values;
        }
		public static string[] GetNames() {
            GetFields();
            return Names;
        }
    }
}
