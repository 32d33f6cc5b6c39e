// Stand-in for the outside library Hnx8.ReadJEnc (encoding detection), written from its callers
// in this program. A ReadJEnc is a detection profile: the non-Unicode encodings a file without
// a BOM is tried in, as listed in the 判別対象言語 tooltip (ToolHintsAndShortcutKeys.cs).
namespace Hnx8.ReadJEnc {
	public class ReadJEnc {
		public static readonly ReadJEnc JP = new ReadJEnc(CharCode.SJIS, CharCode.EUC, CharCode.EUCH, CharCode.ANSI);
		public static readonly ReadJEnc ANSI = new ReadJEnc(CharCode.ANSI);
		public static readonly ReadJEnc TW = new ReadJEnc(CharCode.BIG5TW, CharCode.EUCTW, CharCode.ANSI);
		public static readonly ReadJEnc CN = new ReadJEnc(CharCode.GB18030, CharCode.ANSI);
		public static readonly ReadJEnc KR = new ReadJEnc(CharCode.UHCKR, CharCode.ANSI);
		public static readonly ReadJEnc CP1250 = new ReadJEnc(CharCode.CP1250);
		public static readonly ReadJEnc CP1251 = new ReadJEnc(CharCode.CP1251, CharCode.ANSI);
		public static readonly ReadJEnc CP1253 = new ReadJEnc(CharCode.CP1253, CharCode.ANSI);
		public static readonly ReadJEnc CP1254 = new ReadJEnc(CharCode.CP1254);
		public static readonly ReadJEnc CP1255 = new ReadJEnc(CharCode.CP1255, CharCode.ANSI);
		public static readonly ReadJEnc CP1256 = new ReadJEnc(CharCode.CP1256, CharCode.ANSI);
		public static readonly ReadJEnc CP1257 = new ReadJEnc(CharCode.CP1257);
		public static readonly ReadJEnc CP1258 = new ReadJEnc(CharCode.CP1258);
		public static readonly ReadJEnc TIS620 = new ReadJEnc(CharCode.TIS620, CharCode.ANSI);

		// In order of preference: on an equal score the earlier one wins.
		internal readonly CharCode.Text[] Codes;

		private ReadJEnc(params CharCode.Text[] codes) {
			this.Codes = codes;
		}
	}
}
