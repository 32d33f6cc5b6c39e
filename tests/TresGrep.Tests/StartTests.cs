using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.main;
using Xunit;

namespace TresGrep.Tests {
	/// <summary>
	/// Opens MainForm windows as Program.Main does; the settings they change are put back and the
	/// windows closed afterwards.
	/// </summary>
	public abstract class FormTestBase : GrepTestBase, IDisposable {
		readonly Dictionary<string, object> settings = Settings.Default.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => Settings.Default[p.Name]);
		readonly List<Form> forms = new List<Form>();

		protected FormTestBase() {
			// The regex insert menu looks for its list beside the entry assembly, which the test
			// runner's domain does not have, so it stays off here.
			Settings.Default.InputMode = (ushort)((InputModeEnum)Settings.Default.InputMode & ~InputModeEnum.入力欄右クリックで正規表現挿入);
		}

		// The window from the parsed command line; Show runs OnShown, which builds the menus and
		// the shortcut table. start is what /start sets.
		internal MainForm Open(bool start, params string[] args) {
			CondHistories cc = Args(args);
			var f = new MainForm(cc.Cond, cc, start);
			forms.Add(f);
			f.Show();
			Until(() => Field(f, "ListMenuItems") != null);
			return f;
		}

		internal static object Field(object o, string name) {
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		internal static void Until(Func<bool> done) {
			var sw = Stopwatch.StartNew();
			while (!done()) {
				Assert.True(sw.ElapsedMilliseconds < 30000, "timed out");
				Application.DoEvents();
				Thread.Sleep(5);
			}
		}

		internal static string Status(MainForm f) { return f.ToolStripStatusLabel.Text; }

		internal static int Rows(MainForm f) { return ((ListView)Field(f, "Matches")).VirtualListSize; }

		public new void Dispose() {
			foreach (Form f in forms.Where(f => !f.IsDisposed)) f.Close();
			foreach (var s in settings.Where(s => !Equals(Settings.Default[s.Key], s.Value))) Settings.Default[s.Key] = s.Value;
			base.Dispose();
		}
	}

	public class StartTests : FormTestBase {
		[Fact]
		public void Window_takes_the_switches_and_start_searches_at_once() {
			Write("a.txt", "foo bar\nFOO\n");
			Write("b.txt", "f.o\n");

			MainForm f = Open(true, "/d", Dir, "/c", "F.O", "/i", "/r", "/start");

			Until(() => f.Execute.Enabled && Status(f).StartsWith("検索終了"));
			Assert.StartsWith(Dir, f.UcCond.TargetPath.Text);
			Assert.Equal("F.O", f.UcCond.Keyword.Text);
			Assert.True(f.UcCond.IgnoreCase.Checked);
			Assert.True(f.UcCond.KeywordRegex.Checked);
			Assert.Equal(3, Rows(f));
			Assert.StartsWith("F.O - ", f.Text);
		}

		[Fact]
		public void Switches_take_their_value_as_written_and_bare_values_fill_in() {
			string sub = Path.Combine(Dir, "sub");
			Directory.CreateDirectory(sub);
			Cond c = Args("/path:" + sub, "/keyword:a.b", "/l").Cond;
			Assert.Equal(sub, c.TargetPathCond.TargetPath.TrimEnd('/'));
			Assert.Equal("a.b", c.KeywordCond.Keyword);
			Assert.False(c.KeywordCond.KeywordRegex);
			// A '/'-rooted path is a value; with no /d a bare existing path is a path and the rest
			// are keywords, joined one a line.
			c = Args(sub, "x", "y").Cond;
			Assert.Equal(sub, c.TargetPathCond.TargetPath.TrimEnd('/'));
			Assert.Equal("x\r\ny", c.KeywordCond.Keyword);
			// /cond takes only the ":" form; a lone .tgcond value is read as the condition file.
			string cond = Write("x.tgcond", "path:" + sub + "\r\nmode:通常検索\r\ntext:英=YmF6\r\n");
			foreach (string[] args in new[] { new[] { "/cond:" + cond }, new[] { "/cond", cond } }) {
				c = Args(args).Cond;
				Assert.Equal("baz", c.KeywordCond.Keyword);
				Assert.True(c.KeywordCond.IgnoreCase);
			}
			// A project gives the condition, its histories and options, and names the window.
			string prj = Write("p.tgprj", "path:" + Dir + "\r\nmode:通常検索\r\ntext:=cXV4\r\n履歴text:=Zm9v\r\nその他:検\r\n");
			CondHistories h = Args("/prj", prj);
			Assert.Equal("qux", h.Cond.KeywordCond.Keyword);
			Assert.Equal("foo", h.KeywordCond.Recents.Single().Keyword);
			Assert.True(h.QuickGrep);
			Assert.Equal(prj, h.FileInfo.FullName);
		}

		[Fact]
		public void Execute_abort_and_the_realtime_check_box_search_from_the_window() {
			Write("a.txt", "foo\nbar\n");
			MainForm f = Open(false, "/d", Dir, "/c", "foo");
			f.QuickGrep.Checked = false;

			f.Execute.PerformClick();
			Until(() => f.Execute.Enabled);
			Assert.StartsWith("検索終了", Status(f));
			Assert.Equal(1, Rows(f));

			// Abort stops the search it finds running (a file that takes seconds to read).
			string big = Write("big.txt", string.Concat(Enumerable.Repeat("bar line of text\n", 1500000)));
			f.Execute.PerformClick();
			Until(() => Status(f).StartsWith("検索中"));
			f.Abort.PerformClick();
			Until(() => f.Execute.Enabled);
			Assert.StartsWith("検索中断", Status(f));
			Assert.False(f.Abort.Enabled);
			File.Delete(big);

			// A changed condition searches again only while the realtime box is checked.
			f.UcCond.IgnoreCase.PerformClick();
			Assert.False(f.Abort.Enabled);
			f.QuickGrep.Checked = true;
			f.UcCond.IgnoreCase.PerformClick();
			Assert.True(f.Abort.Enabled);
			Until(() => Status(f).StartsWith("即時検索終了"));
			Assert.Equal(1, Rows(f));
		}

		[Fact]
		public void Closing_the_last_window_saves_the_settings() {
			Type program = typeof(Program);
			program.GetField("ApplicationContext", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new ApplicationContext());
			MainForm first = Open(false, "/d", Dir, "/c", "foo"), second = Open(false, "/d", Dir, "/c", "bar");
			// Program joins the window it opens; another one is joined when that one closes.
			program.GetMethod("MainForm", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { first });
			int saves = 0;
			// Counted, and cancelled so that the test writes no user.config.
			SettingsSavingEventHandler saving = (s, e) => { saves++; e.Cancel = true; };
			Settings.Default.SettingsSaving += saving;
			try {
				Settings.Default.Version = "";
				first.Close();
				Assert.Equal(0, saves);
				second.ClientSize = new System.Drawing.Size(900, 650);
				second.Close();
				Assert.Equal(1, saves);
				Assert.Equal(Application.ProductVersion, Settings.Default.Version);
				Assert.Equal(new System.Drawing.Size(900, 650), Settings.Default.MainForm);
			} finally {
				Settings.Default.SettingsSaving -= saving;
			}
		}

		// TresGrep.exe from the test's output folder as a process, with its own settings under Dir.
		int Exe(out string stdout, params string[] args) {
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TresGrep.exe");
			var psi = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\""))) {
				UseShellExecute = false, RedirectStandardOutput = true,
			};
			psi.EnvironmentVariables["HOME"] = Path.Combine(Dir, "home");
			using (Process p = Process.Start(psi)) {
				// Read as bytes, so that a byte order mark stays in the text.
				var output = new MemoryStream();
				var copy = p.StandardOutput.BaseStream.CopyToAsync(output);
				if (!p.WaitForExit(60000)) p.Kill();
				copy.Wait();
				stdout = Encoding.UTF8.GetString(output.ToArray());
				return p.ExitCode;
			}
		}

		[Fact]
		public void Console_run_writes_text_tsv_or_standard_output() {
			string a = Write("data/a.txt", "foo bar\nbaz foo\n");
			Write("data/b.txt", "none\n");
			string data = Path.GetDirectoryName(a), txt = Path.Combine(Dir, "out.txt"), tsv = Path.Combine(Dir, "out.tsv"), stdout;
			string text = a + "(1,1):foo bar\n" + a + "(2,5):baz foo\n";

			Assert.Equal(0, Exe(out stdout, "/console:" + txt, "/d", data, "/c", "foo"));
			Assert.Equal(text, File.ReadAllText(txt));
			Assert.Equal("", stdout);
			Assert.Equal(0, Exe(out stdout, "/console", "/d", data, "/c", "foo"));
			Assert.Equal(text, stdout);
			Assert.Equal(0, Exe(out stdout, "/console:" + tsv, "/d", data, "/c", "foo"));
			string[] rows = File.ReadAllLines(tsv);
			Assert.Equal(3, rows.Length);
			Assert.StartsWith("場所\tファイル名\t", rows[0]);
			Assert.EndsWith("\t2\t5\t\tfoo\tbaz foo\t", rows[2]);
			// /exportall: the file list, a blank line, then the matches.
			Assert.Equal(0, Exe(out stdout, "/exportall", "/console:" + tsv, "/d", data, "/c", "foo"));
			rows = File.ReadAllLines(tsv);
			Assert.Equal(new[] { 3, 3 }, string.Join("\n", rows).Split(new[] { "\n\n" }, StringSplitOptions.None).Select(p => p.Split('\n').Length));
			Assert.Contains(rows, r => r.StartsWith("\tb.txt\t.txt\t"));
		}

		[Fact]
		public void Console_run_of_a_bad_condition_exits_2_with_its_message() {
			string txt = Path.Combine(Dir, "out.txt"), stdout;
			Assert.Equal(2, Exe(out stdout, "/console:" + txt, "/d", Path.Combine(Dir, "nothing"), "/c", "foo"));
			Assert.Equal("対象パス:有効なフォルダ・ファイルが指定されていません。", stdout);
			Assert.False(File.Exists(txt));
		}

		[Fact]
		public void Reset_restores_the_default_settings_and_trace_logs_the_run() {
			string data = Path.GetDirectoryName(Write("data/a.txt", "foo\nfoo\n")), txt = Path.Combine(Dir, "out.txt"), stdout;
			Assert.Equal(0, Exe(out stdout, "/reset", "/trace", "/console:" + txt, "/d", data, "/c", "foo"));
			string home = Path.Combine(Dir, "home");
			Assert.Contains("Program.Arguments() : Trace ON", File.ReadAllText(Directory.GetFiles(home, "tracelog*.txt", SearchOption.AllDirectories).Single()));
			// A hit limit of 1 stored in the settings cuts the next run short, until /reset.
			string config = Directory.GetFiles(home, "user.config", SearchOption.AllDirectories).Single();
			File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "(<setting name=\"Grep_Limit\"[^>]*>\\s*<value>)[^<]*", "${1}1"));
			Assert.Equal(0, Exe(out stdout, "/console:" + txt, "/d", data, "/c", "foo"));
			Assert.Single(File.ReadAllLines(txt));
			Assert.Equal(0, Exe(out stdout, "/reset", "/console:" + txt, "/d", data, "/c", "foo"));
			Assert.Equal(2, File.ReadAllLines(txt).Length);
		}
	}
}
