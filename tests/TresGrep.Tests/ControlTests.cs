using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TresGrep.src.ctl;
using TresGrep.src.main;
using Xunit;

namespace TresGrep.Tests {
	/// <summary>
	/// The control library as the main window uses it: the menus generated from their fields, the
	/// shortcut table and the Alt access-key badges.
	/// </summary>
	public class ControlTests : FormTestBase {
		// A key press as it reaches the form.
		static bool Key(Form f, Keys keys) {
			return (bool)typeof(FormEx).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { new Message(), keys });
		}

		[Fact]
		public void Menus_are_generated_from_the_attributes_of_their_fields() {
			MainForm f = Open(false, "/d", Dir, "/c", "foo");
			var list = (FixedMenuBase)Field(f, "ListMenuItems");
			var help = (FixedMenuBase)Field(f, "HelpMenuItems");

			// Fields in declaration order, separators included, NotAdd items left out.
			Assert.Equal(new[] { "コピー", "コピー形式変更", "選択ファイルをさらにGrep", "選択行を置換", "すべて選択", "s02", "外部ビューアで開く", "送る", "コード変換", "s01",
				"前の検出ファイル", "次の検出ファイル", "左のタブ", "右のタブ", "s03", "表示列カスタマイズ", "並べ替え", "一覧プレビュー欄分割", "表示設定" }, list.Items.Select(i => i.Name));
			Dictionary<string, ToolStripItem> items = list.Items.ToDictionary(i => i.Name);
			Assert.IsType<ToolStripMenuItemEx>(items["コピー"]);
			Assert.IsType<ToolStripSeparator>(items["s02"]);
			Assert.Equal("コピー[&C]", items["コピー"].Text);
			Assert.Equal("　コピー形式変更[&S]", items["コピー形式変更"].Text);
			Assert.Equal("文字・改行コード等変換[&V]", items["コード変換"].Text);
			Assert.NotNull(items["コピー"].Image);
			Assert.Null(items["コピー形式変更"].Image);
			Assert.False(((ToolStripMenuItem)items["コピー"]).CheckOnClick);
			// A NotAdd item is made all the same, for the menu that adds it itself.
			var substitute = (ToolStripMenuItem)Field(list, "Substitute");
			Assert.Equal("一部Htmlタグを「＜」⇒「≪」に置換[&S]", substitute.Text);
			Assert.True(substitute.CheckOnClick);
			Assert.Equal(@"ごみ箱[&\]", ((ToolStripItem)Field(list, "ごみ箱")).Text);

			// A field of another type (the nested menu) is left to the subclass; its items carry Tags.
			Assert.DoesNotContain(help.Items, i => i.Name == "ToolTip");
			var tip = (FixedMenuBase)Field(help, "ToolTip");
			Assert.Equal(new object[] { ToolHintDisplayStyle.ToolTipTitle, ToolHintDisplayStyle.ShortcutKeys, ToolHintDisplayStyle.Description, ToolHintDisplayStyle.MenuItem, ToolHintDisplayStyle.AccessKey },
				tip.Items.Select(i => i.Tag));
			Assert.All(tip.Items, i => Assert.True(((ToolStripMenuItem)i).CheckOnClick));

			// One hint per HintItem field, NotAdd items included, titled by prefix and text.
			List<ToolHint> hints = list.ToolHint("[一覧]").ToList();
			Assert.Equal(18, hints.Count);
			Assert.Equal("[一覧]コピー", hints[0].Title);
			ToolHint hint = hints.Single(h => h.Component == substitute);
			Assert.Equal("[一覧]一部Htmlタグを「＜」⇒「≪」に置換", hint.Title);
			Assert.StartsWith("Excelの仕様不具合", hint.Remarks);
		}

		[Fact]
		public void A_shortcut_acts_on_the_first_registration_that_can_take_it() {
			MainForm f = Open(false, "/d", Dir, "/c", "foo");
			int executes = 0;
			f.Execute.Click += (s, e) => executes++;

			// Return comes after the Keys.Modifiers marker: only shown, left to the AcceptButton.
			Assert.False(Key(f, Keys.Return));
			Assert.Equal(0, executes);
			Assert.True(Key(f, Keys.F5));
			Assert.Equal(1, executes);
			f.Execute.Enabled = true;
			// Escape belongs to Abort first; disabled, it passes to the keyword box.
			f.Abort.Enabled = false;
			Assert.True(Key(f, Keys.Escape));
			Assert.True(f.UcCond.Keyword.Focused);
			// Ctrl+B: the file-name entry's condition fails, the keyword's option takes it.
			bool zenhan = f.UcCond.IgnoreZenhan.Checked, fileZenhan = f.UcCond.FileNameIgnoreZenhan.Checked;
			Assert.True(Key(f, Keys.Control | Keys.B));
			Assert.NotEqual(zenhan, f.UcCond.IgnoreZenhan.Checked);
			Assert.Equal(fileZenhan, f.UcCond.FileNameIgnoreZenhan.Checked);
			// A tab page is selected.
			var tabs = (TabControl)Field(f, "TabControl");
			tabs.SelectedTab = f.TabMatch;
			Assert.True(Key(f, Keys.Alt | Keys.D1));
			Assert.Same(f.TabFile, tabs.SelectedTab);
		}

		[Fact]
		public void Key_texts_and_the_Alt_access_key_badges() {
			MainForm f = Open(false, "/d", Dir, "/c", "foo");
			var list = (FixedMenuBase)Field(f, "ListMenuItems");
			ToolStripMenuItem copy = list.Items.OfType<ToolStripMenuItem>().First(), all = list.Items.OfType<ToolStripMenuItem>().Single(i => i.Name == "すべて選択");

			// Shown keys include those after the marker, not the marker; menu items show them too.
			Assert.Equal("F5, Return", f.ShortcutKeys.Get(f.Execute).ShortcutKeyDisplayString());
			Assert.Equal("Ctrl+':', Alt+':', Ctrl+`, Alt+W", f.ShortcutKeys.Get(f.UcCond.FileNamePartialMatch).ShortcutKeyDisplayString());
			Assert.Equal("Ctrl+C, Ctrl+Insert", copy.ShortcutKeyDisplayString);
			Assert.Equal("Ctrl+A", all.ShortcutKeyDisplayString);
			Assert.Equal("", f.ShortcutKeys.Get(f.UcCond).ShortcutKeyDisplayString());

			// Alt alone: one badge per visible entry with a one-character Alt key.
			Key(f, Keys.Menu | Keys.Alt);
			var badges = (List<ToolTip>)Field(f.ToolHint, "AccessKey");
			var texts = new Dictionary<ToolTip, string>();
			foreach (ToolTip t in badges) t.Draw += (s, e) => texts[t] = e.ToolTipText;
			Until(() => texts.Count == badges.Count);
			Assert.Contains("D", texts.Values);    // Alt+D, the target path
			Assert.Contains(":", texts.Values);    // Alt+OemSemicolon, without its quotes
			Assert.Contains("1", texts.Values);    // Alt+1, a tab page
			Assert.All(texts.Values, t => Assert.Equal(1, t.Length));    // none for Alt+Home and the like
			// Releasing Alt takes them away.
			var up = new Message { Msg = 0x101, WParam = (IntPtr)0x12 };
			typeof(FormEx2).GetMethod("ProcessKeyPreview", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { up });
			Assert.Null(Field(f.ToolHint, "AccessKey"));
		}
	}
}
