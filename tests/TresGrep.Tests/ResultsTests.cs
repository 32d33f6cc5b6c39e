/*
 * Tests the result lists without a main window, except in the last test. A search over four fixed
 * files, run from command-line style arguments, feeds list managers, copy and export modes, and
 * the file filter. The last test opens a MainForm, waits for its search, and sends key commands
 * through ProcessCmdKey. The constructor takes a snapshot of every setting, and Dispose writes
 * each one back and rebuilds the regex insert menu.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.ctl;
using TresGrep.src.main;
using TresGrep.src.result;
using Xunit;

namespace TresGrep.Tests {
	/// <summary>
	/// The result lists, sorting, columns, the file filter, copy and export, and the list shortcuts.
	/// Every setting is put back afterwards (the forms and menus write several).
	/// </summary>
	public class ResultsTests : GrepTestBase, IDisposable {
		readonly Dictionary<string, object> saved = new Dictionary<string, object>();
		readonly string nl = Environment.NewLine;

		public ResultsTests() {
			foreach (SettingsProperty p in Settings.Default.Properties) saved[p.Name] = Settings.Default[p.Name];
			Write("a.html", "foo one\n<html><body>foo</body></html>\n<!DOCTYPE html> foo\n");
			Write("b.txt", "bar\nfoo\tbar\n");
			Write("c.txt", "none\n");
			WriteBytes("e.png", new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'f', (byte)'o', (byte)'o' });
		}

		/// <summary>
		/// The static menu that the last test replaces with an empty one.
		/// </summary>
		readonly FieldInfo regexMenu = typeof(InsertRegexMenu).GetField("ContextMenuStripEx", BindingFlags.NonPublic | BindingFlags.Static);

		public new void Dispose() {
			// Every saved value is assigned back, changed or not.
			foreach (var p in saved) Settings.Default[p.Key] = p.Value;
			InsertRegexMenu.Init();
			base.Dispose();
		}

		GrepResult Search() { return Run(Args("/cond", "/d:" + Dir, "/c:foo").Cond); }

		/// <summary>
		/// Looks only at the runtime type's own private instance fields, without searching base
		/// types.
		/// </summary>
		static T Field<T>(object o, string name) {
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Invokes a protected On* method on the control's runtime type, as a real event would.
		/// </summary>
		static void Raise(Control c, string method, EventArgs e) {
			c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
		}

		// The match list as MainForm builds it and fills it when a search completes.
		static ListViewManager<GrepMatch> MatchList(GrepResult r) {
			var m = new ListViewManager<GrepMatch>(new ListViewEx { Name = "Matches" });
			m.Set(DisplayMode.Match);
			m.Sort(r.Matches);
			return m;
		}

		static string Lines(ListViewManager<GrepMatch> m) { return string.Join(",", m.Items.Select(x => x.File.FileInfo.Name[0] + "" + x.Line)); }

		static ToolStripMenuItem Item(IEnumerable<ToolStripItem> items, string text) {
			return items.OfType<ToolStripMenuItem>().First(i => i.Text.Contains(text));
		}

		[Fact]
		public void Header_click_sorts_up_then_down_and_another_column_starts_up() {
			var m = MatchList(Search());
			Assert.Equal("a1,a2,a3,b2", Lines(m));
			var lv = Field<ListViewEx>(m, "ListView");
			int line = lv.Columns.Cast<ColumnHeader>().First(h => h.Text == "行").Index;
			int file = lv.Columns.Cast<ColumnHeader>().First(h => h.Text == "ファイル名").Index;
			// Sorting by line puts b2 before a3 (2 < 3), while ties keep file order. Descending
			// reverses the whole list to a3,a2,b2,a1.
			Raise(lv, "OnColumnClick", new ColumnClickEventArgs(line));
			Assert.Equal("a1,a2,b2,a3", Lines(m));
			Assert.Equal("▲行", lv.Columns[line].Text);
			Raise(lv, "OnColumnClick", new ColumnClickEventArgs(line));
			Assert.Equal("a3,a2,b2,a1", Lines(m));
			Assert.Equal("▼行", lv.Columns[line].Text);
			Raise(lv, "OnColumnClick", new ColumnClickEventArgs(file));
			// The ▲/▼ mark moves to the newly sorted column and leaves the old one's header plain.
			Assert.Equal("▲ファイル名", lv.Columns[file].Text);
			Assert.Equal("行", lv.Columns[line].Text);
		}

		[Fact]
		public void Sort_menu_reverses_restores_the_default_and_keeps_the_order_for_the_next_list() {
			var r = Search();
			var m = MatchList(r);
			// Sort() builds the menu anew on each call, so each click uses a fresh item.
			Item(m.Sort(), "行").PerformClick();
			Assert.Equal("a1,a2,b2,a3", Lines(m));
			Item(m.Sort(), "行").PerformClick();
			Assert.Equal("a3,a2,b2,a1", Lines(m));
			// ソート順を記憶・維持: a list built later (a new search, a new window) starts sorted.
			Item(m.Sort(), "ソート順を記憶・維持").PerformClick();
			Assert.Equal("a3,a2,b2,a1", Lines(MatchList(r)));
			Item(m.Sort(), "デフォルトに戻す").PerformClick();
			Assert.Equal("a1,a2,a3,b2", Lines(m));
			Assert.Equal("a1,a2,a3,b2", Lines(MatchList(r)));
			// Once the order is back to default, the menu no longer offers デフォルトに戻す.
			Assert.DoesNotContain(m.Sort(), i => i.Text.Contains("デフォルトに戻す"));
		}

		[Fact]
		public void Shown_and_hidden_columns_are_kept_for_the_next_start() {
			var m = MatchList(Search());
			// サイズ is shown and 場所 hidden. The visible columns are stored in DisplayColumns after
			// "GrepMatch:マッチ=", and a list built later reads them from there.
			Item(m.ModifyColumn(), "サイズ").PerformClick();
			Item(m.ModifyColumn(), "場所").PerformClick();
			Assert.StartsWith("GrepMatch:マッチ=ファイル名,最終更新日時,サイズ,行,", Settings.Default.DisplayColumns);
			var headers = Field<ListViewEx>(MatchList(Search()), "ListView").Columns.Cast<ColumnHeader>()
				.OrderBy(h => h.DisplayIndex).Select(h => h.Text).ToArray();
			Assert.Equal(new[] { "ファイル名", "最終更新日時", "サイズ", "行" }, headers.Take(4));
			Item(m.ModifyColumn(), "デフォルトに戻す").PerformClick();
			Assert.StartsWith("GrepMatch:マッチ=場所,ファイル名,最終更新日時,行,", Settings.Default.DisplayColumns);
		}

		[Fact]
		public void Files_filter_shows_all_searched_or_matching_files_once_the_search_has_matches() {
			var r = Search();
			// Filter 0 gives every file, filter 1 leaves out e.png, and filter 2 gives only files
			// with matches.
			Func<int, string> names = i => string.Join(",", FilesFilter.Values[i].Files(r).Select(f => f.FileInfo.Name).OrderBy(n => n));
			Assert.Equal("a.html,b.txt,c.txt,e.png", names(0));
			Assert.Equal("a.html,b.txt,c.txt", names(1));
			Assert.Equal("a.html,b.txt", names(2));
			// Unfinished or matchless: the list stays whole and the filter box is hidden.
			r.Completed = null;
			Assert.False(FilesFilter.Available(r));
			Assert.Same(r.Files, FilesFilter.Values[2].Files(r));
			Assert.Empty(FilesFilter.Values[2].Files(null));
		}

		[Fact]
		public void Each_copy_format_goes_to_the_clipboard_and_substitute_marks_only_copied_text() {
			var r = Search();
			var a = r.Matches.Where(x => x.File.FileInfo.Name == "a.html").ToList();
			string path = a[0].File.FileInfo.FullName;
			// Copy modes, in order: TSV with header, TSV rows only, path(line,column):text, file
			// names, full paths. The full-path mode also sets FileDrop.
			Func<int, string> copy = i => { CopyMode.Values[i].Execute(r, a); return Clipboard.GetText(); };
			string[] tsv = copy(0).Split(new[] { nl }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal("場所\tファイル名\t最終更新日時\t行\t列\t位置\t検索文字列\t行テキスト\t備考", tsv[0]);
			Assert.EndsWith("\t2\t13\t\tfoo\t<html><body>foo</body></html>\t", tsv[2]);
			Assert.Equal(string.Join(nl, tsv.Skip(1)) + nl, copy(1));
			// Columns are 1-based: "<html><body>" is 12 characters, so foo is at column 13.
			// "<!DOCTYPE html> " is 16 characters, giving column 17.
			Assert.Equal(path + "(1,1):foo one" + nl + path + "(2,13):<html><body>foo</body></html>" + nl + path + "(3,17):<!DOCTYPE html> foo" + nl, copy(2));
			Assert.Equal("a.html" + nl, copy(3));
			Assert.Equal(path + nl, copy(4));
			Assert.Equal(new[] { path }, (string[])Clipboard.GetDataObject().GetData(DataFormats.FileDrop));

			Settings.Default.Substitute = true;
			// With Substitute on, an opening "<" becomes "≪" but "</" stays. This applies only to
			// clipboard copies, not to export text.
			Assert.Contains(path + "(2,13):≪html>≪body>foo</body></html>" + nl + path + "(3,17):≪!DOCTYPE html> foo", copy(2));
			// Saved files and the console run take ExportMode's text as it is.
			Assert.Contains("<html><body>", new ExportMode.TSV(r, true).Execute(r));
			Assert.Contains("<!DOCTYPE", new ExportMode.Text().Execute(a));
		}

		[Fact]
		public void Save_to_file_writes_each_type_in_its_encoding() {
			var r = Search();
			foreach (var t in ExportFileType.Values) {
				// As ファイルに保存 writes the type chosen in the dialog.
				string file = Path.Combine(Dir, "GrepResult" + t.Extension);
				// Each type is written in its CharCode's encoding. Both start with the UTF-8 BOM,
				// and the rest must equal that type's export text.
				File.WriteAllText(file, t.ExportMode(r).Execute(r), t.CharCode.GetEncoding());
				byte[] bytes = File.ReadAllBytes(file);
				Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, bytes.Take(3));
				Assert.Equal(t.Extension == ".tsv" ? new ExportMode.TSV(r, true).Execute(r) : new ExportMode.Text().Execute(r),
					Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3));
			}
			Assert.Equal(new[] { "Tab区切り形式", "UnixGrep風形式" }, ExportFileType.Values.Select(t => t.Name));
		}

		[Fact]
		public void Window_list_shortcuts_and_export_menu_act_on_the_search_shown() {
			var cc = Args("/cond", "/d:" + Dir, "/c:foo", "/start");
			using (var form = new MainForm(cc.Cond, cc, true)) {
				form.Show();
				var matches = Field<ListViewEx>(form, "Matches");
				// Waits at most 200 rounds of 20 ms for the four matches and for Execute to be
				// enabled again.
				for (int i = 0; i < 200 && !(matches.VirtualListSize == 4 && form.Execute.Enabled); i++) {
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				var r = Field<GrepResult>(form, "GrepResult");
				Assert.Equal(4, matches.VirtualListSize);
				// Returns whether the form's protected ProcessCmdKey handled k.
				Func<Keys, bool> key = k => {
					var msg = Message.Create(form.Handle, 0x100, (IntPtr)(int)(k & Keys.KeyCode), IntPtr.Zero);
					var args = new object[] { msg, k };
					return (bool)typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
				};

				// Ctrl+C copies the selected rows only while a list has focus.
				Field<TabControl>(form, "TabControl").SelectedTab = form.TabMatch;
				Settings.Default.Copy = CopyMode.Values[2].Name;
				matches.Focus();
				Field<ListViewManager<GrepMatch>>(form, "GrepMatch").SelectedIndex = 3;
				Clipboard.SetText("-");
				Assert.True(matches.Focused);
				Assert.True(key(Keys.Control | Keys.C));
				Assert.Equal(r.Matches[3].File.FileInfo.FullName + "(2,1):foo\tbar" + nl, Clipboard.GetText());

				// Ctrl+A is left to the focused list, which selects every row.
				Assert.False(key(Keys.Control | Keys.A));
				Raise(matches, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
				Assert.Equal(4, matches.SelectedIndices.Count);

				var export = Field<object>(form, "ExportMenuItems");
				Field<ToolStripMenuItemEx>(export, "タブ区切りで結果全件コピー").PerformClick();
				Assert.Equal(new ExportMode.TSV(r, true).Execute(r), Clipboard.GetText());
				Field<ToolStripMenuItemEx>(export, "UnixGrep形式で結果全件コピー").PerformClick();
				Assert.Equal(new ExportMode.Text().Execute(r), Clipboard.GetText());
				// Description pairs each summary label with its value.
				var summary = ExportMode.Description(r).ToDictionary(p => p.Key, p => p.Value);
				Assert.Equal("foo", summary["キーワード"]);
				Assert.Equal(r.Text, summary["検索結果"]);
				// Ctrl+= (RegexPlus) is left alone in the list, and taken in the condition panel.
				// (The regex insert menu the panel rebuilds looks beside the entry assembly, which the
				// test host lacks, so it is made beforehand.)
				regexMenu.SetValue(null, new ContextMenuStrip());
				form.UcCond.KeywordRegex.Checked = true;
				// With the list focused, Ctrl+= is not handled. In the keyword box, Ctrl+C is left
				// to the box, while Ctrl+= checks RegexPlus.
				Assert.False(key(Keys.Control | Keys.Oemplus));
				form.UcCond.Keyword.Focus();
				Assert.False(key(Keys.Control | Keys.C));
				Assert.True(key(Keys.Control | Keys.Oemplus));
				Assert.True(form.UcCond.RegexPlus.Checked);

				// Clearing drops the result, empties the list and disables saving to a file.
				Field<ToolStripMenuItemEx>(export, "検索結果をクリア").PerformClick();
				Assert.Null(Field<GrepResult>(form, "GrepResult"));
				Assert.Equal(0, matches.VirtualListSize);
				Assert.False(Field<ToolStripMenuItemEx>(export, "ファイルに保存").Enabled);
			}
		}
	}
}
