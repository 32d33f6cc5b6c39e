/*
 * Builds the keyword input-mode drop-down on the condition control. The drop-down holds four
 * checkable options, saved together as one flag set in application settings, followed by the
 * favorite and recent keyword history entries. Toggling any option rebuilds the whole flag set
 * from the checked items, saves it and refreshes the condition control. The items are rebuilt each
 * time the drop-down opens, so history edits show up on the next opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TresGrep.src.common;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using TresGrep.src.grep;
using TresGrep.src.result;
using P = TresGrep.Properties;

namespace TresGrep.src.main {
	public partial class MainForm : FormEx2 {
		private static partial class Def {
			/// <summary>
			/// The Tag on each option is the InputModeEnum flag that option adds to the saved set
			/// when it is checked.
			/// </summary>
			internal class InputModeMenuItems : FixedMenuBase {
				[AutoGenerateOption(AccessKey = "M", CheckOnClick = true, Tag = InputModeEnum.複数行入力)]
				[HintItem(
					Description =
					"チェックすると、検索キーワードを複数行テキストボックスで入力できます。\r\n" +
					"入力欄の縦幅は、テキストボックス下端をマウスで上下にドラッグして変更できます。"
				)]
				internal ToolStripMenuItemEx 複数行入力;
				/// <summary>
				/// This option is indented under the multiline option because SetEnabled enables it
				/// only while that option is checked.
				/// </summary>
				[AutoGenerateOption(AccessKey = "X", CheckOnClick = true, Indent = 1, Tag = InputModeEnum.横スクロールバー表示)]
				[HintItem(
					 Description = 
					 "チェックすると、複数行テキストボックスは右端で折り返さなくなります。"
				)]
				internal ToolStripMenuItemEx 横スクロールバー表示;
				[AutoGenerateOption(AccessKey = "V", CheckOnClick = true, Tag = InputModeEnum.入力欄右クリックで正規表現挿入)]
				[HintItem(
					 Description = 
					 "チェックありの場合、正規表現ONなら\r\n" +
					 "キーワード入力欄の右クリックメニューが「よく使う正規表現の一覧」になります。",
					 Remarks = 
					 "表示されたメニュー項目をクリックすると、入力欄にその正規表現が挿入されます。\r\n" +
					 "TresGrepで利用可能な正規表現については、「正規表現検索について」の説明を参照してください。"
				)]
				internal ToolStripMenuItemEx 入力欄右クリックで正規表現挿入;
				internal ToolStripSeparator s01;

				[AutoGenerateOption(AccessKey = "W", CheckOnClick = true, Tag = InputModeEnum.プルダウン履歴でワイルドカード等も復元)]
				[HintItem(
					 Description =
						 "チェックありの場合、プルダウンから履歴を選択した際に\r\n" +
						 "そのキーワードとともに指定されていたワイルドカードオプション指定等も復元します。"
				)]
				internal ToolStripMenuItemEx 履歴のワイルドカード等も復元;

				private MainForm MainForm;
				private UcCond UcCond;

				/// <summary>
				/// UcCond is read from the form here, so it must already exist: Init subscribes to
				/// its controls.
				/// </summary>
				internal InputModeMenuItems(MainForm MainForm) {
					this.MainForm = MainForm;
					this.UcCond = MainForm.UcCond;
					Init();
				}

				private void Init() {
					// Each option is checked when its flag is set in the stored value.
					var InputMode = (InputModeEnum)P.Settings.Default.InputMode;
					this.複数行入力.Checked = InputMode.HasFlag(InputModeEnum.複数行入力);
					this.横スクロールバー表示.Checked = InputMode.HasFlag(InputModeEnum.横スクロールバー表示);
					this.入力欄右クリックで正規表現挿入.Checked = InputMode.HasFlag(InputModeEnum.入力欄右クリックで正規表現挿入);
					this.履歴のワイルドカード等も復元.Checked = InputMode.HasFlag(InputModeEnum.プルダウン履歴でワイルドカード等も復元);
					this.SetEnabled();
					// Handlers are attached only after the initial Checked values are set, so
					// loading the settings does not trigger CheckedChanged and save them again.
					this.複数行入力.CheckedChanged += this.CheckedChanged;
					this.複数行入力.Click +=
						(sender, e) => 
							this.UcCond.InputModeMenu.HideDropDown();
					this.横スクロールバー表示.CheckedChanged += this.CheckedChanged;
					this.入力欄右クリックで正規表現挿入.CheckedChanged += this.CheckedChanged;
					this.履歴のワイルドカード等も復元.CheckedChanged += this.CheckedChanged;
					this.UcCond.KeywordRegex.CheckedChanged += this.SetEnabled;
					this.UcCond.InputModeMenu.DropDownOpening += this.DropDownOpening;
				}

				private void DropDownOpening(object sender, EventArgs e) {
					// Clearing also removes the history entries added on the previous opening, so
					// they are not duplicated; the fixed options are then added back at the top.
					this.UcCond.InputModeMenu.DropDown.Items.Clear();
					this.UcCond.InputModeMenu.DropDown.Items.AddRange(new ToolStripItem[] {
						複数行入力,
						横スクロールバー表示,
						入力欄右クリックで正規表現挿入,
						s01,
						履歴のワイルドカード等も復元,
					});
					var history = this.UcCond.CondHistories.KeywordCond;
					var cond    = this.UcCond.CreateKeywordCond();
					// Favorites get letter access keys without M, V, W and X, which the fixed
					// options use. Recents get digits, so only the first ten recents have an
					// access key.
					this.CreateCondMenuItem(cond, history.Favorites, favorites: true, accessKeys: "ABCDEFGHIJKLNOPQRSTU");
					this.CreateCondMenuItem(cond, history.Recents  , favorites: false, accessKeys: "1234567890");
				}

				private bool CreateCondMenuItem(KeywordCond value, KeywordCond[] values, bool favorites, string accessKeys) {
					bool condIsExists = false;
					// A null or empty list adds nothing, not even the separator.
					if (values == null || values.Length == 0) return false;
					this.UcCond.InputModeMenu.DropDown.Items.Add(new ToolStripSeparator() {
						Enabled = false
					});
					// Every entry shares this one sub-item array. Each handler updates the
					// history, refreshes the combo box and reopens the drop-down so that it is
					// rebuilt.
					var subitems = new ToolStripMenuSubItem[] {
						new ToolStripMenuSubItem( "固定履歴の一番上へ(&Y)", (sender, e) => {
							this.UcCond.CondHistories.Append((sender as ToolStripMenuItem).Tag as KeywordCond, true);
							this.UcCond.UpdateComboHistories(this.UcCond.CondHistories.KeywordCond);
							this.UcCond.InputModeMenu.ShowDropDown();
						}, new Keys[]{ Keys.Control | Keys.D },     "一覧でCtrl+D"),
						new ToolStripMenuSubItem( "削除(&X)", (sender, e) => {
							this.UcCond.CondHistories.Remove((sender as ToolStripMenuItem).Tag as KeywordCond);
							this.UcCond.UpdateComboHistories(this.UcCond.CondHistories.KeywordCond);
							this.UcCond.InputModeMenu.ShowDropDown();
						}, new Keys[]{ Keys.Delete             },   "一覧でDelete"),
					};
					for (int i = 0; i < values.Length; ++i) {
						var text = TextUtil.Compress(values[i].Keyword, 25);
						// The ellipsis is added only when the keyword is longer than 25 characters
						// and the compressed text is exactly 25 characters long.
						if (values[i].Keyword.Length > 25 && text.Length == 25) text += "...";
						// Doubled ampersands show as literal characters instead of marking an
						// access key. For example, favorite index 2 gets the prefix "&C) ".
						var menuText = text.Replace("&", "&&");
						if (accessKeys != null && i < accessKeys.Length) menuText = "&" + accessKeys[i] + ") " + menuText; 
						var item = new ToolStripMenuItemEx(menuText, (sender, e) => {
							var cond = (sender as ToolStripMenuItem).Tag as KeywordCond;
							var includeOption = 0 == ((InputModeEnum)P.Settings.Default.InputMode & InputModeEnum.プルダウン履歴でワイルドカード等も復元);
							this.UcCond.LoadCond(cond, includeOption);
						}) {
							Tag      = values[i],
							SubItems = subitems
						};
						// The entry equal to the current keyword condition is shown indeterminate,
						// always shows its sub-item arrow and gets no tooltip.
						if (values[i].Equals(value)) {
							item.CheckState = CheckState.Indeterminate;
							item.DisplaySubItemsArrowAlways = true;
							condIsExists = true;
						} else {
							item.ToolTipText = "「" + text + "」を検索キーワードにします。";
						}
						if (favorites) item.ForeColor = P.Settings.Default.ForeColor_Favorite;
						this.UcCond.InputModeMenu.DropDown.Items.Add(item);
					}
					return condIsExists;
				}

				private void CheckedChanged(object sender, EventArgs e) {
					var inputMode = InputModeEnum.None;
					// The flag set is rebuilt from scratch. Items whose Tag is not a flag, such as
					// the separator, add None.
					foreach (ToolStripItem item in this.Items) {
						if (item is ToolStripMenuItem && (item as ToolStripMenuItem).Checked) {
							inputMode |= (item.Tag as InputModeEnum?) ?? InputModeEnum.None;
						}
					}
					P.Settings.Default.InputMode = (ushort)inputMode;
					this.UcCond.SetMultiline();
					InsertRegexMenu.Init();
					this.UcCond.UpdateRegexMenu();
					this.SetEnabled();
				}

				private void SetEnabled(object sender, EventArgs e) {
					this.SetEnabled();
				}

				private void SetEnabled() {
					// The horizontal scroll option only affects the multiline box, and regex
					// insertion is only enabled while the regex checkbox is on.
					this.横スクロールバー表示.Enabled = this.複数行入力.Checked;
					this.入力欄右クリックで正規表現挿入.Enabled = this.UcCond.KeywordRegex.Checked;
				}
			}
		}
	}
}
