/*
 * Builds the main window's file menu, which sets search targets, handles project and
 * search-condition files, clears histories and closes windows. The constructor takes the condition
 * panel from the form, then Init attaches a handler to each item. The folder, file and clipboard
 * commands all end in UcCond.Validate on the target path. Holding Ctrl at that point adds the new
 * entries in front of the current path text, joined with ";", instead of replacing it. The
 * project-switch and history-clear submenus both use the form's shared MainForm.DropDown and
 * refill it each time it opens. Project files go through MainForm.ChangeProject, while condition
 * files load into or save from UcCond.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using TresGrep.src.common;
using TresGrep.Properties;

namespace TresGrep.src.main
{
	partial class MainForm
	{
		partial class Def
		{
			/// <summary>
			/// 検索対象設定
			/// </summary>
			internal class TargetMenuItems : FixedMenuBase
			{
				/// <summary>
				/// Init subscribes to these fields, so they must be non-null by the time the
				/// constructor body runs.
				/// </summary>
				[FixedMenuBase.HintItem(Description = "フォルダ選択ダイアログで検索対象フォルダを指定します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "D", ImageResourceName = "Folder")]
				internal ToolStripMenuItemEx フォルダ選択;

				[FixedMenuBase.HintItem(Description = "ファイル選択ダイアログで検索対象ファイルを指定します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "F", ImageResourceName = "File")]
				internal ToolStripMenuItemEx ファイル選択;

				[FixedMenuBase.HintItem(Description = "クリップボード内のファイル・フォルダを検索対象に設定します。\n（Ctrl＋クリックで現在の検索対象パスに追加します）")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "P", ImageResourceName = "Clipboard")]
				internal ToolStripMenuItemEx クリップボードからパス指定;

				[FixedMenuBase.HintItem(Description = "クリップボード内のテキスト内容を一時ファイルに保存し、検索対象とします。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "V", ImageResourceName = "Grep")]
				internal ToolStripMenuItemEx クリップボードの文字列を検索;

				internal ToolStripSeparator s01;

				[FixedMenuBase.HintItem(
					Description = "これまでに使用した検索プロジェクトを一覧表示します。\n各プロジェクトへの切り替え／解除ができます。",
					Remarks = "プロジェクトを右クリックすると、メンテナンスサブメニューが表示されます。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "C")]
				internal ToolStripMenuItemEx プロジェクト切り替え;

				[FixedMenuBase.HintItem(Description = "「*.tgprj」ファイルに保存された検索プロジェクトを読み込みます。\nプロジェクトモードに移行します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "R", ImageResourceName = "Open")]
				internal ToolStripMenuItemEx プロジェクトを開く;

				[FixedMenuBase.HintItem(Description = "現在の検索条件および履歴を「*.tgprj」ファイルに保存します。\n検索プロジェクトモードに移行し、検索条件・履歴等を別グループとして管理します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "E", ImageResourceName = "Save", Text = "プロジェクトを作成・保存")]
				internal ToolStripMenuItemEx プロジェクトを作成保存;

				internal ToolStripSeparator s02;

				[FixedMenuBase.HintItem(Description = "「*.tgcond」ファイルに保存された検索条件を読み込み、復元します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "O", ImageResourceName = "Open")]
				internal ToolStripMenuItemEx 検索条件を読み出す;

				[FixedMenuBase.HintItem(Description = "現在の検索条件を「*.tgcond」ファイルに保存します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "S", ImageResourceName = "Save")]
				internal ToolStripMenuItemEx 検索条件を保存;

				internal ToolStripSeparator s03;

				[FixedMenuBase.HintItem(Description = "現在の検索条件で新しい検索ウィンドウを開きます。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "N")]
				internal ToolStripMenuItemEx 新しいウィンドウでGrep;

				[FixedMenuBase.HintItem(Description = "コンボボックスの検索条件履歴などを全消去します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "H")]
				internal ToolStripMenuItemEx 検索条件履歴消去;

				internal ToolStripSeparator s04;

				[FixedMenuBase.HintItem(Description = "このウィンドウを閉じます。Shift同時押しで全ウィンドウを閉じます。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "X")]
				internal ToolStripMenuItemEx 終了;

				private MainForm MainForm;
				private UcCond UcCond;

				/// <summary>
				/// The menu button these items drop down from.
				/// </summary>
				internal ToolStripDropDownItem TargetMenu
				{
					// Read through UcCond on each access, so it returns whatever menu the
					// condition panel holds at that moment.
					get { return UcCond.TargetMenu; }
				}

				/// <summary>
				/// No other menu in this window holds these items, so this is null.
				/// </summary>
				internal ToolStripItem LeftMenu
				{
					get { return null; }
				}

				internal TargetMenuItems(MainForm MainForm)
				{
					this.MainForm = MainForm;
					// MainForm.UcCond must already exist when this object is built; the handlers
					// use this saved reference.
					this.UcCond = MainForm.UcCond;
					Init();
				}

				private void Init()
				{
					#region [ファイル 欄 メニュー]
					//-------------------------------------------------
					// メニュー 
					//-------------------------------------------------
					フォルダ選択.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						using (var oFolderBrowserDialog = new FolderBrowserDialog())
						{
							oFolderBrowserDialog.Description = "検索対象フォルダ選択（変更、Ctrl＋[OK]だと追加）";
							// The dialog opens at the root of the current target path list.
							oFolderBrowserDialog.SelectedPath = UcCond.CreateTargetPathList().PathRoot;
							oFolderBrowserDialog.ShowNewFolderButton = false;
							if (oFolderBrowserDialog.ShowDialog() == DialogResult.OK)
							{
								var path = oFolderBrowserDialog.SelectedPath;
								// ModifierKeys is read after the dialog closes, so Ctrl must be
								// held when OK is pressed; picking C:\a with C:\b in the box gives
								// "C:\a;C:\b".
								if (ModifierKeys.HasFlag(Keys.Control))
								{
									path += ";" + UcCond.TargetPath.ComboBox.Text;
								}
								// The path goes through the condition panel's target-path
								// validation and is not written into the combo box directly.
								UcCond.Validate(UcCond.ValidationTargetEnum.TargetPath, path);
							}
						}
					});
					ファイル選択.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						using (var oOpenFileDialog = new OpenFileDialog())
						{
							oOpenFileDialog.Title = "検索対象ファイル選択（変更、Ctrl＋[OK]だと追加）";
							oOpenFileDialog.InitialDirectory = UcCond.CreateTargetPathList().PathRoot;
							oOpenFileDialog.RestoreDirectory = true;
							oOpenFileDialog.Multiselect = true;
							// With both existence checks off, a typed name that does not exist on
							// disk is still accepted as a target.
							oOpenFileDialog.CheckFileExists = false;
							oOpenFileDialog.CheckPathExists = false;
							if (oOpenFileDialog.ShowDialog() == DialogResult.OK)
							{
								// Several selected files become one ";"-separated path string.
								var path = string.Join(";", oOpenFileDialog.FileNames);
								if (ModifierKeys.HasFlag(Keys.Control))
								{
									path += ";" + UcCond.TargetPath.ComboBox.Text;
								}
								UcCond.Validate(UcCond.ValidationTargetEnum.TargetPath, path);
							}
						}
					});
					クリップボードからパス指定.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						try
						{
							// Starts empty so the first dropped file is added without a leading
							// ";".
							string path = "";
							// A file drop list from Explorer takes priority over plain text; text
							// is trimmed of path separators so a trailing ";" does not add an
							// empty entry. (Mono reports a file drop list for any text but gives
							// null for it, so that case falls through to the text.)
							if (Clipboard.ContainsFileDropList() && Clipboard.GetFileDropList() != null)
							{
								foreach (var item in Clipboard.GetFileDropList())
								{
									if (!string.IsNullOrEmpty(path)) { path += ";"; }
									path += item;
								}
							}
							else if (Clipboard.ContainsText())
							{
								path = Clipboard.GetText().Trim(PathUtil.PATH_SEPARATOR);
							}
							// If the clipboard gave no usable path, nothing is validated, even
							// when Ctrl is held.
							if (!string.IsNullOrEmpty(path))
							{
								if (ModifierKeys.HasFlag(Keys.Control))
								{
									path += ";" + UcCond.TargetPath.ComboBox.Text;
								}
								UcCond.Validate(UcCond.ValidationTargetEnum.TargetPath, path);
							}
						
						}
						catch (Exception) { }
					});
					クリップボードの文字列を検索.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						// Every click overwrites the same file under the program's path with the
						// current clipboard text as UTF-8.
						var path = Program.GetFullPath("クリップボード文字列.txt");
						try
						{
							using (var stream = new StreamWriter(path, false, Encoding.UTF8))
							{
								stream.Write(Clipboard.GetText());
							}
						}
						catch (Exception) { path += "<使用不可>"; }
						UcCond.Validate(UcCond.ValidationTargetEnum.TargetPath, path);
					});
					#endregion

					#region [プロジェクト 欄 メニュー]
					//-------------------------------------------------
					// プロジェクト 
					//-------------------------------------------------
					プロジェクト切り替え.DropDown = MainForm.DropDown;
					// The list is rebuilt every time it opens, so projects added or removed since
					// the last opening show up.
					プロジェクト切り替え.DropDownOpening += new EventHandler(delegate(object sender, EventArgs e)
					{
						// A null FileInfo means no project file is loaded, that is, the default
						// project is active.
						var nowPath = UcCond.CondHistories.FileInfo == null ? null : UcCond.CondHistories.FileInfo.FullName;
						var dd = MainForm.DropDown;
						dd.Items.Clear();
						dd.Items.Add(new ToolStripMenuItemEx("既定のプロジェクト", new EventHandler(delegate(object s2, EventArgs e2)
							{
								MainForm.ChangeProject(null);
							}))
						{
							// A null Tag means "leave project mode". The item is checked and
							// disabled while the default project is already active, and its
							// tooltip only appears when a project is active and tooltips are
							// turned on.
							Tag = null,
							CheckState = (nowPath == null ? CheckState.Checked : CheckState.Unchecked),
							Enabled = (nowPath != null),
							ToolTipText = ctl.ToolHint.ShowItemToolTips((ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle) && nowPath != null ? "プロジェクトモードを解除します。" : null
						});
						// Project entries start at index 2, after the default item at 0 and this
						// separator at 1.
						dd.Items.Add(new ToolStripSeparator() { Enabled = false });
						foreach (var path in CondHistories.Projects())
						{
							var title = Path.GetFileNameWithoutExtension(path);
							var fi = new FileInfo(path);
							if (!fi.Exists)
							{
								// Projects whose file is missing stay in the list, marked with "??
								// ", and always show the submenu arrow so they can be removed.
								title = "?? " + title;
							}
							// Paths are compared ignoring case, so a project loaded under a
							// different case still counts as the current one.
							var cur = (string.Equals(path, nowPath, StringComparison.OrdinalIgnoreCase));
							dd.Items.Add(new ToolStripMenuItemEx(title,
								new EventHandler(delegate(object s2, EventArgs e2)
								{
									// The clicked item's own Tag is read, so each entry switches
									// to the path stored on it.
									MainForm.ChangeProject(((ToolStripItem)s2).Tag as string);
								}))
							{
								// The active project is checked and disabled, so choosing it again
								// does nothing.
								Tag = path,
								CheckState = (cur ? CheckState.Checked : CheckState.Unchecked),
								Enabled = (!cur),
								ForeColor = Settings.Default.ForeColor_Favorite,
								DisplaySubItemsArrowAlways = !fi.Exists,
								SubItems = new ToolStripMenuSubItem[] {
									new ToolStripMenuSubItem("プロジェクト履歴一覧から除去(&D)", new EventHandler(RemoveProject), new Keys[] { Keys.Delete }, "一覧でDelete")
								},
								ToolTipText = fi.FullName + Environment.NewLine +
									(fi.Exists ? "（前回検索：" + XFormat.Format(fi.LastWriteTime) + "）" : "（ファイルが見つかりません）") +
									(cur ? "" : " 右クリックでメンテナンスを行います。")
							});
						}
						// Highlights the first enabled item among the first project, the second
						// project, then the default item. When the first project is current, index
						// 3 is picked. When nothing is enabled at those positions, nothing is
						// selected.
						foreach (var selidx in new int[] {2, 3, 0})
						{
							if (dd.Items.Count > selidx && dd.Items[selidx].Enabled)
							{
								dd.Items[selidx].Select();
								Console.WriteLine(selidx);
								break;
							}
						}
					});
					プロジェクトを開く.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						using (var dialog = new OpenFileDialog())
						{
							dialog.Title = "検索プロジェクトを開く";
							dialog.Filter = "TresGrep検索プロジェクト(*.tgprj)|*.tgprj";
							dialog.RestoreDirectory = true;
							if (dialog.ShowDialog() == DialogResult.OK)
							{
								// Opening a project file goes straight into project mode with that
								// file.
								MainForm.ChangeProject(dialog.FileName);
							}
						}
					});
					プロジェクトを作成保存.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						using (var dialog = new SaveFileDialog())
						{
							dialog.Filter = "TresGrep検索プロジェクト(*.tgprj)|*.tgprj";
							// The default name carries the current date as yyMMdd.
							dialog.FileName = "Grep" + DateTime.Now.ToString("yyMMdd") + ".tgprj";
							dialog.Title = "検索プロジェクトの保存";
							dialog.RestoreDirectory = true;
							if (dialog.ShowDialog() == DialogResult.OK)
							{
								// The current conditions are stored into the history object before
								// it is serialized, so the file holds both the conditions and the
								// histories.
								UcCond.CondHistories.Cond = UcCond.CreateCond();
								try
								{
									using (var stream = new StreamWriter(dialog.FileName))
									{
										stream.Write(UcCond.CondHistories.ToHistoryString());
									}
									MessageBox.Show("保存しました。", "保存完了", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
									// The window only switches to the new project after the write
									// has succeeded and the confirmation was shown.
									MainForm.ChangeProject(dialog.FileName);
								}
								catch (Exception x)
								{
									Program.Log(x);
									MessageBox.Show("保存できませんでした。\n" + x.Message,
										"保存エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
							}
						}
					});
					#endregion

					#region [条件 欄 メニュー]
					//-------------------------------------------------
					// 条件 欄 メニュー 
					//-------------------------------------------------
					検索条件を読み出す.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						using (var dialog = new OpenFileDialog())
						{
							dialog.Title = "検索条件の読み込み・復元";
							// Project files are accepted too, which lets the conditions be read
							// out of a .tgprj without entering project mode.
							dialog.Filter = "TresGrep検索条件(*.tgcond;*.tgprj)|*.tgcond;*.tgprj";
							dialog.RestoreDirectory = true;
							if (dialog.ShowDialog() == DialogResult.OK)
							{
								var cond = Cond.Read(dialog.FileName);
								// When Cond.Read returns null, the current conditions are left as
								// they are.
								if (cond != null)
								{
									UcCond.LoadCond(cond);
								}
							}
						}
					});
					検索条件を保存.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						using (var dialog = new SaveFileDialog())
						{
							dialog.Filter = "TresGrep検索条件(*.tgcond)|*.tgcond";
							dialog.FileName = "Grep" + DateTime.Now.ToString("yyMMddHHmm") + ".tgcond";
							dialog.Title = "検索条件の保存";
							dialog.RestoreDirectory = true;
							if (dialog.ShowDialog() == DialogResult.OK)
							{
								try
								{
									using (var stream = new StreamWriter(dialog.FileName))
									{
										// The conditions are built inside the try block, so a
										// failure there is reported the same way as a write
										// failure.
										var cond = UcCond.CreateCond();
										stream.Write(cond.ToHistoryString());
									}
									MessageBox.Show("保存しました。", "保存完了", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
								}
								catch (Exception x)
								{
									Program.Log(x);
									MessageBox.Show("保存できませんでした。\n" + x.Message,
										"保存エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
							}
						}
					});
					新しいウィンドウでGrep.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						// The current window is saved before the new one is built from its
						// conditions.
						MainForm.Save();
						// The new window gets a fresh snapshot of the conditions but the same
						// CondHistories object as this window.
						var mainForm = new MainForm(UcCond.CreateCond(), UcCond.CondHistories, false);
						mainForm.Show();
					});
					検索条件履歴消去.DropDown = MainForm.DropDown;
					// Each entry clears one history list through UcCond.ClearFavorites; the shared
					// drop-down is refilled on every opening.
					検索条件履歴消去.DropDownOpening += new EventHandler(delegate(object sender, EventArgs e)
					{
						var dd = MainForm.DropDown;
						dd.Items.Clear();
						dd.Items.Add(new ToolStripMenuItemEx("対象パス履歴(&D)",
							new EventHandler(delegate(object s2, EventArgs e2)
							{
								UcCond.ClearFavorites(UcCond.CondHistories.TargetPathCond);
							})));
						dd.Items.Add(new ToolStripMenuItemEx("ファイルマスク履歴(&N)",
							new EventHandler(delegate(object s2, EventArgs e2)
							{
								UcCond.ClearFavorites(UcCond.CondHistories.FileNameCond);
							})));
						dd.Items.Add(new ToolStripMenuItemEx("キーワード履歴(&S)",
							new EventHandler(delegate(object s2, EventArgs e2)
							{
								UcCond.ClearFavorites(UcCond.CondHistories.KeywordCond);
							})));
						dd.Items.Add(new ToolStripMenuItemEx("タイムスタンプ条件履歴(&T)",
							new EventHandler(delegate(object s2, EventArgs e2)
							{
								UcCond.ClearFavorites(UcCond.CondHistories.TimestampCond);
							})));
						dd.Items.Add(new ToolStripMenuItemEx("サイズ条件履歴(&M)",
							new EventHandler(delegate(object s2, EventArgs e2)
							{
								UcCond.ClearFavorites(UcCond.CondHistories.SizeCond);
							})));
						dd.Items.Add(new ToolStripMenuItemEx("フィルタ(&L)",
							new EventHandler(delegate(object s2, EventArgs e2)
							{
								UcCond.ClearFavorites(UcCond.CondHistories.FilterCond);
							})));
					});
					#endregion

					#region [終了]
					//-------------------------------------------------
					// 終了 
					//-------------------------------------------------
					終了.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						// With Shift held, every other open form is closed before this one.
						if ((ModifierKeys & Keys.Shift) > 0)
						{
							var forms = Application.OpenForms;
							// The loop runs backwards because a closed form can leave OpenForms,
							// which would shift the indexes of the forms after it.
							for (var i = forms.Count - 1; i >= 0; i--)
							{
								// This window is skipped here so that it closes last, and forms
								// already disposed are left alone.
								if (!ReferenceEquals(MainForm, forms[i]) && !forms[i].IsDisposed)
								{
									forms[i].Close();
								}
							}
						}
						MainForm.Close();
					});
					#endregion
				}

				/// <summary>
				/// プロジェクト履歴を1件削除
				/// </summary>
				private void RemoveProject(object sender, EventArgs e)
				{
					var item = sender as ToolStripItem;
					if (item != null)
					{
						// The sender's Tag is expected to hold the project path to remove from the
						// history.
						CondHistories.Remove(item.Tag as string);
						// Reopening the parent menu and then the project submenu fires
						// DropDownOpening again, so the list is rebuilt without the removed entry.
						UcCond.TargetMenu.ShowDropDown();
						プロジェクト切り替え.ShowDropDown();
					}
				}
			}
		}
	}
}
