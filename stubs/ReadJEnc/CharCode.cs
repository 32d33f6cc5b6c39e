// Stand-in for the outside library Hnx8.ReadJEnc (encoding detection), written from its callers
// in this program. CharCode names what a file holds: a text encoding (CharCode.Text) or a
// non-text kind (FileType).
using System.Text;

namespace Hnx8.ReadJEnc {
	public class CharCode {
		// Shown in the result list and written to .tgcond files ("bchar:"), where
		// Xdoc2txtUtil.ParseCharCode finds it again by Name. Every Unicode name holds "UTF":
		// EncodingConvertForm offers the replacement text only for the others.
		public static readonly CharCode.Text UTF8N = new CharCode.Text("UTF-8N", 65001, new UTF8Encoding(false, true));
		public static readonly CharCode.Text UTF8 = new CharCode.Text("UTF-8", 65001, new UTF8Encoding(true, true));
		public static readonly CharCode.Text UTF16 = new CharCode.Text("UTF-16", 1200, new UnicodeEncoding(false, true, true));
		public static readonly CharCode.Text UTF16B = new CharCode.Text("UTF-16B", 1201, new UnicodeEncoding(true, true, true));
		public static readonly CharCode.Text UTF16LE = new CharCode.Text("UTF-16LE", 1200, new UnicodeEncoding(false, false, true));
		public static readonly CharCode.Text UTF16BE = new CharCode.Text("UTF-16BE", 1201, new UnicodeEncoding(true, false, true));
		public static readonly CharCode.Text UTF32 = new CharCode.Text("UTF-32", 12000, new UTF32Encoding(false, true, true));
		public static readonly CharCode.Text UTF32B = new CharCode.Text("UTF-32B", 12001, new UTF32Encoding(true, true, true));
		public static readonly CharCode.Text ANSI = new CharCode.Text("ANSI1252", 1252, null);
		public static readonly CharCode.Text SJIS = new CharCode.Text("ShiftJIS", 932, null);
		public static readonly CharCode.Text EUC = new CharCode.Text("EUC-JP", 51932, null);
		// EUC-JP with the supplementary kanji (3-byte 0x8F sequences).
		public static readonly CharCode.Text EUCH = new CharCode.Text("EUC-JP20932", 20932, null);
		public static readonly CharCode.Text JIS = new CharCode.Text("JIS", 50220, null);
		public static readonly CharCode.Text JIS50222 = new CharCode.Text("JIS50222", 50222, null);
		// ISO-2022-JP whose half-width katakana come after ESC ( I.
		public static readonly CharCode.Text JISH = new CharCode.Text("JIS50221", 50221, null);
		public static readonly CharCode.Text ISOKR = new CharCode.Text("ISO-2022-KR", 50225, null);
		public static readonly CharCode.Text BIG5TW = new CharCode.Text("Big5", 950, null);
		public static readonly CharCode.Text EUCTW = new CharCode.Text("EUC-TW", 20000, null);
		public static readonly CharCode.Text GB18030 = new CharCode.Text("GB18030", 54936, null);
		public static readonly CharCode.Text UHCKR = new CharCode.Text("UHC", 949, null);
		public static readonly CharCode.Text CP1250 = new CharCode.Text("CP1250", 1250, null);
		public static readonly CharCode.Text CP1251 = new CharCode.Text("CP1251", 1251, null);
		public static readonly CharCode.Text CP1253 = new CharCode.Text("CP1253", 1253, null);
		public static readonly CharCode.Text CP1254 = new CharCode.Text("CP1254", 1254, null);
		public static readonly CharCode.Text CP1255 = new CharCode.Text("CP1255", 1255, null);
		public static readonly CharCode.Text CP1256 = new CharCode.Text("CP1256", 1256, null);
		public static readonly CharCode.Text CP1257 = new CharCode.Text("CP1257", 1257, null);
		public static readonly CharCode.Text CP1258 = new CharCode.Text("CP1258", 1258, null);
		public static readonly CharCode.Text TIS620 = new CharCode.Text("TIS620", 874, null);

		public string Name { get; }

		// A .NET code page, or 0 for the non-text kinds.
		public int CodePage { get; }

		private Encoding encoding;

		protected CharCode(string name, int codePage, Encoding encoding) {
			this.Name = name;
			this.CodePage = codePage;
			this.encoding = encoding;
		}

		// One shared instance per CharCode, built on first use from CodePage. Text encodings are
		// strict both ways: undecodable bytes throw DecoderFallbackException and unencodable
		// characters EncoderFallbackException (Mono's I18N decoders ignore the decoder fallback;
		// FileReader checks by round trip. Some of its encoders ignore the encoder fallback or
		// name the wrong character; GrepFile checks each character before it writes). Null for a
		// kind with no encoding. A code page the
		// platform lacks throws NotSupportedException (or ArgumentException).
		public virtual Encoding GetEncoding() {
			if (encoding == null && CodePage != 0) {
				encoding = Encoding.GetEncoding(CodePage, EncoderFallback.ExceptionFallback, DecoderFallback.ExceptionFallback);
			}
			return encoding;
		}

		public override string ToString() {
			return Name;
		}

		public class Text : CharCode {
			internal Text(string name, int codePage, Encoding encoding) : base(name, codePage, encoding) {}
		}
	}

	public class FileType : CharCode {
		public static readonly FileType READERROR = new FileType("読込エラー", null);

		// A Java class file. Its encoding (modified UTF-8 for the constant pool strings) is one
		// shared, writable instance, hence the Clone (a new Encoding is read-only):
		// Xdoc2txtUtil.Binary sets its DecoderFallback.
		public static readonly FileType.Bin JAVABIN = new FileType.Bin("JavaClass", (Encoding)new UTF8Encoding(false).Clone());

		protected internal FileType(string name, Encoding encoding) : base(name, 0, encoding) {}

		public class Bin : FileType {
			protected internal Bin(string name, Encoding encoding) : base(name, encoding) {}
		}

		public class ZipBinary : Bin {
			protected internal ZipBinary(string name) : base(name, null) {}
		}

		public class Image : FileType {
			protected internal Image(string name) : base(name, null) {}
		}
	}
}
