using System;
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
	/// <summary>
	/// The replace window as the user reaches it: a search in a MainForm made as Program makes it,
	/// matches selected in its list, 一覧 → 選択行を置換, then the replace window's own controls.
	/// Message boxes are answered by Answer and their texts kept in Dialogs.
	/// </summary>
	public class ReplaceTests : GrepTestBase, IDisposable {
		readonly List<string> Dialogs = new List<string>();
		Func<string, DialogResult> Answer = text => DialogResult.Yes;
		readonly Dictionary<string, object> settings = new Dictionary<string, object>();
		readonly SynchronizationContext context = SynchronizationContext.Current;
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		readonly HashSet<Form> answered = new HashSet<Form>();
		MainForm main;
		ReplForm form;

		public ReplaceTests() {
			foreach (SettingsProperty p in Settings.Default.Properties) settings[p.Name] = Settings.Default[p.Name];
			// The program's UI thread runs under this context, so awaits in the window come back to it.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && answered.Add(f)).ToList()) {
					string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
					Dialogs.Add(text);
					f.DialogResult = Answer(text);
				}
			};
			timer.Start();
		}

		public new void Dispose() {
			if (form != null && !form.IsDisposed) form.Close();
			if (main != null) main.Close();
			timer.Dispose();
			foreach (var s in settings) if (!Equals(Settings.Default[s.Key], s.Value)) Settings.Default[s.Key] = s.Value;
			SynchronizationContext.SetSynchronizationContext(context);
			foreach (string f in Directory.GetFiles(Dir, "*", SearchOption.AllDirectories)) File.SetAttributes(f, FileAttributes.Normal);
			base.Dispose();
		}

		static T Get<T>(object o, string name) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		void Until(Func<bool> done) {
			Stopwatch w = Stopwatch.StartNew();
			while (!done()) {
				Assert.True(w.ElapsedMilliseconds < 30000, "timed out " + string.Join("|", Dialogs) + " " + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + f.Visible)));
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		// Searches Dir, selects the given rows of the match list (all when none) and opens the
		// replace window from the list menu.
		void Open(string mode, KeywordCond k, params int[] rows) {
			main = new MainForm(NewCond(mode, k), Args("/d:" + Dir), true);
			main.Show();
			ListView list = Get<ListView>(main, "Matches");
			Until(() => Get<GrepResult>(main, "GrepResult") != null && Get<GrepResult>(main, "GrepResult").Completed == true
				&& list.VirtualListSize == Get<GrepResult>(main, "GrepResult").Matches.Count);
			Get<TabControl>(main, "TabControl").SelectedTab = Get<TabPage>(main, "TabMatch");
			foreach (int i in rows.Length > 0 ? rows : Enumerable.Range(0, list.VirtualListSize).ToArray()) list.SelectedIndices.Add(i);
			ToolStripMenuItem item = Get<ToolStripMenuItem>(Get<object>(main, "ListMenuItems"), "選択行を置換");
			Until(() => item.Enabled);
			item.PerformClick();
			Until(() => (form = main.OwnedForms.OfType<ReplForm>().FirstOrDefault()) != null && !main.Visible);
		}

		IList<GrepMatch> Matches { get { return Get<ListViewManager<GrepMatch>>(form, "GrepMatch").Items; } }

		// Space on rows of the window's match list, as the user toggles their checks.
		void Toggle(params int[] rows) {
			ListView list = Get<ListView>(form, "Matches");
			list.SelectedIndices.Clear();
			foreach (int i in rows) list.SelectedIndices.Add(i);
			list.Items[rows[0]].Focused = true;
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { new KeyEventArgs(Keys.Space) });
		}

		void Click(string checkBox) {
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<CheckBox>(form, checkBox), new object[] { EventArgs.Empty });
		}

		// 置換実行, confirmed, up to the closing message; returns the dialogs shown on the way.
		string[] Run() {
			Dialogs.Clear();
			Get<Button>(form, "Execute").PerformClick();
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
			Toggle(1);
			Get<ToolStripItem>(form, "ReplText").Text = "bar";
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("alpha bar one\r\nbeta\r\nfoo two\r\n", Read("a.txt"));
			Assert.Equal("gamma bar three\r\n", Read("sub/b.txt"));
			Assert.Equal(new[] { "置換済", null, "置換済" }, Matches.Select(m => m.Remarks));

			// 検索時点に戻す with every match checked puts the search-time text back.
			Click("Rollback");
			Toggle(0, 1, 2);
			Assert.Equal(3, Get<ListViewManager<GrepMatch>>(form, "GrepMatch").CheckedItems.Count);
			Assert.Equal(new[] { "一括置換しました。" }, Run());
			Assert.Equal("alpha foo one\r\nbeta\r\nfoo two\r\n", Read("a.txt"));
			Assert.Equal("gamma foo three\r\n", Read("sub/b.txt"));
		}
	}
}
