/*
 * Wires the click and drop-down handlers of two fixed menus in the main search window: one for the
 * file and match result lists, and one for the HTML preview pane. The list handlers check which
 * tab is showing and act on the selection in the matching list manager. Files() and Matches() turn
 * that selection into files or matches whatever the tab, and Find walks a list to the neighbouring
 * row of a different file. Several submenus share the single MainForm.DropDown instance, and each
 * clears and refills it when it opens. PreviewMenuItems hooks the list menu's splitter item, so
 * the list menu must already exist when the preview menu is built.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using TresGrep.src.result;
using TresGrep.src.common;
using TresGrep.src.config;
using TresGrep.src.viewer;
using TresGrep.Properties;

namespace TresGrep.src.main
{
    public partial class MainForm
    {
        /// <summary>
        /// 固定メニュー定義用のクラス。
        /// </summary>
        private static partial class Def
        {
            /// <summary>
            /// 一覧用メニュー定義。
            /// </summary>
            internal partial class ListMenuItems : FixedMenuBase
            {
                /// <summary>
                /// Attaches the list menu handlers. Each delegate reads the tab, selection and
                /// settings from MainForm when it runs, not when it is attached, so it always sees
                /// the current state.
                /// </summary>
                private void Init()
                {
                    // The two tab tests exclude each other, so at most one list's selection is
                    // copied, in the CopyMode of this menu.
                    コピー.Click += delegate
                    {
                        if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                        {
                            CopyMode.Execute(MainForm.GrepResult, MainForm.GrepFile.SelectedItems);
                        }
                        if (MainForm.TabControl.SelectedTab == MainForm.TabMatch)
                        {
                            CopyMode.Execute(MainForm.GrepResult, MainForm.GrepMatch.SelectedItems);
                        }
                    };

                    // 『コピー形式変更』メニュー
                    コピー形式変更.DropDown = MainForm.DropDown;
                    // Rebuilds the copy-format list each time it opens. Items are numbered from 1,
                    // so the mode at index 1 shows as "2) " plus its name. The mode equal to the
                    // current CopyMode is checked. A click stores that mode's name in
                    // Settings.Default.Copy and closes the drop-down.
                    コピー形式変更.DropDownOpening += delegate
                    {
                        // The drop-down is shared with other submenus, so the items of the last
                        // one opened must go first.
                        MainForm.DropDown.Items.Clear();
                        for (int i = 0; i < TresGrep.src.result.CopyMode.Values.Length; i++)
                        {
                            // mode is declared inside the loop body, so each click delegate
                            // captures its own mode. Capturing the loop counter i would give every
                            // delegate the value left after the loop.
                            TresGrep.src.result.CopyMode mode = TresGrep.src.result.CopyMode.Values[i];
                            MainForm.DropDown.Items.Add(new ToolStripMenuItemEx((i + 1).ToString() + ") " + mode.Name, delegate
                            {
                                Settings.Default.Copy = mode.Name;
                                コピー形式変更.HideDropDown();
                            })
                            {
                                // The check state is worked out again from CopyMode on every
                                // opening, so a stale check never persists.
                                CheckOnClick = true,
                                CheckState = (mode == CopyMode) ? CheckState.Checked : CheckState.Unchecked,
                            });
                        }
                        // Substitute is a long-lived item, re-added after each Clear, with its
                        // check refreshed from the setting so it shows the current value.
                        MainForm.DropDown.Items.Add(new ToolStripSeparator { Enabled = false });
                        Substitute.Checked = Settings.Default.Substitute;
                        MainForm.DropDown.Items.Add(Substitute);
                    };
                    // Writes the item's Checked value, as it stands when Click fires, into the
                    // Substitute setting.
                    Substitute.Click += delegate
                    {
                        Settings.Default.Substitute = Substitute.Checked;
                    };

                    // Open reads the sender's Tag: an ExtViewer there means that one viewer, and
                    // any other Tag means a viewer is picked per file.
                    外部ビューアで開く.Click += Open;

                    // 『送る』メニュー
                    送る.DropDown = MainForm.DropDown;
                    // The send-to items come from the preview control, and are enabled only when
                    // exactly one file is selected. On the match tab that is counted after Files()
                    // has reduced the matches to files. The trash item is always added last.
                    送る.DropDownOpening += delegate
                    {
                        MainForm.DropDown.Items.Clear();
                        bool enabled = (Files().Count == 1);
                        foreach (ToolStripItem it in MainForm.UcPreview.MenuItem(Open, enabled))
                        {
                            MainForm.DropDown.Items.Add(it);
                        }
                        MainForm.DropDown.Items.Add(ごみ箱);
                    };
                    // Moves the selected files to the recycle bin through
                    // FileOperation.DeleteItems, owned by this window's handle. Each entry is
                    // refreshed first and only existing paths are passed. A failure shows a
                    // warning message. The finally block then relabels every entry that has
                    // disappeared from disk, so files that were moved before a failure are still
                    // marked.
                    ごみ箱.Click += delegate
                    {
                        // Files() is read once, so the finally block checks the same entries that
                        // were sent for deletion.
                        IList<GrepFile> files = Files();
                        List<string> paths = new List<string>();
                        for (int i = 0; i < files.Count; i++)
                        {
                            // Refreshing first drops paths removed since the search; they are not
                            // passed to the delete call.
                            files[i].Refresh(false);
                            if (files[i].Exists)
                            {
                                paths.Add(files[i].FileInfo.FullName);
                            }
                        }
                        try
                        {
                            FileOperation.DeleteItems(MainForm.Handle, paths.ToArray());
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("ごみ箱への移動に失敗しました。" + Environment.NewLine + ex.Message, "エラー - " + Program.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        finally
                        {
                            foreach (var file in files)
                            {
                                // Both File.Exists and Directory.Exists are checked, so an entry
                                // is relabelled only when its path is gone in either form. Entries
                                // whose Exists flag is already false are left as they are.
                                if (file.Exists && !System.IO.File.Exists(file.FileInfo.FullName) && !System.IO.Directory.Exists(file.FileInfo.FullName))
                                {
                                    file.Refresh(null, null, "ごみ箱へ移動済", true, null);
                                }
                            }
                            // Repaints the tab control so the new status text appears at once.
                            MainForm.TabControl.Refresh();
                        }
                    };

                    // Shared by the three conversion items; the form to open comes from the
                    // clicked item's Tag. Only files whose CharCode is Text are converted. For
                    // example, 3 selected with 1 text file asks OK/Cancel, then passes the 1 file.
                    // Nothing selected reports that no file is selected, and 2 selected with no
                    // text files reports that only text can be converted.
                    EventHandler convertClick = delegate(object sender, EventArgs e)
                    {
                        IList<GrepFile> files = Files();
                        var textFiles = files.Where(f => f.CharCode is Hnx8.ReadJEnc.CharCode.Text).ToArray();
                        // The first message is chosen by comparing counts. Both counts are zero
                        // only when nothing is selected; otherwise every selected file is
                        // non-text.
                        if (textFiles.Count() == 0)
                        {
                            MessageBox.Show((files.Count == textFiles.Count() ? "ファイルが選択されていません。" : "テキストファイル以外は変換できません。"),
                                            "文字・改行コード等変換 - " + Program.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        // Asks only on a mixed selection; Cancel stops before any form is created.
                        if (files.Count != textFiles.Count() && MessageBox.Show("バイナリファイル（非テキストファイル）は変換できません。" + Environment.NewLine + "テキストファイルのみを対象として一括変換画面を起動します。" + Environment.NewLine + "よろしいですか？", "文字・改行コード等変換 - " + Program.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
                        {
                            return;
                        }
                        var menuItem = sender as ToolStripMenuItem;
                        // The Tag holds a factory that builds the conversion form from the
                        // filtered file list; any other Tag leaves nothing to open.
                        Func<IList<GrepFile>, Form> func = menuItem.Tag as Func<IList<GrepFile>, Form>;
                        if (func != null)
                        {
                            // The form is shown modally and disposed by using when it closes.
                            using (var form = func(textFiles))
                            {
                                form.StartPosition = FormStartPosition.CenterParent;
                                form.ShowDialog(MainForm);
                            }
                        }
                    };
                    コード変換.DropDown = MainForm.DropDown;
                    // Adds three items to the shared drop-down, all on convertClick, which differ
                    // only in the form factory stored in their Tag.
                    コード変換.DropDownOpening += delegate
                    {
                        MainForm.DropDown.Items.Clear();
                        MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("文字エンコーディング変換(&E)", convertClick)
                        {
                            Tag = new Func<IList<GrepFile>, Form>((files) => new EncodingConvertForm(MainForm, files)),
                        });
                        MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("改行コード変換(&L)", convertClick)
                        {
                            Tag = new Func<IList<GrepFile>, Form>((files) => new LinebreakConvertForm(MainForm, files)),
                        });
                        MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("インデント変換(&I)", convertClick)
                        {
                            Tag = new Func<IList<GrepFile>, Form>((files) => new IndentConvertForm(MainForm, files)),
                        });
                    };

                    // Opens the bulk-replace window on the selected matches. On the file tab that
                    // is every match of the selected files, since Matches(true) does not stop
                    // early. Non-text matches are filtered out with the same messages and confirm
                    // step as the conversion handler. The preview design is updated, then ReplForm
                    // opens modeless with this form as owner.
                    選択行を置換.Click += delegate
                    {
                        List<GrepMatch> matchs = Matches(true);
                        var textMatches = matchs.Where(m => m.File.CharCode is Hnx8.ReadJEnc.CharCode.Text).ToArray();
                        if (textMatches.Count() == 0)
                        {
                            MessageBox.Show((matchs.Count == textMatches.Count() ? "マッチ箇所が選択されていません。" : "テキストファイル以外は置換できません。"),
                                            "一括置換 - " + Program.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        if (matchs.Count != textMatches.Count() && MessageBox.Show("バイナリファイル（非テキストファイル）は置換できません。" + Environment.NewLine + "テキストファイルのみを対象として一括置換画面を起動します。" + Environment.NewLine + "よろしいですか？", "一括置換 - " + Program.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel)
                        {
                            return;
                        }
                        MainForm.UcPreview.UpdateDesign();

                        ReplForm form = new ReplForm(MainForm, MainForm.UcCond.CondHistories, MainForm.GrepResult, textMatches);
                        form.Show(MainForm);
                    };
                    // Saves the current state, then opens a new search window on a copy of the
                    // current conditions. When files are selected, the target path becomes their
                    // full paths, each followed by ";". For example, two files a and b give
                    // "a;b;". With no selection the target path from CreateCond is kept.
                    選択ファイルをさらにGrep.Click += delegate
                    {
                        MainForm.Save();
                        Cond newCond = MainForm.UcCond.CreateCond();
                        IList<GrepFile> files = Files();
                        if (0 < files.Count)
                        {
                            StringBuilder builder = new StringBuilder();
                            foreach (GrepFile f in files)
                            {
                                builder.Append(f.FileInfo.FullName + ";");
                            }
                            newCond.TargetPathCond = TargetPathCond.Parse(builder.ToString());
                        }
                        MainForm form = new MainForm(newCond, MainForm.UcCond.CondHistories, false);
                        form.Show();
                    };

                    // Selects every row of the list on the visible tab.
                    すべて選択.Click += delegate
                    {
                        if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                        {
                            MainForm.Files.SelectAll();
                        }
                        if (MainForm.TabControl.SelectedTab == MainForm.TabMatch)
                        {
                            MainForm.Matches.SelectAll();
                        }
                    };
                    // Moves to the previous file boundary; see Find(manager, up).
                    前の検出ファイル.Click += delegate
                    {
                        if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                        {
                            Find<GrepFile>(true);
                        }
                        if (MainForm.TabControl.SelectedTab == MainForm.TabMatch)
                        {
                            Find<GrepMatch>(true);
                        }
                    };
                    // Moves to the next file boundary in the visible list.
                    次の検出ファイル.Click += delegate
                    {
                        if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                        {
                            Find<GrepFile>(false);
                        }
                        if (MainForm.TabControl.SelectedTab == MainForm.TabMatch)
                        {
                            Find<GrepMatch>(false);
                        }
                    };
                    // Switches the view to the file list tab.
                    左のタブ.Click += delegate
                    {
                        MainForm.Select(MainForm.TabFile);
                    };
                    // Switches the view to the match list tab.
                    右のタブ.Click += delegate
                    {
                        MainForm.Select(MainForm.TabMatch);
                    };

                    // 『並べ替え』メニュー
                    並べ替え.DropDown = MainForm.DropDown;
                    // Fills the shared drop-down with the sort items of the visible list, but only
                    // if that list allows sorting. Otherwise a lone separator is added, so the
                    // drop-down is never left empty.
                    並べ替え.DropDownOpening += delegate
                    {
                        ContextMenuStripEx dropDown = MainForm.DropDown;
                        dropDown.Items.Clear();
                        if (MainForm.TabControl.SelectedTab == MainForm.TabFile && MainForm.GrepFile.AllowSort)
                        {
                            foreach (ToolStripItem item in MainForm.GrepFile.Sort())
                            {
                                dropDown.Items.Add(item);
                            }
                        }
                        else if (MainForm.TabControl.SelectedTab == MainForm.TabMatch && MainForm.GrepMatch.AllowSort)
                        {
                            foreach (ToolStripItem item in MainForm.GrepMatch.Sort())
                            {
                                dropDown.Items.Add(item);
                            }
                        }
                        else
                        {
                            dropDown.Items.Add(new ToolStripSeparator());
                        }
                    };
                    // 『表示列カスタマイズ』メニュー
                    表示列カスタマイズ.DropDown = MainForm.DropDown;
                    // Adds the column on/off items of the visible list, then a help item that
                    // shows the column reference in the preview pane.
                    表示列カスタマイズ.DropDownOpening += delegate
                    {
                        ContextMenuStripEx dropDown = MainForm.DropDown;
                        dropDown.Items.Clear();
                        if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                        {
                            foreach (ToolStripItem item in MainForm.GrepFile.ModifyColumn())
                            {
                                dropDown.Items.Add(item);
                            }
                        }
                        else if (MainForm.TabControl.SelectedTab == MainForm.TabMatch)
                        {
                            foreach (ToolStripItem item in MainForm.GrepMatch.ModifyColumn())
                            {
                                dropDown.Items.Add(item);
                            }
                        }
                        dropDown.Items.Add(new ToolStripSeparator());
                        // When the hint display setting turns item tooltips off, the help item's
                        // ToolTipText is null.
                        bool hint = ctl.ToolHint.ShowItemToolTips((ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle);
                        dropDown.Items.Add(new ToolStripMenuItemEx("一覧表示列について(&Z)", Resources.Help, delegate (object s2, EventArgs e2)
                        {
                            MainForm.UcPreview.Show("ファイル・マッチ箇所一覧表示列について", Resources.TresGrep_一覧表示列);
                        })
                        {
                            ToolTipText = (hint ? "各列の表示内容についての説明をプレビュー欄に表示します。" : null),
                        });
                    };
                    // 『一覧・プレビュー欄分割』メニュー
                    一覧プレビュー欄分割.DropDown = MainForm.DropDown;

                    // Opens the settings dialog on its display tab.
                    表示設定.Click += delegate
                    {
                        ConfigForm.Show(ConfigForm.Tab.表示);
                    };
                }

                /// <summary>
                /// Event-handler form of SetEnabled, so it can be attached to events directly.
                /// </summary>
                internal void SetEnabled(object sender, EventArgs e)
                {
                    SetEnabled();
                }
                /// <summary>
                /// メニューの使用可否を設定する。
                /// </summary>
                internal void SetEnabled()
                {
                    // Replace is enabled only when a result exists, its display mode is Match or
                    // Line, and at least one match is selected. Matches(false) stops at the first
                    // selected file that has matches, which is enough for this check.
                    選択行を置換.Enabled = MainForm.GrepResult != null
                        && (MainForm.GrepResult.Cond.GrepMode.DisplayMode == DisplayMode.Match
                            || MainForm.GrepResult.Cond.GrepMode.DisplayMode == DisplayMode.Line)
                        && 0 < Matches(false).Count;
                    // The other items depend on the visible tab; with neither tab selected they
                    // stay as they were.
                    if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                    {
                        SetEnabled<GrepFile>();
                    }
                    else if (MainForm.TabControl.SelectedTab == MainForm.TabMatch)
                    {
                        SetEnabled<GrepMatch>();
                    }
                }
                /// <summary>
                /// メニューの使用可否を設定する。
                /// </summary>
                /// <typeparam name="T"> ファイルリスト or マッチリストの要素Type。 </typeparam>
                private void SetEnabled<T>() where T : class, IResultLine<T>
                {
                    // Only one of the two managers is a ListViewManager<T>, so the as casts pick
                    // the file list for GrepFile and the match list for GrepMatch.
                    var manager = (MainForm.GrepFile as ListViewManager<T>) ?? (MainForm.GrepMatch as ListViewManager<T>);
                    // All selection-based actions share one condition: at least one row is
                    // selected.
                    コピー.Enabled = 選択ファイルをさらにGrep.Enabled
                        = ごみ箱.Enabled
                        = コード変換.Enabled
                        = 送る.Enabled
                        = 外部ビューアで開く.Enabled
                        = (0 < manager.SelectedItems.Count);
                    すべて選択.Enabled = (0 < manager.Items.Count);
                    // Previous and next are enabled by running Find ahead of time, so they are
                    // disabled exactly when a click would do nothing.
                    前の検出ファイル.Enabled = (Find(manager, true) >= 0);
                    次の検出ファイル.Enabled = (Find(manager, false) >= 0);
                    // Sort availability follows the visible list's own AllowSort flag.
                    並べ替え.Enabled = manager.AllowSort;
                }

                /// <summary>
                /// 現在表示中の ファイル一覧 または マッチ一覧 の選択ファイル一覧を取得する。
                /// </summary>
                /// <returns> 現在タブの表示に応じた選択ファイル一覧。 </returns>
                private IList<GrepFile> Files()
                {
                    // The file tab returns its selection as is. The match tab passes the selected
                    // matches through GrepMatch.Distinct<GrepFile> to get a file list.
                    if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                    {
                        return MainForm.GrepFile.SelectedItems;
                    }
                    else
                    {
                        return TresGrep.src.result.GrepMatch.Distinct<GrepFile>(MainForm.GrepMatch.SelectedItems);
                    }
                }
                /// <summary>
                /// 現在表示中の ファイル一覧 または マッチ一覧 の選択マッチ一覧を取得する。
                /// </summary>
                /// <param name="all"> true:複数件 / false:１件のみ。 </param>
                /// <returns> 現在タブの表示に応じた選択マッチ一覧。 </returns>
                private List<GrepMatch> Matches(bool all = true)
                {
                    // On the file tab, gathers the matches of each selected file that has at least
                    // one. With all false it stops after the first such file, so the list is empty
                    // only when no selected file has a match.
                    if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                    {
                        List<GrepMatch> results = new List<GrepMatch>();
                        foreach (GrepFile file in MainForm.GrepFile.SelectedItems)
                        {
                            if (file.GrepMatch != null && 0 < file.GrepMatch.Length)
                            {
                                results.AddRange(file.GrepMatch);
                                if (!all) break;
                            }
                        }
                        return results;
                    }
                    else
                    {
                        // On the match tab the selection is returned as is, and all has no effect.
                        return MainForm.GrepMatch.SelectedItems;
                    }
                }
                /// <summary>
                /// 現在表示中の ファイル一覧 または マッチ一覧 の選択操作を行う。
                /// </summary>
                /// <typeparam name="T"> ファイルリスト or マッチリストの要素Type。 </typeparam>
                /// <param name="up"> true Up / false Down。 </param>
                private void Find<T>(bool up) where T : class, IResultLine<T>
                {
                    // Same cast rule as in SetEnabled<T> for picking the list; the selection
                    // changes only when a target row exists.
                    var manager = (MainForm.GrepFile as ListViewManager<T>) ?? (MainForm.GrepMatch as ListViewManager<T>);
                    int index = Find<T>(manager, up);
                    if (index >= 0)
                    {
                        manager.SelectedIndex = index;
                    }
                }
                /// <summary>
                /// 指定された ファイル一覧 または マッチ一覧 から選択行を切り替えた新しいインデックスを取得する。
                /// </summary>
                /// <typeparam name="T"> ファイルリスト or マッチリストの要素Type。 </typeparam>
                /// <param name="manager"> 対象のファイルリスト or マッチリスト。 </param>
                /// <param name="up"> true Up / false Down。 </param>
                /// <returns> 切り替えるインデックス / -1 切り替え先なし。 </returns>
                private int Find<T>(ListViewManager<T> manager, bool up) where T : class, IResultLine<T>
                {
                    // With no row selected there is no starting point, so -1 is returned.
                    int oldIdx = manager.SelectedIndex;
                    if (oldIdx == -1)
                    {
                        return -1;
                    }
                    int newIdx = oldIdx;
                    // The manager's type decides the mode. In the match list, oldFile is the
                    // selected match's file; in the file list it stays null.
                    GrepFile oldFile = manager is ListViewManager<GrepMatch>
                            ? (manager.Items[newIdx] as GrepMatch).File
                            : null;

                    while (true)
                    {
                        // Steps one row per pass and returns -1 on running past either end.
                        newIdx += (up ? -1 : 1);
                        if (newIdx < 0 || manager.Items.Count <= newIdx) return -1;
                        // Match list: stops at the first row whose file differs from oldFile. With
                        // rows 0–2 in file A and 3–4 in file B, moving down from 1 gives 3, and
                        // moving up from 3 gives 2, the last match of A.
                        if (oldFile != null)
                        {
                            if ((manager.Items[newIdx] as GrepMatch).File != oldFile)
                            {
                                return newIdx;
                            }
                        }
                        else
                        {
                            // File list: skips files with no matches and stops at the next one
                            // that has at least one match.
                            GrepFile file = manager.Items[newIdx] as GrepFile;
                            if (file.GrepMatch != null && 0 < file.GrepMatch.Length)
                            {
                                break;
                            }
                        }
                    }
                    return newIdx;
                }
                /// <summary>
                /// 「外部ビューアで開く」メニューのクリック処理を行う。
                /// </summary>
                private void Open(object sender, EventArgs e)
                {
                    // A Tag holding an ExtViewer means every item goes to that viewer. Otherwise
                    // each item is grouped under the viewer that ExtViewer.Get chooses for its
                    // file's character code from the configured viewers.
                    ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                    var viewer = menuItem != null ? menuItem.Tag as ExtViewer : null;
                    if (MainForm.TabControl.SelectedTab == MainForm.TabFile)
                    {
                        var files = MainForm.GrepFile.SelectedItems;
                        if (viewer != null)
                        {
                            // The return also skips the match-tab block; the tabs exclude each
                            // other anyway.
                            viewer.Open(files.ToArray());
                            return;
                        }
                        else
                        {
                            // Files with no matching viewer are skipped. Each viewer is then
                            // opened once with all of its files together.
                            var views = new Dictionary<ExtViewer, List<GrepFile>>();
                            foreach (var file in files)
                            {
                                ExtViewer v = ExtViewer.Get(file.CharCode, MainForm.UcCond.CondHistories.ExtViewer);
                                if (v != null)
                                {
                                    if (!views.ContainsKey(v))
                                    {
                                        views[v] = new List<GrepFile>();
                                    }
                                    views[v].Add(file);
                                }
                            }
                            foreach (var v in views.Keys)
                            {
                                v.Open(views[v].ToArray());
                            }
                        }
                    }
                    if (MainForm.TabControl.SelectedTab == MainForm.TabMatch)
                    {
                        // Selected matches go through GrepMatch.Distinct<GrepMatch> first, then
                        // are opened in the same ways as files.
                        var matches = TresGrep.src.result.GrepMatch.Distinct<GrepMatch>(MainForm.GrepMatch.SelectedItems);
                        if (viewer != null)
                        {
                            viewer.Open(matches.ToArray());
                        }
                        else
                        {
                            // Groups matches by the viewer chosen for their file's character code,
                            // and opens each viewer once with its group.
                            var views = new Dictionary<ExtViewer, List<GrepMatch>>();
                            foreach (var match in matches)
                            {
                                ExtViewer v = ExtViewer.Get(match.File.CharCode, MainForm.UcCond.CondHistories.ExtViewer);
                                if (v != null)
                                {
                                    if (!views.ContainsKey(v))
                                    {
                                        views[v] = new List<GrepMatch>();
                                    }
                                    views[v].Add(match);
                                }
                            }
                            foreach (var v in views.Keys)
                            {
                                v.Open(views[v].ToArray());
                            }
                        }
                    }
                }
            }
            /// <summary>
            /// プレビュー用メニュー定義。
            /// </summary>
            internal partial class PreviewMenuItems : FixedMenuBase
            {
                /// <summary>
                /// The access key, icon resource name and hint text of each preview item are given
                /// through attributes, not set in code.
                /// </summary>
                [AutoGenerateOption(AccessKey = "C", ImageResourceName = "Files")]
                [HintItem(Description = "選択テキストをクリップボードにコピーします。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx コピー;

                [AutoGenerateOption(AccessKey = "G")]
                [HintItem(Description = "選択テキストを検索キーワードとし、新しい検索ウィンドウを開きます。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 選択テキストでさらにGrep;

                [AutoGenerateOption(AccessKey = "F", ImageResourceName = "Grep")]
                [HintItem(Description = "プレビュー表示内容の中からテキストを検索します。", Remarks = "※環境依存です。OS/IEバージョンが古いと動作しません。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 表示内容を検索;

                [AutoGenerateOption(AccessKey = "A")]
                [HintItem(Description = "表示テキスト内容をすべて選択します。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx すべて選択;

                internal ToolStripSeparator s02;

                [AutoGenerateOption(AccessKey = "O")]
                [HintItem(Description = "表示中のファイルを外部ビューアで表示します。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 外部ビューアで開く;

                [AutoGenerateOption(AccessKey = "N")]
                [HintItem(Description = "表示中のファイルを特定の外部ビューアで表示します。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 外部ビューア選択;

                [AutoGenerateOption(AccessKey = "V")]
                [HintItem(Description = "プレビュー表示内容の印刷イメージを確認します。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 印刷プレビュー;

                [AutoGenerateOption(AccessKey = "P", ImageResourceName = "Print")]
                [HintItem(Description = "プレビュー表示内容を印刷します。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 印刷;

                internal ToolStripSeparator s01;

                /// <summary>
                /// The zoom items' Tag strings use SendKeys notation: ^ is Ctrl, and {+} is a
                /// literal plus.
                /// </summary>
                [AutoGenerateOption(AccessKey = "9", Tag = "^{+}")]
                [HintItem(Description = "プレビュー表示を大きくします。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx ズーム拡大;

                [AutoGenerateOption(AccessKey = "-", Tag = "^-")]
                [HintItem(Description = "プレビュー表示を小さくします。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx ズーム縮小;

                [AutoGenerateOption(AccessKey = "0", Tag = "^0")]
                [HintItem(Description = "プレビュー表示ズームをリセットします。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx ズーム解除;

                /// <summary>
                /// Text is given explicitly because the field name cannot contain the "・" shown in
                /// the menu.
                /// </summary>
                [AutoGenerateOption(Text = "一覧・プレビュー欄分割", AccessKey = "W")]
                [HintItem(Description = "プレビュー欄の分割表示比率・表示方向を設定します。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 一覧プレビュー欄分割;

                [AutoGenerateOption(AccessKey = "T")]
                [HintItem(Description = "設定画面を開きます。")]
                internal TresGrep.src.ctl.ToolStripMenuItemEx 表示設定;

                /// <summary>
                /// The owning window; every handler reaches the preview, conditions and shared
                /// drop-down through it.
                /// </summary>
                private MainForm MainForm;

                /// <summary>
                /// The field must be set before Init, because Init reads MainForm.UcCond and
                /// UcPreview at once.
                /// </summary>
                internal PreviewMenuItems(MainForm MainForm)
                    : base()
                {
                    this.MainForm = MainForm;
                    Init();
                }

                private void Init()
                {
                    // These locals are captured by the delegates below, which therefore keep using
                    // the controls present when Init ran.
                    UcCond UcCond = MainForm.UcCond;
                    UcPreview UcPreview = MainForm.UcPreview;

                    コピー.Click += delegate
                    {
                        UcPreview.WebBrowserEx.Copy();
                    };
                    // Like the list menu's further-grep, except the new keyword comes from the
                    // text selected in the preview. An empty selection keeps the keyword from
                    // CreateCond.
                    選択テキストでさらにGrep.Click += delegate
                    {
                        MainForm.Save();
                        Cond newCond = UcCond.CreateCond();
                        string str = UcPreview.WebBrowserEx.SelectedText();
                        if (!string.IsNullOrEmpty(str))
                        {
                            newCond.KeywordCond.Keyword = str;
                        }
                        MainForm form = new MainForm(newCond, MainForm.UcCond.CondHistories, false);
                        form.Show();
                    };

                    すべて選択.Click += delegate
                    {
                        UcPreview.WebBrowserEx.SelectAll();
                    };
                    表示内容を検索.Click += delegate
                    {
                        UcPreview.WebBrowserEx.Find();
                    };

                    // Acts exactly as a press of the preview's own Open button.
                    外部ビューアで開く.Click += delegate
                    {
                        UcPreview.Open.PerformButtonClick();
                    };

                    // 『外部ビューア選択』メニュー
                    外部ビューア選択.DropDown = MainForm.DropDown;
                    // Filling of the shared drop-down is left to UcPreview.DropDownOpening.
                    外部ビューア選択.DropDownOpening += delegate
                    {
                        MainForm.UcPreview.DropDownOpening(true);
                    };

                    印刷プレビュー.Click += delegate
                    {
                        // With no loaded document there is nothing to preview for printing, so no
                        // dialog is shown.
                        if (UcPreview.WebBrowserEx.Document != null)
                        {
                            UcPreview.WebBrowserEx.ShowPrintPreviewDialog();
                        }
                    };
                    印刷.Click += delegate
                    {
                        // The print dialog opens only when a document is loaded.
                        if (UcPreview.WebBrowserEx.Document != null)
                        {
                            UcPreview.WebBrowserEx.ShowPrintDialog();
                        }
                    };
                    // The three zoom items share the SendKeys handler and differ only in their
                    // Tag.
                    ズーム拡大.Click += SendKeys;
                    ズーム縮小.Click += SendKeys;
                    ズーム解除.Click += SendKeys;

                    // 『一覧・プレビュー欄分割』メニュー
                    一覧プレビュー欄分割.DropDown = MainForm.DropDown;
                    // SetSplitter is attached to both this menu's splitter item and the list
                    // menu's, so MainForm.ListMenuItems must already be built when this
                    // constructor runs.
                    一覧プレビュー欄分割.DropDownOpening += SetSplitter;
                    MainForm.ListMenuItems.一覧プレビュー欄分割.DropDownOpening += SetSplitter;

                    // Opens the settings dialog on its display tab.
                    表示設定.Click += delegate
                    {
                        ConfigForm.Show(ConfigForm.Tab.表示);
                    };
                }

                /// <summary>
                /// Event-handler form of this menu's SetEnabled, so it can be attached to events.
                /// </summary>
                internal void SetEnabled(object sender, EventArgs e)
                {
                    SetEnabled();
                }
            }
        }
    }
}
