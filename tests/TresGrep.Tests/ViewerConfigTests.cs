/*
 * Drives a MainForm and its dialogs on the test thread, using a viewer.exe, an xdoc2txt.exe and
 * libshell32.so taken from the program's build folder. The constructor snapshots every setting,
 * points VIEWER_LOG at a per-test file, and starts a 50 ms WinForms timer that watches the open
 * forms. Message boxes are answered through Answer, and other dialogs are passed once to OnForm.
 * Exceptions thrown on the UI thread are gathered in Errors. Until pumps messages until a
 * condition holds, so the timer keeps running while a test waits. Dispose restores the settings
 * and the hint style the tests changed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
	/// External viewers, the settings dialog, xdoc2txt, help and tool hints, from a MainForm made as
	/// Program makes it. The stand-ins come from the program's build folder, and libshell32.so is put
	/// beside the TresGrep.exe the tests load, as the build puts it beside the program. Message boxes
	/// are answered by Answer, other dialogs handled by OnForm once shown; their texts are kept.
	/// </summary>
	public class ViewerConfigTests : GrepTestBase, IDisposable {
		/// <summary>
		/// Resolved from this source file's folder rather than the working directory:
		/// tests/TresGrep.Tests plus ../../ leads to bin/Debug/net48 under the repository root.
		/// </summary>
		static readonly string Bin = Path.GetFullPath(Path.Combine(Here(), "../../bin/Debug/net48"));
		static readonly string Viewer = Path.Combine(Bin, "viewer.exe");
		/// <summary>
		/// The CallerFilePath default gives the path of this source file as built, so Here returns
		/// its folder.
		/// </summary>
		static string Here([CallerFilePath] string f = "") { return Path.GetDirectoryName(f); }

		readonly List<string> Dialogs = new List<string>();
		readonly List<Exception> Errors = new List<Exception>();
		/// <summary>
		/// No is the default, so a box a test does not expect is declined.
		/// </summary>
		Func<string, DialogResult> Answer = text => DialogResult.No;
		Action<Form> OnForm = f => { };
		/// <summary>
		/// Holds the value of every setting as the test starts; Dispose writes back any that a test
		/// changed.
		/// </summary>
		readonly Dictionary<string, object> settings = new Dictionary<string, object>();
		/// <summary>
		/// Read before the constructor overwrites the style, so Dispose can put it back.
		/// </summary>
		readonly ToolHintDisplayStyle style = ToolHint.Manager.ToolHintDisplayStyle;
		readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
		/// <summary>
		/// A dialog in this set is skipped on later ticks, so OnForm runs only once for it. The
		/// boxes set below keeps each message box's text from being logged again on each tick it
		/// stays open.
		/// </summary>
		readonly HashSet<Form> handled = new HashSet<Form>();
		readonly string Log;
		MainForm main;
		readonly HashSet<Form> boxes = new HashSet<Form>();

		static ViewerConfigTests() {
			// Runs once, before the first test of this class, and overwrites any copy left from an
			// earlier run.
			File.Copy(Path.Combine(Bin, "libshell32.so"), Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "libshell32.so"), true);
		}

		public ViewerConfigTests() {
			foreach (SettingsProperty p in Settings.Default.Properties) settings[p.Name] = Settings.Default[p.Name];
			Log = Path.Combine(Dir, "viewer.log");
			// The tests read this log back to see how the started viewer was called.
			Environment.SetEnvironmentVariable("VIEWER_LOG", Log);
			// 0xFFFF sets every flag bit the style can hold in its low 16 bits.
			ToolHint.Manager.ToolHintDisplayStyle = (ToolHintDisplayStyle)0xFFFF;
			// Handler exceptions are collected here instead of ending the run; the tests then
			// assert that Errors is empty.
			Application.ThreadException += ThreadException;
			timer.Tick += delegate {
				// Copied with ToList first, because answering a box can close it while the loop is
				// still running.
				foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !handled.Contains(f)).ToList()) {
					if (f.GetType().Name == "MessageBoxForm") {
						// Answered again on each tick until it closes: an answer given before its modal loop runs is lost.
						string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
						if (boxes.Add(f)) Dialogs.Add(text);
						f.DialogResult = DialogResult.None;
						f.DialogResult = Answer(text);
					} else if (f != main && (Errors.Count > 0 || (f as FormEx2)?.ToolHint.Count > 0)) {
						// A dialog is handled once its Shown has run (its hints are the last step).
						handled.Add(f);
						// Once an exception has been caught, later dialogs are cancelled instead
						// of being filled, so the test is not left waiting on them.
						if (Errors.Count == 0) OnForm(f); else f.DialogResult = DialogResult.Cancel;
					}
				}
			};
			timer.Start();
		}

		void ThreadException(object sender, ThreadExceptionEventArgs e) { Errors.Add(e.Exception); }

		/// <summary>
		/// Closes the window before the timer stops, so a box raised on close can still be
		/// answered.
		/// </summary>
		public new void Dispose() {
			if (main != null) main.Close();
			timer.Dispose();
			Application.ThreadException -= ThreadException;
			ToolHint.Manager.ToolHintDisplayStyle = style;
			// Only changed keys are written back.
			foreach (var s in settings) if (!Equals(Settings.Default[s.Key], s.Value)) Settings.Default[s.Key] = s.Value;
			base.Dispose();
		}

		/// <summary>
		/// Walks up the base types, because GetField on a derived type does not return private
		/// fields declared in a base class. A name found on no level throws MissingFieldException.
		/// </summary>
		static T Get<T>(object o, string name) {
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new MissingFieldException(name);
		}

		static void Raise(object o, string method, EventArgs e) {
			// Picks the non-public overload whose one parameter is exactly e's runtime type. For
			// example, EventArgs.Empty selects OnMouseEnter(EventArgs).
			o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(o, new object[] { e });
		}

		/// <summary>
		/// Each pass runs DoEvents, so timer ticks, searches and form events can move forward on
		/// this thread. After 60 s the test fails, and the message lists the dialog texts seen so
		/// far.
		/// </summary>
		void Until(Func<bool> done) {
			Stopwatch w = Stopwatch.StartNew();
			while (!done()) {
				Assert.True(w.ElapsedMilliseconds < 60000, "timed out " + string.Join("|", Dialogs));
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		// A MainForm on Dir, as Program makes it, with its search done when there is a keyword.
		void Open(string keyword) {
			main = new MainForm(NewCond("通常検索", keyword == null ? null : new KeywordCond { Keyword = keyword }), Args("/d:" + Dir), keyword != null);
			main.Show();
			// Also waits for the list's virtual size to catch up with the match count, since the
			// list can fill after the search completes.
			Until(() => keyword == null || Get<GrepResult>(main, "GrepResult")?.Completed == true
				&& Get<ListView>(main, "Matches").VirtualListSize == Get<GrepResult>(main, "GrepResult").Matches.Count);
		}

		[Fact]
		public void A_viewer_added_from_the_preview_menu_opens_the_selected_match_at_its_line_then_is_made_default_and_deleted() {
			string file = Write("a.txt", "first\n\tthird hello\n");
			Open("hello");
			UcPreview preview = main.UcPreview;
			OnForm = f => {
				Get<TextBoxEx>(f, "FullPath").Text = Viewer;
				Get<ComboBoxEx>(f, "Type").SelectedItem = ExtViewer.TypeEnum.テキスト;
				Get<TextBoxEx>(f, "RowColOption").Text = "-n<Y> -c<X>";
				// Clicked after this tick, so that the message box it asks can be answered.
				f.BeginInvoke((Action)Get<Button>(f, "OK").PerformClick);
			};
			// The dialog runs modally inside this click. The timer fills it and presses OK from
			// within that loop, so the viewer is saved before the next line runs.
			preview.外部ビューア追加.PerformClick();
			ExtViewer v = ExtViewer.Find(Viewer);
			// The only box shown is the send-to question, which the default Answer declines.
			Assert.Equal(new[] { "Windowsの「送る」メニューにもショートカットを追加しますか？" }, Dialogs);
			Assert.Equal("viewer", v.ViewerName);
			Get<TabControl>(main, "TabControl").SelectedTab = main.TabMatch;
			Until(() => Get<ListView>(main, "Matches").VirtualListSize == 1);
			Get<ListView>(main, "Matches").SelectedIndices.Add(0);
			Get<ToolStripItem>(Get<object>(main, "ListMenuItems"), "外部ビューアで開く").PerformClick();
			Until(() => File.Exists(Log) && File.ReadAllText(Log).Length > 0);
			Assert.Equal("-n2\t-c8\t" + file + "\n", File.ReadAllText(Log));
			Func<string, ToolStripItem> sub = text => {
				// The drop-down is reopened before each lookup, because a click before it may
				// change the menu.
				preview.DropDownOpening(true);
				return main.DropDown.Items.OfType<ToolStripMenuItemEx>().Single(i => i.Tag == v).SubItems.Single(s => s.Text.StartsWith(text));
			};
			sub("テキスト既定ビューアにする").PerformClick();
			Assert.Equal(Viewer, main.UcCond.CondHistories.ExtViewer);
			Assert.Equal("!", preview.Open.Text);
			// Yes accepts the confirmation that deleting asks.
			Answer = text => DialogResult.Yes;
			sub("削除").PerformClick();
			Assert.Null(ExtViewer.Find(Viewer));
			Assert.Empty(Errors);
		}

		[Fact]
		public void A_viewer_is_kept_only_for_an_exe_with_an_icon_and_one_that_is_gone_is_reported_when_opened() {
			string txt = Write("a.txt", "x\n"), gone = Path.Combine(Dir, "gone", "viewer.exe");
			// The viewer entry has six tab-separated fields: path, name, three empty fields and
			// the type. The five-field line below gives null.
			Assert.NotNull(ExtViewer.Parse(Viewer + "\tv\t\t\t\tテキスト").Image);
			Assert.Null(ExtViewer.Parse(txt + "\tv\t\t\t\tテキスト").Image);
			Assert.Null(ExtViewer.Parse(Viewer + "\tv\t\t\tテキスト"));
			// A missing exe makes Open return false and shows the box checked next.
			Assert.False(ExtViewer.Parse(gone + "\tgone\t\t\t\tテキスト").Open("\"" + txt + "\""));
			Assert.Equal(new[] { gone + " を起動できません。" }, Dialogs);
		}

		[Fact]
		public void Open_starts_a_multi_file_viewer_once_and_asks_before_starting_one_per_file_above_the_limit() {
			string a = Write("a.txt", "\thello\n"), b = Write("b.txt", "x\nhello\n");
			GrepMatch[] m = Run(NewCond("通常検索", new KeywordCond { Keyword = "hello" })).Matches.OrderBy(x => x.File.FileInfo.Name).ToArray();
			Assert.True(ExtViewer.Parse(Viewer + "\tm\t-r\tMulti\t%1:<Y>:<K4>\tテキスト").Open(m));
			Until(() => File.Exists(Log) && File.ReadAllText(Log).EndsWith("\n"));
			Assert.Equal("-r\t" + a + ":1:5\t-r\t" + b + ":2:1\n", File.ReadAllText(Log));
			// With a limit of 1 and two files, Open asks first; the default No stops it and Open
			// returns false.
			Settings.Default.ExtViewer_MaximumFiles = 1;
			Assert.False(ExtViewer.Parse(Viewer + "\tone\t\t\t-n<Y>\tテキスト").Open(m));
			Assert.Equal(new[] { "2ファイルを一度に開きます。\n本当によろしいですか？" }, Dialogs);
		}

		[Fact]
		public void The_settings_dialog_from_the_help_menu_shows_the_users_limits_and_keeps_a_wrong_entry_in_range() {
			Settings.Default.ExtViewer_MaximumFiles = 7; Settings.Default.Grep_Limit = 1234;
			Open(null);
			var shown = new List<object>();
			OnForm = f => {
				var max = Get<NumericUpDown>(f, "ExtViewer_MaximumFiles");
				shown.AddRange(new object[] { max.Value, Get<NumericUpDown>(f, "Grep_Limit").Value, Get<CheckBox>(f, "Extension").Image != null });
				// 0 lies below the control's minimum. Validating the edit text clamps it to 1, and
				// that 1 is recorded next.
				max.Text = "0";
				max.GetType().GetMethod("ValidateEditText", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(max, null);
				shown.Add(max.Value);
				Get<Button>(f, "Cancel").PerformClick();
			};
			Get<ToolStripItem>(Get<object>(main, "HelpMenuItems"), "その他詳細設定").PerformClick();
			Assert.Empty(Errors);
			Assert.Equal(new object[] { 7m, 1234m, true, 1m }, shown);
			// Cancel leaves the saved value at 7.
			Assert.Equal(7, Settings.Default.ExtViewer_MaximumFiles);
		}

		[Fact]
		public void A_docx_holding_the_keyword_is_searched_through_xdoc2txt_only_with_xdoc_on() {
			Write("doc/word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>report hello world</w:t></w:r></w:p></w:body></w:document>");
			// The folder is packed into report.docx with ZipFile, reached by reflection.
			Assembly.Load("System.IO.Compression.FileSystem, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089").GetType("System.IO.Compression.ZipFile")
				.GetMethod("CreateFromDirectory", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { Path.Combine(Dir, "doc"), Path.Combine(Dir, "report.docx") });
			Directory.Delete(Path.Combine(Dir, "doc"), true);
			Settings.Default.Xdoc2txt_Path = Path.Combine(Bin, "xdoc2txt.exe");
			var k = new KeywordCond { Keyword = "hello" };
			// The option text turns on xdoc; the same search without it finds nothing.
			GrepResult r = Run(NewCond("通常検索", k, "option:X\r\n"));
			Assert.Equal("report hello world", r.Matches.Single().LineText.Trim());
			Assert.IsAssignableFrom<Xdoc2txtUtil.OfficeFile>(r.Matches.Single().File.CharCode);
			Assert.Empty(Run(NewCond("通常検索", k)).Matches);
			// An exe given as the xdoc2txt path yields no Path when it is not xdoc2txt.
			Assert.Null(new Xdoc2txtUtil.Xdoc2txt(Viewer).Path);
		}

		[Fact]
		public void Each_help_item_shows_its_text_in_the_preview_and_the_hint_menu_sets_the_hint_style() {
			Open(null);
			object help = Get<object>(main, "HelpMenuItems");
			var shown = new Dictionary<string, string>();
			foreach (var item in new[] { "キーボードショートカット一覧", "Readmeを表示", "正規表現検索について", "一覧表示列について" }) {
				Get<ToolStripItem>(help, item).PerformClick();
				// Keyed by the preview title, so each help item's text can be checked by the title
				// it sets.
				shown[main.UcPreview.Title.Text] = Get<object>(main.UcPreview, "Current") as string;
			}
			Assert.Empty(Errors);
			Assert.Matches(@"【xdoc】xdoc2txtでテキスト抽出検索 *\tAlt\+O", shown["TresGrep キーボードショートカット一覧"]);
			Assert.Equal(Resources.TresGrep_Readme, shown["TresGrep_Readme"]);
			Assert.Equal(Resources.Regex, shown["TresGrepの正規表現検索について"]);
			Assert.Equal(Resources.TresGrep_一覧表示列, shown["ファイル・マッチ箇所一覧表示列について"]);
			// 項目説明一括表示 and TresGrepについて need the entry exe, which the test host has not.
			// The first reads each window's hints, as the replace window's are read here.
			using (var f = new ReplForm(main, null, null, null)) Assert.NotEmpty(f.InitToolHint());
			// Raising the drop-down show fills main.DropDown with the five hint-style items.
			Raise(Get<ToolStripMenuItem>(help, "ツールヒント表示設定"), "OnDropDownShow", EventArgs.Empty);
			var title = main.DropDown.Items.Cast<ToolStripMenuItem>().Single(i => (i.Tag as ToolHintDisplayStyle?) == ToolHintDisplayStyle.ToolTipTitle);
			Assert.Equal(5, main.DropDown.Items.Count);
			// Toggling the item writes the setting and the manager's style, which are both
			// compared next.
			title.Checked = !title.Checked;
			Assert.Equal(title.Checked, ((ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle).HasFlag(ToolHintDisplayStyle.ToolTipTitle));
			Assert.Equal((ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle, ToolHint.Manager.ToolHintDisplayStyle);
		}

		[Fact]
		public void A_hint_shows_over_a_control_the_mouse_rests_on_and_over_a_toolbar_item_the_mouse_enters() {
			Open(null);
			ToolHint.Manager hints = main.ToolHint;
			// Entering the xdoc2txt check box makes its hint the active one.
			Raise(main.UcCond.Xdoc2txt, "OnMouseEnter", EventArgs.Empty);
			Assert.Same(hints[main.UcCond.Xdoc2txt], Get<ToolHint>(hints, "Active"));
			Assert.StartsWith("xdoc2txtでテキスト抽出検索", hints.ToolTip.ToolTipTitle);
			// An item of a menu not shown gets none (Mono's closed menu still raises MouseHover).
			Raise(Get<ToolStripItem>(Get<object>(main, "TargetMenuItems"), "終了"), "OnMouseHover", EventArgs.Empty);
			Assert.Same(hints[main.UcCond.Xdoc2txt], Get<ToolHint>(hints, "Active"));
			using (var f = new ExtViewerForm(null)) {
				f.Show();
				var path = Get<TextBoxEx>(f, "FullPath");
				Raise(path, "OnMouseHover", EventArgs.Empty);
				Assert.Same(f.ToolHint[path], Get<ToolHint>(f.ToolHint, "Active"));
				Assert.Equal("外部ビューアパス", f.ToolHint.ToolTip.ToolTipTitle);
				// A path to no file disables OK and paints the box with the error color.
				path.Text = Path.Combine(Dir, "none.exe");
				Assert.False(Get<Button>(f, "OK").Enabled);
				Assert.Equal(Settings.Default.BackColor_Error, path.BackColor);
				// A name typed for that path does not make it confirmable.
				Get<TextBoxEx>(f, "ViewerName").Text = "none";
				Assert.False(Get<Button>(f, "OK").Enabled);
			}
		}
	}
}
