/*
 * Writes the same Japanese text in five text encodings, plus two files that are not text, then
 * runs one plain search for part of that text. It checks the code name detected for each file, and
 * that only the five text files match, each match carrying the whole line.
 */
using System;
using System.Linq;
using System.Text;
using TresGrep.src.cond;
using TresGrep.src.result;
using Xunit;

namespace TresGrep.Tests {
	public class EncodingDetectionTests : GrepTestBase {
		[Fact]
		public void Files_in_each_encoding_are_detected_and_searched() {
			const string text = "日本語テスト";
			Write("u8n.txt", text);
			Write("u8.txt", text, new UTF8Encoding(true));
			Write("u16.txt", text, Encoding.Unicode);
			Write("sjis.txt", text, Encoding.GetEncoding(932));
			Write("euc.txt", text, Encoding.GetEncoding(51932));
			WriteBytes("bin.dat", new byte[] { 0x41, 0, 0, 0x42, 0xFF });
			WriteBytes("img.png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D });

			GrepResult r = Run(NewCond("通常検索", new KeywordCond { Keyword = "日本語" }));

			// Names are sorted ordinally, so the order does not depend on the order of the search.
			Assert.Equal(new[] { "bin.dat:バイナリ", "euc.txt:EUC-JP", "img.png:PNG", "sjis.txt:ShiftJIS", "u16.txt:UTF-16", "u8.txt:UTF-8", "u8n.txt:UTF-8N" },
				r.Files.Select(f => f.FileInfo.Name + ":" + f.CharCode.Name).OrderBy(s => s, StringComparer.Ordinal));
			Assert.Equal(5, r.Matches.Count);
			Assert.All(r.Matches, m => Assert.Equal(text, m.LineText));
		}
	}
}
