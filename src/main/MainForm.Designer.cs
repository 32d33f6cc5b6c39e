using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using TresGrep.src.grep;
using TresGrep.src.cond;
using TresGrep.src.result;
using TresGrep.src.ctl;
using TresGrep.src.common;
using TresGrep.src.viewer;

namespace TresGrep.src.main
{
    public partial class MainForm : FormEx2
    {
        private void InitializeComponent()
        {
            Panel Panel;
            StatusStripEx StatusStripEx;
            ToolStripSeparator ts1;
            ToolStripSeparator ts2;

            this.Execute = new Button();
            this.Abort = new Button();
            this.QuickGrep = new CheckBox();
            this.FilesFilter = new ComboBoxEx();
            this.TabControl = new TabControl();
            this.TabFile = new TabPage();
            this.Files = new ListViewEx();
            this.TabMatch = new TabPage();
            this.Matches = new ListViewEx();
            this.ExportMenu = new ctl.ToolStripDropDownButton();
            this.ListMenu = new ctl.ToolStripDropDownButton();
            this.PreviewMenu = new ctl.ToolStripDropDownButton();
            this.ToolStripStatusLabel = new ctl.ToolStripStatusLabel();
            this.SplitContainer = new SplitContainer();
            this.Splitter = new Splitter();
            this.UcCond = new UcCond();
            this.UcPreview = new UcPreview();

            Panel = new Panel();
            StatusStripEx = new StatusStripEx();
            ts1 = new ToolStripSeparator();
            ts2 = new ToolStripSeparator();
            Panel.SuspendLayout();
            this.TabControl.SuspendLayout();
            this.TabFile.SuspendLayout();
            this.TabMatch.SuspendLayout();
            StatusStripEx.SuspendLayout();
            ((ISupportInitialize)this.SplitContainer).BeginInit();
            this.SplitContainer.Panel1.SuspendLayout();
            this.SplitContainer.Panel2.SuspendLayout();
            this.SplitContainer.SuspendLayout();
            this.SuspendLayout();

            Panel.Controls.AddRange(new Control[] { this.Execute, this.Abort, this.QuickGrep, this.FilesFilter, this.TabControl });
            Panel.Dock = DockStyle.Fill;
            Panel.Location = new Point(0, 80);
            Panel.Name = "Panel";
            Panel.Size = new Size(622, 118);
            Panel.TabIndex = 0;

            this.Execute.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.Execute.AutoSize = true;
            this.Execute.Location = new Point(464, 1);
            this.Execute.Name = "Execute";
            this.Execute.Size = new Size(90, 23);
            this.Execute.TabIndex = 0;
            this.Execute.Text = "検索実行(&X)";

            this.Abort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.Abort.AutoSize = true;
            this.Abort.DialogResult = DialogResult.Cancel;
            this.Abort.Location = new Point(560, 1);
            this.Abort.Name = "Abort";
            this.Abort.Size = new Size(60, 23);
            this.Abort.TabIndex = 1;
            this.Abort.Text = "中断(&A)";

            this.QuickGrep.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.QuickGrep.AutoSize = true;
            this.QuickGrep.Location = new Point(346, 4);
            this.QuickGrep.Name = "QuickGrep";
            this.QuickGrep.Size = new Size(115, 16);
            this.QuickGrep.TabIndex = 4;
            this.QuickGrep.Text = "リアルタイム検索(&8)";
            this.QuickGrep.ThreeState = true;

            this.FilesFilter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.FilesFilter.Location = new Point(130, 3);
            this.FilesFilter.Name = "FilesFilter";
            this.FilesFilter.Size = new Size(160, 20);
            this.FilesFilter.TabIndex = 3;

            this.TabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.TabControl.Controls.Add(this.TabFile);
            this.TabControl.Controls.Add(this.TabMatch);
            this.TabControl.Location = new Point(0, 6);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new Size(624, 112);
            this.TabControl.TabIndex = 2;
            this.TabControl.TabStop = false;

            this.TabFile.Controls.Add(this.Files);
            this.TabFile.Location = new Point(4, 22);
            this.TabFile.Name = "TabFile";
            this.TabFile.Size = new Size(616, 86);
            this.TabFile.TabIndex = 0;
            this.TabFile.Text = "ファイル";

            this.Files.Dock = DockStyle.Fill;
            this.Files.HideSelection = false;
            this.Files.Location = new Point(0, 0);
            this.Files.Name = "Files";
            this.Files.Size = new Size(616, 86);
            this.Files.TabIndex = 0;
            this.Files.UseCompatibleStateImageBehavior = false;

            this.TabMatch.Controls.Add(this.Matches);
            this.TabMatch.Location = new Point(4, 22);
            this.TabMatch.Name = "TabMatch";
            this.TabMatch.Size = new Size(616, 86);
            this.TabMatch.TabIndex = 1;
            this.TabMatch.Text = "マッチ箇所";

            this.Matches.Dock = DockStyle.Fill;
            this.Matches.HideSelection = false;
            this.Matches.Location = new Point(0, 0);
            this.Matches.Name = "Matches";
            this.Matches.Size = new Size(616, 86);
            this.Matches.TabIndex = 1;
            this.Matches.UseCompatibleStateImageBehavior = false;

            StatusStripEx.Items.AddRange(new ToolStripItem[] { this.ExportMenu, ts1, this.ListMenu, this.PreviewMenu, ts2, this.ToolStripStatusLabel });
            StatusStripEx.Location = new Point(0, 302);
            StatusStripEx.Name = "StatusStripEx";
            StatusStripEx.Size = new Size(624, 23);
            StatusStripEx.TabIndex = 0;

            this.ExportMenu.Name = "ExportMenu";
            this.ExportMenu.Size = new Size(82, 21);
            this.ExportMenu.Text = "結果出力(&T)";

            ts1.Name = "ts1";
            ts1.Size = new Size(6, 23);

            this.ListMenu.Name = "ListMenu";
            this.ListMenu.Size = new Size(58, 21);
            this.ListMenu.Text = "一覧(&E)";

            this.PreviewMenu.Name = "PreviewMenu";
            this.PreviewMenu.Size = new Size(77, 21);
            this.PreviewMenu.Text = "プレビュー(&P)";

            ts2.Name = "ts2";
            ts2.Size = new Size(6, 23);

            this.ToolStripStatusLabel.Name = "ToolStripStatusLabel";
            this.ToolStripStatusLabel.Size = new Size(380, 18);
            this.ToolStripStatusLabel.Spring = true;
            this.ToolStripStatusLabel.TextAlign = ContentAlignment.MiddleLeft;

            this.SplitContainer.BorderStyle = BorderStyle.FixedSingle;
            this.SplitContainer.Dock = DockStyle.Fill;
            this.SplitContainer.Location = new Point(0, 0);
            this.SplitContainer.Name = "SplitContainer";
            this.SplitContainer.Orientation = Orientation.Horizontal;

            this.SplitContainer.Panel1.Controls.Add(Panel);
            this.SplitContainer.Panel1.Controls.Add(this.Splitter);
            this.SplitContainer.Panel1.Controls.Add(this.UcCond);
            this.SplitContainer.Panel1MinSize = 200;

            this.SplitContainer.Panel2.Controls.Add(this.UcPreview);
            this.SplitContainer.Size = new Size(624, 302);
            this.SplitContainer.SplitterDistance = 200;
            this.SplitContainer.TabIndex = 0;
            this.SplitContainer.TabStop = false;

            this.Splitter.BorderStyle = BorderStyle.FixedSingle;
            this.Splitter.Dock = DockStyle.Top;
            this.Splitter.Location = new Point(0, 75);
            this.Splitter.MinExtra = 80;
            this.Splitter.Name = "Splitter";
            this.Splitter.Size = new Size(622, 5);
            this.Splitter.TabIndex = 1;
            this.Splitter.TabStop = false;

            this.UcCond.AutoSize = true;
            this.UcCond.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.UcCond.Dock = DockStyle.Top;
            this.UcCond.Location = new Point(0, 0);
            this.UcCond.MinimumSize = new Size(400, 0);
            this.UcCond.Name = "UcCond";
            this.UcCond.Size = new Size(622, 75);
            this.UcCond.TabIndex = 0;
            this.UcCond.TabStop = false;

            this.UcPreview.Dock = DockStyle.Fill;
            this.UcPreview.Location = new Point(0, 0);
            this.UcPreview.Name = "UcPreview";
            this.UcPreview.Size = new Size(622, 96);
            this.UcPreview.TabIndex = 0;

            this.AcceptButton = this.Execute;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.Abort;
            this.ClientSize = new Size(624, 325);

            this.Controls.Add(this.SplitContainer);
            this.Controls.Add(StatusStripEx);
            this.MinimumSize = new Size(640, 360);
            this.Name = "MainForm";

            Panel.ResumeLayout(false);
            Panel.PerformLayout();
            this.TabControl.ResumeLayout(false);
            this.TabFile.ResumeLayout(false);
            this.TabMatch.ResumeLayout(false);
            StatusStripEx.ResumeLayout(false);
            StatusStripEx.PerformLayout();
            this.SplitContainer.Panel1.ResumeLayout(false);
            this.SplitContainer.Panel1.PerformLayout();
            this.SplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.SplitContainer).EndInit();
            this.SplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void ListMenuOpening(object sender, CancelEventArgs e)
        {
            ListMenuItems.外部ビューアで開く.Image = this.UcPreview.Open.Image;
        }

        private void PreviewMenuOpening(object sender, CancelEventArgs e)
        {
            PreviewMenuItems.外部ビューアで開く.Image = this.UcPreview.Open.Image;
        }

        private void SplitterMovingHandler(object sender, SplitterCancelEventArgs e)
        {
            // Panel1に最小限の高さを保障
            if (this.SplitContainer.Orientation == Orientation.Horizontal && e.SplitY - this.Splitter.SplitPosition < this.Splitter.MinExtra)
            {
                // Dragging the splitter closer than MinExtra to the SplitContainer's split line
                // pushes the Splitter up instead, so the panel below it keeps at least MinExtra
                // (80) pixels.
                this.Splitter.SplitPosition = e.SplitY - this.Splitter.MinExtra;
            }
        }

        private void SplitterMovedHandler(object sender, SplitterEventArgs e)
        {
            // Splitter moves also come from layout before the handle exists; the menu check is
            // synced only after that.
            if (this.IsHandleCreated)
            {
                // Counts as multi-line input once the condition area is taller than four keyword
                // rows; with a 20-pixel combo box, that is above 80.
                this.InputModeMenuItems.複数行入力.Checked = this.Splitter.SplitPosition > this.UcCond.Keyword.ComboBox.PreferredHeight * 4;
            }
        }

        private void QuickGrepCheckedChanged(object sender, EventArgs e)
        {
            // Entering real-time search validates only the file targets first.
            if (this.QuickGrep.CheckState == CheckState.Checked)
                this.UcCond.Validate(UcCond.ValidationTargetEnum.Files, null, null);

            this.UcCond.CondHistories.QuickGrep = this.QuickGrep.CheckState == CheckState.Checked;
            // The three-state box maps to two flags: Checked means QuickGrep, Indeterminate means
            // QuickScan, Unchecked clears both. Each change is saved at once.
            this.UcCond.CondHistories.QuickScan = this.QuickGrep.CheckState == CheckState.Indeterminate;
            this.UcCond.CondHistories.Save();
        }

        private void ExecuteHandler(object sender, EventArgs e)
        {
            var Cond = this.UcCond.CreateCond();

            // GitIgnoreFilterのキャッシュをクリアする
            var GitIgnoreFilter = Cond.Filters.FirstOrDefault(im => im is FilterCond.GitIgnore);
            // Cached ignore rules are dropped on every run, so edits to ignore files since the
            // last search take effect.
            if (GitIgnoreFilter is FilterCond.GitIgnore)
                (GitIgnoreFilter as FilterCond.GitIgnore).ClearCache();

            try
            {
                // Execute stays enabled if CreateCond or Start throws a CondException; buttons
                // switch only after the search has started.
                this.Init(Grep.Start(Cond, this.BackgroundSingleTask, this.GrepCallback, GrepStatus.GREPPING));
                this.Abort.Enabled = true;
                this.Execute.Enabled = false;
            }
            catch (CondException e2)
            {
                MessageBox.Show(e2.Source + "：" + e2.Message, "検索実行エラー", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void AbortHandler(object sender, EventArgs e)
        {
            // Starting the single background task with null replaces the running search, which is
            // how an abort is signalled.
            this.BackgroundSingleTask.Start(null);
            this.Abort.Enabled = false;
        }

        private void FilesSelectedIndexChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Events from the list on a hidden tab are ignored; switching tabs refreshes the
            // preview.
            if (this.TabControl.SelectedTab == this.TabFile)
            {
                // Only the focused item is previewed, so range and multi-selection changes trigger
                // one preview, not one per item.
                if (e.IsSelected && e.ItemIndex >= 0 && e.Item.Focused)
                {
                    this.UcPreview.Show(this.GrepFile.Items[e.ItemIndex]);
                }
            }
        }

        private void MatchesSelectedIndexChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (this.TabControl.SelectedTab == this.TabMatch)
            {
                if (e.IsSelected && e.ItemIndex >= 0 && e.Item.Focused)
                {
                    this.UcPreview.Show(this.GrepMatch.Items[e.ItemIndex]);
                }
            }
        }

        /// <summary>
        /// 外部ビューアで開く
        /// </summary>
        private void FilesDoubleClick(object sender, EventArgs e)
        {
            // Assumes one file is selected; SelectedItem is dereferenced without a null check.
            var file = this.GrepFile.SelectedItem;
            // The viewer is picked by the file's character code; when none is returned, nothing
            // opens.
            var viewer = ExtViewer.Get(file.CharCode, this.UcCond.CondHistories.ExtViewer);

            if (viewer != null)
            {
                viewer.Open(new GrepFile[] { file });
            }
        }

        /// <summary>
        /// 外部ビューアで開く
        /// </summary>
        private void MatchesDoubleClick(object sender, EventArgs e)
        {
            var match = this.GrepMatch.SelectedItem;
            var viewer = ExtViewer.Get(match.File.CharCode, this.UcCond.CondHistories.ExtViewer);

            if (viewer != null)
            {
                viewer.Open(new GrepMatch[] { match });
            }
        }

        /// <summary>
        /// 検索結果一覧のドラッグ処理を実行する
        /// </summary>
        private void FilesItemDrag(object sender, ItemDragEventArgs e)
        {
            CopyMode.DoDragDrop(this.Files, this.GrepResult, this.GrepFile.SelectedItems);
        }

        /// <summary>
        /// 検索結果一覧のドラッグ処理を実行する
        /// </summary>
        private void MatchesItemDrag(object sender, ItemDragEventArgs e)
        {
            CopyMode.DoDragDrop(this.Matches, this.GrepResult, this.GrepMatch.SelectedItems);
        }

        private void TabControlSelectedIndexChanged(object sender, EventArgs e)
        {
            // ファイル名フィルタ表示切替
            this.FilesFilter.Visible = 
                this.TabControl.SelectedTab == this.TabFile
                && TresGrep.src.main.FilesFilter.Available(this.GrepResult);

            // TabPageを切り替えたときにプレビューを更新する
            if (this.TabControl.SelectedTab == this.TabFile && this.GrepFile.SelectedItem != null)
            {
                this.UcPreview.Show(this.GrepFile.SelectedItem);
            }

            if (this.TabControl.SelectedTab == this.TabMatch && this.GrepMatch.SelectedItem != null)
            {
                this.UcPreview.Show(this.GrepMatch.SelectedItem);
            }
        }

        private void FilesFilterHandler(object sender, EventArgs e)
        {
            if (TresGrep.src.main.FilesFilter.Available(this.GrepResult))
            {
                // The file list is re-sorted by the chosen filter, not rebuilt.
                this.GrepFile.Sort((this.FilesFilter.SelectedItem as FilesFilter).Files(this.GrepResult));
            }
        }
    }
}
