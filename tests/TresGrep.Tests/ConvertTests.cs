using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Hnx8.ReadJEnc;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.main;
using TresGrep.src.repl;
using TresGrep.src.result;
using Xunit;

namespace TresGrep.Tests {
	/// <summary>
	/// Conversions as the user reaches them: a search in a MainForm made as Program makes it, files
	/// selected in its file list, 一覧 → 文字・改行コード等変換 → an item, then the dialog's own
	/// controls; and the converter classes as those dialogs call them. Message boxes are answered
	/// by Answer and their texts kept in Dialogs.
	/// </summary>
	public class ConvertTests : GrepTestBase, IDisposable {
		static readonly Encoding SJIS = CharCode.SJIS.GetEncoding();
		readonly List<string> Dialogs = new List<string>();
		Func<string, DialogResult> Answer = text => DialogResult.Yes;
		// Sets up a conversion dialog once it is shown; then 変換実行 is clicked.
		Action<Form> Setup;
		readonly SynchronizationContext context = SynchronizationContext.Current;
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		readonly HashSet<Form> handled = new HashSet<Form>(), boxes = new HashSet<Form>();
		readonly Form owner = new Form();
		readonly Dictionary<string, object> settings = new Dictionary<string, object>();
		MainForm main;

		public ConvertTests() {
			foreach (SettingsProperty p in Settings.Default.Properties) settings[p.Name] = Settings.Default[p.Name];
			// The program's UI thread runs under this context, so awaits in the dialogs come back to it.
			SynchronizationContext.SetSynchronizationContext(new OwnerContext(owner));
			WindowsFormsSynchronizationContext.AutoInstall = false;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !handled.Contains(f)).ToList()) {
					if (f.GetType().Name == "MessageBoxForm") {
						// Answered again on each tick until it closes: an answer given before its modal loop runs is lost.
						string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
						if (boxes.Add(f)) Dialogs.Add(text);
						f.DialogResult = DialogResult.None;
						f.DialogResult = Answer(text);
					} else if (f is EncodingConvertForm || f is LinebreakConvertForm || f is IndentConvertForm) {
						handled.Add(f);
						// Outside the tick, so the tick answers the message boxes the run shows.
						f.BeginInvoke(new Action(() => { Setup(f); Get<Button>(f, "Execute").PerformClick(); }));
					}
				}
				// A dialog left open after its run (nothing converted, or aborted) is closed.
				if (Dialogs.Contains("処理を中止しました。") || Dialogs.Contains("処理対象のファイルがありませんでした。"))
					foreach (Form f in handled.Where(f => f.Visible && Get<Button>(f, "Execute")?.Enabled == true).ToList()) f.Close();
			};
			timer.Start();
			owner.Show();
		}

		public new void Dispose() {
			if (main != null) main.Close();
			owner.Close();
			timer.Dispose();
			foreach (var s in settings) if (!Equals(Settings.Default[s.Key], s.Value)) Settings.Default[s.Key] = s.Value;
			SynchronizationContext.SetSynchronizationContext(context);
			WindowsFormsSynchronizationContext.AutoInstall = true;
			foreach (string f in Directory.GetFiles(Dir)) File.SetAttributes(f, FileAttributes.Normal);
			base.Dispose();
		}

		// Posts through the owner form to this test's thread, where the dialogs' modal loops run it.
		// (Mono's WindowsFormsSynchronizationContext posts to the first thread that made one, and
		// xunit runs the tests on more than one thread.)
		class OwnerContext : SynchronizationContext {
			readonly Control owner;
			internal OwnerContext(Control owner) { this.owner = owner; }
			public override void Post(SendOrPostCallback d, object state) { owner.BeginInvoke(d, state); }
		}

		static T Get<T>(object o, string name) where T : class {
			Type t = o.GetType();
			while (t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) == null && t.BaseType != null) t = t.BaseType;
			return t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(o) as T;
		}

		static void Until(Func<bool> done) {
			Stopwatch w = Stopwatch.StartNew();
			while (!done()) {
				Assert.True(w.ElapsedMilliseconds < 60000, "timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		// Searches Dir for "key", selects the named files in the file list and clicks the named
		// item of 一覧 → 文字・改行コード等変換; returns the selected rows when its dialog has closed.
		List<GrepFile> Convert(string item, params string[] names) {
			main = new MainForm(NewCond("通常検索", new KeywordCond { Keyword = "key" }), Args("/d:" + Dir), true);
			main.Show();
			var manager = Get<ListViewManager<GrepFile>>(main, "GrepFile");
			ListView list = Get<ListView>(main, "Files");
			Until(() => Get<GrepResult>(main, "GrepResult")?.Completed == true && manager.Items.Count == Directory.GetFiles(Dir).Length && list.VirtualListSize == manager.Items.Count);
			main.Select(main.TabFile);
			var files = manager.Items;
			for (int i = 0; i < files.Count; i++) if (names.Contains(files[i].FileInfo.Name)) list.SelectedIndices.Add(i);
			var menu = Get<ToolStripMenuItem>(Get<object>(main, "ListMenuItems"), "コード変換");
			menu.ShowDropDown();
			main.DropDown.Items.Cast<ToolStripItem>().Single(i => i.Text.StartsWith(item)).PerformClick();
			return files.Where(f => names.Contains(f.FileInfo.Name)).OrderBy(f => f.FileInfo.Name).ToList();
		}

		List<GrepFile> Search() {
			return Run(NewCond("通常検索", new KeywordCond { Keyword = "key" })).Files.OrderBy(f => f.FileInfo.Name).ToList();
		}

		// Runs a converter made as its dialog makes it, with this test's owner form for its message boxes.
		bool Execute<T>(ConverterBase<T> converter) where T : ConvertResult, new() {
			using (converter) {
				Task<bool> task = converter.ExecuteAsync(null);
				Until(() => task.IsCompleted);
				return task.Result;
			}
		}

		byte[] Bytes(string name) { return File.ReadAllBytes(Path.Combine(Dir, name)); }

		[Fact]
		public void Encoding_conversion_from_the_list_menu_rewrites_UTF8_and_ShiftJIS_files_in_EUC_JP() {
			Write("u.txt", "key 日本語\r\n", new UTF8Encoding(false));
			WriteBytes("s.txt", SJIS.GetBytes("key シフト\r\n"));
			Write("x.txt", "key other\n");
			Setup = f => Get<ComboBox>(f, "Encoding").SelectedItem = CharCode.EUC;
			List<GrepFile> rows = Convert("文字エンコーディング変換", "u.txt", "s.txt");
			Assert.Equal(new[] { "2ファイルの文字エンコーディングをEUC-JPに変換します。" + Environment.NewLine + "よろしいですか？", "変換しました。" }, Dialogs);
			Encoding euc = CharCode.EUC.GetEncoding();
			Assert.Equal(euc.GetBytes("key 日本語\r\n"), Bytes("u.txt"));
			Assert.Equal(euc.GetBytes("key シフト\r\n"), Bytes("s.txt"));
			Assert.Equal("key other\n", File.ReadAllText(Path.Combine(Dir, "x.txt")));
			Assert.All(rows, f => { Assert.Same(CharCode.EUC, f.CharCode); Assert.Equal("EUC-JPへ変換済", f.Remarks); });
		}

		[Fact]
		public void Linebreak_conversion_from_the_list_menu_unifies_mixed_breaks() {
			Write("m.txt", "key a\r\nkey b\nkey c\r\n");
			Setup = f => {
				var nl = Get<ComboBox>(f, "NewLine");
				nl.SelectedIndex = nl.FindStringExact("LF（Unix）");
			};
			Convert("改行コード変換", "m.txt");
			Assert.Equal("変換しました。", Dialogs.Last());
			Assert.Equal(Encoding.ASCII.GetBytes("key a\nkey b\nkey c\n"), Bytes("m.txt"));
		}

		[Fact]
		public void Indent_conversion_from_the_list_menu_turns_tabs_to_spaces_and_skips_unchanged_files() {
			Write("t.txt", "key\n\tone\n\t\ttwo\n  \tmix\n");
			Write("s.txt", "key\n    one\n");
			Setup = f => Get<NumericUpDown>(f, "IndentSize").Value = 4;
			List<GrepFile> rows = Convert("インデント変換", "t.txt", "s.txt");
			Assert.Equal("2ファイルのインデントをSpaceへと変換します。" + Environment.NewLine + "よろしいですか？", Dialogs.First());
			Assert.Equal("key\n    one\n        two\n    mix\n", File.ReadAllText(Path.Combine(Dir, "t.txt")));
			Assert.Equal(new[] { "インデント変換対象外（内容変更なし）", "インデント変換済" }, rows.Select(f => f.Remarks));
		}

		[Fact]
		public void Abort_stops_a_long_run() {
			for (int i = 0; i < 300; i++) Write("f" + i.ToString("000") + ".txt", "key\n" + new string('x', 30000) + "\n");
			Setup = f => {
				var nl = Get<ComboBox>(f, "NewLine");
				nl.SelectedIndex = nl.FindStringExact("CRLF（Windows）");
				// 中断 once the status line shows files done in the main pass.
				var status = Get<ToolStripItem>(f, "ToolStripStatusLabel");
				status.TextChanged += delegate { if (status.Text.StartsWith("改行コード変換実行中 ")) Get<Button>(f, "Abort").PerformClick(); };
			};
			Convert("改行コード変換", Enumerable.Range(0, 300).Select(i => "f" + i.ToString("000") + ".txt").ToArray());
			Assert.Equal("処理を中止しました。", Dialogs.Last());
			int done = Directory.GetFiles(Dir).Count(f => File.ReadAllText(f).Contains("\r\n"));
			Assert.InRange(done, 1, 299);
		}

		[Fact]
		public void A_character_ShiftJIS_cannot_hold_is_replaced_skipped_or_saved_as_UTF8_as_answered() {
			foreach (string name in new[] { "r.txt", "i.txt", "u.txt" }) Write(name, "key 한국어 and 日本\n");
			Write("e.txt", "key \U0001F600\n");
			List<GrepFile> files = Search();
			GrepFile e = files[0], i = files[1], r = files[2], u = files[3];
			string path = r.FileInfo.FullName, nl = Environment.NewLine;

			Answer = t => DialogResult.Retry;
			Assert.True(Execute(new EncodingConverter(owner, new[] { r }, CharCode.SJIS, "?")));
			Assert.StartsWith("5文字目「한」などの文字は、" + nl + "文字エンコードShiftJISではテキスト保存できません。" + nl + path + nl, Dialogs.Single());
			Assert.Contains("　再試行：そのような文字は「?」に置き換えて保存を試みます。", Dialogs.Single());
			Assert.Equal(SJIS.GetBytes("key ??? and 日本\n"), Bytes("r.txt"));
			Assert.Equal("ShiftJISへ変換済（不可文字は「?」で代替）", r.Remarks);

			// A replacement Shift_JIS cannot hold either: Retry saves in UTF-8 (with its BOM).
			Dialogs.Clear();
			Assert.True(Execute(new EncodingConverter(owner, new[] { u }, CharCode.SJIS, "한")));
			Assert.Contains("　再試行：UTF-8でこのファイルの保存を試みます。", Dialogs.Single());
			Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes("key 한국어 and 日本\n")), Bytes("u.txt"));
			Assert.Equal("UTF-8へ変換（ShiftJIS不可）", u.Remarks);
			Assert.Same(CharCode.UTF8, u.CharCode);

			Answer = t => DialogResult.Ignore;
			var ignore = new EncodingConverter(owner, new[] { i }, CharCode.SJIS, "?");
			Assert.True(Execute(ignore));
			Assert.Equal(1, ignore.Result.FailedFileCount);
			Assert.Equal("文字エンコーディング変換失敗（ShiftJIS不可文字）", i.Remarks);
			Assert.Equal("key 한국어 and 日本\n", File.ReadAllText(i.FileInfo.FullName));

			// EUC-JP asks too (a surrogate pair is named in 『』); Abort ends the run.
			Dialogs.Clear();
			Answer = t => DialogResult.Abort;
			var abort = new EncodingConverter(owner, new[] { e }, CharCode.EUC, "?");
			Assert.False(Execute(abort));
			Assert.StartsWith("5文字目『\U0001F600』などの文字は、" + nl + "文字エンコードEUC-JPでは", Dialogs.Single());
			Assert.Equal("文字エンコーディング変換中止(文字エンコード)", abort.Result.State);
			Assert.Equal("key \U0001F600\n", File.ReadAllText(e.FileInfo.FullName));
		}

		[Fact]
		public void Linebreak_end_of_text_rules_and_a_break_the_file_encoding_cannot_hold() {
			// 変更しない, 改行終わりに統一, 改行終わりに統一(空行除去), 改行なしに統一; null leaves the text as it is.
			foreach (var c in new[] { (0, "a", null), (1, "a", "a\n"), (1, "a\n\n", null), (2, "a", "a\n"), (2, "a\n\n\n", "a\n"), (2, "a\n", null), (3, "a\n\n", "a"), (3, "a", null) })
				Assert.Equal(c.Item3, LinebreakConverter.EndOfTextConds[c.Item1].Value(c.Item2, "\n"));

			// NEL is not in Shift_JIS: the base converter's Retry saves the file in UTF-8.
			WriteBytes("s.txt", SJIS.GetBytes("key あ\r\nb"));
			GrepFile f = Search().Single();
			Answer = t => DialogResult.Retry;
			Assert.True(Execute(new LinebreakConverter(owner, new[] { f }, LinebreakConverter.NewLineConds[3], LinebreakConverter.EndOfTextConds[1])));
			Assert.StartsWith("6文字目「\u0085」などの文字は、", Dialogs.Single());
			Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes("key あ\u0085b\u0085")), Bytes("s.txt"));
			Assert.Equal("改行コード変換済（UTF-8へ変換）", f.Remarks);
		}

		[Fact]
		public void Indent_rules_tab_stops_widths_special_spaces_and_trimming() {
			string text = "key\n\tA\n  \tB\n      C\n\u3000D\n\u00A0E\n \t\n F \n  ";
			Write("a.txt", text);
			Write("b.txt", text);
			List<GrepFile> files = Search();
			Assert.True(Execute(new IndentConverter(owner, new[] { files[0] }) { IndentSize = 4, ConvertNbspEtc = true }));
			Assert.Equal("key\n    A\n    B\n      C\n\u3000D\n E\n    \n F \n  ", File.ReadAllText(files[0].FileInfo.FullName));
			Assert.True(Execute(new IndentConverter(owner, new[] { files[1] }) {
				IndentSize = 4, Space2Tab = true, ConvertFullWidthSpace = true, TrimIndentOnlyLine = true, TrimTrailingWhiteSpace = true,
			}));
			Assert.Equal("key\n\tA\n\tB\n\t  C\n  D\n\u00A0E\n\n F\n", File.ReadAllText(files[1].FileInfo.FullName));
		}
	}
}
