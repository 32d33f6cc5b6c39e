/*
 * Drives the replace window the way a user reaches it, on this test's own thread. Awaits inside
 * the forms post to UiContext's queue, and Until drains that queue while it also pumps messages.
 * Pumping lets the timer tick, and each tick answers any visible message box through Answer and
 * records its text. Open must run first: it sets main and form, which Matches, Toggle, Click and
 * Run all read. Dispose closes the forms, writes back changed settings, restores the previous
 * context and clears file attributes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.main;
using TresGrep.src.repl;
using TresGrep.src.result;
using Xunit;

namespace TresGrep.Tests {
	/// <summary>The replace window as the user reaches it: a search in a MainForm made as Program makes it, every match
	/// selected, 一覧 → 選択行を置換, then the window's own controls. Message boxes are answered by Answer, their texts kept.</summary>
	public class ReplaceTests : GrepTestBase, IDisposable {
		/// <summary>
		/// Message box texts in the order they were shown; Run clears the list and expects the
		/// confirmation first.
		/// </summary>
		readonly List<string> Dialogs = new List<string>();
		/// <summary>
		/// Yes by default; a test swaps it to answer one prompt differently, matched by its opening
		/// words.
		/// </summary>
		Func<string, DialogResult> Answer = text => DialogResult.Yes;
		readonly Dictionary<string, object> settings = new Dictionary<string, object>();
		/// <summary>
		/// The context current when the test was built, put back in Dispose.
		/// </summary>
		readonly SynchronizationContext context = SynchronizationContext.Current;
		readonly UiContext ui = new UiContext();
		/// <summary>
		/// Enabled at construction; a Windows Forms timer ticks only while messages are pumped,
		/// which here means inside Until's Application.DoEvents.
		/// </summary>
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
		/// <summary>
		/// A box is answered only once: answered.Add is false for a box already seen, so a later
		/// tick skips it.
		/// </summary>
		readonly HashSet<Form> answered = new HashSet<Form>();
		MainForm main; ReplForm form;

		public ReplaceTests() {
			foreach (SettingsProperty p in Settings.Default.Properties) settings[p.Name] = Settings.Default[p.Name];
			// AutoInstall is turned off before the context is set, so that creating a control does
			// not install a WindowsFormsSynchronizationContext over UiContext.
			WindowsFormsSynchronizationContext.AutoInstall = false;
			SynchronizationContext.SetSynchronizationContext(ui);
			timer.Tick += delegate {
				// ToList takes a snapshot first, because setting DialogResult closes the box and
				// so changes Application.OpenForms.
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && answered.Add(f)).ToList()) {
					string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
					Dialogs.Add(text);
					// Setting DialogResult on a modal box ends its modal loop with that result.
					f.DialogResult = Answer(text);
				}
			};
		}

		public new void Dispose() {
			if (form != null && !form.IsDisposed) form.Close();
			if (main != null) main.Close();
			timer.Dispose();
			// Two tests put an empty menu into InsertRegexMenu's static ContextMenuStripEx, so
			// Init is called when each test ends.
			InsertRegexMenu.Init();
			// Only values that differ are assigned back.
			foreach (var s in settings) if (!Equals(Settings.Default[s.Key], s.Value)) Settings.Default[s.Key] = s.Value;
			SynchronizationContext.SetSynchronizationContext(context);
			WindowsFormsSynchronizationContext.AutoInstall = true;
			// Clears ReadOnly from every file, including those in subdirectories, before
			// base.Dispose runs.
			foreach (string f in Directory.GetFiles(Dir, "*", SearchOption.AllDirectories)) File.SetAttributes(f, FileAttributes.Normal);
			base.Dispose();
		}

		/// <summary>
		/// Walks up the base types because GetField on a derived type does not return a base
		/// class's private fields. It throws MissingFieldException when no type declares the name.
		/// A null field value of a reference type comes back as null.
		/// </summary>
		static T Get<T>(object o, string name) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		// Awaits in the window come back to the UI thread; here they run in Until's loop, as the message loop runs them in
		// the program. (Mono's WindowsFormsSynchronizationContext posts to the first thread that made one.)
		class UiContext : SynchronizationContext {
			/// <summary>
			/// A concurrent queue, since a continuation may be posted from a thread-pool thread
			/// while Until dequeues.
			/// </summary>
			internal readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();
			/// <summary>
			/// Post only queues the callback; nothing runs until Until drains the queue on this
			/// thread.
			/// </summary>
			public override void Post(SendOrPostCallback d, object state) { Posted.Enqueue(() => d(state)); }
		}

		/// <summary>
		/// CallerLineNumber names the calling place in the timeout message, together with every
		/// dialog text seen so far.
		/// </summary>
		void Until(Func<bool> done, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0) {
			Stopwatch w = Stopwatch.StartNew();
			// Each round runs the queued continuations, checks the 30-second limit, pumps messages
			// (which lets the timer answer boxes), then sleeps 10 ms. If done is already true,
			// nothing runs at all.
			for (Action a; !done(); ) {
				while (ui.Posted.TryDequeue(out a)) a();
				Assert.True(w.ElapsedMilliseconds < 30000, "timed out at line " + line + ": " + string.Join("|", Dialogs));
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		// Searches Dir, selects every row of the match list and opens the replace window from the list menu.
		void Open(string mode, KeywordCond k) {
			main = new MainForm(NewCond(mode, k), Args("/d:" + Dir), true);
			main.Show();
			ListView list = Get<ListView>(main, "Matches");
			// GrepResult is null until the search starts, so it is checked before Completed. The
			// virtual list size must also catch up with the match count.
			Until(() => Get<GrepResult>(main, "GrepResult") != null && Get<GrepResult>(main, "GrepResult").Completed == true
				&& list.VirtualListSize == Get<GrepResult>(main, "GrepResult").Matches.Count);
			Get<TabControl>(main, "TabControl").SelectedTab = Get<TabPage>(main, "TabMatch");
			for (int i = 0; i < list.VirtualListSize; i++) list.SelectedIndices.Add(i);
			ToolStripMenuItem item = Get<ToolStripMenuItem>(Get<object>(main, "ListMenuItems"), "選択行を置換");
			// Waits until the menu item becomes enabled after the rows are selected.
			Until(() => item.Enabled);
			item.PerformClick();
			// Assigns form inside the condition. It waits both for a ReplForm owned by main and
			// for main to be hidden.
			Until(() => (form = main.OwnedForms.OfType<ReplForm>().FirstOrDefault()) != null && !main.Visible);
		}

		/// <summary>
		/// The rows of the replace window's own match list.
		/// </summary>
		IList<GrepMatch> Matches { get { return Get<ListViewManager<GrepMatch>>(form, "GrepMatch").Items; } }

		// Space on rows of the window's match list, as the user toggles their checks.
		void Toggle(params int[] rows) {
			ListView list = Get<ListView>(form, "Matches");
			list.SelectedIndices.Clear();
			foreach (int i in rows) list.SelectedIndices.Add(i);
			list.Items[rows[0]].Focused = true;
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new KeyEventArgs(Keys.Space) });
		}

		// A click on a check box or radio button of the window.
		void Click(string name) {
			// Calls the protected OnClick, which toggles a check box or selects a radio button as
			// a click would.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<Control>(form, name), new object[] { EventArgs.Empty });
		}

		// 置換実行, confirmed, up to the closing message; returns the dialogs shown on the way.
		string[] Run() {
			// Success returns one text: for example, confirmation then "一括置換しました。" yields a
			// one-element array.
			Dialogs.Clear();
			Get<Button>(form, "Execute").PerformClick();
			// Waits for any of the three closing messages and for Exit to be enabled again.
			Until(() => Dialogs.Any(d => d.StartsWith("一括置換しました") || d.StartsWith("一括置換するファイル") || d.StartsWith("一括置換を中止")) && Get<Button>(form, "Exit").Enabled);
			Assert.Equal("一括置換を行います。" + Environment.NewLine + "よろしいですか？", Dialogs[0]);
			return Dialogs.Skip(1).ToArray();
		}

		string Read(string name) { return File.ReadAllText(Path.Combine(Dir, name)); }

		[Fact]
		public void Replace_two_of_three_matches_across_two_files_then_roll_back() {
			Write("a.txt", "alpha foo one\r\nbeta\r\nfoo two\r\n");
			Write("sub/b.txt", "gamma foo three\r\n");
			Open("通常検索", new KeywordCond { Keyword = "foo" });
			Assert.Equal(3, Matches.Count);
			// Switches the check of the second match, so only the first and third are replaced, as
			// the text and the remarks below show.
			Toggle(1);
			Get<ToolStripItem>(form, "ReplText").Text = "bar";
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("alpha bar one\r\nbeta\r\nfoo two\r\n", Read("a.txt"));
			Assert.Equal("gamma bar three\r\n", Read("sub/b.txt"));
			Assert.Equal(new[] { "置換済", null, "置換済" }, Matches.Select(m => m.Remarks));
			// The previewed file is read again: the 検索時点 tab shows the search-time text, 現状 the text now.
			Until(() => Get<ReplacedFile>(form, "ReplacedFile") != null);
			ReplacedFile shown = Get<ReplacedFile>(form, "ReplacedFile");
			Assert.Equal("alpha foo one\r\nbeta\r\nfoo two\r\n", shown.Text.Origin);
			Assert.Equal("alpha bar one\r\nbeta\r\nfoo two\r\n", shown.Text.Before);

			// 検索時点に戻す with every match checked puts the search-time text back.
			Click("Rollback");
			Toggle(0, 1, 2);
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("alpha foo one\r\nbeta\r\nfoo two\r\n", Read("a.txt"));
			Assert.Equal("gamma foo three\r\n", Read("sub/b.txt"));
		}

		[Fact]
		public void Regex_replace_puts_the_groups_in_each_match() {
			Write("r.txt", "name: alice_smith\r\nname: bob_jones\r\n");
			// The regex insert menu reads a file beside the entry assembly, which the test host lacks: it gets an empty one.
			typeof(InsertRegexMenu).GetField("ContextMenuStripEx", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new ContextMenuStrip());
			Open("通常検索", new KeywordCond { Keyword = @"(\w+)_(\w+)", KeywordRegex = true });
			// Turns on regex in the window's own panel, so "$2 $1" is read as group references:
			// alice_smith becomes smith alice.
			Click("KeywordRegex");
			Get<ToolStripItem>(form, "ReplText").Text = "$2 $1";
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("name: smith alice\r\nname: jones bob\r\n", Read("r.txt"));
		}

		[Fact]
		public void A_line_regex_whose_lookahead_reaches_the_line_end_is_found_again_and_replaced() {
			Write("t.txt", "id: 1;\r\nid: 2;\r\n");
			typeof(InsertRegexMenu).GetField("ContextMenuStripEx", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new ContextMenuStrip());
			// "1" in "id: 1;" matches only because ";" ends the line. The run must find it again
			// under the same line-end rule to write "<1>".
			Open("通常検索", new KeywordCond { Keyword = @"\d(?=;$)", KeywordRegex = true });
			Assert.Equal(2, Matches.Count);
			Click("KeywordRegex");
			Get<ToolStripItem>(form, "ReplText").Text = "<$0>";
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("id: <1>;\r\nid: <2>;\r\n", Read("t.txt"));
		}

		[Fact]
		public void Line_mode_deletes_the_checked_lines_rolls_back_and_keeps_only_the_checked_ones() {
			Write("l.txt", "keep one\r\nfoo delete me\r\nkeep two\r\nanother foo\r\nlast\r\n");
			Open("行集約検索", new KeywordCond { Keyword = "foo" });
			Toggle(1);
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("keep one\r\nkeep two\r\nanother foo\r\nlast\r\n", Read("l.txt"));
			Assert.Equal(new[] { "行削除", null }, Matches.Select(m => m.Remarks));
			Assert.Equal(3, Matches[1].Line);
			// 検索時点に戻す puts the deleted line back; then 選択マッチ行以外全削除 keeps only the checked line.
			Click("Rollback");
			Toggle(0, 1);
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("keep one\r\nfoo delete me\r\nkeep two\r\nanother foo\r\nlast\r\n", Read("l.txt"));
			Click("Rollback");
			// Keep deletes every line except the checked matches' lines, so only "another foo" is
			// left.
			Click("Keep");
			Toggle(1);
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("another foo\r\n", Read("l.txt"));
		}

		[Fact]
		public void A_read_only_file_is_left_out_on_no_and_made_writable_on_yes() {
			string ro = Write("ro.txt", "ro foo\r\n");
			Write("rw.txt", "rw foo\r\n");
			File.SetAttributes(ro, FileAttributes.ReadOnly);
			Open("通常検索", new KeywordCond { Keyword = "foo" });
			Get<ToolStripItem>(form, "ReplText").Text = "baz";
			// No to the read-only prompt leaves ro.txt out and still replaces rw.txt.
			Answer = text => text.StartsWith("読み取り専用") ? DialogResult.No : DialogResult.Yes;
			string[] dialogs = Run();
			Assert.StartsWith("読み取り専用のファイルがあります。" + Environment.NewLine + "一括置換しますか？", dialogs[0]);
			Assert.Equal("一括置換しました。", dialogs[1]);
			Assert.Equal("ro foo\r\n", Read("ro.txt"));
			Assert.Equal("rw baz\r\n", Read("rw.txt"));
			Assert.Equal("一括置換対象外（読み取り専用）", Matches[0].File.Remarks);
			Answer = text => DialogResult.Yes;
			// Checks the read-only row again. With Yes, the run shows the prompt and the final
			// message, two texts in all, and clears the ReadOnly attribute.
			Toggle(0);
			Assert.Equal(2, Run().Length);
			Assert.Equal("ro baz\r\n", Read("ro.txt"));
			Assert.False(File.GetAttributes(ro).HasFlag(FileAttributes.ReadOnly));
		}

		[Fact]
		public void A_file_changed_after_the_search_is_asked_about_and_a_changed_match_stops_the_run() {
			Write("c1.txt", "x foo\r\n");
			Write("c2.txt", "y foo\r\n");
			Open("通常検索", new KeywordCond { Keyword = "foo" });
			Get<ToolStripItem>(form, "ReplText").Text = "qux";
			// c1 keeps its match line and gains a line; c2 loses "foo".
			Write("c1.txt", "x foo\r\nadded\r\n");
			// c2's write time is also set a minute ahead, so it differs from the time seen at
			// search.
			File.SetLastWriteTimeUtc(Write("c2.txt", "y fox\r\n"), DateTime.UtcNow.AddMinutes(1));
			// No to the changed-file prompt leaves both files out, so nothing is replaced.
			Answer = text => text.StartsWith("検索実行後") ? DialogResult.No : DialogResult.Yes;
			string[] dialogs = Run();
			Assert.StartsWith("検索実行後に更新されているファイルがあります。" + Environment.NewLine + "このようなファイルも可能な限り一括置換しますか？", dialogs[0]);
			Assert.Equal("一括置換するファイルがありませんでした。", dialogs[1]);
			Assert.Equal(new[] { "一括置換対象外（内容更新検知）", "一括置換対象外（内容更新検知）" }, Matches.Select(m => m.File.Remarks));

			// Yes: the file whose match line is intact is replaced; the other one ends the run.
			Answer = text => DialogResult.Yes;
			// With Yes, c1 is replaced around its intact match line; c2's line no longer has the
			// match, which ends the run with the four-line message.
			Toggle(0, 1);
			dialogs = Run();
			Assert.Equal(new[] { "テキスト内容を置換できません。", "（置換対象ファイル:置換箇所が把握できません。）", Path.Combine(Dir, "c2.txt"), "一括置換を打ち切ります。" },
				dialogs[1].Split(new[] { Environment.NewLine }, StringSplitOptions.None));
			Assert.Equal("一括置換を中止しました。", dialogs[2]);
			Assert.Equal("x qux\r\nadded\r\n", Read("c1.txt"));
			Assert.Equal("y fox\r\n", Read("c2.txt"));
		}

		[Fact]
		public void A_replacement_that_changes_nothing_is_reported_and_the_file_is_not_written() {
			string p = Write("s.txt", "same foo\r\n");
			DateTime time = File.GetLastWriteTimeUtc(p);
			Open("通常検索", new KeywordCond { Keyword = "foo" });
			// The replacement text starts as the keyword, so replacing "foo" with "foo" changes
			// nothing. The file is not written, and its write time stays the same.
			Assert.Equal("foo", Get<ToolStripItem>(form, "ReplText").Text);
			Assert.Equal(new[] { "一括置換するファイルがありませんでした。" }, Run());
			Assert.Equal("一括置換対象外（内容変更なし）", Matches[0].File.Remarks);
			Assert.Equal(time, File.GetLastWriteTimeUtc(p));
		}

		[Fact]
		public void Previous_file_on_the_summary_tab_moves_the_file_list() {
			Write("a.txt", "foo\r\nfoo\r\n");
			Write("b.txt", "foo\r\n");
			Open("通常検索", new KeywordCond { Keyword = "foo" });
			ListViewManager<GrepMatch> matches = Get<ListViewManager<GrepMatch>>(form, "GrepMatch");
			ListViewManager<GrepFile> files = Get<ListViewManager<GrepFile>>(form, "GrepFile");
			// The window selects the first match on opening, and the test waits for that.
			Until(() => matches.SelectedIndex == 0);
			Get<TabControl>(form, "TabControl").SelectedTab = Get<TabPage>(form, "TabFile");
			// b.txt is the last file, so 前のファイル is enabled and 次のファイル is not. 前のファイル moves both
			// the file selection and the match selection to a.txt's first row.
			files.SelectedIndex = 1;
			object menu = Get<object>(form, "ListMenuItems");
			ToolStripMenuItem previous = Get<ToolStripMenuItem>(menu, "前のファイル"), next = Get<ToolStripMenuItem>(menu, "次のファイル");
			Until(() => previous.Enabled);
			Assert.False(next.Enabled);
			previous.PerformClick();
			Assert.Equal(0, files.SelectedIndex);
			Assert.Equal(0, matches.SelectedIndex);
		}
	}
}
