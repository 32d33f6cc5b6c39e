using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.common;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using TresGrep.src.main;
using TresGrep.src.result;
using TresGrep.src.viewer;
using Xunit;

namespace TresGrep.Tests {
	/// <summary>
	/// More windows, the preview pane and the recycle bin, from windows made as Program makes them.
	/// Settings are put back afterwards and every save is cancelled (and counted).
	/// </summary>
	public class WindowPreviewTests : GrepTestBase, IDisposable {
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		readonly Dictionary<string, object> settings = Settings.Default.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => Settings.Default[p.Name]);
		readonly bool previewAll = CondHistories.Default.PreviewAll, previewOnSight = CondHistories.Default.PreviewOnSight;
		int saves;

		public WindowPreviewTests() { Settings.Default.SettingsSaving += Saving; }

		void Saving(object sender, System.ComponentModel.CancelEventArgs e) { saves++; e.Cancel = true; }

		public new void Dispose() {
			foreach (Form f in Application.OpenForms.OfType<MainForm>().ToArray()) f.Dispose();
			Settings.Default.SettingsSaving -= Saving;
			foreach (var s in settings) Settings.Default[s.Key] = s.Value;
			CondHistories.Default.PreviewAll = previewAll;
			CondHistories.Default.PreviewOnSight = previewOnSight;
			base.Dispose();
		}

		static T F<T>(object o, string name) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				var f = t.GetField(name, Any);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		static void Pump() { for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(10); } }

		static void Pump(Func<bool> until) {
			for (int i = 0; i < 1000 && !until(); i++) { Application.DoEvents(); Thread.Sleep(10); }
			Application.DoEvents();
		}

		// Waits until the window's search has ended and the preview pane is ready.
		static MainForm Ready(MainForm f) {
			Pump(() => F<GrepResult>(f, "GrepResult")?.Completed == true && f.Execute.Enabled && F<bool>(f.UcPreview, "Init"));
			return f;
		}

		// The window as Program.Main makes it (Program.MainForm hands it the program), searching at once.
		MainForm Open() {
			var cc = Args("/d:" + Dir, "/c:foo", "/start");
			typeof(Program).GetField("ApplicationContext", Any).SetValue(null, new ApplicationContext());
			var f = new MainForm(cc.Cond, cc, true);
			typeof(Program).GetMethod("MainForm", Any).Invoke(null, new object[] { f });
			f.Show();
			return Ready(f);
		}

		static ApplicationContext Context { get { return (ApplicationContext)typeof(Program).GetField("ApplicationContext", Any).GetValue(null); } }

		static T Item<T>(MainForm f, string menu, string name) { return F<T>(F<object>(f, menu), name); }

		// Clicks a menu item that opens a window and returns the new window, searched with 検索実行.
		static MainForm NewWindow(MainForm f, string menu, string name) {
			var before = Application.OpenForms.OfType<MainForm>().ToArray();
			Item<ToolStripItem>(f, menu, name).PerformClick();
			var w = Application.OpenForms.OfType<MainForm>().Except(before).Single();
			Pump(() => F<bool>(w.UcPreview, "Init"));
			w.Execute.PerformClick();
			return Ready(w);
		}

		static string[] Names(MainForm f) { return F<GrepResult>(f, "GrepResult").Files.Select(g => g.FileInfo.Name).OrderBy(n => n).ToArray(); }

		static string Info(MainForm f) { return F<TextBox>(f.UcPreview, "FileInfo").Text; }

		[Fact]
		public void Three_ways_open_a_window_on_this_condition_and_only_the_last_close_saves() {
			Write("a.txt", "foo\n");
			string b = Write("sub/b.txt", "x foo\n");
			MainForm main = Open();
			F<TabControl>(main, "TabControl").SelectedTab = main.TabFile;
			var files = F<ListViewManager<GrepFile>>(main, "GrepFile");
			files.SelectedItem = files.Items.Single(g => g.FileInfo.FullName == b);

			MainForm same = NewWindow(main, "TargetMenuItems", "新しいウィンドウでGrep");
			MainForm file = NewWindow(main, "ListMenuItems", "選択ファイルをさらにGrep");
			MainForm text = NewWindow(main, "PreviewMenuItems", "選択テキストでさらにGrep");
			Assert.Equal(new[] { "a.txt", "b.txt" }, Names(same));
			Assert.Equal(new[] { "b.txt" }, Names(file));
			// No text can be selected in the preview here, so the keyword stays.
			Assert.Equal("foo", text.UcCond.CreateCond().KeywordCond.Keyword);
			Assert.Equal(new[] { "a.txt", "b.txt" }, Names(text));

			// Closing the window that holds the program hands it to another open one.
			main.Close();
			Pump(() => main.IsDisposed);
			var next = Context.MainForm as MainForm;
			Assert.Contains(next, new[] { same, file, text });
			var others = new[] { same, file, text }.Where(w => w != next).ToArray();
			others[0].Close();
			Pump(() => others[0].IsDisposed);
			Assert.Same(next, Context.MainForm);
			Item<ToolStripItem>(next, "TargetMenuItems", "終了").PerformClick();
			Pump(() => next.IsDisposed);
			Assert.Same(others[1], Context.MainForm);
			Assert.Equal(0, saves);
			others[1].Close();
			Pump(() => others[1].IsDisposed);
			Assert.Equal(1, saves);
		}

		[Fact]
		public void Preview_of_a_selected_match_shows_its_file_and_every_pane_command_runs() {
			string a = Write("a.txt", "hello world\r\nfoo bar\r\n\tindented foo\r\n");
			string d = Write("d.txt", "foo one\n");
			MainForm main = Open();
			var r = F<GrepResult>(main, "GrepResult");
			GrepMatch[] ms = r.Files.Single(g => g.FileInfo.FullName == a).GrepMatch;
			UcPreview p = main.UcPreview;
			p.PreviewAll.Checked = false;
			F<TabControl>(main, "TabControl").SelectedTab = main.TabMatch;
			main.Select(ms[1]);
			Pump();
			Assert.Equal("[ UTF-8N 改行CRLF ] 3行 37Byte 最終更新=" + XFormat.Format(File.GetLastWriteTime(a)), Info(main));
			Assert.Equal(a, p.Title.Text);
			Assert.Equal("≫2", p.Last.Text);
			Assert.True(p.First.Enabled);

			// ≪ and ≫ select the first and the last hit of the file in the list.
			var list = F<ListViewManager<GrepMatch>>(main, "GrepMatch");
			p.First.PerformClick();
			Assert.Same(ms[0], list.SelectedItem);
			p.Last.PerformClick();
			Assert.Same(ms[1], list.SelectedItem);
			// 全行表示 on a line excerpt loads the whole file; once shown, it and 即 are toggles kept
			// in the project.
			Assert.Null(F<GrepFile>(p, "GrepFile"));
			p.PreviewAll.PerformClick();
			Assert.Same(ms[1].File, F<GrepFile>(p, "GrepFile"));
			p.PreviewAll.PerformClick();
			p.PreviewOnSight.PerformClick();
			Assert.True(main.UcCond.CondHistories.PreviewAll);
			Assert.Equal(p.PreviewOnSight.Checked, main.UcCond.CondHistories.PreviewOnSight);
			// Without an HTML engine (Document null) the browser commands do nothing and none throws.
			foreach (var name in new[] { "コピー", "表示内容を検索", "すべて選択", "印刷プレビュー", "印刷", "ズーム拡大", "ズーム縮小", "ズーム解除" }) {
				Item<ToolStripItem>(main, "PreviewMenuItems", name).PerformClick();
			}

			// A file changed after the search is flagged on the information line.
			File.AppendAllText(d, "more\n");
			main.Select(r.Files.Single(g => g.FileInfo.FullName == d).GrepMatch[0]);
			Pump();
			Assert.EndsWith("　【検索実行後にファイルが更新されています】", Info(main));
			Assert.Equal(Settings.Default.BackColor_Warn, F<TextBox>(p, "FileInfo").BackColor);

			// A file row of a scan mode (listed, not read) gets its code when shown, and 全行表示 reads it.
			main.UcCond.GrepMode.ComboBox.SelectedItem = GrepMode.Values.First(m => m.Name == "ファイル探索");
			main.Execute.PerformClick();
			Pump(() => F<GrepResult>(main, "GrepResult") != r);
			GrepFile listed = F<GrepResult>(Ready(main), "GrepResult").Files.Single(g => g.FileInfo.FullName == a);
			p.PreviewAll.Checked = false;
			F<TabControl>(main, "TabControl").SelectedTab = main.TabFile;
			F<ListViewManager<GrepFile>>(main, "GrepFile").SelectedItem = listed;
			Pump();
			Assert.Equal("[ UTF-8N ]  37Byte 最終更新=" + XFormat.Format(File.GetLastWriteTime(a)), Info(main));
			p.PreviewAll.PerformClick();
			Assert.Same(listed, F<GrepFile>(p, "GrepFile"));
			Assert.Equal(File.ReadAllText(a), listed.Refresh(true));
		}

		// The page PreviewHtmlUtil.Create builds from UcPreview's arguments: the whole text with
		// every hit at its CharPos, or (全行表示 off) the match's lines numbered from its Line with
		// the hits moved to the line start.
		static string Page(string text, int line, IEnumerable<int[]> hits) {
			var sb = new StringBuilder();
			PreviewHtmlUtil.Create(sb, text, line, hits.Select(h => new PreviewHtmlUtil.Match { Index = h[0], Length = h[1], CssClass = "match" }).ToList(), null);
			return sb.ToString().Replace("\r\n", "\n");
		}
		const string A0 = "<a id=\"idx{0}\" href=\"javascript:\" onclick=\"return j('{0}');\" class=\"match\">";

		[Fact]
		public void Preview_page_numbers_the_lines_escapes_the_text_and_marks_each_hit() {
			string a = Write("a.txt", "a  <b>&\r\nfoo bar\r\n\tx foo\r\n");
			GrepMatch[] ms = Run(NewCond("通常検索", new KeywordCond { Keyword = "foo" })).Matches.ToArray();
			string head = "<div id=\"text\" class=\"text\"><ol", tail = "<li style=\"list-style-type:none\"><br></li></ol>\n</div>\n";
			Assert.Equal(head + "><li>a &nbsp;&lt;b&gt;&amp;</li>\n<li>" + string.Format(A0, 0) + "foo</a> bar</li>\n"
				+ "<li><pre>\t</pre>x " + string.Format(A0, 1) + "foo</a></li>\n<li></li>\n" + tail,
				Page(File.ReadAllText(a), 0, ms.Select(m => new[] { m.CharPos, m.Length })));
			GrepMatch last = ms[1];
			Assert.Equal(head + " start=\"2\"><li style=\"list-style-type:none\"></li\n><li><pre>\t</pre>x " + string.Format(A0, 1) + "foo</a></li>\n" + tail,
				Page(last.LineText, last.Line, ms.Select(m => new[] { m.CharPos - (last.CharPos - last.Column), m.Length })));

			// A hit ending on the CR of a CRLF shows the CR inside its mark and the LF after it; an
			// empty hit still gets its mark.
			Assert.Equal(head + "><li>a" + string.Format(A0, 0) + "b<small>［CR］</small></a><small>［LF］</small></li>\n"
				+ "<li>" + string.Format(A0, 1) + "<span class=\"empty\"></span></a>c</li>\n" + tail,
				Page("ab\r\nc", 0, new[] { new[] { 1, 2 }, new[] { 4, 0 } }));
		}

		[Fact]
		public void Recycle_bin_removes_the_selected_files_and_the_list_marks_them() {
			string[] paths = { Write("f1.txt", "foo 1\n"), Write("f2.txt", "foo 2\n"), Write("f3.txt", "foo 3\n") };
			MainForm main = Open();
			F<TabControl>(main, "TabControl").SelectedTab = main.TabFile;
			var view = F<ListViewEx>(main, "Files");
			var files = F<ListViewManager<GrepFile>>(main, "GrepFile");
			var gone = files.Items.Where(g => g.FileInfo.Name != "f3.txt").ToArray();
			foreach (var g in gone) view.Items[files.Items.IndexOf(g)].Selected = true;
			Item<ToolStripItem>(main, "ListMenuItems", "ごみ箱").PerformClick();

			Assert.Equal(new[] { paths[2] }, Directory.GetFiles(Dir));
			int remarks = view.Columns.Cast<ColumnHeader>().First(c => c.Text.StartsWith("備考")).Index;
			foreach (var g in files.Items) {
				var row = view.Items[files.Items.IndexOf(g)];
				Assert.Equal(gone.Contains(g) ? "ごみ箱へ移動済" : "", row.SubItems[remarks].Text);
				Assert.Equal(!gone.Contains(g), g.Exists);
			}
			main.UcPreview.Show(files.Items.Single(g => g.FileInfo.Name == "f3.txt"));
			files.SelectedItem = gone[0];
			Pump();
			Assert.Equal("【ファイル等は移動または削除されました】", Info(main));
		}

		[Fact]
		public void Deleting_goes_through_folders_and_stops_at_the_first_failure() {
			string dir = Path.GetDirectoryName(Write("d/x.txt", "x"));
			string kept = Write("kept.txt", "k");
			FileOperation.DeleteItems(IntPtr.Zero, new[] { dir });
			Assert.False(Directory.Exists(dir));
			Assert.ThrowsAny<IOException>(() => FileOperation.DeleteItems(IntPtr.Zero, new[] { Path.Combine(Dir, "none.txt"), kept }));
			Assert.True(File.Exists(kept));
		}
	}
}
