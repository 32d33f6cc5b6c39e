/*
 * Checks that a search condition survives being written as history text and read back, and that
 * list-view column widths return to their own columns. The first test builds a condition, writes
 * its ToHistoryString to a .tgcond file, loads that file through the /cond command line, and
 * compares both the text and the search hits. The second test blanks the ColumnWidth setting,
 * stores widths from a ListView, and checks that new headers get them back; the setting is
 * restored in finally.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.result;
using Xunit;

namespace TresGrep.Tests {
	public class ConditionFormatTests : GrepTestBase {
		// Without the two '#' header lines (program name and the time of writing).
		static string Body(string history) { return string.Join("\n", history.Split('\n').Skip(2)); }

		[Fact]
		public void Tgcond_written_and_read_back_gives_the_same_search() {
			Write("a.txt", "Foo and BAR\nbar foo\nfoo\n");
			Write("b.log", "foo bar\n");
			Write("sub/c.txt", "bar foo\n");
			// The file-name part is stored as Base64 of its UTF-8 text, so it can hold any
			// characters within a single option line.
			Cond c = NewCond("行集約検索", new KeywordCond { Keyword = "foo&bar", IgnoreCase = true, WildcardAnd = true },
				"option:名H\r\nfile:部=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(".txt")) + "\r\nsize:～10KB\r\nsubdir:対象外\r\nbchar:ShiftJIS\r\nlang:ハングル\r\n");
			string path = Write("x.tgcond", c.ToHistoryString());

			Cond read = Args("/console", "/cond:" + path).Cond;

			// The header lines are skipped because they hold the time of writing, which differs
			// between the two calls.
			Assert.Equal(Body(c.ToHistoryString()), Body(read.ToHistoryString()));
			// The bchar line is checked on its own so that losing it would fail the test even if
			// both bodies lost it alike.
			Assert.Contains("bchar:ShiftJIS", read.ToHistoryString());
			string[] hits = Texts(Run(c));
			// b.log and sub/c.txt hold both words too, so only the file-name and subfolder options
			// leave them out; the bare "foo" line lacks bar.
			Assert.Equal(new[] { "Foo and BAR", "bar foo" }, hits);
			Assert.Equal(hits, Texts(Run(read)));
		}

		[Fact]
		public void Saved_column_widths_come_back_to_their_own_columns() {
			string saved = Settings.Default.ColumnWidth;
			try {
				// A blank setting keeps widths from an earlier run from deciding the result.
				Settings.Default.ColumnWidth = "";
				DisplayItem<GrepMatch> lineText = DisplayMode.Match.GrepMatch.First(d => d.Name == "行テキスト");
				DisplayItem<GrepMatch> line = DisplayMode.Match.GrepMatch.First(d => d.Name == "行");
				using (var lv = new ListView()) {
					ColumnHeader h = lineText.ColumnHeader("lv");
					h.Width = 321;
					lv.Columns.Add(h);
					h = line.ColumnHeader("lv");
					h.Width = 55;
					lv.Columns.Add(h);
					// The static overload stores the current width of each column of lv under the
					// name "lv".
					DisplayItem<GrepMatch>.ColumnHeader("lv", lv);
				}
				// The headers are made fresh, so 321 and 55 can only come from the stored widths,
				// and each from its own column.
				Assert.Equal(321, lineText.ColumnHeader("lv").Width);
				Assert.Equal(55, line.ColumnHeader("lv").Width);
			} finally {
				Settings.Default.ColumnWidth = saved;
			}
		}
	}
}
