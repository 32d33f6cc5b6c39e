/*
 * Main search window that ties the condition panel, the file and line result lists and the preview
 * into one form. The constructor restores size, splitter layout and tab from settings and loads a
 * project, while menus, the background runner and event handlers are wired only in OnShown. A
 * search starts from the Execute button or from TryRealtimeGrep through Grep.Start, and its
 * results come back to GrepCallback, which moves to the UI thread and drops any result that is no
 * longer the current GrepResult. Both result lists feed the preview, and finished searches update
 * the title, the enabled menus and the saved project. Closing clears GrepResult so that late
 * callbacks are ignored, then copies window and splitter state back into settings.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.common;
using TresGrep.src.ctl;
using TresGrep.src.grep;
using TresGrep.src.result;
using TresGrep.src.viewer;

namespace TresGrep.src.main {
    /// <summary>
    /// TresGrepのパネル表示。
    /// </summary>
    public partial class MainForm : FormEx2 {
        /// <summary>
        /// Shared drop-down, created in OnShown holding a single separator and owned by components.
        /// </summary>
        internal ContextMenuStripEx DropDown;

        /// <summary>Grep対象・実行</summary>
        private Def.TargetMenuItems TargetMenuItems;
        /// <summary>オンラインヘルプ・設定・バージョン情報</summary>
        private Def.HelpMenuItems HelpMenuItems;
        /// <summary>一覧操作</summary>
        private Def.ListMenuItems ListMenuItems;
        /// <summary>プレビュー操作</summary>
        private Def.PreviewMenuItems PreviewMenuItems;
        /// <summary>エクスポート</summary>
        private Def.ExportMenuItems ExportMenuItems;
        /// <summary>入力モード</summary>
        private Def.InputModeMenuItems InputModeMenuItems;

        /// <summary>バックグラウンド実行</summary>
        private BackgroundSingleTask BackgroundSingleTask;
        /// <summary>Grep結果</summary>
        private volatile GrepResult GrepResult;
        /// <summary>ファイル一覧</summary>
        private ListViewManager<GrepFile> GrepFile;
        /// <summary>行一覧</summary>
        private ListViewManager<GrepMatch> GrepMatch;
        /// <summary>すぐに検索を開始するかどうか</summary>
        private bool Start;

        private IContainer components;
        private TresGrep.src.ctl.ToolStripDropDownButton ExportMenu;
        private TresGrep.src.ctl.ToolStripDropDownButton ListMenu;
        private TresGrep.src.ctl.ToolStripDropDownButton PreviewMenu;
        internal TabPage TabFile;
        internal TabPage TabMatch;
        internal UcPreview UcPreview;
        private TabControl TabControl;
        private ListViewEx Files;
        private ListViewEx Matches;
        internal TresGrep.src.ctl.ToolStripStatusLabel ToolStripStatusLabel;
        internal Button Execute;
        internal Button Abort;
        internal UcCond UcCond;
        internal SplitContainer SplitContainer;
        internal Splitter Splitter;
        internal CheckBox QuickGrep;
        private ComboBoxEx FilesFilter;

        /// <summary>
        /// The open windows this form owns: the replace window, or a dialog while it is shown.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyCollection<Form> ChildManager {
            // OwnedForms builds a new array on each read, so callers get a snapshot rather than a
            // live list.
            get { return this.OwnedForms; }
        }

        /// <summary>
        /// MainFormの初期化。
        /// </summary>
        /// <param name="cond">Grep条件</param>
        /// <param name="prj">Grep条件とGrep履歴のプロジェクト</param>
        /// <param name="start">すぐに検索を開始するかどうか</param>
        internal MainForm(Cond cond, CondHistories prj, bool start=false) {
            Program.Log("MainForm() start");
            // The designer code may leave components null when no designer component needs it, and
            // OnShown adds menus and the background task to it, so it is created here if missing.
            InitializeComponent();
            if (components == null)
                components = new Container();
            Program.Log("MainForm() InitializeComponent()終了");
            ClientSize = Settings.Default.MainForm;
            if(Settings.Default.Maximized) WindowState = FormWindowState.Maximized;
            // SetSplitter reads the DPI from the window, which creates the handle. The saved
            // splitter value is applied before the condition panel height and the tab are
            // restored.
            SetSplitter(Settings.Default.Orientation);
            Splitter.SplitPosition = Settings.Default.UcCond_Height;
            this.UcCond.SetMultiline();
            TabControl.ShowToolTips = true;
            TabControl.SelectedIndex = Settings.Default.SelectedTab;
            Abort.Enabled = false;
            this.FilesFilter.DataSource = TresGrep.src.main.FilesFilter.Values;
            // The saved filter name is mapped back to a FilesFilter value before it is selected.
            this.FilesFilter.SelectedItem = XTypeSafeEnum.TryParse<FilesFilter>(TresGrep.src.main.FilesFilter.Values, Settings.Default.FilesFilter);
            Program.Log("MainForm() UpdateDesign()");
            UpdateDesign();
            // ワンポイント
            Execute.Font = new System.Drawing.Font(Execute.Font, System.Drawing.FontStyle.Bold);
            // リスト初期化
            this.GrepFile = new ListViewManager<GrepFile>(Files);
            this.GrepMatch = new ListViewManager<GrepMatch>(Matches);
            Program.Log("MainForm() ChangeProject()");
            // This runs before OnShown, so the menu item sets are still null here, which is why
            // Init uses null-conditional calls on them.
            ChangeProject(cond, prj);
            Start = start;
            Program.Log("MainForm() end");
        }

        /// <summary>
        /// プロジェクトを変更する。
        /// 例）外部引数や起動引数などで表示済みフォルダのプロジェクトファイルを開いたら表示済みフォルダのフォームをアクティブにする。
        /// </summary>
        /// <param name="file">プロジェクトファイル</param>
        internal void ChangeProject(string file) {
            // Another open MainForm may already hold the same project, matched by full path
            // ignoring case plus creation time. Reusing its CondHistories instance makes both
            // windows edit one shared object.
            var h = CondHistories.Read(file);
            if(h != null && h.FileInfo != null) {
                foreach(Form f in Application.OpenForms) {
                    var c = f is MainForm main && main.UcCond != null ? main.UcCond.CondHistories : null;
                    if(c != null && c.FileInfo != null && string.Equals(c.FileInfo.FullName, h.FileInfo.FullName, StringComparison.OrdinalIgnoreCase) && c.FileInfo.CreationTime == h.FileInfo.CreationTime) {
                        h = c;
                        break;
                    }
                }
            }
            // A project file that could not be read changes nothing in this window.
            if(h != null) {
                ChangeProject(h.Cond, h);
            }
        }

        /// <summary>
        /// プロジェクトを変更する。
        /// </summary>
        /// <param name="cond">Grep条件</param>
        private void ChangeProject(Cond cond, CondHistories h=null) {
            // GrepResult is cleared first, so the check after LoadCond can tell whether loading
            // started a search that stored a new result. Init(null) resets the lists only if none
            // did.
            GrepResult = null;
            // The three-state check box encodes both flags: checked means quick grep,
            // indeterminate means quick scan, unchecked means neither.
            QuickGrep.CheckState = h.QuickGrep ? CheckState.Checked :
                                   h.QuickScan ? CheckState.Indeterminate :
                                                 CheckState.Unchecked;
            this.UcPreview.PreviewOnSight.Checked = h.PreviewOnSight;
            this.UcPreview.PreviewAll.Checked = h.PreviewAll;
            this.UcCond.LoadCond(cond, h);
            if(GrepResult == null) {
                Init();
            }
            this.UcPreview.UpdateViewer();
        }

        /// <summary>
        /// 初期化する。
        /// </summary>
        private void Init() {
            // Clears both lists and the title state, then puts the starting hint in the status
            // bar.
            Init(null);
            ToolStripStatusLabel.Text = "検索条件を指定し、「検索実行」をクリックしてください。";
        }

        /// <summary>
        /// 指定された検索結果を表示（色分けして）する。
        /// </summary>
        /// <param name="r">検索結果</param>
        private void Init(GrepResult r) {
            GrepResult = r;
            // With no result, the display mode comes from the mode currently selected in the
            // condition panel, so empty lists still get that mode's columns.
            var m = r != null ? r.Cond.GrepMode.DisplayMode :
                    (UcCond.GrepMode.ComboBox.SelectedItem as GrepMode).DisplayMode;
            this.GrepFile.Set(m);
            this.GrepMatch.Set(m);
            // The files filter stays hidden until GrepCallback or a tab change finds a result it
            // can apply to.
            this.FilesFilter.Visible = false;
            SetTitle();
            ExportMenuItems?.SetEnabled();
            ListMenuItems?.SetEnabled();
            // BackColor
            if(r != null) {
                UcCond.TargetPath.ComboBox.BackColor = Settings.Default.BackColor;
            }
        }

        /// <summary>
        /// タイトルを設定する。
        /// </summary>
        private void SetTitle() {
            // Title priority: project file name, then product name alone when there is no result.
            // Next comes the keyword, cut to 100 characters, for a result whose Completed is true
            // and whose mode uses a keyword. Any other result shows its status name.
            if(UcCond.CondHistories.FileInfo != null) {
                //タイトルはプロジェクトファイル名
                Text = "[" + Path.GetFileNameWithoutExtension(UcCond.CondHistories.FileInfo.Name) + "] - " + Program.ProductName;
                return;
            }
            if(GrepResult == null) {
                //何も設定されていない場合はソフト名のみ
                Text = Program.ProductName+"  ファイル・テキスト検索";
                return;
            }
            if(GrepResult.Completed == true && GrepResult.Cond.GrepMode.RequiresKeyword) {
                //成功時は検索文字列
                Text = TextUtil.Compress(GrepResult.Cond.KeywordCond.Keyword, 100) + " - " + Program.ProductName;
                return;
            }
            Text = GrepResult.GrepStatus.Name + " - " + Program.ProductName;
        }

        /// <summary>
        /// フォーム終了時の処理
        /// </summary>
        /// <param name="e">引数</param>
        protected override void OnClosed(EventArgs e) {
            // With GrepResult null, every callback that arrives on the UI thread now fails the
            // staleness check in GrepCallback and is dropped before the form is torn down.
            GrepResult = null;
            Save();
            base.OnClosed(e);
        }

        /// <summary>
        /// フォームの情報を保存する。
        /// </summary>
        internal void Save() {
            var state = this.WindowState;
            // A minimized window saves neither size, position nor the maximized flag, so the
            // previous normal bounds are kept.
            if(state == FormWindowState.Normal) {
                Settings.Default.MainForm = ClientSize;
                Settings.Default.StartPosition = Location;
                Settings.Default.Maximized = false;
            } else if(state == FormWindowState.Maximized) {
                Settings.Default.Maximized = true;
            }
            Settings.Default.Orientation = this.SplitContainer.Orientation;
            // Converts the live splitter back into the stored Panel1 encoding before settings are
            // saved.
            SetSplitter();
            // 複数行の場合のみ保存
            if(((InputModeEnum)Settings.Default.InputMode).HasFlag(InputModeEnum.複数行入力)) {
                Settings.Default.UcCond_Height = Splitter.SplitPosition;
            }
            Settings.Default.SelectedTab = (byte)this.TabControl.SelectedIndex;
            Settings.Default.FilesFilter = (this.FilesFilter.SelectedItem as FilesFilter).Name;
        }

        /// <summary>
        /// 設定を反映する。
        /// </summary>
        internal void UpdateDesign() {
            this.UcCond.UpdateDesign();
            this.Files.ForeColor = Settings.Default.ForeColor;
            this.Files.BackColor = Settings.Default.BackColor;
            this.Files.Font = Settings.Default.Font_List;
            this.Matches.ForeColor = Settings.Default.ForeColor;
            this.Matches.BackColor = Settings.Default.BackColor;
            this.Matches.Font = Settings.Default.Font_List;
            // プレビュー
            this.UcPreview.UpdateDesign();
        }

        /// <summary>
        /// スプリッターの位置や向きを設定する。
        /// </summary>
        /// <param name="o">縦横の向き</param>
        private void SetSplitter(Orientation o) {
            // Minimum sizes are given at 96 DPI and scaled to the actual DPI; for example, 960 at
            // 144 DPI becomes 960 * 144 / 96 = 1440 pixels.
            int dpi = 96;
            using(System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(Handle)) {
                dpi = (int)g.DpiX;
            }
            // Only the component along the split axis is used: width for vertical, height for
            // horizontal. The other component is kept for the other orientation.
            var x = o == Orientation.Vertical ? Settings.Default.Panel1.Width : Settings.Default.Panel1.Height;
            // Lowering Panel1MinSize first keeps the orientation change and the new minimum sizes
            // from clashing with the old distance.
            SplitContainer.Panel1MinSize = 1;
            SplitContainer.Orientation = o;
            if(o == Orientation.Vertical) {
                MinimumSize = new System.Drawing.Size(960 * dpi / 96, 360 * dpi / 96);
                SplitContainer.Panel1MinSize = 640 * dpi / 96;
                SplitContainer.Panel2MinSize = 280 * dpi / 96;
            } else {
                MinimumSize = new System.Drawing.Size(640 * dpi / 96, 360 * dpi / 96);
                SplitContainer.Panel1MinSize = 200 * dpi / 96;
                SplitContainer.Panel2MinSize = 60 * dpi / 96;
            }
            var s = o == Orientation.Vertical ? SplitContainer.Width : SplitContainer.Height;
            int splitterDistance;
            // The stored value has three forms. A negative value is a fixed Panel2 size: with
            // s=1000, SplitterWidth=4 and x=-300 the distance is 1000-4-300=696. A value of 100 or
            // more is a fixed Panel1 size in pixels. A value from 0 to 99 is a percentage rounded
            // up: x=40 gives (40000+99)/100=400 with no fixed panel.
            if(x < 0) {
                SplitContainer.FixedPanel = FixedPanel.Panel2;
                splitterDistance = s - SplitContainer.SplitterWidth + x;
            } else if(x >= 100) {
                SplitContainer.FixedPanel = FixedPanel.Panel1;
                splitterDistance = x;
            } else {
                SplitContainer.FixedPanel = FixedPanel.None;
                splitterDistance = (s * x + 99) / 100;
            }
            // Setting two neighbouring values first guarantees the final assignment differs from
            // the current distance, so it is always applied as a change.
            SplitContainer.SplitterDistance = splitterDistance - 1;
            SplitContainer.SplitterDistance = splitterDistance + 1;
            SplitContainer.SplitterDistance = splitterDistance;
        }

        /// <summary>
        /// スプリッターの位置を設定する。
        /// </summary>
        private void SetSplitter() {
            // Reverses SetSplitter for the current orientation and leaves the other axis as
            // stored. Vertical with no fixed panel and distance 398, splitter 4 and total 1000
            // gives 100*(398+2)/1000 = 40 percent. A fixed Panel2 stores its width negated.
            var w = Settings.Default.Panel1.Width;
            var h = Settings.Default.Panel1.Height;
            if(SplitContainer.Orientation == Orientation.Vertical) {
                w = SplitContainer.FixedPanel == FixedPanel.Panel1 ? SplitContainer.SplitterDistance :
                    SplitContainer.FixedPanel == FixedPanel.Panel2 ? -SplitContainer.Panel2.Width :
                        100 * (SplitContainer.SplitterDistance + SplitContainer.SplitterWidth / 2) / (SplitContainer.Panel1.Width + SplitContainer.SplitterWidth + SplitContainer.Panel2.Width);
            } else {
                h = SplitContainer.FixedPanel == FixedPanel.Panel1 ? SplitContainer.SplitterDistance :
                    SplitContainer.FixedPanel == FixedPanel.Panel2 ? -SplitContainer.Panel2.Height :
                        100 * (SplitContainer.SplitterDistance + SplitContainer.SplitterWidth / 2) / (SplitContainer.Panel1.Height + SplitContainer.SplitterWidth + SplitContainer.Panel2.Height);
            }
            Settings.Default.Panel1 = new System.Drawing.Size(w, h);
        }

        /// <summary>
        /// フォーム表示時の処理
        /// </summary>
        /// <param name="e">引数</param>
        protected override void OnShown(EventArgs e) {
            Program.Log("MainForm.OnShown(e) Start");
             // 先に表示する。
            Update();
            Program.Log(" -> MainForm.base.OnShown()");
            base.OnShown(e);
            Program.Log(" -> MainForm.OnShown()");
            OnShown();
        }

        /// <summary>
        /// フォーム表示時（の処理をこっちに定義)
        /// </summary>
        private void OnShown() {
            // Everything built here is added to components, so Dispose releases the menus and the
            // background task with the form.
            DropDown = new ContextMenuStripEx(this.components, new ToolStripItem[] { new ToolStripSeparator() });
            this.BackgroundSingleTask = new BackgroundSingleTask();
            this.components.Add(this.BackgroundSingleTask);
            //
            // OnShown
            //
            Program.Log("MainForm.UcCond.OnShown() Start");
            // The child controls get their OnShown before the menus are built, and the menus below
            // attach to controls the child controls expose.
            this.UcCond.OnShown(this);
            Program.Log("MainForm.UcPreview.OnShown() Start");
            this.UcPreview.OnShown(this);
            //
            // ツールバー
            //
            Program.Log("MainForm.OnShownメニュー設定 Start");
            this.TargetMenuItems = new Def.TargetMenuItems(this);
            this.UcCond.TargetMenu.DropDown = new ContextMenuStripEx(this.components, this.TargetMenuItems.Items);
            // 一覧メニュー
            this.ListMenuItems = new Def.ListMenuItems(this);
            // One context menu serves the toolbar button and both lists. Its enabled state is
            // recomputed whenever the tab or the selection in either list changes.
            this.ListMenu.DropDown = this.Files.ContextMenuStrip = this.Matches.ContextMenuStrip = new ContextMenuStripEx(this.components, this.ListMenuItems.Items);
            this.TabControl.Selected += (s,e) => this.ListMenuItems.SetEnabled(s, e);
            this.Files.ItemSelectionChanged += (s,e) => this.ListMenuItems.SetEnabled(s, e);
            this.Files.VirtualItemsSelectionRangeChanged += (s,e) => this.ListMenuItems.SetEnabled(s, e);
            this.Matches.ItemSelectionChanged += (s,e) => this.ListMenuItems.SetEnabled(s, e);
            this.Matches.VirtualItemsSelectionRangeChanged += (s,e) => this.ListMenuItems.SetEnabled(s, e);
            this.ListMenuItems.SetEnabled();
            // プレビューメニュー
            this.PreviewMenuItems = new Def.PreviewMenuItems(this);
            this.PreviewMenu.DropDown = this.UcPreview.WebBrowserEx.ContextMenuStrip = new ContextMenuStripEx(this.components, this.PreviewMenuItems.Items);
            this.UcPreview.Open.EnabledChanged += (s,e) => this.PreviewMenuItems.SetEnabled(s, e);
            // The preview menu recomputes its enabled items when it opens and when it closes.
            this.PreviewMenu.DropDown.Opened += (s,e) => this.PreviewMenuItems.SetEnabled(s, e);
            this.PreviewMenu.DropDown.Closed += (s,e) => this.PreviewMenuItems.SetEnabled(s, e);
            this.PreviewMenuItems.SetEnabled();
            // ヘルプメニュー
            this.HelpMenuItems = new Def.HelpMenuItems(this);
            this.UcCond.HelpMenu.DropDown = new ContextMenuStripEx(this.components, this.HelpMenuItems.Items);
            // エクスポートメニュー
            this.ExportMenuItems = new Def.ExportMenuItems(this);
            this.ExportMenu.DropDown = new ContextMenuStripEx(this.components, this.ExportMenuItems.Items);
            // 入力モードメニュー
            this.InputModeMenuItems = new Def.InputModeMenuItems(this);
            this.UcCond.InputModeMenu.DropDown = new ContextMenuStripEx(this.components, this.InputModeMenuItems.Items);
            // アイコン
            var icon = Resources.FormIcon.ToBitmap();
            this.TargetMenuItems.新しいウィンドウでGrep.Image = icon;
            this.ListMenuItems.選択ファイルをさらにGrep.Image = icon;
            this.ListMenuItems.選択行を置換.Image = icon;
            this.ListMenuItems.コード変換.Image = icon;
            this.PreviewMenuItems.選択テキストでさらにGrep.Image = icon;
            this.HelpMenuItems.その他詳細設定.Image = icon;
            // 外部ビューアで開く
            this.ListMenu.DropDown.Opening += (s,e) => this.ListMenuItems.外部ビューアで開く.Image = this.UcPreview.Open.Image;
            this.PreviewMenu.DropDown.Opening += (s,e) => this.PreviewMenuItems.外部ビューアで開く.Image = this.UcPreview.Open.Image;
            //
            // OnShownイベント
            //
            Program.Log("MainForm.OnShownイベント設定 Start");
            this.SplitContainer.SplitterMoving += (s,e) => {
                // In horizontal layout, the condition panel splitter must stay at least MinExtra
                // above the moving split. The condition panel shrinks when the split comes closer
                // than that.
                if(SplitContainer.Orientation == Orientation.Horizontal && e.SplitY - Splitter.SplitPosition < Splitter.MinExtra) {
                    Splitter.SplitPosition = e.SplitY - Splitter.MinExtra;
                }
            };
            //複数行入力をメニューの状態に反映する。
            Splitter.SplitterMoved += (s,e) => {
                if(this.IsHandleCreated) {
                    // The condition panel counts as multi-line when it is taller than four keyword
                    // combo rows, and the menu check mark follows that.
                    var v = Splitter.SplitPosition > (this.UcCond.Keyword.ComboBox.PreferredHeight * 4);
                    this.InputModeMenuItems.複数行入力.Checked = v;
                }
            };
            // クイックGrep
            QuickGrep.Click += (s,e) => {
                // Checking quick grep starts a validation of the file targets, which can start a
                // realtime grep through TryRealtimeGrep. Any state change is then written to the
                // project at once.
                if(QuickGrep.CheckState == CheckState.Checked) {
                    // クイックGrep
                    this.UcCond.Validate(UcCond.ValidationTargetEnum.Files);
                }
                UcCond.CondHistories.QuickGrep = QuickGrep.CheckState == CheckState.Checked;
                UcCond.CondHistories.QuickScan = QuickGrep.CheckState == CheckState.Indeterminate;
                // 保存
                UcCond.CondHistories.Save();
            };
            // 検索実行
            Execute.Click += (s,e) => {
                var c = UcCond.CreateCond();
                // .gitignoreのキャッシュクリア
                if(c.Filters.FirstOrDefault(fc => fc is FilterCond.GitIgnore) is FilterCond.GitIgnore g) {
                    g.ClearCache();
                }
                try {
                    // Execute stays disabled until GrepCallback sees a finished result.
                    // TryRealtimeGrep refuses to run while it is disabled.
                    Init(Grep.Start(c, this.BackgroundSingleTask, GrepCallback, GrepStatus.GREPPING));
                    Abort.Enabled = true;
                    Execute.Enabled = false;
                } catch(CondException ce) {
                    // An invalid condition shows the error's source and message and starts
                    // nothing, so the button states are left unchanged.
                    MessageBox.Show(ce.Source + "：" + ce.Message, "検索実行エラー", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            };
            // 中止
            Abort.Click += (s,e) => {
                // Starting the single-task runner with null is how this form stops the current
                // search; TryRealtimeGrep does the same before it starts a new one.
                BackgroundSingleTask.Start(null);
                Abort.Enabled = false;
            };
            // 一覧
            Files.ItemSelectionChanged += (s,e) => {
                // Only a focused, selected item on the visible tab updates the preview.
                // Select(TabPage) relies on this by reselecting items after switching tabs.
                if(TabControl.SelectedTab==TabFile && e.IsSelected && e.ItemIndex >= 0 && e.Item.Focused) {
                    this.UcPreview.Show(GrepFile.Items[e.ItemIndex]);
                }
            };
            Matches.ItemSelectionChanged += (s,e) => {
                if(TabControl.SelectedTab==TabMatch && e.IsSelected && e.ItemIndex >= 0 && e.Item.Focused) {
                    this.UcPreview.Show(GrepMatch.Items[e.ItemIndex]);
                }
            };
            // ダブルクリックで外部ビューアを開く
            Files.DoubleClick += (s, e) => {
                var i = this.GrepFile.SelectedItem;
                // ExtViewer.Get may find no viewer for the item's character code, and then the
                // double click does nothing.
                var v = ExtViewer.Get(i.CharCode, this.UcCond.CondHistories.ExtViewer);
                if(v != null) v.Open(new GrepFile[] { i });
            };
            Matches.DoubleClick += (s, e) => {
                var i = this.GrepMatch.SelectedItem;
                var v = ExtViewer.Get(i.File.CharCode, this.UcCond.CondHistories.ExtViewer);
                if(v != null) v.Open(new GrepMatch[] { i });
            };
            // ドラッグ・コピー
            Files.ItemDrag += (s, e) => CopyMode.DoDragDrop(Files, this.GrepResult, this.GrepFile.SelectedItems);
            Matches.ItemDrag += (s, e) => CopyMode.DoDragDrop(Matches, this.GrepResult, this.GrepMatch.SelectedItems);
            // タブとファイルフィルター
            TabControl.SelectedIndexChanged += (s,e) => {
                // The files filter is offered only on the file tab and only when it can apply to
                // the current result. Switching tabs also previews that tab's current selection.
                this.FilesFilter.Visible = TabControl.SelectedTab == TabFile && TresGrep.src.main.FilesFilter.Available(GrepResult);
                if(TabControl.SelectedTab == TabFile && GrepFile.SelectedItem != null) this.UcPreview.Show(GrepFile.SelectedItem);
                if(TabControl.SelectedTab == TabMatch && GrepMatch.SelectedItem != null) this.UcPreview.Show(GrepMatch.SelectedItem);
            };
            this.FilesFilter.SelectedIndexChanged += (s,e) => {
                if(TresGrep.src.main.FilesFilter.Available(GrepResult))
                    this.GrepFile.Sort(((FilesFilter)this.FilesFilter.SelectedItem).Files(GrepResult));
            };
            //
            // ショートカット／ツールヒント
            Program.Log("MainForm.OnShownツールヒント／ショートカット設定 Start");
            ctl.ToolHint.Manager.ToolHintDisplayStyle = (ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle;
            Def.Set(this);
            Program.Log("MainForm.OnShownツールヒント／ショートカット設定 End");
            // クイックGrep
            if(Start) {
                // A window created to search at once runs the same handler as the Execute button.
                // Otherwise, if enabled in settings and quick grep is checked, validating the
                // target path may start a quick grep instead.
                Execute.PerformClick();
            } else if(Settings.Default.QuickGrepOnFormShown && QuickGrep.Checked) {
                // クイックGrep
                this.UcCond.Validate(UcCond.ValidationTargetEnum.TargetPath, this.UcCond.TargetPath.Text);
            }
        }

        /// <summary>
        /// リアルタイムGrepを開始
        /// </summary>
        /// <param name="cond">Grep条件（実行可能な条件のみnull以外が指定される）</param>
        /// <param name="files">CSV比較等のファイル以外の場合はfalseが指定される</param>
        /// <returns>リアルタイムGrepが予約された場合はtrue</returns>
        internal bool TryRealtimeGrep(Cond cond, bool files) {
            // Realtime grep is refused while a normal search holds Execute disabled, when quick
            // grep is off, and in quick scan mode when the target is not files.
            if(!Execute.Enabled || QuickGrep.CheckState == CheckState.Unchecked || (QuickGrep.CheckState == CheckState.Indeterminate && !files)) {
                return false;
            }
            // Any running search is stopped even if cond is null, so an invalid condition leaves
            // no stale search running.
            BackgroundSingleTask.Start(null);
            if(cond != null) {
                //クイックGrepは常に表示あり。スキャン（表示）はクイックスキャンのみ
                var m = GrepStatus.QUICKGREPPING;
                // Quick scan rewrites a displaying mode to Scan, so only files are listed and the
                // status is SCANNING instead of QUICKGREPPING.
                if(QuickGrep.CheckState == CheckState.Indeterminate && cond != null && cond.GrepMode.DisplayMode != DisplayMode.None) {
                    cond.GrepMode = GrepMode.Scan;
                    m = GrepStatus.SCANNING;
                }
                try {
                    Init(Grep.Start(cond, this.BackgroundSingleTask, GrepCallback, m));
                    // Execute is left enabled during realtime grep, so a normal search can still
                    // be started over it.
                    Abort.Enabled = true;
                    return true;
                } catch(CondException) { }
            }
            // A null or rejected condition clears the result lists; false tells the caller nothing
            // was started.
            Init(null);
            return false;
        }

        /// <summary>
        /// Grep結果が確定または途中結果が発生した時のコールバック。
        /// </summary>
        /// <param name="r">Grep結果</param>
        private void GrepCallback(GrepResult r) {
            // Grepの結果の表示が別の表示に切り替わってから到着したのは捨てる
            // (on the UI thread: a fast search can call back before the form has recorded its result)
            if((GrepResult != r && !this.InvokeRequired) || this.IsDisposed)
                return;
            // Calls from worker threads are queued to the UI thread without waiting. The staleness
            // check then runs again there against the GrepResult current at that time.
            if(this.InvokeRequired) {
                this.BeginInvoke(new Action<GrepResult>(GrepCallback), r);
            } else {
                // Completed null means an interim result. A finished result, whether it succeeded
                // or not, gets sorted lists, and the file list passes through the selected filter.
                bool c = r.Completed.HasValue;
                if(c) {
                    this.FilesFilter.Visible = this.TabControl.SelectedTab == this.TabFile && TresGrep.src.main.FilesFilter.Available(r);
                    this.GrepFile.Sort(((FilesFilter)this.FilesFilter.SelectedItem).Files(r));
                    this.GrepMatch.Sort(r.Matches);
                } else {
                    this.GrepFile.Set(r.Files);
                    this.GrepMatch.Set(r.Matches);
                }
                this.ListMenuItems.SetEnabled();
                // ステータス
                this.ToolStripStatusLabel.Text = r.Text;
                // 完了
                if(c) {
                    SetTitle();
                    this.ExportMenuItems.SetEnabled();
                    if(!Execute.Enabled)
                        this.Execute.Enabled = true;
                    this.Abort.Enabled = false;
                    // A GREP_COMPLETE result records its condition in the project history and
                    // refreshes the combo histories. Other results with Completed true store the
                    // panel's current condition and save the project.
                    if(r.GrepStatus == GrepStatus.GREP_COMPLETE) {
                        // プロジェクトを保存
                        this.UcCond.CondHistories.Set(r.Cond);
                        this.UcCond.UpdateComboHistories();
                    } else if(r.Completed == true) {
                        // プロジェクトを保存
                        this.UcCond.CondHistories.Cond = this.UcCond.CreateCond();
                        this.UcCond.CondHistories.Save();
                    }
                }
                // プレビュー自動表示時
                if(r.Matches.Count > 0 && UcPreview.PreviewOnSight.Checked) {
                    if(TabControl.SelectedTab == TabFile) {
                        if(Files.SelectedIndices.Count == 0) {
                            this.GrepFile.SelectedItem = r.Matches[0].File;
                            if(r.GrepStatus == GrepStatus.GREPPING || r.GrepStatus == GrepStatus.GREP_COMPLETE) {
                                Files.Focus();
                            }
                        }
                    } else if(TabControl.SelectedTab == TabMatch) {
                        if(Matches.SelectedIndices.Count == 0) {
                            this.GrepMatch.SelectedItem = r.Matches[0];
                            if(r.GrepStatus == GrepStatus.GREPPING || r.GrepStatus == GrepStatus.GREP_COMPLETE) {
                                Matches.Focus();
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// 指定されたタブの選択中の行を選択し、指定されたタブを選択し、そのタブにフォーカスを設定する。
        /// </summary>
        /// <param name="tab">タブ</param>
        internal void Select(TabPage tab) {
            // The current line selection is read before any tab switch, so it can steer which file
            // or line gets selected.
            var m = this.GrepMatch.SelectedItem;
            if(tab == this.TabFile) {
                if(this.TabControl.SelectedTab == this.TabMatch) {
                    // ファイル一覧タブへ遷移時は、行一覧に選択行が存在すれば、ファイル一覧にも選択し直す。
                    var f = m?.File;
                    var i = this.GrepFile.Items.IndexOf(f);
                    // The file selection is cleared before the switch and set after it, so the
                    // selection event fires while the file tab is visible and the preview follows.
                    if(i >= 0 && i != this.GrepFile.SelectedIndex) {
                        this.GrepFile.SelectedIndex = -1;
                    }
                    this.TabControl.SelectedTab = this.TabFile;
                    if(i >= 0) {
                        this.GrepFile.SelectedIndex = i;
                    }
                }
                this.Files.Focus();
            } else if(tab == this.TabMatch) {
                if(this.TabControl.SelectedTab == this.TabFile) {
                    var f = this.GrepFile.SelectedItem;
                    // On the line tab, the current line is kept if it belongs to the selected
                    // file. Otherwise the file's first line is chosen, or nothing when there is no
                    // file or it has no lines.
                    var d = f != null && f.GrepMatch != null && f.GrepMatch.Length > 0 ? m != null && m.File == f ? m : f.GrepMatch[0] : null;
                    if(m != null) {
                        this.GrepMatch.SelectedIndex = -1;
                    }
                    this.TabControl.SelectedTab = this.TabMatch;
                    Select(d);
                }
                this.Matches.Focus();
            }
        }

        /// <summary>
        /// 指定された行を選択する。
        /// </summary>
        /// <param name="match">行</param>
        internal void Select(GrepMatch match) {
            // A line that is not in the list leaves the selection as it is.
            var i = this.GrepMatch.Items.IndexOf(match);
            if(i >= 0) {
                this.GrepMatch.SelectedIndex = i;
            }
        }

        /// <summary>
        /// フォームの資源を開放する。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            // components also holds the context menus and the background task added in OnShown.
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
