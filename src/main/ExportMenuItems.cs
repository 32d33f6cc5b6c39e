/*
 * Builds the export menu of the main window and wires it to the window's current search result.
 * The constructor stores the owning form and runs Init, which first syncs enabled states and then
 * attaches one click handler per menu item. Copy and save handlers read MainForm.GrepResult and
 * turn it into text through an ExportMode object. Copied text goes through SetText, and files are
 * written with the character encoding of the chosen export type. SetEnabled ties every item, and
 * the parent ExportMenu, to whether a result exists, so it has to run again whenever GrepResult
 * changes.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using TresGrep.src.ctl;
using TresGrep.src.result;
using TresGrep.src.common;
using TresGrep.Properties;

namespace TresGrep.src.main
{
	partial class MainForm
	{
		partial class Def
		{
			/// <summary>
			/// 出力設定
			/// </summary>
			internal class ExportMenuItems : FixedMenuBase
			{
				/// <summary>
				/// Init subscribes to these fields, so they must be non-null by the time the
				/// constructor body runs.
				/// </summary>
				[FixedMenuBase.HintItem(Description = "検索結果をクリップボードにコピーします。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "T", ImageResourceName = "Files")]
				internal ToolStripMenuItemEx タブ区切りで結果全件コピー;

				[FixedMenuBase.HintItem(Description = "検索結果をクリップボードにコピーします。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "U", ImageResourceName = "Files")]
				internal ToolStripMenuItemEx UnixGrep形式で結果全件コピー;

				internal ToolStripSeparator s01;

				[FixedMenuBase.HintItem(Description = "検索結果をテキストファイルに出力します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "S", ImageResourceName = "Save")]
				internal ToolStripMenuItemEx ファイルに保存;

				internal ToolStripSeparator s02;

				[FixedMenuBase.HintItem(Description = "検索条件・検索結果のサマリを表示します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "R")]
				internal ToolStripMenuItemEx 検索結果概要を表示;

				[FixedMenuBase.HintItem(Description = "検索結果の一覧表示内容を破棄します。")]
				[FixedMenuBase.AutoGenerateOption(AccessKey = "F")]
				internal ToolStripMenuItemEx 検索結果をクリア;

				private MainForm MainForm;

				internal ExportMenuItems(MainForm MainForm)
				{
					// Stored before Init because SetEnabled and every handler read GrepResult
					// through this reference.
					this.MainForm = MainForm;

					Init();
				}

				private void Init()
				{
					//-------------------------------------------------------------
					// 初期化 
					//-------------------------------------------------------------
					SetEnabled();

					//-------------------------------------------------------------
					// 検索結果 欄 メニュー 
					//-------------------------------------------------------------
					#region [検索結果 欄 メニュー]
					タブ区切りで結果全件コピー.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						// コピー処理
						if (MainForm.GrepResult != null)
						{
							// The result is passed both to the TSV constructor and to Execute; the
							// text then goes through SetText, not straight to the clipboard.
							var text = new ExportMode.TSV(MainForm.GrepResult, true).Execute(MainForm.GrepResult);
							SetText(text);
						}
					});
					UnixGrep形式で結果全件コピー.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						// コピー処理
						if (MainForm.GrepResult != null)
						{
							var text = new ExportMode.Text().Execute(MainForm.GrepResult);
							SetText(text);
						}
					});
					ファイルに保存.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						// Also stops the dialog from opening if the result was cleared after the
						// menu was enabled.
						if (MainForm.GrepResult == null) { return; }
						using (var oDialog = new SaveFileDialog())
						{
							// The last export type that was saved successfully picks the dialog's
							// starting filter and the default extension.
							var type = XTypeSafeEnum.TryParse(ExportFileType.Values, Settings.Default.ExportFileType);
							oDialog.Title = "検索結果保存";
							var sb = new StringBuilder();
							foreach(var t in ExportFileType.Values)
							{
								if (sb.Length > 0) { sb.Append("|"); }
								// Each type adds a display/pattern pair; for a type named TSV with
								// extension ".tsv" this appends "TSV(*.tsv)|*.tsv", with "|"
								// between pairs.
								sb.Append(t.Name + "(*" + t.Extension + ")|*" + t.Extension);
							}
							oDialog.Filter = sb.ToString();
							// FilterIndex is 1-based, so the array position of the stored type
							// gets 1 added; the first type gives index 1.
							oDialog.FilterIndex = Array.IndexOf(ExportFileType.Values, type) + 1;
							// The default name stamps the search end time as yyyyMMdd_HHmmss
							// between "GrepResult" and the extension.
							oDialog.FileName = "GrepResult" + MainForm.GrepResult.EndDateTime.ToString("yyyyMMdd_HHmmss") + type.Extension;
							oDialog.RestoreDirectory = true;
							if (oDialog.ShowDialog() == DialogResult.OK)
							{
								// The type is taken from the filter the user left selected, not
								// from the extension typed, converting the 1-based index back to
								// an array position.
								var fm = ExportFileType.Values[oDialog.FilterIndex - 1];
								var mode = fm.ExportMode(MainForm.GrepResult);
								try
								{
									File.WriteAllText(oDialog.FileName, mode.Execute(MainForm.GrepResult), fm.CharCode.GetEncoding());
									// The setting only changes after the write succeeds, so a
									// failed save keeps the previous default type.
									Settings.Default.ExportFileType = fm.Name;
								}
								catch (Exception x)
								{
									MessageBox.Show("ファイル出力に失敗しました" + Environment.NewLine + x.Message,
										"検索結果保存", MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}
							}
						}
					});
					検索結果概要を表示.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						if (MainForm.GrepResult == null) { return; }
						var sb = new StringBuilder();
						foreach (var item in ExportMode.Description(MainForm.GrepResult))
						{
							// Each summary entry becomes one tab-separated "key<TAB>value" line in
							// the preview pane.
							sb.AppendLine(item.Key + "\t" + item.Value);
						}
						MainForm.UcPreview.Show("検索結果概要", sb.ToString());
					});
					検索結果をクリア.Click += new EventHandler(delegate(object sender, EventArgs e)
					{
						// Resets the whole window through MainForm.Init, not just the export list.
						MainForm.Init();
					});
					#endregion
				}

				/// <summary>
				/// 検索結果のクリップボードコピー
				/// </summary>
				private void SetText(string text)
				{
					try
					{
						// Text goes through ExportMode.Substitute before it is placed on the
						// clipboard as Unicode text; clipboard errors are shown to the user rather
						// than thrown.
						Clipboard.SetText(ExportMode.Substitute(text), TextDataFormat.UnicodeText);
					}
					catch (Exception x)
					{
						MessageBox.Show("コピーできませんでした。\n" + x.Message, "クリップボード操作エラー",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

				/// <summary>
				/// 活性制御
				/// </summary>
				internal void SetEnabled()
				{
					// One flag drives the parent menu and all five items, so they all switch on or
					// off together.
					var enable = (MainForm.GrepResult != null);
					MainForm.ExportMenu.Enabled = enable;
					タブ区切りで結果全件コピー.Enabled = enable;
					UnixGrep形式で結果全件コピー.Enabled = enable;
					ファイルに保存.Enabled = enable;
					検索結果概要を表示.Enabled = enable;
					検索結果をクリア.Enabled = enable;
				}
			}
		}
	}
}
