/*
 * Drives the real main window against project files in a private temp folder. Window reads a
 * project with CondHistories.Read and shows a MainForm. Modal dialogs are handled by a timer in
 * WithDialog, menu entries are taken from the window's shared drop-down by Item, and drops are
 * simulated by calling Control.OnDragDrop through reflection. Found runs a condition and returns
 * the names of files with hits. The settings a test may change are saved in field initializers and
 * restored in Dispose, together with the regex insert menu and the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using TresGrep.src.main;
using Xunit;

namespace TresGrep.Tests {
	/// <summary>
	/// The condition panel from the window: targets, the condition dialogs, histories, .tgcond and
	/// .tgprj. Each window works on a project file of its own, so no test writes the user settings.
	/// </summary>
	public class ConditionTests : GrepTestBase, IDisposable {
		/// <summary>
		/// These initializers run before the test body, so they capture the settings as they were
		/// before any change.
		/// </summary>
		readonly string savedProjects = Settings.Default.Projects, savedGit = Settings.Default.GitExe_Path;
		readonly ushort savedMax = Settings.Default.Grep_MaxFilesizeMB;
		readonly List<Form> forms = new List<Form>();
		/// <summary>
		/// The folder is unique to each test instance and separate from Dir, so searches on Dir
		/// never find project or .flt files.
		/// </summary>
		readonly string prjDir = Path.Combine(Path.GetTempPath(), "tgprj_" + Guid.NewGuid().ToString("N"));

		public ConditionTests() { Directory.CreateDirectory(prjDir); }

		/// <summary>
		/// Because the class lists IDisposable again, this method becomes the interface's Dispose.
		/// Forms are disposed first, and InsertRegexMenu.Init undoes the static menu one test swaps
		/// in; only after that do the settings, the folder and the base class get cleaned up.
		/// </summary>
		public new void Dispose() {
			forms.ForEach(f => f.Dispose());
			InsertRegexMenu.Init();
			Settings.Default.Projects = savedProjects; Settings.Default.GitExe_Path = savedGit; Settings.Default.Grep_MaxFilesizeMB = savedMax;
			Directory.Delete(prjDir, true);
			base.Dispose();
		}

		static T F<T>(object o, string name) {
			// GetField returns null for an unknown name, so a misspelt field name fails here with
			// a NullReferenceException.
			return (T)o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		// An item of the 対象パス menu (TargetMenuItems).
		static ToolStripMenuItem Target(MainForm m, string name) { return F<ToolStripMenuItem>(F<object>(m, "TargetMenuItems"), name); }

		// A project file (kept out of Dir) holding a condition on Dir and the given history lines.
		string Project(string name, string keyword, params string[] lines) {
			Cond c = NewCond("通常検索", new KeywordCond { Keyword = keyword });
			string path = Path.Combine(prjDir, name);
			// The given lines follow the condition's history text, each ending in CRLF, so the
			// file reads back as a project holding that condition and those history entries.
			File.WriteAllText(path, c.ToHistoryString() + string.Join("\r\n", lines) + "\r\n");
			return path;
		}

		// The window as Program makes it, shown so OnShown wires the panel and the menus.
		MainForm Window(string project) {
			CondHistories h = CondHistories.Read(project);
			return Show(new MainForm(h.Cond, h, false));
		}

		T Show<T>(T f) where T : Form {
			// Forms are recorded before showing so Dispose closes them even when a test fails.
			forms.Add(f);
			f.Show();
			Pump();
			return f;
		}

		/// <summary>
		/// Five passes of DoEvents let the messages queued by Show or a click run before the test
		/// checks the result.
		/// </summary>
		static void Pump() { for (int i = 0; i < 5; i++) Application.DoEvents(); }

		// Runs show (which opens a modal dialog) and acts on the dialog once it is shown.
		static void WithDialog<T>(Action show, Action<T> act) where T : Form {
			Exception error = null; int seen = 0;
			var timer = new Timer { Interval = 50 };
			// The tick runs on the UI thread inside the dialog's modal loop. It acts only on the
			// third tick that sees the dialog, about 100 ms after it first appears, so the dialog
			// has finished showing.
			timer.Tick += (s, e) => {
				T f = Application.OpenForms.OfType<T>().LastOrDefault(x => x.Visible);
				if (f == null || ++seen < 3) return;
				timer.Stop();
				// On an exception the dialog is cancelled so show can return, and the error is
				// thrown again after it does.
				try { act(f); } catch (Exception x) { error = x; f.DialogResult = DialogResult.Cancel; }
			};
			timer.Start();
			// The timer is disposed even if show throws, so it cannot fire in a later test.
			try { show(); } finally { timer.Dispose(); }
			if (error != null) throw error;
		}

		// Opens a menu that fills the window's shared drop-down and returns the item starting with text.
		static T Item<T>(MainForm m, ToolStripDropDownItem menu, string text) where T : ToolStripItem {
			// The drop-down is shared by several menus, so it is closed and pumped first; opening
			// menu then refills it with that menu's items.
			m.DropDown.Close(); Pump();
			menu.ShowDropDown();
			T item = m.DropDown.Items.OfType<T>().First(i => i.Text.StartsWith(text));
			menu.HideDropDown();
			return item;
		}

		static void Drop(Control c, params string[] files) {
			// A FileDrop DataObject is the same data shape a drag from Explorer carries.
			var e = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
			typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
		}

		static string[] Found(Cond c) { return Run(c).Files.Select(g => g.FileInfo.Name).ToArray(); }

		[Fact]
		public void Targets_come_from_the_list_window_the_clipboard_and_a_drop() {
			string a = Write("a.txt", "foo\n"), log = Write("c.log", "foo\n");
			Write("sub/b.txt", "foo\n");
			MainForm m = Window(Project("p.tgprj", "foo"));
			UcCond uc = m.UcCond;

			// Several lines typed into the list window, Return between them.
			WithDialog<TargetPathForm>(() => uc.TargetButton.PerformClick(), f => {
				TextBoxEx list = F<TextBoxEx>(f, "PathList");
				list.Text = a;
				list.SelectionStart = a.Length;
				list.Paste(Environment.NewLine);
				list.Paste(Path.Combine(Dir, "sub"));
				F<Button>(f, "OK").PerformClick();
			});
			// The second path is written relative to the first one's folder, and a folder gets a
			// trailing slash.
			Assert.Equal(a + "|sub/", uc.TargetPath.ComboBox.Text);

			// The trailing ';' is not part of the expected target.
			Clipboard.SetText(log + ";");
			Target(m, "クリップボードからパス指定").PerformClick();
			Assert.Equal(log, uc.TargetPath.ComboBox.Text);

			Drop(uc.TargetPath.ComboBox, Dir);
			Assert.Equal(Dir + "/", uc.TargetPath.ComboBox.Text);

			// Two sibling folders are written as "<parent>/sub/|sub2/" and both are searched.
			Write("sub2/d.txt", "foo\n");
			Drop(uc.TargetPath.ComboBox, Path.Combine(Dir, "sub"), Path.Combine(Dir, "sub2"));
			Assert.Equal(Dir + "/sub/|sub2/", uc.TargetPath.ComboBox.Text);
			// Searching through /d with the joined text finds only the two sibling folders' files,
			// not a.txt or c.log.
			Assert.Equal(new[] { "b.txt", "d.txt" }, Found(Args("/cond", "/d:" + uc.TargetPath.ComboBox.Text, "/c:foo").Cond).OrderBy(n => n));
		}

		[Fact]
		public void Timestamp_dialog_carries_the_chosen_kind_into_the_search() {
			string a = Write("a.txt", "foo\n"), b = Write("b.txt", "foo\n");
			// a has an old write time and b an old access time, so the chosen kind decides which
			// file the one-day range keeps.
			File.SetLastWriteTime(a, new DateTime(2020, 1, 1));
			File.SetLastAccessTime(b, new DateTime(2020, 1, 1));
			MainForm m = Window(Project("p.tgprj", "foo"));
			WithDialog<TimestampForm>(() => Item<ToolStripItem>(m, m.UcCond.TimestampMenu, "新しい条件").PerformClick(), f => {
				F<ComboBoxEx>(f, "TimestampType").SelectedItem = TimestampCond.TimestampTypeEnum.最終アクセス;
				F<RadioButton>(f, "optTimespan").Checked = true;
				F<ComboBoxEx>(f, "Unit").SelectedItem = TimestampCond.UnitEnum.日;
				F<TextBoxEx>(f, "TimespanValue").Text = "1";
				F<Button>(f, "OK").PerformClick();
			});
			Assert.Equal("最終アクセス：1日以内", m.UcCond.TimestampCond.ToString());
			Assert.Equal(new[] { "a.txt" }, Found(m.UcCond.CreateCond()));
		}

		[Fact]
		public void Timestamp_dialog_takes_a_new_kind_alone_and_refuses_a_bad_date() {
			// A form opened on an existing condition starts with OK disabled; changing only the
			// kind is enough to enable it.
			var f = Show(new TimestampForm(TimestampCond.Parse("作成日時：2020/01/01～")));
			Button ok = F<Button>(f, "OK");
			Assert.False(ok.Enabled);

			F<ComboBoxEx>(f, "TimestampType").SelectedItem = TimestampCond.TimestampTypeEnum.最終更新;
			Assert.True(ok.Enabled);
			Assert.Equal(TimestampCond.TimestampTypeEnum.最終更新, f.Cond.TimestampType);

			// Month 13 and day 45 cannot be parsed, so the form holds no condition and OK is
			// disabled.
			F<TextBoxEx>(f, "DatetimeFrom").Text = "2025/13/45";
			Assert.Null(f.Cond);
			Assert.False(ok.Enabled);
		}

		[Fact]
		public void Size_dialog_swaps_a_reversed_range_and_narrows_the_search() {
			Write("small.txt", "foo\n"); Write("big.txt", new string('x', 5000) + "foo\n");
			MainForm m = Window(Project("p.tgprj", "foo"));
			WithDialog<SizeForm>(() => Item<ToolStripItem>(m, m.UcCond.SizeMenu, "新しい条件").PerformClick(), f => {
				// From 6 and To 1 come back swapped as 1～6KB; small.txt is under 1KB and big.txt,
				// about 5KB, falls in range.
				F<TextBoxEx>(f, "SizeFrom").Text = "6";
				F<TextBoxEx>(f, "SizeTo").Text = "1";
				F<Button>(f, "OK").PerformClick();
			});
			Assert.Equal("1～6KB", m.UcCond.SizeCond.ToString());
			Assert.Equal(new[] { "big.txt" }, Found(m.UcCond.CreateCond()));
		}

		[Fact]
		public void Size_dialogs_refuse_an_empty_range_and_a_limit_beyond_ushort() {
			var f = Show(new SizeForm(null));
			F<TextBoxEx>(f, "SizeFrom").Text = "";
			Assert.Null(f.Cond);
			Assert.False(F<Button>(f, "OK").Enabled);

			WithDialog<SizeForm>(() => SizeForm.ShowMaxSizeDialog(new System.Drawing.Point(0, 0)), d => {
				// 70000 is more than a ushort holds, 65535 at most, so the maximum file size
				// dialog refuses it.
				F<TextBoxEx>(d, "SizeTo").Text = "70000";
				Assert.False(F<Button>(d, "OK").Enabled);
				F<TextBoxEx>(d, "SizeTo").Text = "60";
				F<Button>(d, "OK").PerformClick();
			});
			Assert.Equal(60, Settings.Default.Grep_MaxFilesizeMB);
		}

		[Fact]
		public void Filter_dialog_reads_a_dropped_flt_refuses_a_bad_pattern_and_filters_the_search() {
			Write("a.txt", "foo\n"); Write("big.txt", "foo\n");
			string flt = Path.Combine(prjDir, "x.flt");
			// A filter file in WinMerge format; the expected Files text shows that the name: line
			// gives the filter name and the ## comment is dropped.
			File.WriteAllText(flt, "name: Exclude big\ndef: include\nf: big\\.txt$ ## WinMerge comment\n");
			MainForm m = Window(Project("p.tgprj", "foo"));
			WithDialog<FilterForm>(() => Item<ToolStripItem>(m, m.UcCond.FilterMenu, "新しい条件").PerformClick(), f => {
				Drop(f, flt);
				TextBoxEx files = F<TextBoxEx>(f, "Files");
				Assert.Equal("big\\.txt$", files.Text);
				// An unclosed group is not a valid pattern, so OK is disabled until the text is
				// valid again.
				files.Text = "big(";
				Assert.False(F<Button>(f, "OK").Enabled);
				files.Text = "big\\.txt$";
				F<Button>(f, "OK").PerformClick();
			});
			Assert.Equal("Exclude big", m.UcCond.Filters.Single().FilterName);
			Assert.Equal(new[] { "a.txt" }, Found(m.UcCond.CreateCond()));
		}

		[Fact]
		public void Favourites_are_pinned_removed_and_cleared_in_the_project_file() {
			// The project starts with one recent timestamp entry and one recent size entry, and
			// "&1)" is the first recent item of each menu.
			string p = Project("p.tgprj", "foo", "履歴time:最終更新：3日以内", "履歴size:～10KB");
			MainForm m = Window(p);
			UcCond uc = m.UcCond;
			var recent = Item<ToolStripMenuItemEx>(m, uc.TimestampMenu, "&1) 最終更新：3日以内");
			recent.SubItems.First(s => s.Text.StartsWith("固定履歴")).PerformClick(recent);
			Assert.Contains("固定time:最終更新：3日以内", File.ReadAllText(p));

			recent = Item<ToolStripMenuItemEx>(m, uc.SizeMenu, "&1) ～10KB");
			recent.SubItems.First(s => s.Text.StartsWith("削除")).PerformClick(recent);
			Assert.DoesNotContain("履歴size:", File.ReadAllText(p));

			// Clearing the timestamp history removes the pinned entry as well, in the file and in
			// what is read back from it.
			Item<ToolStripItem>(m, Target(m, "検索条件履歴消去"), "タイムスタンプ").PerformClick();
			Assert.DoesNotContain("time:最終更新", File.ReadAllText(p));
			Assert.Empty(CondHistories.Read(p).TimestampCond.Favorites);
		}

		[Fact]
		public void Projects_switch_by_menu_drop_and_command_line_and_a_dropped_tgcond_loads() {
			string p1 = Project("p1.tgprj", "hello"), p2 = Project("p2.tgprj", "again");
			MainForm m = Window(p1);
			UcCond uc = m.UcCond;
			// Dropping a .tgprj switches the panel to that project and loads its condition.
			Drop(uc.TargetPath.ComboBox, p2);
			Assert.Equal(p2, uc.CondHistories.FileInfo.FullName);
			Assert.Equal("again", uc.CreateKeywordCond().Keyword);

			Item<ToolStripItem>(m, Target(m, "プロジェクト切り替え"), "p1").PerformClick();
			Assert.Equal("hello", uc.CreateKeywordCond().Keyword);

			// A bare project path or /prj with a path both choose the project file.
			Assert.Equal(p1, Args(p1).FileInfo.FullName);
			Assert.Equal(p2, Args("/prj", p2).FileInfo.FullName);

			// What 検索条件を保存 writes, dropped on another window.
			Cond c = uc.CreateCond();
			// Non-default subfolder and hidden-file settings make the round trip carry more than
			// the defaults.
			c.SubFolderCond = Cond.SubFolderEnum.配下１階層;
			c.HiddenCond = Cond.HiddenCondEnum.隠しファイルも検索;
			string cond = Write("x.tgcond", c.ToHistoryString());
			MainForm w = Window(p2);
			UcCond other = w.UcCond;
			Drop(other.TargetPath.ComboBox, cond);
			Assert.Equal(c.ToHistoryString().Split('\n').Skip(2), other.CreateCond().ToHistoryString().Split('\n').Skip(2));
			// A condition whose regex keyword is bad: its valid path leaves the keyword error in the status bar.
			// (The regex insert menu looks beside the entry assembly, which the test host lacks: it gets an empty one.)
			typeof(InsertRegexMenu).GetField("ContextMenuStripEx", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new ContextMenuStrip());
			c.KeywordCond = new KeywordCond { Keyword = "foo(", KeywordRegex = true };
			Drop(other.TargetPath.ComboBox, Write("bad.tgcond", c.ToHistoryString()));
			// The path is valid, so the file is loaded, and the bad regex shows up as the keyword
			// error text in the status bar.
			Assert.StartsWith("キーワード正規表現：", w.ToolStripStatusLabel.Text);
		}

		[Fact]
		public void Gitignore_filter_finds_git_and_skips_ignored_files() {
			Write("a.txt", "foo\n"); Write("big.txt", "foo\n"); Write("日本.txt", "foo\n");
			Write(".gitignore", "big.txt\n日本.txt\n");
			// git init makes Dir a repository so the .gitignore applies; the blank GitExe_Path
			// makes FileDialog ask for git.
			Process.Start(new ProcessStartInfo("git", "init -q") { WorkingDirectory = Dir, UseShellExecute = false }).WaitForExit();
			Settings.Default.GitExe_Path = "";
			FilterCond.GitIgnore git = FilterCond.GitIgnore.Init();
			bool chosen = false;
			WithDialog<Form>(() => chosen = git.FileDialog(), d => {
				Func<Control, IEnumerable<Control>> all = null;
				// all is declared first so the lambda can call itself and collect every nested
				// control of the dialog.
				all = c => c.Controls.Cast<Control>().SelectMany(x => all(x).Concat(new[] { x }));
				all(d).OfType<Button>().First(b => b.Text == "Open").PerformClick();
			});
			Assert.True(chosen);
			Assert.Equal("git", Path.GetFileName(git.GitExe_Path));
			Func<FileSystemInfo, bool> check = git.CreateFileChecker();
			// The file not listed is kept; both listed files are refused, including the one with a
			// non-ASCII name.
			Assert.True(check(new FileInfo(Path.Combine(Dir, "a.txt"))));
			Assert.False(check(new FileInfo(Path.Combine(Dir, "big.txt"))));
			Assert.False(check(new FileInfo(Path.Combine(Dir, "日本.txt"))));
		}
	}
}
