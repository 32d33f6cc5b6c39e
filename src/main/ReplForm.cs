/*
 * Previews and runs a bulk replacement over the matches of an earlier grep result, while the main
 * window stays hidden. The constructor copies the main window's layout, fills the match and file
 * list managers, checks every match and loads the first match's text as the replacement. OnShown
 * then wires the handlers, menus and three browser previews. Edits to the replacement options go
 * through Validate, which queues a Preview: Preview simulates the replacement on the current file
 * through ReplacedFile and renders the search-time, current and replaced views. Start confirms
 * with the user and runs Replace asynchronously, with Update reporting progress from worker
 * threads. The nested Def class holds the hints, shortcut keys and two menu-item sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using TresGrep.src.repl;
using TresGrep.src.result;
using TresGrep.src.viewer;
using TresGrep.src.common;

namespace TresGrep.src.main
{
    internal partial class ReplForm : FormEx2
    {
        /// <summary>
        /// Window this form was opened from. OnShown hides it and OnClosed shows it again, so it
        /// must stay alive for this form's whole lifetime.
        /// </summary>
        private readonly MainForm MainForm;
        /// <summary>
        /// One drop-down strip shared by the history menu and by several list-menu submenus. Each
        /// DropDownOpening handler clears it and refills it, so only one of those menus can show
        /// its contents at a time.
        /// </summary>
        internal ContextMenuStripEx DropDown;
        /// <summary>
        /// Items of the replacement-history drop-down; OnShown builds them once the shared
        /// drop-down exists.
        /// </summary>
        private Def.InputModeMenuItems InputModeMenuItems;
        /// <summary>
        /// Items of the context menu shared by both lists and the three browsers.
        /// </summary>
        private Def.ListMenuItems ListMenuItems;
        /// <summary>
        /// Re-entrancy guard for Validate: it is set while Validate runs its action, so a
        /// TextChanged or Click raised by that action returns at once instead of validating and
        /// previewing a second time.
        /// </summary>
        private bool SuspendValidate;

        /// <summary>
        /// History of search and replace conditions. Start appends the executed replacement to it,
        /// and the history menu reads from it and edits it.
        /// </summary>
        private readonly CondHistories CondHistories;
        private readonly GrepResult GrepResult;
        /// <summary>
        /// Matcher built from the search condition. CreateCond passes it as RegexGrep only when
        /// regex replacement is on, Validate shows its Text as the keyword in that case, and
        /// OnClosed disposes it.
        /// </summary>
        private readonly TresGrep.src.grep.Grep Grep;
        /// <summary>
        /// Manager of the match list; its CheckedItems are the matches a run will replace.
        /// </summary>
        private ListViewManager<GrepMatch> GrepMatch;
        /// <summary>
        /// Manager of the per-file summary list.
        /// </summary>
        private ListViewManager<GrepFile> GrepFile;
        /// <summary>
        /// Result object of the run in progress. Update ignores any result that is not this
        /// instance, so callbacks from an earlier run are dropped.
        /// </summary>
        private ReplResult ReplResult;
        /// <summary>
        /// Token source of the run in progress. Both the Abort button and OnClosed cancel it.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource;
        /// <summary>
        /// Every match replaced by any run in this window, gathered across runs. It drives the
        /// three-state All box, the Rollback enable state and the summary counts.
        /// </summary>
        private readonly HashSet<GrepMatch> Replaced;
        /// <summary>
        /// Simulated replacement for the file of Current. Setting it to null makes the next Preview
        /// rebuild it from disk state.
        /// </summary>
        private ReplacedFile ReplacedFile;
        /// <summary>
        /// Match whose file is shown in the previews; Preview(null) re-renders around it.
        /// </summary>
        private GrepMatch Current;
        /// <summary>
        /// Flags per browser: true when that view already holds the whole file text, so moving to
        /// another match in the same file only needs a scroll.
        /// </summary>
        private ReplacedFile.State<bool> PreviewState;
        /// <summary>
        /// Counter that ItemSelectionChanged and Validate bump. Queued work keeps a snapshot and
        /// gives up if the counter has moved, so only the newest request actually renders.
        /// </summary>
        private volatile int DoEvents;

        /// <summary>
        /// Builds the form from the main window's state and the selected matches. MainForm is used
        /// for layout before it is stored in the field.
        /// </summary>
        public ReplForm(MainForm MainForm, CondHistories CondHistories, GrepResult GrepResult, IList<GrepMatch> matches)
            : base()
	    {
            InitializeComponent();
            // Menus and context strips created later pass components as their container, so it
            // must not be null even if the designer created none.
            if (components == null)
            {
                components = new System.ComponentModel.Container();
            }

            // Without a history the setup below is skipped, and the instance keeps only its
            // designer layout. Its fields stay unassigned, including MainForm, which OnClosed
            // uses.
            if (CondHistories == null)
            {
                return;
            }
            // Makes the client area 16 pixels smaller than the main window's in each direction.
            ClientSize = MainForm.ClientSize - new System.Drawing.Size(16, 16);
            WindowState = MainForm.WindowState;
            // SetSplitter reads Handle, which creates the window handle here if there is none yet.
            SetSplitter(MainForm.SplitContainer.Orientation);

            // The inner splitter's current top, which is the height of the criteria panel docked
            // above it (80 in the designer), becomes its minimum. The criteria panel therefore
            // cannot be dragged smaller than its designed height.
            Splitter.MinSize = Splitter.Top;
            Splitter.SplitPosition = MainForm.Splitter.Top;
            StartPosition = FormStartPosition.Manual;
            Location = MainForm.Location;
            PreviewAll.Checked = MainForm.UcPreview.PreviewAll.Checked;

            // One entry per file among the matches; it fills the summary list.
            List<GrepFile> files = TresGrep.src.result.GrepMatch.Distinct<GrepFile>(matches);

            TabControl.ShowToolTips = true;
            State.ShowToolTips = true;
            TabControl.SelectedTab = TabMatch;
            State.SelectedTab = After;
            Abort.Enabled = false;
            // Rollback is offered only if some file already carries a replacement.
            Rollback.Enabled = files.Exists(delegate(GrepFile f) { return f.Replaced; });
            // In line-aggregation display mode the form deletes lines instead of replacing text.
            // Hiding ts21 also hides ReplText, and CreateCond relies on that to switch into delete
            // mode; the other modes hide the two delete radios instead.
            if (GrepResult.Cond.GrepMode.DisplayMode == DisplayMode.Line)
            {
                Text = "一括置換（行削除） - TresGrep";
                KeywordRegex.Visible = false;
                ts21.Visible = false;
            }
            else
            {
                Remove.Visible = false;
                Keep.Visible = false;
            }

            KeywordText.TextBox.ReadOnly = true;
            KeywordText.ForeColor = Properties.Settings.Default.ForeColor;
            KeywordText.TextBox.SymbolEolColor = Properties.Settings.Default.ForeColor_TabEOL;
            KeywordText.TextBox.SymbolTabColor = Properties.Settings.Default.ForeColor_TabEOL;
            ReplText.ForeColor = Properties.Settings.Default.ForeColor;
            ReplText.BackColor = Properties.Settings.Default.BackColor;
            ReplText.TextBox.SymbolEolColor = Properties.Settings.Default.ForeColor_TabEOL;
            ReplText.TextBox.SymbolTabColor = Properties.Settings.Default.ForeColor_TabEOL;

            Execute.Font = new System.Drawing.Font(Execute.Font, System.Drawing.FontStyle.Bold);
            Matches.ForeColor = Properties.Settings.Default.ForeColor;
            Matches.BackColor = Properties.Settings.Default.BackColor;
            Matches.Font = Properties.Settings.Default.Font_List;
            Files.ForeColor = Properties.Settings.Default.ForeColor;
            Files.BackColor = Properties.Settings.Default.BackColor;
            Files.Font = Properties.Settings.Default.Font_List;

            Title.TextBox.ForeColor = Properties.Settings.Default.ForeColor;
            Title.TextBox.Font = Properties.Settings.Default.Font_Cond;
            Title.TextBox.ReadOnly = true;
            // The width taken by the history button and separator beside ReplText becomes
            // KeywordText's right margin. This gives both text boxes the same right edge.
            KeywordText.Margin = new Padding(ReplText.Margin.Left, ReplText.Margin.Top, ts21.Width - ReplText.Width - ReplText.Margin.Right - 1, ReplText.Margin.Bottom);

            GrepMatch = new ListViewManager<GrepMatch>(Matches);
            GrepFile = new ListViewManager<GrepFile>(Files);

            this.MainForm = MainForm;
            this.CondHistories = CondHistories;
            this.GrepResult = GrepResult;
            Grep = GrepResult.Cond.GrepMode.Create(GrepResult.Cond.KeywordCond);
            Replaced = new HashSet<GrepMatch>();

            GrepMatch.Set(DisplayMode.ReplForm);
            GrepMatch.Sort(matches);
            All.Checked = true;
            // Every match starts checked, to agree with All.Checked set just above.
            GrepMatch.CheckedItems.UnionWith(matches);
            GrepFile.Set(DisplayMode.ReplForm);
            GrepFile.Sort(files);
            ReplText.TextBox.WatermarkText = "(置換する文字列を指定。Tab/Enter入力可、DragDropも可)";
            ToolStripStatusLabel.Text = GrepResult.Cond.GrepMode.DisplayMode == DisplayMode.Line ? "行を選択し「置換実行」ボタンをクリックすると、ファイルを一括置換（行削除）します。" : "置換文字列を指定、対象行を選択し「置換実行」ボタンをクリックすると、ファイルを一括置換します。";
            // The first match's own text becomes the starting replacement, so an unedited run
            // would write back the matched text. It is an empty string when there are no matches.
            // LoadCond also triggers the first validation and the first queued preview.
            LoadCond(new ReplKeywordCond() { ReplText = matches != null && matches.Count > 0 ? matches[0].Text : "" });
            SetMultiline();
	    }

        /// <summary>
        /// Builds the drop-down, both menu-item sets and the hint and shortcut registrations
        /// without showing the form, then hands back the form's hint manager.
        /// </summary>
        internal ToolHint.Manager InitToolHint()
        {
            // The menu items take the shared drop-down, which only OnShown makes, and Mono refuses
            // a null one.
            DropDown = new ContextMenuStripEx(components, new System.Windows.Forms.ToolStripItem[] { new System.Windows.Forms.ToolStripSeparator() });
            InputModeMenuItems = new Def.InputModeMenuItems(this);
            ListMenuItems = new Def.ListMenuItems(this);
            Def.Set(this);
            return ToolHint;
        }

        /// <summary>
        /// Applies the stored input-mode flags to both text boxes: the horizontal-scrollbar flag
        /// turns word wrap off, and tab indentation comes from settings. The constructor calls it,
        /// and so does the menu toggle after it saves the flag.
        /// </summary>
        internal void SetMultiline()
        {
            InputModeEnum Value = (InputModeEnum)Properties.Settings.Default.InputMode;

            KeywordText.TextBox.WordWrap = !Value.HasFlag(InputModeEnum.横スクロールバー表示);
            KeywordText.TextBox.TabIndent = Properties.Settings.Default.TabIndent;
            ReplText.TextBox.WordWrap = !Value.HasFlag(InputModeEnum.横スクロールバー表示);
            ReplText.TextBox.TabIndent = Properties.Settings.Default.TabIndent;
        }

        /// <summary>
        /// Cancels a run that is still going, brings the main window back and disposes the matcher
        /// only after the base close handling has run.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
            }
            MainForm.Show();
            MainForm.UpdateDesign();
            MainForm.Refresh();

            base.OnClosed(e);
            if (Grep != null)
            {
                Grep.Dispose();
            }
        }

        /// <summary>
        /// The main window is hidden before the base Shown event fires; OnClosed restores it.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            MainForm.Visible = false;
            base.OnShown(e);
            OnShown();
        }

        /// <summary>
        /// Wires the handlers, builds the menus and prepares the three browsers once the form is
        /// visible.
        /// </summary>
        private void OnShown()
        {
            // The three blank navigations start first so they overlap the menu and handler wiring
            // below. Each one is awaited just before its browser is initialized.
            Task Task0 = Task.Run(() => { W0.Navigate("about:blank"); });
            Task Task1 = Task.Run(() => { W1.Navigate("about:blank"); });
            Task Task2 = Task.Run(() => { W2.Navigate("about:blank"); });

            // Creates the shared drop-down and attaches it to the history button; the list menu's
            // submenus attach to the same strip.
            DropDown = new ContextMenuStripEx(components, new System.Windows.Forms.ToolStripItem[] { new System.Windows.Forms.ToolStripSeparator() });
            InputModeMenuItems = new Def.InputModeMenuItems(this);
            InputModeMenu.DropDown = DropDown;
            ListMenuItems = new Def.ListMenuItems(this);
            // A single context menu serves both lists and all three browsers. The SetEnabled hooks
            // below keep its items in step with whichever control has focus.
            ContextMenuStripEx StripMenu = new ContextMenuStripEx(components, ListMenuItems.Items);

            Matches.Enter += ListMenuItems.SetEnabled;
            Matches.ItemSelectionChanged += ListMenuItems.SetEnabled;
            Matches.VirtualItemsSelectionRangeChanged += ListMenuItems.SetEnabled;
            Files.Enter += ListMenuItems.SetEnabled;
            Files.ItemSelectionChanged += ListMenuItems.SetEnabled;
            Files.VirtualItemsSelectionRangeChanged += ListMenuItems.SetEnabled;
            StripMenu.Opening += ListMenuItems.SetEnabled;
            ListMenuItems.SetEnabled();
            Matches.ContextMenuStrip = StripMenu;
            Files.ContextMenuStrip = StripMenu;
            W0.ContextMenuStrip = StripMenu;
            W1.ContextMenuStrip = StripMenu;
            W2.ContextMenuStrip = StripMenu;

            // When the halves are stacked, a drag that leaves less than MinExtra pixels below the
            // inner splitter pushes that splitter up. For example, SplitY 250, SplitPosition 200
            // and MinExtra 100 give a gap of 50, so SplitPosition becomes 150.
            SplitContainer.SplitterMoving += delegate(object sender, SplitterCancelEventArgs e)
            {
                if (SplitContainer.Orientation == Orientation.Horizontal &&
                    e.SplitY - Splitter.SplitPosition < Splitter.MinExtra)
                {
                    Splitter.SplitPosition = e.SplitY - Splitter.MinExtra;
                }
            };

            // Any change to the replacement options re-validates and queues a new preview.
            ReplText.TextChanged += Validate;
            KeywordRegex.Click += Validate;
            Rollback.Click += Validate;
            Remove.Click += Validate;
            Keep.Click += Validate;
            Matches.ItemSelectionChanged += ItemSelectionChanged;
            Files.ItemSelectionChanged += ItemSelectionChanged;
            // This is a callback assigned on the manager, not an event, so assigning it again
            // replaces the previous handler.
            GrepMatch.ItemChecked = ItemChecked;
            All.Click += SelectAll;

            Execute.Click += Start;
            // Abort only signals cancellation and disables itself. Start re-enables Exit and
            // reports the outcome after ExecuteAsync returns.
            Abort.Click += delegate(object sender, EventArgs e)
            {
                if (CancellationTokenSource != null)
                {
                    CancellationTokenSource.Cancel();
                }
                Abort.Enabled = false;
            };
            Exit.Click += delegate(object sender, EventArgs e) { Close(); };
            // While CheckOnClick is false the button works as a one-shot command that forces a
            // full-text preview. Preview switches CheckOnClick on when full view is reachable
            // without forcing, and clicks then only toggle Checked.
            PreviewAll.Click += delegate(object sender, EventArgs e)
            {
                if (!PreviewAll.CheckOnClick) { Preview(null, true); }
            };

            ReplText.Focus();
            SetEnabled();
            // Hints and shortcuts are registered here, once the menu items they refer to exist.
            Def.Set(this);

            // Handed to each browser. It maps a match index in the current file back to a
            // selection in the match list, and does nothing until a preview has been built.
            Action<int> SelectMatch = delegate(int index)
            {
                if (ReplacedFile != null)
                {
                    GrepMatch.SelectedItem = Current.File.GrepMatch[index];
                }
            };

            Task0.Wait();
            PreviewHtmlUtil.Init(W0, SelectMatch);
            Task1.Wait();
            PreviewHtmlUtil.Init(W1, SelectMatch);
            Task2.Wait();
            PreviewHtmlUtil.Init(W2, SelectMatch);

            // Selecting the first row raises ItemSelectionChanged, which draws the first preview.
            if (GrepMatch.Items.Count > 0)
            {
                GrepMatch.SelectedIndex = 0;
            }
        }

        // ハンドル作成後に呼び出すこと
        // ※フォーム生成時に最初はSplitter.Orientation=Vertical固定で、
        // 　後からHorizontal指定すると、Horizontalのサイズになったタイミングで
        // 　SplitContainerのサイズが変わってしまい元の分割比率が保存できないので
        // 　フォーム生成後にこのメソッドで再計算
        private void SetSplitter(Orientation o)
        {
            // 96 DPI is the baseline that every size below is scaled from.
            int Dpi = 96;
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(Handle))
            {
                Dpi = (int)g.DpiX;
            }
            // The stored panel size is used as an encoded split position: its width for a
            // left/right split and its height for a top/bottom split.
            int SetPosition = o == Orientation.Vertical ? Properties.Settings.Default.Panel1.Width : Properties.Settings.Default.Panel1.Height;
            // The minimum is dropped to 1 before the orientation changes, so the previous minimum
            // does not constrain the split while the sizes are reworked.
            SplitContainer.Panel1MinSize = 1;
            SplitContainer.Orientation = o;

            // MinimumSize = Minimum想定サイズ(96dpi時)×倍率 を乗じる
            if (o == Orientation.Vertical)
            {
                // Sizes are designed at 96 DPI and scaled up; at 144 DPI, for example, 960 becomes
                // 1440 and 360 becomes 540.
                MinimumSize = new System.Drawing.Size(960 * Dpi / 96, 360 * Dpi / 96);
                SplitContainer.Panel1MinSize = 520 * Dpi / 96;
                SplitContainer.Panel2MinSize = 320 * Dpi / 96;
            }
            else
            {
                MinimumSize = new System.Drawing.Size(640 * Dpi / 96, 360 * Dpi / 96);
                SplitContainer.Panel1MinSize = 200 * Dpi / 96;
                SplitContainer.Panel2MinSize = 100 * Dpi / 96;
            }

            int Size = o == Orientation.Vertical ? SplitContainer.Width : SplitContainer.Height;
            int SplitterDistance;
            // A negative value fixes Panel2 and counts from the far end: with Size 600,
            // SplitterWidth 4 and -200 the distance is 396. A value of 100 or more is an absolute
            // Panel1 size. A value from 0 to 99 is a percentage rounded up: 40 with Size 600 gives
            // (24000+99)/100 = 240.
            if (SetPosition < 0)
            {
                SplitContainer.FixedPanel = FixedPanel.Panel2;
                SplitterDistance = Size - SplitContainer.SplitterWidth + SetPosition;
            }
            else if (SetPosition >= 100)
            {
                SplitContainer.FixedPanel = FixedPanel.Panel1;
                SplitterDistance = SetPosition;
            }
            else
            {
                SplitContainer.FixedPanel = FixedPanel.None;
                SplitterDistance = (Size * SetPosition + 99) / 100;
            }

            // Each of these three assignments differs from the one before it, so the final value
            // is applied even when it equals the current distance.
            SplitContainer.SplitterDistance = SplitterDistance - 1;
            SplitContainer.SplitterDistance = SplitterDistance + 1;
            SplitContainer.SplitterDistance = SplitterDistance;
        }

        /// <summary>
        /// Runs on worker threads as well as the UI thread. Stale or post-dispose results are
        /// dropped both before and after the hop, because BeginInvoke queues the call back into
        /// this same method.
        /// </summary>
        private void Update(ReplResult r)
        {   // 複数スレッドで実行される
            if (ReplResult != r || IsDisposed)
            {
                return;
            }

            if (InvokeRequired)
            {
                BeginInvoke(new Action<ReplResult>(Update), r);
                return;
            }

            String total = XFormat.Format(r.TotalFileCount);
            String processed = XFormat.Format(r.ProcessedFileCount);
            StringBuilder b = new StringBuilder(r.State);
            if (r.ProcessedFileCount > 0)
            {
                // Pads the processed count to the width of the total plus one space, so the
                // counter keeps its position. A 5-character total with a 2-character processed
                // count gets 4 spaces.
                b.Append(' ', total.Length - processed.Length + 1).Append(processed).Append('/').Append(total).Append("ファイル\u3000");
                if (r.SuccessFileCount > 0)
                {
                    b.AppendFormat("成功:{0}ファイル ", XFormat.Format(r.SuccessFileCount));
                }
                if (r.FailedFileCount > 0)
                {
                    b.AppendFormat("失敗:{0}ファイル ", XFormat.Format(r.FailedFileCount));
                }
                if (r.SkippedFileCount > 0)
                {
                    b.AppendFormat("スキップ:{0}ファイル ", XFormat.Format(r.SkippedFileCount));
                }
            }
            ToolStripStatusLabel.Text = b.ToString();

            // When the run has finished, the visible list is repainted to show the new states. If
            // the previewed file was among those replaced, ReplacedFile is cleared and Preview is
            // posted from a pool task through ThreadUtil.Invoke, so the preview is rebuilt from
            // the changed file after this callback returns.
            if (r.Completed.HasValue)
            {
                if (TabControl.SelectedTab == TabMatch)
                {
                    Matches.Invalidate();
                }
                if (TabControl.SelectedTab == TabFile)
                {
                    Files.Invalidate();
                }
                if (ReplacedFile != null &&
                    TresGrep.src.result.GrepMatch.Distinct<GrepFile>(r.Replaced).Contains(ReplacedFile.GrepFile))
                {
                    ReplacedFile = null;
                    Task.Run(
                        () =>
                        {
                            TresGrep.src.common.ThreadUtil.Invoke(
                                this,
                                new MethodInvoker(() => { Preview(null, false); })
                            );
                        });
                }
            }
        }

        /// <summary>
        /// Confirms with the user, then runs the replacement for the checked matches. The condition
        /// is captured before the dialog, and the executor is disposed when the using block ends,
        /// whether the user declines, the run completes or the run is aborted.
        /// </summary>
        private async void Start(object sender, EventArgs e)
        {
            ReplCond cond = CreateCond();

            using (Replace Executor = new Replace(cond, this))
            {
                if (MessageBox.Show("一括置換を行います。" + Environment.NewLine + "よろしいですか？",
                    "一括置換実行 - " + Program.FileDescription,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                {
                    return;
                }
                // The result and token source are stored before the run starts, so Update accepts
                // the progress callbacks and Abort can cancel.
                ReplResult = Executor.Result;
                CancellationTokenSource = Executor.CancellationTokenSource;
                Abort.Enabled = true;
                Execute.Enabled = false;
                // Disabling Exit also keeps Execute disabled through SetEnabled until the run
                // ends.
                Exit.Enabled = false;

                // ExecuteAsync reports true for a run that finished and false for one that was
                // cancelled.
                if (await Executor.ExecuteAsync(Update))
                {
                    Executor.MessageBox(ReplResult.SuccessFileCount > 0 ? "一括置換しました。" : "一括置換するファイルがありませんでした。", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // The executed replacement goes into the recent history, and the search
                    // condition is stored again.
                    CondHistories.Append(cond.ReplKeywordCond, false);
                    CondHistories.Set(GrepResult.Cond);
                    // 続けて置換すると置換不能になる問題対策
                    All.CheckState = CheckState.Unchecked;
                    GrepMatch.CheckedItems.Clear();
                    Matches.Refresh();
                }
                else
                {
                    Executor.MessageBox("一括置換を中止しました。", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                Exit.Enabled = true;
                Abort.Enabled = false;
                // Matches replaced by this run join those of earlier runs in this window, whether
                // the run completed or was aborted.
                Replaced.UnionWith(ReplResult.Replaced);
                // The All box becomes three-state only while some, but not all, matches have been
                // replaced. Its Indeterminate state then means every match except those already
                // replaced.
                All.ThreeState = Replaced.Count > 0 && Replaced.Count < GrepMatch.Items.Count;
                Rollback.Enabled = Replaced.Count > 0;
                SetEnabled();
            }
        }

	    private void ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
	    {   // カーソル移動でプレビュー表示を大きく変える必要がある場合にサクサク性が低下する対策
	    // ※Application.DoEvents()してもサクサクしないので、自前カウンター管理
            if (e.IsSelected && e.ItemIndex >= 0 && e.Item.Focused && ((Control)sender).Visible)
            {
                // Each qualifying selection bumps the counter and keeps a snapshot. If another
                // selection arrives while DoEvents pumps messages, the counter moves and this call
                // returns, leaving the newest selection to draw the preview.
                DoEvents++;
                int CurrentValue = DoEvents;
                Application.DoEvents();
                if (CurrentValue != DoEvents)
                {
                    return;
                }
                // On the file tab, the preview opens at the first match of the selected file.
                GrepMatch match = TabControl.SelectedTab == TabMatch ? GrepMatch.Items[e.ItemIndex] : GrepFile.Items[e.ItemIndex].GrepMatch[0];
                Preview(match, false);
            }
        }

        /// <summary>
        /// Keeps the All box and the buttons in step with checkbox edits, and re-previews when an
        /// edit touches the file being shown.
        /// </summary>
        private void ItemChecked(IList<GrepMatch> matches)
        {
            // All checked gives Checked, some checked gives Indeterminate (for example 3 of 10)
            // and none gives Unchecked.
            All.CheckState = GrepMatch.CheckedItems.Count == GrepMatch.Items.Count ? CheckState.Checked : GrepMatch.CheckedItems.Count > 0 ? CheckState.Indeterminate : CheckState.Unchecked;
            SetEnabled();
            if (ReplacedFile != null && matches != null && TresGrep.src.result.GrepMatch.Distinct<GrepFile>(matches).Contains(ReplacedFile.GrepFile))
            {
                Preview(null, false);
            }
        }

        private void SelectAll(object sender, EventArgs e)
        {
            SelectAll();
        }

        /// <summary>
        /// Applies the All box to every match. A value forces the box to Checked or Unchecked
        /// first. Indeterminate counts as checked, but then skips matches already replaced in this
        /// window.
        /// </summary>
        private void SelectAll(bool? value = null)
        {
            if (value.HasValue)
            {
                All.CheckState = value.Value ? CheckState.Checked : CheckState.Unchecked;
            }
            if (All.Checked)
            {
                GrepMatch.CheckedItems.UnionWith(GrepMatch.Items);
                if (All.CheckState == CheckState.Indeterminate)
                {
                    GrepMatch.CheckedItems.ExceptWith(Replaced);
                }
            }
            else
            {
                GrepMatch.CheckedItems.Clear();
            }
            SetEnabled();
            Preview(null, false);
            Matches.Refresh();
        }

        private void SetEnabled()
        {
            // Execute needs at least one checked match, and Exit enabled, meaning no run is in
            // progress.
            Execute.Enabled = GrepMatch.CheckedItems.Count > 0 && Exit.Enabled;
            // The summary shows checked and total matches and files, the matches and files that
            // already carry a replacement, and the matches and files replaced by this window's
            // runs.
            Summary.Text = String.Format("選択：{0}/{1}件({2}/{3}ファイル)\u3000置換済：{4}件({5}ファイル)\u3000今回置換操作実行：{6}件({7}ファイル)",
                XFormat.Format(GrepMatch.CheckedItems.Count), XFormat.Format(GrepMatch.Items.Count),
                XFormat.Format(TresGrep.src.result.GrepMatch.Distinct<GrepFile>(GrepMatch.CheckedItems).Count), XFormat.Format(GrepFile.Items.Count),
                XFormat.Format(GrepMatch.Items.Count(m => m.Default != null)),
                XFormat.Format(GrepFile.Items.Count(f => f.Replaced)),
                XFormat.Format(Replaced.Count),
                XFormat.Format(TresGrep.src.result.GrepMatch.Distinct<GrepFile>(Replaced).Count));
        }

        private void Validate(object sender, EventArgs e)
        {
            Validate(null);
        }

        /// <summary>
        /// The text and regex flag are set inside Validate's guarded action. The TextChanged raised
        /// by the assignment is swallowed, and validation runs once after both are set.
        /// KeywordRegex.Enabled here still reflects the previous validation.
        /// </summary>
        private void LoadCond(ReplKeywordCond cond)
        {
            Validate(delegate
            {
                ReplText.Text = cond.ReplText;
                KeywordRegex.Checked = KeywordRegex.Enabled && cond.KeywordRegex;
            });
        }

        /// <summary>
        /// Bundles the checked matches and the keyword condition for a run or a simulated preview.
        /// </summary>
        private ReplCond CreateCond()
        {
            ReplKeywordCond c = CreateKeywordCond();
            ReplCond cond = new ReplCond() { GrepMatch = GrepMatch.CheckedItems, ReplKeywordCond = c };
            // The matcher is passed only for regex replacement; with a null keyword condition
            // (Rollback) it is null too.
            cond.RegexGrep = c != null && c.KeywordRegex ? Grep : null;
            // Null means text replacement. In delete mode, true removes the checked lines and
            // false keeps only them.
            cond.Remove = ReplText.Visible ? null : (bool?)Remove.Checked;

            return cond;
        }

        /// <summary>
        /// Returns null while ReplText is disabled, which Validate does whenever Rollback is
        /// checked. Callers treat null as rollback to the search-time text.
        /// </summary>
        private ReplKeywordCond CreateKeywordCond()
        {
            return !ReplText.Enabled ? null : new ReplKeywordCond()
            {
                ReplText = ReplText.Text,
                KeywordRegex = KeywordRegex.Enabled && KeywordRegex.Checked,
            };
        }

        /// <summary>
        /// Runs an optional action, then recomputes the enable states and fonts and queues a
        /// preview. A nested call made while another is active only runs its action and returns
        /// false. The outer call resets the guard at the end.
        /// </summary>
        private bool Validate(Action p = null)
        {
            bool Suspend = SuspendValidate;
            SuspendValidate = true;
            if (p != null) { p(); }
            if (Suspend)
            {
                return false;
            }

            // Regex replacement is not offered during rollback, nor when the search ignored the
            // full-width/half-width difference.
            KeywordRegex.Enabled = !Rollback.Checked && !GrepResult.Cond.KeywordCond.IgnoreZenhan;
            ReplText.Enabled = !Rollback.Checked;
            ReplKeywordCond cond = CreateKeywordCond();
            if (ReplText.Enabled)
            {
                ReplText.Font = cond.KeywordRegex ? Properties.Settings.Default.Font_CondRegex : Properties.Settings.Default.Font_Cond;
            }
            // With regex replacement the keyword box shows the matcher's expanded pattern;
            // otherwise it shows the keyword as typed for the search.
            KeywordText.Text = cond != null && cond.KeywordRegex ? Grep.Text : GrepResult.Cond.KeywordCond.Keyword;
            KeywordText.Font = (cond != null && cond.KeywordRegex) || GrepResult.Cond.KeywordCond.KeywordRegex ? Properties.Settings.Default.Font_CondRegex : Properties.Settings.Default.Font_Cond;

            // The preview is queued through a pool task and BeginInvoke, so it runs after the
            // current message. A later Validate or selection bumps the counter and makes this one
            // skip. A null result leaves the ReplText colour unchanged, while true or false sets
            // the normal or error colour.
            DoEvents++;
            int CurrentValue = DoEvents;
            Task.Run(() =>
            {
                BeginInvoke(
                    new Action(()
                    =>
                    {
                        if (CurrentValue != DoEvents)
                        {
                            return;
                        }
                        bool? success = Preview(null, false);
                        if (success.HasValue) ReplText.BackColor = success.Value ? Properties.Settings.Default.BackColor : Properties.Settings.Default.BackColor_Error;
                    }));
            });

            SuspendValidate = false;
            return true;
        }

        /// <summary>
        /// Points the previews at a match, or re-renders the current one when m is null, and
        /// returns whether the simulated replacement succeeded. It returns null when nothing was
        /// simulated: either there is no current match, or all three views already hold the whole
        /// file and only needed to scroll.
        /// </summary>
        private bool? Preview(GrepMatch m, bool force = false)
        {
            if (m != null)
            {
                Current = m;
                if (ReplacedFile != null &&
                    ReplacedFile.GrepFile == Current.File &&
                    PreviewState != null)
                {
                    // Same file with full views: each full view just scrolls to the match, and
                    // only the views that are not full fall through to a redraw below.
                    int currentIndex = Array.IndexOf(Current.File.GrepMatch, Current);
                    int n = 0;
                    if (PreviewState.After) { PreviewHtmlUtil.Show(W2, null, currentIndex); n++; }
                    if (PreviewState.Before) { PreviewHtmlUtil.Show(W1, null, currentIndex); n++; }
                    if (PreviewState.Origin) { PreviewHtmlUtil.Show(W0, null, currentIndex); n++; }
                    if (n == 3)
                    {
                        return null;
                    }
                }
            }
            else if (Current == null)
            {
                return null;
            }

            ReplacedFile NewReplacedFile = null;
            if (ReplacedFile == null ||
                ReplacedFile.GrepFile != Current.File)
            {
                // A different file gets a fresh simulation. Before and Origin start out requesting
                // full view when PreviewAll is checked. After starts false, because its flag is
                // used as the force argument for W2.
                NewReplacedFile = new ReplacedFile(Current.File);
                ReplacedFile = NewReplacedFile;
                PreviewState = new ReplacedFile.State<bool>();
                PreviewState.After = false;
                PreviewState.Before = PreviewAll.Checked;
                PreviewState.Origin = PreviewAll.Checked;
                Title.Text = Current.File.FileInfo.FullName;
            }
            // The condition is rebuilt on each call, so edits to the text, regex flag or checked
            // items are always simulated.
            bool ret = ReplacedFile.Replace(CreateCond());
            int index = Array.IndexOf(Current.File.GrepMatch, Current);

            // W2 is redrawn when the conditions changed (m is null), the file changed, it is not
            // full, or a redraw is forced. If drawing W2 without forcing takes over 300 ms, its
            // flag is cleared so later calls do not keep drawing the whole file.
            if ((m == null || NewReplacedFile != null || !PreviewState.After) | force)
            {
                int t = Environment.TickCount;
                PreviewState.After |= force;
                bool all = Preview(W2, index, PreviewAll.Checked, PreviewState.After);
                // The return value says whether full view is reachable. When it is, PreviewAll
                // becomes a toggle; otherwise it stays a one-shot button that forces a full view.
                PreviewAll.CheckOnClick = all;
                if (Environment.TickCount - t > 300 && !force)
                {
                    PreviewState.After = false;
                }
            }
            if ((NewReplacedFile != null || !PreviewState.Before) | force)
            {
                // Before and Origin store whether they now show the whole file, so a later
                // selection in the same file can only scroll them.
                PreviewState.Before = Preview(W1, index, PreviewState.Before, force);
            }
            if ((NewReplacedFile != null || !PreviewState.Origin) | force)
            {
                PreviewState.Origin = Preview(W0, index, PreviewState.Origin, force);
            }
            return ret;
        }

        /// <summary>
        /// Renders one browser and returns true when it now shows the whole file, either forced or
        /// full view requested with no size limit hit. When only the match line is shown, the spans
        /// are shifted to line-relative positions.
        /// </summary>
        private bool Preview(WebBrowser w, int index, bool all, bool force)
        {
            String AllText = null;
            // Full view is refused with a notice when the file is at least the KB limit times 1000
            // bytes, has at least the maximum line count or match count, or has no line or match
            // data at all.
            if (all && !force)
            {
                GrepFile File = ReplacedFile.GrepFile;
                AllText = File.FileInfo is FileInfo && (File.FileInfo as FileInfo).Length >= Properties.Settings.Default.PreviewAll_MaxFilesizeKB * 1000U ? "（" + XFormat.Format((int)Properties.Settings.Default.PreviewAll_MaxFilesizeKB) + "KB以上のファイルは、即時全行プレビューしません）" :
                    (File.Lines == null || File.Lines.Total >= Properties.Settings.Default.PreviewAll_MaxLines ? "（" + XFormat.Format((int)Properties.Settings.Default.PreviewAll_MaxLines) + "行以上のファイルは、即時全行プレビューしません）" :
                    (File.GrepMatch == null || File.GrepMatch.Length >= Properties.Settings.Default.PreviewAll_MaxMatches ? "（マッチ箇所" + XFormat.Format((int)Properties.Settings.Default.PreviewAll_MaxMatches) + "件以上のファイルは、即時全行プレビューしません）" : null));
            }
            String Text = null;
            PreviewHtmlUtil.Match[] Matches = null;
            GrepMatch[] Last = null;
            int Line = 0;
            if (w == W0)
            {
                Text = ReplacedFile.Text.Origin;
                Matches = ReplacedFile.Matches.Origin;
                // The search-time view takes its match lines from the Default copy when there is
                // one, and from the file itself otherwise.
                Last = (ReplacedFile.GrepFile.Default == null ? ReplacedFile.GrepFile : ReplacedFile.GrepFile.Default).GrepMatch;
            }
            else if (w == W1)
            {
                Text = ReplacedFile.Text.Before;
                Matches = ReplacedFile.Matches.Before;
                Last = ReplacedFile.GrepFile.GrepMatch;
            }
            else if (w == W2)
            {
                Text = ReplacedFile.Text.After;
                Matches = ReplacedFile.Matches.After;
            }
            if (Matches != null && !force)
            {
                // Shows only the current match's line. Spans are shifted by CharPos minus Column:
                // CharPos 1050 and Column 10 give 1040, so a span at 1052 moves to 12.
                if (!all || AllText != null)
                {
                    PreviewHtmlUtil.Match[] Copy = new PreviewHtmlUtil.Match[Matches.Length];
                    int CharPos = 0;
                    if (w == W2)
                    {
                        Text = ReplacedFile.GrepMatch[index].LineText;
                        Line = ReplacedFile.GrepMatch[index].Line;
                        CharPos = ReplacedFile.GrepMatch[index].CharPos - ReplacedFile.GrepMatch[index].Column;
                    }
                    else if (Matches != null)
                    {
                        Text = Last[index].LineText;
                        Line = Last[index].Line;
                        CharPos = Last[index].CharPos - Last[index].Column;
                    }

                    for (int i = 0; i < Matches.Length; i++)
                    {
                        Copy[i] = new PreviewHtmlUtil.Match() { Index = Matches[i].Index - CharPos, Length = Matches[i].Length, CssClass = Matches[i].CssClass };
                    }
                    Matches = Copy;
                }
            }
            StringBuilder Builder = new StringBuilder();
            // A message from the simulation takes priority over the size-limit notice.
            if (!String.IsNullOrEmpty(ReplacedFile.Message))
            {
                Builder.AppendLine("<strong>" + ReplacedFile.Message + "</strong>");
            }
            else if (AllText != null)
            {
                Builder.AppendLine("<strong>" + AllText + "</strong></div>");
            }
            if (Text != null)
            {
                PreviewHtmlUtil.Create(Builder, Text, Line, Matches, null);
            }
            PreviewHtmlUtil.Show(w, Builder.ToString(), index);

            return force || (all && AllText == null);
        }

        /// <summary>
        /// Follows ActiveControl down through nested containers to the control that actually has
        /// focus. It returns null when this form is not the active form, or when the chain ends
        /// before a focused control.
        /// </summary>
        private Control FocusedItem()
        {
            Form form = this;
            Control c = (ActiveForm == form ? form.ActiveControl : null);
            while (c != null && !c.Focused)
            {
                ContainerControl cc = c as ContainerControl;
                c = cc != null ? cc.ActiveControl : null;
            }
            return c;
        }

        /// <summary>
        /// Registration of the form's hints and shortcut keys, plus the two menu-item sets.
        /// </summary>
        private static class Def
        {
            /// <summary>
            /// Registers the hints in display order and then the key bindings. It reads both
            /// menu-item fields, so it must run after those exist.
            /// </summary>
            internal static void Set(ReplForm ReplForm)
            {
                ShortcutKeys.Manager Shortcut = ReplForm.ShortcutKeys;
                ToolHint.Manager Hint = ReplForm.ToolHint;
                InputModeMenuItems InputMenu = ReplForm.InputModeMenuItems;
                ListMenuItems ListMenu = ReplForm.ListMenuItems;

                Hint.Add((ToolHint)null);
                Hint.Add(new ToolHint(ReplForm.KeywordText, "検索文字列", "検索時に指定した検索キーワードまたは検索正規表現が表示されます。"));
                Hint.Add(new ToolHint(ReplForm.ReplText, "置換文字列", "マッチした検索文字列について置き換えるテキスト内容を入力します。")
                {
                    Remarks = "Tabキー/Enterキーも入力を受け付け、そのまま置換文字列として扱います。" + Environment.NewLine
                        + "Ctrl+Dキーで、入力している検索キーワードを履歴等メニューの固定履歴に追加できます。" + Environment.NewLine
                        + Environment.NewLine
                        + "※文字列の置換ではなくマッチした箇所の行を削除したい場合は、" + Environment.NewLine
                        + "\u3000検索モード「行集約検索」で検索したうえで一括置換画面を呼び出してください。",
                });
                Hint.Add(new ToolHint(ReplForm.InputModeMenu, "履歴等メニュー", "置換文字列を入力履歴から選択します。")
                {
                    Remarks = "履歴を右クリックすると、メンテナンスサブメニューが表示されます。",
                });
                foreach (ToolHint h in InputMenu.ToolHint("[履歴等]"))
                {
                    Hint.Add(h);
                }
                Hint.Add(new ToolHint(ReplForm.KeywordRegex, "正規表現置換", "チェックすると、置換文字列で「$」から始まる置換要素を指定できます。")
                {
                    Remarks = "置換要素例:$0,$&⇒マッチした文字列全体" + Environment.NewLine
                        + "置換要素例:$1,$2,…⇒正規表現のカッコで囲われた部分の文字列（番号指定グループ）" + Environment.NewLine
                        + "置換要素例:$+⇒最後の番号指定グループ" + Environment.NewLine
                        + "置換要素例:${グループ名}⇒正規表現「(?<グループ名>●)」の●の部分（名前付きグループ）" + Environment.NewLine
                        + Environment.NewLine
                        + "※正規表現上級者向け機能です。" + Environment.NewLine
                        + "※チェックONの場合、検索文字列には正規表現展開後の内容が表示されます。" + Environment.NewLine
                        + "\u3000 なお、「文字の全角/半角を区別しない」ONで検索した場合は、正規表現置換はできません。",
                });
                Hint.Add(new ToolHint(ReplForm.Rollback, "検索時点に戻す", "チェックすると、置換文字列としてファイル検索時点のテキスト内容を設定し" + Environment.NewLine
                    + "置換した箇所を元に戻します。"));
                Hint.Add(new ToolHint(ReplForm.Remove, "選択したマッチ行を削除", "対象のファイルから、一覧でチェックしているマッチ箇所の行を除去します。" + Environment.NewLine
                    + "※行削除ではなく通常の置換を行いたい場合は、" + Environment.NewLine
                    + "\u3000「行集約検索」以外の検索モードで検索したうえで一括置換画面を呼び出してください。")
                {
                    Remarks = "※いったん削除したマッチ行を削除前の状態に戻す場合は、" + Environment.NewLine
                        + "\u3000 「検索時点に戻す」をチェックして再度置換実行してください。",
                });
                Hint.Add(new ToolHint(ReplForm.Keep, "選択マッチ行以外全削除", "対象ファイルについて、一覧でチェックしているマッチ箇所の行のみ残し、それ以外の行はすべて削除します。" + Environment.NewLine
                    + "※一度実行すると元には戻せません。"));
                Hint.Add((ToolHint)null);
                Hint.Add(new ToolHint(ReplForm.Execute, "置換実行", "指定した置換文字列で選択マッチ箇所を一括置換します。"));
                Hint.Add(new ToolHint(ReplForm.Abort, "中断", "実行中の置換処理を強制停止します。"));
                Hint.Add(new ToolHint(ReplForm.Exit, "終了", "このウィンドウを閉じて検索画面に戻ります。"));
                Hint.Add((ToolHint)null);
                Hint.Add(new ToolHint(ReplForm.TabFile, "結果サマリタブ", "置換対象ファイルの一覧です。置換結果などが確認できます。"));
                Hint.Add(new ToolHint(ReplForm.TabMatch, "マッチ箇所一覧タブ", "置換対象となるマッチ箇所の一覧です。置換要否をチェックボックスで指定します。"));
                Hint.Add(new ToolHint(ReplForm.All, "全選択", "マッチ箇所のチェック状態ON/Offを一括で切り替えます。"));
                Hint.Add(new ToolHint(ReplForm.Origin, "検索時点ファイルタブ", "置換対象ファイルの検索実行時点における推定内容が表示されます。"));
                Hint.Add(new ToolHint(ReplForm.Before, "現状タブ", "現時点での置換対象ファイルの内容が表示されます。"));
                Hint.Add(new ToolHint(ReplForm.After, "置換後タブ", "置換後ファイル内容のシミュレーション結果が表示されます。"));
                Hint.Add(new ToolHint(ReplForm.Title, "プレビュー表示ファイル名", "一覧タブで選択したファイルの名前などが表示されます。"));
                Hint.Add(new ToolHint(ReplForm.PreviewAll, "プレビュー全行表示", "一覧タブで選択したファイルの内容をプレビュー欄に全行表示します。" + Environment.NewLine
                    + "またチェックをONにすると、選択行のファイル内容が常に全行表示されるようになります。")
                {
                    Remarks = "チェックOFFの場合、このボタンをクリックするまではマッチ行など最小限の内容が表示されます。" + Environment.NewLine
                        + "一定サイズ以上のファイルはチェックONでも自動全行表示にはなりません。" + Environment.NewLine
                        + "（サイズのしきい値は設定画面にて変更できます）",
                });
                foreach (ToolHint h in ListMenu.ToolHint("[右クリックメニュー]"))
                {
                    Hint.Add(h);
                }

                Shortcut.Add(ReplForm.KeywordText, new Keys[] { Keys.L | Keys.Alt });
                Shortcut.Add(ReplForm.ReplText, new Keys[] { Keys.S | Keys.Alt, Keys.F3, Keys.F | Keys.Control, Keys.H | Keys.Control });
                Shortcut.Add(ReplForm.InputModeMenu, new Keys[] { Keys.OemPeriod | Keys.Control, Keys.OemPeriod | Keys.Alt });
                Shortcut.Add(InputMenu.現在の置換文字列を登録, new Keys[] { Keys.D | Keys.Control });
                Shortcut.Add(ReplForm.KeywordRegex, new Keys[] { Keys.R | Keys.Control });
                Shortcut.Add(ReplForm.Rollback, new Keys[] { Keys.B | Keys.Control });
                // Escape is bound to both Abort and Exit. Start and the Abort handler keep at most
                // one of the two enabled at any time.
                Shortcut.Add(ReplForm.Abort, new Keys[] { Keys.Escape });
                Shortcut.Add(ReplForm.Exit, new Keys[] { Keys.Escape });
                Shortcut.Add(ReplForm.TabFile, new Keys[] { Keys.D2 | Keys.Alt });
                Shortcut.Add(ReplForm.TabMatch, new Keys[] { Keys.D1 | Keys.Alt });
                Shortcut.Add(ReplForm.Origin, new Keys[] { Keys.D3 | Keys.Alt });
                Shortcut.Add(ReplForm.Before, new Keys[] { Keys.D4 | Keys.Alt });
                Shortcut.Add(ReplForm.After, new Keys[] { Keys.D5 | Keys.Alt });
                Shortcut.Add(ReplForm.Title, new Keys[] { Keys.OemQuotes | Keys.Alt });
                Shortcut.Add(ReplForm.PreviewAll, new Keys[] { Keys.OemBackslash | Keys.Alt });
                Shortcut.Add(ListMenu.コピー, new Keys[] { Keys.C | Keys.Control, Keys.Insert | Keys.Control });
                Shortcut.Add(ListMenu.すべて選択, new Keys[] { Keys.A | Keys.Control });
                Shortcut.Add(ListMenu.前のファイル, new Keys[] { Keys.Up | Keys.Alt });
                Shortcut.Add(ListMenu.次のファイル, new Keys[] { Keys.Down | Keys.Alt });
                Shortcut.Add(ListMenu.左の一覧タブ, new Keys[] { Keys.PageUp | Keys.Alt });
                Shortcut.Add(ListMenu.右の一覧タブ, new Keys[] { Keys.PageDown | Keys.Alt });
                Shortcut.Add(ListMenu.左のプレビュータブ, new Keys[] { Keys.Left | Keys.Alt });
                Shortcut.Add(ListMenu.右のプレビュータブ, new Keys[] { Keys.Right | Keys.Alt });
                Shortcut.Add(ListMenu.ズーム拡大, new Keys[] { Keys.Modifiers, Keys.Oemplus | Keys.Control });
                Shortcut.Add(ListMenu.ズーム縮小, new Keys[] { Keys.Modifiers, Keys.OemMinus | Keys.Control });
                Shortcut.Add(ListMenu.ズーム解除, new Keys[] { Keys.Modifiers, Keys.D0 | Keys.Control });
            }

            /// <summary>
            /// Items of the replacement-history drop-down. The base constructor runs before Init,
            /// which already uses these fields.
            /// </summary>
            internal class InputModeMenuItems : FixedMenuBase
            {
                [AutoGenerateOption(AccessKey = "W")]
                [HintItem(Description = "クリックすると、現在入力している置換文字列を固定履歴に登録します。")]
                internal ToolStripMenuItemEx 現在の置換文字列を登録;

                internal System.Windows.Forms.ToolStripSeparator s01;

                /// <summary>
                /// The Tag holds the input-mode flag that CheckedChanged sets or clears.
                /// </summary>
                [AutoGenerateOption(AccessKey = "X", CheckOnClick = true, Tag = InputModeEnum.横スクロールバー表示)]
                [HintItem(Description = "チェックすると、複数行テキストボックスは右端で折り返さなくなります。")]
                internal ToolStripMenuItemEx 横スクロールバー表示;

                private ReplForm ReplForm;
                internal InputModeMenuItems(ReplForm ReplForm) : base()
                {
                    this.ReplForm = ReplForm;
                    Init();
                }

                /// <summary>
                /// Syncs the checkbox with the saved flags and wires the handlers. It also opens
                /// the history drop-down to the right of its button.
                /// </summary>
                private void Init()
                {
                    InputModeEnum Value = (InputModeEnum)Properties.Settings.Default.InputMode;
                    横スクロールバー表示.Checked = Value.HasFlag(InputModeEnum.横スクロールバー表示);

                    現在の置換文字列を登録.Click += delegate(object sender, EventArgs e)
                        {
                            // Stores the current replacement as a favorite and reopens the
                            // drop-down so the updated list shows.
                            ReplForm.CondHistories.Append(ReplForm.CreateKeywordCond(), true);
                            ReplForm.InputModeMenu.ShowDropDown();
                        };
                    横スクロールバー表示.CheckedChanged += CheckedChanged;

                    ReplForm.InputModeMenu.DropDownDirection = ToolStripDropDownDirection.Right;
                    ReplForm.InputModeMenu.DropDownOpening += DropDownOpening;
                }

                /// <summary>
                /// Refills the shared drop-down with favorites (keys A to V), then recents (keys 1
                /// to 0). The non-short-circuit | builds both lists. The register item appears only
                /// when the current replacement is in neither list.
                /// </summary>
                private void DropDownOpening(object sender, EventArgs e)
                {
                    ReplForm.DropDown.Items.Clear();
                    CondHistories.History<ReplKeywordCond> Histories = ReplForm.CondHistories.ReplKeywordCond;
                    ReplKeywordCond Cond = ReplForm.CreateKeywordCond();
                    if (!(CreateCondMenuItem(Cond, Histories.Favorites, true, "ABCDEFGHIJKLMNOPQRSTUV") |
                        CreateCondMenuItem(Cond, Histories.Recents, false, "1234567890")))
                    {
                        ReplForm.DropDown.Items.Add(現在の置換文字列を登録);
                        ReplForm.DropDown.Items.Add(s01);
                    }
                    ReplForm.DropDown.Items.Add(横スクロールバー表示);
                }

                /// <summary>
                /// Adds one item per history entry followed by a separator, and returns whether any
                /// entry equals the current value. An empty or null list adds nothing and returns
                /// false.
                /// </summary>
                private bool CreateCondMenuItem(ReplKeywordCond value, ReplKeywordCond[] values, bool favorites, string accessKeys)
                {
                    bool Checked = false;

                    if (values == null || values.Length == 0)
                    {
                        return false;
                    }

                    // This sub-item array is shared by every entry; its handlers read the target
                    // condition from the sender's Tag.
                    ToolStripMenuSubItem[] Items = new ToolStripMenuSubItem[]
                    {
                        new ToolStripMenuSubItem("固定履歴の一番上へ(&Y)",
                            delegate(object sender, EventArgs e) {
                                ReplForm.CondHistories.Append((sender as ToolStripMenuItem).Tag as ReplKeywordCond, true);
                                ReplForm.InputModeMenu.ShowDropDown(); },
                            new System.Windows.Forms.Keys[] { Keys.D | Keys.Control }, "一覧でCtrl+D"),
                        new ToolStripMenuSubItem("削除(&X)",
                            delegate(object sender, EventArgs e) {
                                ReplForm.CondHistories.Remove((sender as ToolStripMenuItem).Tag as ReplKeywordCond);
                                ReplForm.InputModeMenu.ShowDropDown(); },
                            new System.Windows.Forms.Keys[] { Keys.Delete }, "一覧でDelete"),
                    };

                    for (int i = 0; i < values.Length; i++)
                    {
                        // Ampersands are doubled so entry text is not read as an access key.
                        String Text = values[i].ToString().Replace("&", "&&");

                        // Only the first entries get a key prefix: 22 for favorites and 10 for
                        // recents; later entries have none.
                        if (accessKeys != null && i < accessKeys.Length)
                        {
                            Text = "&" + accessKeys[i].ToString() + ") " + Text;
                        }

                        ToolStripMenuItemEx Item = new ToolStripMenuItemEx(Text,
                            delegate(object sender, EventArgs e)
                                { ReplForm.LoadCond((sender as ToolStripMenuItem).Tag as ReplKeywordCond); })
                        {
                            Tag = values[i],
                            SubItems = Items,
                        };

                        // The entry that matches the current text is marked Indeterminate and
                        // always shows its submenu arrow, instead of a tooltip.
                        if (values[i].Equals(value))
                        {
                            Item.CheckState = CheckState.Indeterminate;
                            Item.DisplaySubItemsArrowAlways = true;
                            Checked = true;
                        }
                        else
                        {
                            Item.ToolTipText = "「" + values[i].ToString() + "」を置換文字列へセットします。";
                        }
                        if (favorites)
                        {
                            Item.ForeColor = Properties.Settings.Default.ForeColor_Favorite;
                        }
                        ReplForm.DropDown.Items.Add(Item);
                    }
                    ReplForm.DropDown.Items.Add(new System.Windows.Forms.ToolStripSeparator() { Enabled = false });
                    return Checked;
                }

                /// <summary>
                /// Clears the item's flag bit, then sets it again if checked. Unchecking flag
                /// 0b0010 turns 0b0110 into 0b0100. The result is saved as a 16-bit value and
                /// applied to both text boxes.
                /// </summary>
                private void CheckedChanged(object sender, EventArgs e)
                {
                    InputModeEnum Value = (InputModeEnum)Properties.Settings.Default.InputMode;
                    ToolStripMenuItem Item = sender as ToolStripMenuItem;
                    InputModeEnum Mode = (InputModeEnum)Item.Tag;
                    Value &= ~Mode;
                    if (Item.Checked)
                    {
                        Value |= Mode;
                    }
                    Properties.Settings.Default.InputMode = (ushort)Value;

                    ReplForm.SetMultiline();
                }
            }

            /// <summary>
            /// Items of the context menu shared by both lists and all three browsers. Most actions
            /// depend on which of those controls has focus.
            /// </summary>
            internal class ListMenuItems : FixedMenuBase
            {
                [AutoGenerateOption(AccessKey = "C", ImageResourceName = "Files")]
                [HintItem(Description = "選択している内容をクリップボードにコピーします。")]
                internal ToolStripMenuItemEx コピー;

                [AutoGenerateOption(AccessKey = "S", Indent = 1)]
                [HintItem(Description = "クリップボードへコピーされるテキストの内容を切り替えます。", Remarks = "Tab区切り：一覧表示内容をそのままExcel等に貼り付けられるTSV形式でコピーします。\r\nUnixGrep風：「ファイル名(行,列):検索結果行」形式のテキストでコピーします。\r\nファイル名(パスなし)：検索結果選択行のファイルの名前をコピーします。\r\nファイル・フルパス：検索結果選択行のファイルそのものとフルパスファイル名をコピーします。")]
                internal ToolStripMenuItemEx コピー形式変更;

                [AutoGenerateOption(Text = "一部Htmlタグを「＜」⇒「≪」に置換", AccessKey = "S", CheckOnClick = true, NotAdd = true)]
                [HintItem(Description = "チェックすると、Excelに貼り付けできない特定のHtmlタグを加工してコピーします。", Remarks = "Excelの仕様不具合を回避するための設定です。\r\nhtmlファイル等の検索結果が貼り付けられない場合に使用してください。\r\n置換対象のタグは、<html><head><script><body><table>および<!(DOCTYPE等全般)>です。")]
                internal ToolStripMenuItemEx Substitute;

                [AutoGenerateOption(AccessKey = "A")]
                [HintItem(Description = "表示内容をすべて選択します。")]
                internal ToolStripMenuItemEx すべて選択;

                internal System.Windows.Forms.ToolStripSeparator s01;

                [AutoGenerateOption(AccessKey = "B")]
                [HintItem(Description = "前のファイルへ移動します。")]
                internal ToolStripMenuItemEx 前のファイル;

                [AutoGenerateOption(AccessKey = "F")]
                [HintItem(Description = "次のファイルへ移動します。")]
                internal ToolStripMenuItemEx 次のファイル;

                [AutoGenerateOption(AccessKey = "L")]
                [HintItem(Description = "一覧表示タブを切り替えます。")]
                internal ToolStripMenuItemEx 左の一覧タブ;

                [AutoGenerateOption(AccessKey = "M")]
                [HintItem(Description = "一覧表示タブを切り替えます。")]
                internal ToolStripMenuItemEx 右の一覧タブ;

                [AutoGenerateOption(AccessKey = "U")]
                [HintItem(Description = "一覧表示する列を変更します。")]
                internal ToolStripMenuItemEx 表示列カスタマイズ;

                [AutoGenerateOption(AccessKey = "R")]
                [HintItem(Description = "一覧表示順を切り替えます。\r\n列ヘッダをクリックしても並べ替えできます。")]
                internal ToolStripMenuItemEx 並べ替え;

                internal System.Windows.Forms.ToolStripSeparator s02;

                [AutoGenerateOption(AccessKey = "L")]
                [HintItem(Description = "プレビューの表示タブを切り替えます。")]
                internal ToolStripMenuItemEx 左のプレビュータブ;

                [AutoGenerateOption(AccessKey = "M")]
                [HintItem(Description = "プレビューの表示タブを切り替えます。")]
                internal ToolStripMenuItemEx 右のプレビュータブ;

                [AutoGenerateOption(AccessKey = "9", Tag="^{+}")]
                [HintItem(Description = "プレビュー表示を大きくします。")]
                internal ToolStripMenuItemEx ズーム拡大;

                [AutoGenerateOption(AccessKey = "-", Tag = "^-")]
                [HintItem(Description = "プレビュー表示を小さくします。")]
                internal ToolStripMenuItemEx ズーム縮小;

                [AutoGenerateOption(AccessKey = "0", Tag = "^0")]
                [HintItem(Description = "プレビュー表示ズームをリセットします。")]
                internal ToolStripMenuItemEx ズーム解除;

                [AutoGenerateOption(AccessKey = "W", Text = "一覧・プレビュー欄分割")]
                [HintItem(Description = "プレビュー欄の分割表示比率・表示方向を設定します。")]
                internal ToolStripMenuItemEx 一覧プレビュー欄分割;

                private ReplForm ReplForm;

                /// <summary>
                /// The copy format is looked up by the name saved in settings.
                /// </summary>
                internal CopyMode CopyMode
                {
                    get { return XTypeSafeEnum.TryParse<CopyMode>(CopyMode.Values, Properties.Settings.Default.Copy); }
                }

                internal ListMenuItems(ReplForm ReplForm) : base()
                {
                    this.ReplForm = ReplForm;
                    Init();
                }

                private void Init()
                {
                    // Copies the selection of whichever control has focus: list rows through the
                    // copy format, or selected browser text.
                    コピー.Click += delegate(object sender, EventArgs e)
                    {
                        Control c = ReplForm.FocusedItem();
                        if (c == ReplForm.Matches && ReplForm.GrepMatch.SelectedItem != null)
                        {
                            CopyMode.Execute(ReplForm.GrepResult, DisplayMode.ReplForm, ReplForm.GrepMatch.SelectedItems);
                        }
                        if (c == ReplForm.Files && ReplForm.GrepFile.SelectedItem != null)
                        {
                            CopyMode.Execute(ReplForm.GrepResult, DisplayMode.ReplForm, ReplForm.GrepFile.SelectedItems);
                        }
                        if (c is WebBrowserEx && (c as WebBrowserEx).Selected())
                        {
                            (c as WebBrowserEx).Copy();
                        }
                    };

                    // Lists the copy formats as numbered items with the current one marked, then
                    // adds the tag-substitution toggle. Choosing an item saves its name.
                    コピー形式変更.DropDown = ReplForm.DropDown;
                    コピー形式変更.DropDownOpening += delegate(object sender, EventArgs e)
                    {
                        ReplForm.DropDown.Items.Clear();
                        for (int i = 0; i < TresGrep.src.result.CopyMode.Values.Length; i++)
                        {
                            TresGrep.src.result.CopyMode v = TresGrep.src.result.CopyMode.Values[i];

                            ReplForm.DropDown.Items.Add(
                                new ToolStripMenuItemEx((i + 1).ToString() + ") " + v.Name,
                                delegate(object s2, EventArgs e2)
                                {
                                    Properties.Settings.Default.Copy = v.Name;
                                    コピー形式変更.HideDropDown();
                                }
                                )
                                {
                                    CheckOnClick = true,
                                    CheckState = v == CopyMode ? CheckState.Indeterminate : CheckState.Unchecked,
                                }
                            );
                        }
                        ReplForm.DropDown.Items.Add(new System.Windows.Forms.ToolStripSeparator() { Enabled = false });

                        Substitute.Checked = Properties.Settings.Default.Substitute;
                        ReplForm.DropDown.Items.Add(Substitute);
                    };
                    Substitute.Click += delegate(object sender, EventArgs e)
                    {
                        Properties.Settings.Default.Substitute = Substitute.Checked;
                    };

                    // Select-all on the match list also checks every match, through
                    // SelectAll(true).
                    すべて選択.Click += delegate(object sender, EventArgs e)
                    {
                        Control c = ReplForm.FocusedItem();
                        if (c == ReplForm.Matches)
                        {
                            ReplForm.Matches.SelectAll();
                            ReplForm.SelectAll(true);
                            return;
                        }
                        if (c == ReplForm.Files)
                        {
                            ReplForm.Files.SelectAll();
                            return;
                        }
                        if (c is WebBrowserEx)
                        {
                            (c as WebBrowserEx).SelectAll();
                        }
                    };

                    // These handlers jump to the neighbouring file in whichever list tab is
                    // showing.
                    前のファイル.Click += delegate(object sender, EventArgs e)
                    {
                        if (ReplForm.TabControl.SelectedTab == ReplForm.TabFile)
                        {
                            Find<GrepFile>(true);
                        }
                        if (ReplForm.TabControl.SelectedTab == ReplForm.TabMatch)
                        {
                            Find<GrepMatch>(true);
                        }
                    };
                    次のファイル.Click += delegate(object sender, EventArgs e)
                    {
                        if (ReplForm.TabControl.SelectedTab == ReplForm.TabFile)
                        {
                            Find<GrepFile>(false);
                        }
                        if (ReplForm.TabControl.SelectedTab == ReplForm.TabMatch)
                        {
                            Find<GrepMatch>(false);
                        }
                    };

                    // Carries the file selection over to the match list. The first match of the
                    // first selected file becomes current, every match of the selected files is
                    // selected, and then the tab switches.
                    左の一覧タブ.Click += delegate(object sender, EventArgs e)
                    {
                        List<GrepFile> files = ReplForm.GrepFile.SelectedItems;
                        ReplForm.GrepMatch.SelectedItem = files.Count > 0 ? files[0].GrepMatch[0] : null;
                        for (int i = 0; i < ReplForm.GrepMatch.Items.Count; i++)
                        {
                            if (files.Contains(ReplForm.GrepMatch.Items[i].File))
                            {
                                ReplForm.Matches.SelectedIndices.Add(i);
                            }
                        }
                        ReplForm.TabControl.SelectedTab = ReplForm.TabMatch;
                    };
                    // Carries the match selection over to the file list, selecting the distinct
                    // files of the selected matches.
                    右の一覧タブ.Click += delegate(object sender, EventArgs e)
                    {
                        List<GrepFile> files = TresGrep.src.result.GrepMatch.Distinct<GrepFile>(ReplForm.GrepMatch.SelectedItems);
                        ReplForm.GrepFile.SelectedItem = files.Count > 0 ? files[0] : null;
                        for (int i = 0; i < ReplForm.GrepFile.Items.Count; i++)
                        {
                            if (files.Contains(ReplForm.GrepFile.Items[i]))
                            {
                                ReplForm.Files.SelectedIndices.Add(i);
                            }
                        }
                        ReplForm.TabControl.SelectedTab = ReplForm.TabFile;
                    };

                    左のプレビュータブ.Click += delegate(object sender, EventArgs e) { Select(true); };
                    右のプレビュータブ.Click += delegate(object sender, EventArgs e) { Select(false); };

                    // Sort and column menus are filled from the match manager when the match list
                    // has focus, and from the file manager otherwise.
                    並べ替え.DropDown = ReplForm.DropDown;
                    並べ替え.DropDownOpening += delegate(object sender, EventArgs e)
                    {
                        ContextMenuStripEx view = ReplForm.DropDown;
                        view.Items.Clear();
                        foreach (ToolStripItem item in ReplForm.FocusedItem() == ReplForm.Matches ?
                            ReplForm.GrepMatch.Sort() : ReplForm.GrepFile.Sort())
                        {
                            view.Items.Add(item);
                        }
                    };

                    表示列カスタマイズ.DropDown = ReplForm.DropDown;
                    表示列カスタマイズ.DropDownOpening += delegate(object sender, EventArgs e)
                    {
                        ContextMenuStripEx view = ReplForm.DropDown;
                        view.Items.Clear();
                        foreach (ToolStripItem item in ReplForm.FocusedItem() == ReplForm.Matches ?
                            ReplForm.GrepMatch.ModifyColumn() : ReplForm.GrepFile.ModifyColumn())
                        {
                            view.Items.Add(item);
                        }
                    };

                    // The zoom items send their Tag, a SendKeys-style key sequence, to the focused
                    // browser.
                    ズーム拡大.Click += SendKeys;
                    ズーム縮小.Click += SendKeys;
                    ズーム解除.Click += SendKeys;

                    // Offers the split direction, through SetSplitter, and which panel keeps its
                    // size; the current choices are marked Indeterminate.
                    一覧プレビュー欄分割.DropDown = ReplForm.DropDown;
                    一覧プレビュー欄分割.DropDownOpening += delegate(object sender, EventArgs e)
                    {
                        ContextMenuStripEx list = ReplForm.DropDown;
                        list.Items.Clear();
                        list.Items.Add(
                            new ToolStripMenuItemEx("上下に分割(&U)", delegate(object s2, EventArgs e2) { ReplForm.SetSplitter(Orientation.Horizontal); })
                            { CheckState = ReplForm.SplitContainer.Orientation == Orientation.Horizontal ? CheckState.Indeterminate : CheckState.Unchecked });
                        list.Items.Add(
                            new ToolStripMenuItemEx("左右に分割(&L)", delegate(object s2, EventArgs e2) { ReplForm.SetSplitter(Orientation.Vertical); })
                            { CheckState = ReplForm.SplitContainer.Orientation == Orientation.Vertical ? CheckState.Indeterminate : CheckState.Unchecked });

                        list.Items.Add(new System.Windows.Forms.ToolStripSeparator());
                        list.Items.Add(
                            new ToolStripMenuItemEx("一覧表示エリアサイズを固定(&1)", delegate(object s2, EventArgs e2) { ReplForm.SplitContainer.FixedPanel = FixedPanel.Panel1; })
                            { CheckState = ReplForm.SplitContainer.FixedPanel == FixedPanel.Panel1 ? CheckState.Indeterminate : CheckState.Unchecked });
                        list.Items.Add(
                            new ToolStripMenuItemEx("プレビュー欄サイズを固定(&2)", delegate(object s2, EventArgs e2) { ReplForm.SplitContainer.FixedPanel = FixedPanel.Panel2; })
                            { CheckState = ReplForm.SplitContainer.FixedPanel == FixedPanel.Panel2 ? CheckState.Indeterminate : CheckState.Unchecked });
                        list.Items.Add(
                            new ToolStripMenuItemEx("一覧／プレビュー欄比率を維持(&0)", delegate(object s2, EventArgs e2) { ReplForm.SplitContainer.FixedPanel = FixedPanel.None; })
                            { CheckState = ReplForm.SplitContainer.FixedPanel == FixedPanel.None ? CheckState.Indeterminate : CheckState.Unchecked });
                    };
                }

                /// <summary>
                /// When raised by a context menu opening, focuses the list the menu was opened on
                /// first, so FocusedItem sees that list when the items are enabled.
                /// </summary>
                internal void SetEnabled(object sender, EventArgs e)
                {
                    ContextMenuStrip menu = sender as ContextMenuStrip;
                    if (menu != null)
                    {
                        Control c = menu.SourceControl;
                        if (c is ListView
                            && !c.Focused)
                        {
                            c.Focus();
                        }
                    }
                    SetEnabled();
                }

                /// <summary>
                /// Enables or shows each item according to the focused control and the selected
                /// tab. List-only items are hidden when a browser has focus, and the zoom items
                /// only show for a browser.
                /// </summary>
                internal void SetEnabled()
                {
                    Control c = ReplForm.FocusedItem();
                    ListViewManager<GrepMatch> m = ReplForm.GrepMatch;
                    コピー.Enabled = (c == ReplForm.Matches && ReplForm.GrepMatch.SelectedItem != null) ||
                        (c == ReplForm.Files && ReplForm.GrepFile.SelectedItem != null) ||
                        (c is WebBrowserEx && (c as WebBrowserEx).Selected());
                    コピー形式変更.Available = c is ListViewEx;

                    前のファイル.Enabled = (ReplForm.TabControl.SelectedTab == ReplForm.TabFile ? Find(ReplForm.GrepFile, true) : Find(m, true)) >= 0;
                    次のファイル.Enabled = (ReplForm.TabControl.SelectedTab == ReplForm.TabFile ? Find(ReplForm.GrepFile, false) : Find(m, false)) >= 0;
                    左の一覧タブ.Enabled = ReplForm.TabControl.SelectedTab == ReplForm.TabFile;
                    右の一覧タブ.Enabled = ReplForm.TabControl.SelectedTab == ReplForm.TabMatch;
                    並べ替え.Available = c is ListViewEx;
                    並べ替え.Enabled = c == ReplForm.Matches ? m.AllowSort : ReplForm.GrepFile.AllowSort;
                    表示列カスタマイズ.Available = c is ListViewEx;
                    ズーム拡大.Available = ズーム縮小.Available = ズーム解除.Available =
                        c is WebBrowser;
                }

                private void Find<T>(bool up) where T : class, IResultLine<T>
                {
                    // The cast picks the manager: it succeeds on the file manager only when T is
                    // GrepFile, and otherwise falls back to the match manager.
                    ListViewManager<T> m = (ReplForm.GrepFile as ListViewManager<T>) ?? (ReplForm.GrepMatch as ListViewManager<T>);
                    int index = Find(m, up);
                    if (index >= 0)
                    {
                        m.SelectedIndex = index;
                    }
                }

                /// <summary>
                /// Returns the index of the neighbouring file's row, or -1 when nothing is selected
                /// or an edge is reached. In the match list it stops at the first row of another
                /// file: with files A, A, B at rows 0 to 2, down from 0 gives 2 and up from 2 gives
                /// 1. In the file list it skips files without matches.
                /// </summary>
                private int Find<T>(ListViewManager<T> manager, bool up) where T : class, IResultLine<T>
                {
                    int i = manager.SelectedIndex;
                    if (i == -1)
                    {
                        return -1;
                    }
                    int ret = i;
                    GrepFile file = manager is ListViewManager<GrepMatch> ? (manager.SelectedItem as GrepMatch).File : null;
                    do
                    {
                        ret += up ? -1 : 1;
                        if (ret < 0 || ret >= manager.Items.Count)
                        {
                            return -1;
                        }
                        if (file != null)
                        {
                            if ((manager.Items[ret] as GrepMatch).File != file)
                            {
                                break;
                            }
                        }
                        else
                        {
                            GrepFile f = manager.Items[ret] as GrepFile;
                            if (f.GrepMatch != null && f.GrepMatch.Length > 0) break;
                        }
                    }
                    while (true);
                    return ret;
                }

                /// <summary>
                /// Cycles the preview tabs and restores focus to the control that had it. Adding
                /// TabCount minus 1 steps backwards: with 3 tabs, up from 0 gives (0+2)%3 = 2. The
                /// newly shown browser then scrolls to the current match.
                /// </summary>
                internal void Select(bool up)
                {
                    Form form = ReplForm;
                    Control c = (ActiveForm == form ? form.ActiveControl : null);
                    while (c != null && !c.Focused)
                    {
                        ContainerControl cc = c as ContainerControl;
                        c = cc != null ? cc.ActiveControl : null;
                    }

                    int i = ReplForm.State.SelectedIndex;
                    i = (i + (up ? ReplForm.State.TabCount - 1 : 1)) % ReplForm.State.TabCount;
                    ReplForm.State.SelectedIndex = i;
                    if (c != null && !c.Focused)
                    {
                        c.Focus();
                    }
                    if (ReplForm.Current != null && ReplForm.ReplacedFile != null && i < 3 && ReplForm.ReplacedFile.Matches.Before != null)
                    {
                        int index = Array.IndexOf(ReplForm.Current.File.GrepMatch, ReplForm.Current);
                        WebBrowserEx w = i == 0 ? ReplForm.W0 : (i == 1 ? ReplForm.W1 : ReplForm.W2);
                        PreviewHtmlUtil.Show(w, null, index);
                    }
                }

                /// <summary>
                /// Zoom only acts when a browser has focus.
                /// </summary>
                private void SendKeys(object sender, EventArgs e)
                {
                    WebBrowserEx w = ReplForm.FocusedItem() as WebBrowserEx;
                    if (w != null)
                    {
                        w.SendKeys((sender as ToolStripMenuItem).Tag as String);
                    }
                }
            }
        }
    }
}
