/*
 * Gives each test an empty temp folder and ways to build a condition, either from .tgcond lines or
 * from a command line through Program's private Arguments parser. Grep.Execute runs the condition
 * and returns the result that the tests inspect. Disposal first restores the default project's
 * condition, which Args changes, and then deletes the folder. SearchTests uses these helpers to
 * check text and TSV export, line-aggregate and multiline modes, the 鬼雲 modes and their regex
 * replace, each keyword option, and the hit limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.grep;
using TresGrep.src.repl;
using TresGrep.src.result;
using Xunit;

// Tests change Settings.Default (shared by the whole process), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TresGrep.Tests {
	/// <summary>
	/// Each test gets its own temp folder, removed afterwards, and the ways the program builds and
	/// runs a search.
	/// </summary>
	public abstract class GrepTestBase : IDisposable {
		/// <summary>
		/// The "N" format gives 32 hex digits with no hyphens, so each instance gets a folder name
		/// of its own.
		/// </summary>
		protected readonly string Dir = Path.Combine(Path.GetTempPath(), "tgtest_" + Guid.NewGuid().ToString("N"));
		// Args and a window's search change the condition of the default project, which the next
		// Args and window start from; it is put back afterwards.
		readonly string cond = CondHistories.Default.Cond.ToHistoryString();

		/// <summary>
		/// xUnit creates a new instance for each test, so each test starts with an empty folder.
		/// </summary>
		protected GrepTestBase() { Directory.CreateDirectory(Dir); }

		public void Dispose() {
			// The condition captured when the test started is parsed back, so a test that went
			// through Args leaves no condition behind for the next one.
			CondHistories.Default.Cond = Cond.Parse(cond);
			Directory.Delete(Dir, true);
		}

		protected string Write(string name, string text, Encoding encoding = null) {
			string path = Path.Combine(Dir, name);
			// Parent folders are created, so names such as "sub/deep/d.cs" work; with no encoding,
			// File.WriteAllText writes UTF-8 without a byte order mark.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			if (encoding == null) File.WriteAllText(path, text); else File.WriteAllText(path, text, encoding);
			return path;
		}

		/// <summary>
		/// Unlike Write, this creates no folders, so the name must sit in a folder that already
		/// exists.
		/// </summary>
		protected string WriteBytes(string name, byte[] bytes) {
			string path = Path.Combine(Dir, name);
			File.WriteAllBytes(path, bytes);
			return path;
		}

		// The console path: Program.Arguments (private to Program) parses the command line.
		internal static CondHistories Args(params string[] args) {
			Type t = typeof(Program).GetNestedType("Arguments", BindingFlags.NonPublic);
			// The args array is wrapped in an object[] so that it reaches the constructor as its
			// single string[] argument and is not spread into separate arguments.
			object a = Activator.CreateInstance(t, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { args }, null);
			return (CondHistories)t.GetMethod("Parse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a, null);
		}

		// A Cond read from .tgcond lines, with the keyword set as the condition panel sets it.
		internal Cond NewCond(string mode, KeywordCond k, string lines = "") {
			// The extra lines are appended after the path and mode lines, so each of them must end
			// in CRLF as these do.
			Cond c = Cond.Parse("path:" + Dir + "\r\nmode:" + mode + "\r\n" + lines);
			// Setting the keyword after parsing replaces whatever keyword the lines gave.
			if (k != null) c.KeywordCond = k;
			return c;
		}

		internal static GrepResult Run(Cond c) { return Grep.Execute(c, GrepStatus.GREPPING); }

		internal static string[] Texts(GrepResult r) { return r.Matches.Select(m => m.Text).ToArray(); }

		internal string Rel(GrepFile f) {
			// Dir.Length + 1 also drops the separator, so "<Dir>/sub/c.cs" becomes "sub/c.cs";
			// folders get a trailing "/".
			return f.FileInfo.FullName.Substring(Dir.Length + 1) + (f.FileInfo is DirectoryInfo ? "/" : "");
		}
	}

	public class SearchTests : GrepTestBase {
		string[] Find(string text, KeywordCond k, string mode = "通常検索") {
			// Each call rewrites k.txt, so only the latest text is searched.
			Write("k.txt", text);
			return Texts(Run(NewCond(mode, k)));
		}

		[Fact]
		public void Console_search_of_a_folder_tree_exports_text_and_tsv() {
			string a = Write("a.txt", "foo bar foo\nbaz\n");
			string b = Write("sub/b.txt", "x\tfoo\n");
			Write("c.txt", "none\n");

			GrepResult r = Run(Args("/console", "/d:" + Dir, "/c:foo").Cond);

			Assert.Same(GrepStatus.GREP_COMPLETE, r.GrepStatus);
			Assert.Equal(Dir + "/", r.PathRoot);
			string nl = Environment.NewLine;
			// Columns are 1-based, and a tab counts as one character: the second foo in "foo bar
			// foo" is at column 9, and the foo in "x\tfoo" is at column 3; c.txt has no hits, so
			// it has no line.
			Assert.Equal(a + "(1,1):foo bar foo" + nl + a + "(1,9):foo bar foo" + nl + b + "(1,3):x\tfoo" + nl,
				new ExportMode.Text().Execute(r.Matches));
			// /exportall: a header and a row per file, a blank line, then a header and a row per match.
			string[] parts = new ExportMode.TSV(r, true).Execute(r).Split(new[] { nl + nl }, StringSplitOptions.None);
			Assert.Equal(2, parts.Length);
			// That is a header plus three file rows, so c.txt is listed even though it has no
			// match.
			Assert.Equal(4, parts[0].Split(new[] { nl }, StringSplitOptions.RemoveEmptyEntries).Length);
			// That is a header plus one row for each of the three matches.
			Assert.Equal(4, parts[1].Split(new[] { nl }, StringSplitOptions.RemoveEmptyEntries).Length);
			// A field that holds a tab is written inside quotes.
			Assert.Contains("\"x\tfoo\"", parts[1]);
		}

		[Fact]
		public void Line_aggregate_search_gives_one_widened_match_per_line() {
			Write("m.txt", "foo bar foo\nfoo\n");
			GrepResult r = Run(NewCond("行集約検索", new KeywordCond { Keyword = "foo" }));
			Assert.Equal(new[] { "foo bar foo", "foo" }, Texts(r));
			Assert.Equal(new[] { 1, 2 }, r.Matches.Select(m => m.Line));
		}

		[Fact]
		public void Multiline_searches_cross_lines_and_strict_dot_stays_on_the_line() {
			Write("k.txt", "ab\ncd\ncd b\nc\n");
			GrepResult r = Run(NewCond("行またぎ検索", new KeywordCond { Keyword = "b.c", KeywordRegex = true }));
			Assert.Equal(new[] { "b\nc", "b\nc" }, Texts(r));
			Assert.Equal(new[] { 1, 3 }, r.Matches.Select(m => m.Line));
			Assert.Empty(Find("ab\ncd\n", new KeywordCond { Keyword = "b.c", KeywordRegex = true }, "行またぎ厳密検索"));
			// A keyword of two lines (as the panel gives it, CRLF) matches any line break.
			Assert.Equal(new[] { "b\nc" }, Find("ab\ncd\n", new KeywordCond { Keyword = "b\r\nc" }, "行またぎ厳密検索"));
		}

		[Fact]
		public void Onig_modes_search_through_the_regex_stand_in() {
			Write("o.txt", "値 abc１２３ x12\r\nfoo\r\nbar\r\n");
			// By default \d also matches full-width digits; with the OnigmoAscii option only "12"
			// is found.
			Assert.Equal(new[] { "１２３", "12" }, Texts(Run(NewCond("鬼雲検索", new KeywordCond { Keyword = @"\d+", KeywordRegex = true }))));
			Assert.Equal(new[] { "12" }, Texts(Run(NewCond("鬼雲検索", new KeywordCond { Keyword = @"\d+", KeywordRegex = true, OnigmoAscii = true }))));
			Assert.Equal(new[] { "abc１２３ x", "a" }, Texts(Run(NewCond("鬼雲行集約検索", new KeywordCond { Keyword = "a|x", KeywordRegex = true }))));
			GrepResult r = Run(NewCond("鬼雲行またぎ検索", new KeywordCond { Keyword = "foo\r\nbar" }));
			Assert.Equal(new[] { "foo\r\nbar" }, Texts(r));
			// The match starts on "foo", the file's second line, and its text keeps the file's
			// CRLF.
			Assert.Equal(2, r.Matches[0].Line);
		}

		[Fact]
		public async Task Onig_regex_replace_rewrites_the_file_through_the_core_replace() {
			string p = Write("r.txt", "mail: bob@example\r\nnone\r\n");
			Cond c = NewCond("鬼雲検索", new KeywordCond { Keyword = @"(\w+)@(\w+)", KeywordRegex = true });
			GrepResult r = Run(c);
			// As the replace window builds it; with no window, no dialog is needed on this path.
			var cond = new ReplCond {
				GrepMatch = new HashSet<GrepMatch>(r.Matches),
				ReplKeywordCond = new ReplKeywordCond { KeywordRegex = true, ReplText = @"\2 at $1" },
				RegexGrep = c.GrepMode.Create(c.KeywordCond),
			};
			using (var replace = new Replace(cond, null)) {
				// Both group forms in the replacement, \2 and $1, are expanded, so "bob@example"
				// becomes "example at bob".
				Assert.True(await replace.ExecuteAsync(null));
			}
			Assert.Equal("mail: example at bob\r\nnone\r\n", File.ReadAllText(p));
			Assert.True(r.Files[0].Replaced);
		}

		[Fact]
		public void Keyword_options_change_what_matches() {
			Assert.Equal(new[] { "hello" }, Find("Hello hello", new KeywordCond { Keyword = "hello" }));
			Assert.Equal(new[] { "Hello", "hello" }, Find("Hello hello", new KeywordCond { Keyword = "hello", IgnoreCase = true }));
			Assert.Equal(new[] { "ＨＥＬＬＯ", "hello" }, Find("ＨＥＬＬＯ hello", new KeywordCond { Keyword = "hello", IgnoreCase = true, IgnoreZenhan = true }));
			Assert.Equal(new[] { "he llo" }, Find("he llo", new KeywordCond { Keyword = "hello", IgnoreWhitespace = true }));
			Assert.Equal(new[] { "help", "hulp", "h.lp" }, Find("help hulp h.lp", new KeywordCond { Keyword = "h.lp", KeywordRegex = true }));
			Assert.Equal(new[] { "h.lp" }, Find("help hulp h.lp", new KeywordCond { Keyword = "h.lp" }));
			Assert.Equal(new[] { "help", "h?lp" }, Find("help h?lp", new KeywordCond { Keyword = "h?lp", WildcardQuestion = true }));
			Assert.Equal(new[] { "ab", "a*b", "axxb" }, Find("ab a*b axxb", new KeywordCond { Keyword = "a*b", WildcardAsterlisk = true }));
			// The doubled asterisk matches only a literal "*", so "ab" and "axxb" are not found.
			Assert.Equal(new[] { "a*b" }, Find("ab a*b axxb", new KeywordCond { Keyword = "a**b", WildcardAsterlisk = true }));
			// The two words may come in either order, the whole line is reported, and a line with
			// only "cat" is skipped.
			Assert.Equal(new[] { "cat dog", "dog cat" }, Find("cat dog\ndog cat\ncat\n", new KeywordCond { Keyword = "cat&dog", WildcardAnd = true }));
			Assert.Equal(new[] { "cat", "bird" }, Find("cat dog bird", new KeywordCond { Keyword = "cat|bird", WildcardOr = true }));
			// Without the OR wildcard, "|" is a literal character, and "cat|bird" does not occur
			// in the text.
			Assert.Empty(Find("cat dog bird", new KeywordCond { Keyword = "cat|bird" }));
			Assert.Equal(new[] { "cat" }, Find("cat concat cats", new KeywordCond { Keyword = "cat", WordSearch = true }));
		}

		[Fact]
		public void Regex_with_and_wildcard_and_no_or_wildcard_keeps_bar_as_alternation() {
			// "a&b|c" means (a..b or b..a) or c; a lone "b" does not match.
			Assert.Equal(new[] { "a x b", "b x a", "c" },
				Find("a x b\nb x a\nc\nb\n", new KeywordCond { Keyword = "a&b|c", KeywordRegex = true, RegexPlus = true, WildcardAnd = true }));
		}

		[Fact]
		public void Search_stops_at_the_hit_limit_and_rejects_an_unknown_path() {
			Write("x.txt", "x x x x x\n");
			// Settings.Default is shared by the whole process, so the limit is restored in the
			// finally block even if an assertion fails.
			uint limit = Settings.Default.Grep_Limit;
			try {
				Settings.Default.Grep_Limit = 3;
				GrepResult r = Run(NewCond("通常検索", new KeywordCond { Keyword = "x" }));
				Assert.Equal("上限件数超過", r.Message);
				Assert.Same(GrepStatus.GREP_ABORTED, r.GrepStatus);
				// The line holds five "x" but the search stops at three, marks itself aborted and
				// is not completed.
				Assert.Equal(3, r.Matches.Count);
				Assert.False(r.Completed);
			} finally {
				Settings.Default.Grep_Limit = limit;
			}
			// The lambda covers both Args and Run, so the exception may come from parsing the
			// arguments or from running the search.
			CondException e = Assert.Throws<CondException>(() => Run(Args("/console", "/d:" + Dir + "/nothing", "/c:x").Cond));
			Assert.Equal("有効なフォルダ・ファイルが指定されていません。", e.Message);
		}
	}
}
