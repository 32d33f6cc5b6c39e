/*
 * Checks the scan modes, the indent and line-break inspection, the hash modes and the binary
 * search on files written into the per-test folder. Each test builds a condition from .tgcond
 * lines through NewCond, runs it with Run, and asserts on the files and matches that come back.
 * Names turns file rows into sorted relative paths, so the assertions do not depend on the order
 * of the walk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TresGrep.src.cond;
using TresGrep.src.result;
using Xunit;

namespace TresGrep.Tests {
	public class ScanInspectTests : GrepTestBase {
		/// <summary>
		/// The condition lines carry the file mask and the filter in base64, so tests encode them
		/// here from plain UTF-8 text.
		/// </summary>
		static string B64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }

		/// <summary>
		/// Sorting is ordinal, so "." and "/" sort before letters: ".hid.cs" comes before "a.cs",
		/// and "sub/" comes before "sub/c.cs".
		/// </summary>
		string[] Names(GrepResult r) { return r.Files.Select(Rel).OrderBy(s => s, StringComparer.Ordinal).ToArray(); }

		[Fact]
		public void Scan_modes_list_what_passes_mask_size_time_hidden_depth_and_filter() {
			// Each file other than a.cs and sub/c.cs fails one criterion: the *.cs mask (b.txt),
			// the size (2000 bytes), the modified time (set to the year 2000), hidden, depth
			// (sub/deep) or the filter (skip).
			Write("a.cs", "x");
			Write("b.txt", "x");
			Write("big.cs", new string('x', 2000));
			File.SetLastWriteTime(Write("old.cs", "x"), new DateTime(2000, 1, 1));
			Write(".hid.cs", "x");
			Write("sub/c.cs", "x");
			Write("sub/deep/d.cs", "x");
			Write("skip/e.cs", "x");
			Cond c = NewCond("ファイル探索", null, "option:名\r\nfile:=" + B64("*.cs") + "\r\ntime:最終更新：1年以内\r\nsize:～1KB\r\nsubdir:配下１階層\r\n"
				+ "filter:" + B64("name: noskip\r\ndef: include\r\nd: /skip$\r\n") + "\r\n");
			Assert.Equal(new[] { "a.cs", "sub/c.cs" }, Names(Run(c)));
			// Hidden files pass now, and the other criteria still hold.
			c.HiddenCond = Cond.HiddenCondEnum.隠しファイルも検索;
			Assert.Equal(new[] { ".hid.cs", "a.cs", "sub/c.cs" }, Names(Run(c)));

			c.HiddenCond = Cond.HiddenCondEnum.None;
			// With the mask off, b.txt passes; size, time, depth and the filter still drop big.cs,
			// old.cs, sub/deep and skip.
			c.FileMask = false;
			c.GrepMode = GrepMode.Values.First(m => m.Name == "フォルダも探索");
			GrepResult r = Run(c);
			Assert.Equal(new[] { "a.cs", "b.txt", "sub/", "sub/c.cs" }, Names(r));
			// The folder row carries the shared GrepFolder.CharCode instance, not a detected
			// encoding.
			Assert.Same(GrepFolder.CharCode, r.Files.Single(f => f.FileInfo is DirectoryInfo).CharCode);
			c.GrepMode = GrepMode.Values.First(m => m.Name == "フォルダのみ探索");
			GrepFile sub = Run(c).Files.Single();
			Assert.Equal("sub/", Rel(sub));
			// The list's folder rows end in the separator, as the フォルダ column does.
			Assert.Equal(new[] { "sub/", Path.Combine(Dir, "sub") + "/" },
				new[] { "ファイル名", "フルパス" }.Select(n => DisplayMode.Match.GrepFile.First(d => d.Name == n).Text(sub)));
		}

		[Fact]
		public void Indent_inspection_reports_style_mixed_indents_special_blanks_and_breaks() {
			Write("mixed.txt", "\tfoo\r\n\tbar\r\n \tbaz\nx\u00A0\u00A0y\r\n");
			Write("tab.txt", "\ta\n\tb\n");
			Write("space.txt", "    a\n    b\n");
			WriteBytes("bin.dat", new byte[] { 0, 1, 2, 3 });
			GrepResult r = Run(NewCond("改行インデント検査", null));
			Func<string, GrepFile> file = n => r.Files.Single(f => f.FileInfo.Name == n);

			Assert.Equal("SPACE/TAB混在インデント行あり", file("mixed.txt").Result);
			Assert.Equal(new[] { "3:行内インデント文字混在", "3:改行文字不一致【LF】", "4:特殊空白文字検出【00A0】", "4:改行文字不一致【CRLF】" },
				file("mixed.txt").GrepMatch.Select(m => m.Line + ":" + m.Location));
			// The run of two special blanks comes back as a single match, not one match per
			// character.
			Assert.Equal("\u00A0\u00A0", file("mixed.txt").GrepMatch[2].Text);
			Assert.Equal("TABインデント", file("tab.txt").Result);
			Assert.Empty(file("tab.txt").GrepMatch);
			Assert.Equal("SPACEインデント(4文字)", file("space.txt").Result);
			// The NUL bytes make the file non-text, so it gets no indent verdict.
			Assert.Equal("非テキストファイル", file("bin.dat").Result);
		}

		[Fact]
		public void Hash_modes_give_the_digest_of_every_file() {
			Write("h1.txt", "123456789");
			Write("h2.txt", "123456789");
			// Both files hold the same nine ASCII digits, and the digests are lower-case hex.
			var expected = new Dictionary<string, string> {
				{ "CRC32算出", "cbf43926" },
				{ "MD5ハッシュ算出", "25f9e794323b453885f5181f1b624d0b" },
				{ "SHA-1算出", "f7c3bc1d808e04732adf679965ccc34ca7ae3441" },
				{ "SHA-256算出", "15e2b0d3c33891ebb0f1ef609ec419420c20e320ce94c65fbc8c3312448eb225" },
				{ "SHA-384算出", "eb455d56d2c1a69de64e832011f3393d45f3fa31d6842f21af92d2fe469c499da5e3179847334a18479c8d1dedea1be3" },
				{ "SHA-512算出", "d9e6762dd1c8eaf6d61b3c6192fc408d4d6d5f1176d0c29169bc24e71c3f274ad27fcd5811b313d681f7e55ec02d73d499c95455b6b5bb503acf574fba8ffe85" },
			};
			foreach (var e in expected) {
				// The second file shows the algorithm starts afresh for each file.
				Assert.Equal(new[] { e.Value, e.Value }, Run(NewCond(e.Key, null)).Files.Select(f => f.Result));
			}
		}

		[Fact]
		public void Binary_search_finds_one_byte_and_utf16_text_in_a_file_with_nul_bytes() {
			var b = new List<byte> { 0, 0 };
			b.AddRange(Encoding.ASCII.GetBytes("key")); b.Add(0);		// 1-byte text at byte 2
			b.AddRange(Encoding.Unicode.GetBytes("key")); b.Add(0);		// UTF-16LE at byte 6 (even)
			b.AddRange(Encoding.Unicode.GetBytes("key")); b.Add(0);		// UTF-16LE at byte 13 (odd)
			WriteBytes("bin.dat", b.ToArray());
			var k = new KeywordCond { Keyword = "key" };

			// Without the option, the NUL bytes mark the file as binary and the keyword is not
			// found.
			GrepResult r = Run(NewCond("通常検索", k));
			Assert.Equal("バイナリ", r.Files[0].CharCode.Name);
			Assert.Empty(r.Matches);

			r = Run(NewCond("通常検索", k, "option:B２\r\n"));
			// The 1-byte hit has no location, and the UTF-16 hits give their byte offsets in hex:
			// 6 and 13.
			Assert.Equal(new[] { null, "0x00000006", "0x0000000D" }, r.Matches.Select(m => m.Location));
			// These values fit 20, the file's byte length, plus the UTF-16 byte offset halved and
			// rounded down: 6/2=3 and 13/2=6.
			Assert.Equal(new[] { 2, 20 + 3, 20 + 6 }, r.Matches.Select(m => m.CharPos));
			Assert.Equal(new[] { "key", "key", "key" }, Texts(r));
		}
	}
}
