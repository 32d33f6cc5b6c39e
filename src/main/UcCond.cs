/*
 * Manages the search condition panel: three tool strips for the target path, the file filters and
 * decoding options, and the grep mode with its keyword options. Menu-backed conditions (timestamp,
 * size, hidden, subfolder, filters, binary) live in the Tag of their drop-down buttons. Their
 * setters update the button check and queue a validation. OnShown must run once with the main form
 * before menus or drag and drop are used. It wires every handler, and each menu refills the main
 * form's single shared DropDown as it opens. Every edit goes through Validate, which merges target
 * flags, validates once, colors the inputs, posts errors to the status label and asks the main
 * form for a realtime grep.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Hnx8.ReadJEnc;

using TresGrep.src.ctl;
using TresGrep.src.cond;
using TresGrep.src.common;

namespace TresGrep.src.main {
  public partial class UcCond : UserControl {

    /// <summary>
    /// Null until OnShown. Validate(string) checks for null so that it skips status and realtime
    /// updates and parses the path with a limit of 1 before the form is shown.
    /// </summary>
    private MainForm MainForm;
    /// <summary>
    /// Flags gathered since the last validation. Each Validate(target, …) call ORs its target in,
    /// and Validate(string) resets the field to None when it finishes.
    /// </summary>
    private ValidationTargetEnum ValidationTarget = ValidationTargetEnum.None;
    /// <summary>
    /// Assigned only by LoadCond when a history set is passed. The combo color callbacks and the
    /// menu builders read it, so it must be set before they run.
    /// </summary>
    internal CondHistories CondHistories { get; private set; }
    /// <summary>
    /// Null means no timestamp filter. The setter checks the menu button for any non-null condition
    /// and queues a Files validation, so the target-path and realtime logic see the change.
    /// </summary>
    internal TimestampCond TimestampCond {
      get {
        return TimestampMenu.Tag as TimestampCond;
      }
      private set {
        TimestampMenu.Tag = value;
        TimestampMenu.Checked = (value != null);
        Validate(ValidationTargetEnum.Files);
      }
    }
    /// <summary>
    /// Works like TimestampCond: null clears the size filter, and any value checks SizeMenu and
    /// queues a Files validation.
    /// </summary>
    internal SizeCond SizeCond {
      get {
        return SizeMenu.Tag as SizeCond;
      }
      private set {
        SizeMenu.Tag = value;
        SizeMenu.Checked = (value != null);
        Validate(ValidationTargetEnum.Files);
      }
    }
    /// <summary>
    /// Flag set held boxed in HiddenMenu.Tag. The getter returns 0 when the Tag holds no value of
    /// this enum, and the button shows checked when any flag is set.
    /// </summary>
    internal Cond.HiddenCondEnum HiddenCond {
      get {
        return (HiddenMenu.Tag as Cond.HiddenCondEnum?) ?? 0;
      }
      private set {
        HiddenMenu.Tag = value;
        HiddenMenu.Checked = (value != 0);
        Validate(ValidationTargetEnum.Files);
      }
    }
    /// <summary>
    /// Defaults to すべて対象 when the Tag is empty. The button shows checked for any value above 0 and
    /// unchecked only for 0.
    /// </summary>
    internal Cond.SubFolderEnum SubFolderCond {
      get {
        return SubFolderMenu.Tag as Cond.SubFolderEnum? ?? Cond.SubFolderEnum.すべて対象;
      }
      private set {
        SubFolderMenu.Tag = value;
        SubFolderMenu.Checked = (value > 0);
        Validate(ValidationTargetEnum.Files);
      }
    }
    /// <summary>
    /// The setter reads value.Length, so it needs a non-null array. An empty array means no filters
    /// and leaves the button unchecked.
    /// </summary>
    internal FilterCond[] Filters {
      get {
        return FilterMenu.Tag as FilterCond[];
      }
      private set {
        FilterMenu.Tag = value;
        FilterMenu.Checked = (value.Length > 0);
        Validate(ValidationTargetEnum.Files);
      }
    }
    /// <summary>
    /// The checked state of BinaryMenu is itself the stored value. Validate(None) adds no target
    /// flag, so only the checks that run on every validation follow.
    /// </summary>
    internal bool Binary {
      get {
        return BinaryMenu.Checked;
      }
      set {
        BinaryMenu.Checked = value;
        Validate(ValidationTargetEnum.None);
      }
    }
    /// <summary>
    /// Flags stored in BinaryMenu.Tag. GetValueOrDefault gives 0 when no flags have been set yet.
    /// </summary>
    internal Cond.BinaryCondEnum BinaryCond {
      get {
        return (BinaryMenu.Tag as Cond.BinaryCondEnum?).GetValueOrDefault();
      }
      set {
        this.BinaryMenu.Tag = value;
        Validate(ValidationTargetEnum.None);
      }
    }
    /// <summary>
    /// Wraps the CharCode field and revalidates, so menu clicks and LoadCond both refresh the error
    /// state.
    /// </summary>
    internal CharCode.Text Binary1ByteCharCode {
      get {
        return this.CharCode;
      }
      set {
        this.CharCode = value;
        Validate(ValidationTargetEnum.None);
      }
    }
    private CharCode.Text CharCode; // 未読込ならnull

    /// <summary>
    /// Depth limit of the subfolder condition: N for 配下N階層, 0 for 対象外 and for すべて対象,
    /// which has no limit.
    /// </summary>
    internal int SubFolderDepth {
      get {
        var depth = (int)this.SubFolderCond;
        // Values of 10 and above collapse to 0. For example, a cast value of 3 returns 3.
        return depth < 10 ? depth : 0;
      }
    }

    /// <summary>
    /// Keyword input history of its own, apart from the combo's drop-down and the input-mode menu.
    /// This panel has none, so IsEnabled is always false and the keyword shortcuts stay with the
    /// input boxes.
    /// </summary>
    internal class InputHistory {
      internal bool IsEnabled {
        get { return false; }
      }
    }
    internal readonly InputHistory KeywordHistory = new InputHistory();
    internal readonly InputHistory KeywordAreaHistory = new InputHistory();

    /// <summary>
    /// True while the file-mask pattern box can be edited and has the focus.
    /// </summary>
    internal bool IsEditMaskPattern() {
      // Tests ContainsFocus on the inner ComboBox so that focus inside its edit child also counts.
      return this.FileName.Enabled && this.FileName.ComboBox.ContainsFocus;
    }

    /// <summary>
    /// True when the file mask is released: FileMask is unchecked or not available for the target.
    /// </summary>
    internal bool IsUnMask() {
      return !(this.FileMask.Enabled && this.FileMask.Checked);
    }

    /// <summary>
    /// True when the text that goes with the item is empty. For FileMask that is the pattern in
    /// FileName.
    /// </summary>
    internal bool IsStringEmpty(ToolStripItem item) {
      // FileMask's own Text is its button label, so for that item the pattern typed in FileName is
      // tested instead.
      return String.IsNullOrEmpty(item == this.FileMask ? this.FileName.ComboBox.Text : item.Text);
    }

    /// <summary>
    /// Values are combined with |. MayBeIME marks edits that come from typing and sends validation
    /// through Delay instead of running it at once.
    /// </summary>
    [Flags]
    internal enum ValidationTargetEnum {
      None = 0,
      TargetPath = 1,
      Files = 2,
      FileMask = 4,
      Keyword = 8,
      MayBeIME = 0x100
    }

    public UcCond() {
      InitializeComponent();

      // Dispose only disposes components when it is non-null; creating a container here means one
      // is always present.
      if (components == null) {
        components = new System.ComponentModel.Container();
      }

      this.AutoSize = false;
      this.Keyword.ComboBox.Multiline = true;
      // The encoding and grep-mode lists are bound as data sources, so SelectedItem is one of
      // those objects and CreateCond reads it back with a cast.
      this.ReadJEnc.ComboBox.DataSource = Xdoc2txtUtil.ReadJEnc.All;
      this.GrepMode.ComboBox.DataSource = cond.GrepMode.Values;
      // The owner-draw callback indexes GrepMode.Values by the drawn item's index, which holds
      // only while the combo's data source is that same list. Modes that need a keyword are drawn
      // bold.
      this.GrepMode.ComboBox.OwnerDrawFontDecisionMethod = e => {
        return cond.GrepMode.Values[e.Index].RequiresKeyword ? new Font(e.Font, FontStyle.Bold) : e.Font;
      };
      this.TargetPath.ComboBox.AutoCompleteMode = AutoCompleteMode.Append;
      this.TargetPath.ComboBox.AutoCompleteSource = AutoCompleteSource.FileSystem;
      this.TargetPath.ComboBox.MaxLength = 2550000; // 255(Path.MaxPath) * 10000(Constants.MAXFILES)

    }

    // WindowSettingsを反映後に呼び出す。サイズ決定のため起動中も随時呼び出し
    internal void UpdateDesign() {
      this.TargetPath.ComboBox.ForeColor = Properties.Settings.Default.ForeColor;
      this.FileName.ComboBox.ForeColor = Properties.Settings.Default.ForeColor;
      this.Keyword.ComboBox.ForeColor = Properties.Settings.Default.ForeColor;
      this.KeywordArea.TextBox.ForeColor = Properties.Settings.Default.ForeColor;
      this.KeywordArea.TextBox.SymbolEolColor = Properties.Settings.Default.ForeColor_TabEOL;
      this.KeywordArea.TextBox.SymbolTabColor = Properties.Settings.Default.ForeColor_TabEOL;
      this.TargetPath.ComboBox.Font = Properties.Settings.Default.Font_Cond;
      // Regex-enabled inputs use the separate regex font. Validate(string) switches the font again
      // whenever the regex toggles change.
      this.FileName.ComboBox.Font = this.FileNameRegex.Checked ? Properties.Settings.Default.Font_CondRegex : Properties.Settings.Default.Font_Cond;
      this.Keyword.ComboBox.Font = this.KeywordRegex.Checked ? Properties.Settings.Default.Font_CondRegex : Properties.Settings.Default.Font_Cond;
      this.KeywordArea.TextBox.Font = this.KeywordRegex.Checked ? Properties.Settings.Default.Font_CondRegex : Properties.Settings.Default.Font_Cond;
      this.KeywordArea.TextBox.TabIndent = Properties.Settings.Default.TabIndent;
      this.TargetPath.ComboBox.WatermarkText = "(検索対象フォルダ/ファイルを指定。複数指定・Drag&Drop可)";
      this.FileName.ComboBox.WatermarkText = "(ファイルマスクを指定)";
      this.Keyword.ComboBox.WatermarkText = "(検索する文字列を指定)";
      this.KeywordArea.TextBox.WatermarkText = "(検索する文字列を入力。Tab/Enter入力可、DragDropも可)";
      using (var g = CreateGraphics()) {
        // Scales a 10-pixel line plus 2 pixels of padding on each side to the screen DPI. At 96
        // DPI: 10 + 2*2 = 14. At 144 DPI: ceil(15) + ceil(3)*2 = 21.
        int h = (int)Math.Ceiling(10 * g.DpiY / 96.0f) + (int)Math.Ceiling(2 * g.DpiY / 96) * 2;
        this.ReadJEnc.ComboBox.ItemHeight = h;
        this.GrepMode.ComboBox.ItemHeight = h;
      };
    }

    /// <summary>
    /// Switches the keyword input between the single-line combo and the multi-line text area
    /// according to the InputMode setting. The text is copied across so the keyword survives the
    /// switch.
    /// </summary>
    internal void SetMultiline() {
      var mode = (InputModeEnum)Properties.Settings.Default.InputMode;
      // Layout of ts3 is suspended so that hiding one input and showing the other causes a single
      // relayout.
      ts3.SuspendLayout();
      if (mode.HasFlag(InputModeEnum.複数行入力)) {
        this.GrepMode.ControlAlign = ContentAlignment.TopCenter;
        this.Keyword.Available = false;
        this.AutoSize = false;
        this.KeywordArea.TextBox.Text = this.Keyword.ComboBox.Text;
        // The horizontal scrollbar option turns word wrap off so that long lines scroll instead of
        // wrapping.
        this.KeywordArea.TextBox.WordWrap = !mode.HasFlag(InputModeEnum.横スクロールバー表示);
        this.KeywordArea.Available = true;
        this.InputModeMenu.DropDownDirection = ToolStripDropDownDirection.Right;
      } else {
        this.GrepMode.ControlAlign = ContentAlignment.MiddleCenter;
        this.KeywordArea.Available = false;
        this.AutoSize = true;
        this.Keyword.ComboBox.Text = this.KeywordArea.TextBox.Text;
        this.Keyword.Available = true;
        this.InputModeMenu.DropDownDirection = ToolStripDropDownDirection.Default;
      }
      ts3.ResumeLayout();
    }

    // MainFormのLoad/Shownイベントで一度だけ呼び出し
    internal void OnShown(MainForm form) {
      this.MainForm = form;
      // All six menu buttons share MainForm.DropDown. Each DropDownOpening handler below therefore
      // clears and rebuilds it, and item indices inside those handlers refer to the list just
      // built.
      this.TimestampMenu.DropDown = this.MainForm.DropDown;
      this.SizeMenu.DropDown = this.MainForm.DropDown;
      this.HiddenMenu.DropDown = this.MainForm.DropDown;
      this.SubFolderMenu.DropDown = this.MainForm.DropDown;
      this.FilterMenu.DropDown = this.MainForm.DropDown;
      this.BinaryMenu.DropDown = this.MainForm.DropDown;

      #region 各イベント登録

      #region 検索対象
      this.TargetPath.ComboBox.AllowDrop = true;
      // DragOver calls FileDrag with execute false to get the drop effect only. DragDrop closes
      // any open shared menu first and then performs the action.
      this.TargetPath.ComboBox.DragOver += (sender, e) => {
        if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
          e.Effect = FileDrag((String[])e.Data.GetData(DataFormats.FileDrop), false);
        }
      };
      this.TargetPath.ComboBox.DragDrop += (sender, e) => {
        if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
          this.MainForm.DropDown.Close();
          FileDrag((String[])e.Data.GetData(DataFormats.FileDrop), true);
        }
      };
      // One generic handler serves all three combos, with the condition type selecting which
      // history Delete and Ctrl+D act on.
      this.TargetPath.ComboBox.KeyDown += ComboBoxKeyDown<TargetPathCond>;
      this.TargetPath.ComboBox.TextUpdate += (sender, e) => {
        // TextUpdate fires for each keystroke, so MayBeIME defers the check through Delay.
        this.Validate(ValidationTargetEnum.TargetPath | ValidationTargetEnum.MayBeIME);
      };
      this.TargetPath.ComboBox.SelectedIndexChanged += (sender, e) => {
        this.Validate(ValidationTargetEnum.TargetPath);
      };
      this.TargetPath.ComboBox.Validated += (sender, e) => {
        // Passing the text as path makes Validate(string) parse it with no limit and write the
        // normalized form back into the box.
        this.Validate(ValidationTargetEnum.TargetPath, path: TargetPath.ComboBox.Text);
      };
      this.TargetPath.ComboBox.DropDown += (sender, e) => {
        // Accepts any pending autocomplete suggestion before the list opens, so the typed text is
        // not replaced by a partial completion.
        this.TargetPath.ComboBox.CommitAutoCompleteText();
      };
      this.TargetButton.Click += (sender, e) => {
        // The dialog is placed over the first strip and sized to end where HelpMenu starts. Only
        // an OK result is validated, using the dialog's path.
        using (var f = new TargetPathForm(TargetPath.ComboBox.Text)) {
          f.Location = this.PointToScreen(ts1.Location);
          f.Width = HelpMenu.Bounds.X;
          if (f.ShowDialog(this.MainForm) == System.Windows.Forms.DialogResult.OK) {
            this.Validate(ValidationTargetEnum.TargetPath, path: f.TargetPath);
          }
        }
      };

      #endregion

      #region ファイル名絞込
      // FileMask's enabled state is changed by Validate(string) when the target has no directory,
      // so both events rerun the file-mask step to keep the dependent buttons in step.
      this.FileMask.CheckedChanged += FileNameCondUpdate;
      this.FileMask.EnabledChanged += FileNameCondUpdate;
      FileMask.Click += (sender, e) => {
        if (FileName.Enabled) {
          FileName.Focus();
        }
      };
      this.FileName.ComboBox.KeyDown += ComboBoxKeyDown<FileNameCond>;
      this.FileName.ComboBox.TextUpdate += (sender, e) => {
        this.Validate(ValidationTargetEnum.FileMask | ValidationTargetEnum.MayBeIME);
      };
      this.FileName.ComboBox.SelectedIndexChanged += (sender, e) => {
        // Picking a history entry restores the whole FileNameCond (text and option buttons), not
        // just its text.
        FileNameCond cond = this.FileName.ComboBox.SelectedItem as FileNameCond;
        if (cond != null) {
          LoadCond(cond);
        }
      };
      this.FileNameIgnoreZenhan.CheckedChanged += FileNameCondUpdate;
      this.FileNameRegex.CheckedChanged += FileNameCondUpdate;
      // With CheckOnClick, the button has already toggled when Click runs, so Ctrl+click toggles
      // and then converts the text to match the new state.
      this.FileNameRegex.Click += (sender, e) => {
        if ((Control.ModifierKeys & Keys.Control) > 0) {
          EscapeFilenameRegex(sender, e);
        }
      };
      // A right-click does not toggle a CheckOnClick button, so the state is flipped here before
      // the text is converted.
      this.FileNameRegex.MouseUp += (sender, e) => {
        if (e.Button == MouseButtons.Right) {
          this.FileNameRegex.Checked = !this.FileNameRegex.Checked;
          EscapeFilenameRegex(sender, e);
        }
      };
      this.FileNameRegex.DoubleClick += EscapeFilenameRegex;
      this.FileNameUnmatch.CheckedChanged += FileNameCondUpdate;
      this.FileNamePartialMatch.CheckedChanged += FileNameCondUpdate;
      this.DirectoryTree.CheckedChanged += FileNameCondUpdate;
      #endregion

      #region 絞込条件
      // The first item clears the timestamp filter and is checked when none is set. Favorites and
      // recents follow from CreateCondMenuItem.
      TimestampMenu.DropDownOpening += (sender, e) => {
        this.MainForm.DropDown.Items.Clear();
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("&Z) 絞込なし", (s2, e2) => {
          TimestampCond = null;
        }) { CheckState = TimestampCond != null ? CheckState.Unchecked : CheckState.Checked });
        CreateCondMenuItem(TimestampCond);
      };
      SizeMenu.DropDownOpening += (sender, e) => {
        this.MainForm.DropDown.Items.Clear();
        // Opens the maximum-size dialog positioned from the condition strip and the SizeMenu
        // offset.
        EventHandler onClick = (s2, e2) => {
          var p = MainForm.PointToScreen(ts3.Location);
          p.X += SizeMenu.Bounds.X;
          SizeForm.ShowMaxSizeDialog(p);
        };
        // FileMask is disabled when the target has no directory. In that case only the
        // maximum-size item is offered, with no size conditions.
        if (!FileMask.Enabled) {
          this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("検索ファイルサイズ上限変更(&U)", onClick));
        } else {
          this.MainForm.DropDown.Items.AddRange(new ToolStripItem[] {
           new ToolStripMenuItemEx("&Z) 絞込なし" + "：上限" + Properties.Settings.Default.Grep_MaxFilesizeMB + "MB", (s2, e2) => {
                SizeCond = null;
              }) {
              CheckState = SizeCond != null ? CheckState.Unchecked : CheckState.Checked,
              SubItems = new ToolStripMenuSubItem[] {
                new ToolStripMenuSubItem("検索ファイルサイズ上限変更(&U)", onClick, new Keys[]{ Keys.F2 }, "一覧でF2" )
              },
              DisplaySubItemsArrowAlways = (SizeCond == null)
            }
          });
          this.CreateCondMenuItem(SizeCond);
        }
      };
      HiddenMenu.DropDownOpening += (sender, e) => {
        this.MainForm.DropDown.Items.Clear();
        // Value 0 becomes a separator. Other values take access keys from the string in order,
        // counted by keyIndex, so the string needs at least one character per non-zero value.
        Cond.HiddenCondEnum[] hiddenConds = Enum<Cond.HiddenCondEnum>.GetValues();
        int keyIndex = 0;
        for (int i = 0; i < hiddenConds.Length; i++) {
          Cond.HiddenCondEnum cond = hiddenConds[i];
          if (cond == 0) {
            this.MainForm.DropDown.Items.Add(new ToolStripSeparator() { Enabled = false });
          } else {
            this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx(
              "&" + ("HSHSL")[keyIndex] + ") " + (cond),
              cond == Cond.HiddenCondEnum.隠しフォルダも検索 ? Properties.Resources.Folder : cond == Cond.HiddenCondEnum.隠しファイルも検索 ? Properties.Resources.File : null,
              (s2, e2) => {
                // Rebuilds the whole flag set from every checked item in the shared menu rather
                // than toggling one flag. Separators and items without an enum Tag add nothing.
                Cond.HiddenCondEnum val = 0;
                foreach (ToolStripItem m in MainForm.DropDown.Items) {
                  if (m is ToolStripMenuItem && (m as ToolStripMenuItem).Checked) {
                    val |= (m.Tag as Cond.HiddenCondEnum?).GetValueOrDefault();
                  }
                }
                HiddenCond = val;
              }) { Tag = cond, CheckOnClick = true, Checked = HiddenCond.HasFlag(cond) });
            keyIndex++;
          }
        }
      };
      SubFolderMenu.DropDownOpening += (sender, e) => {
        this.MainForm.DropDown.Items.Clear();
        Cond.SubFolderEnum[] subFolderCondValues = Enum<Cond.SubFolderEnum>.GetValues();
        foreach (var v in subFolderCondValues) {
          var subFolderCond = v;
          // The access key is the numeric value for 0–9 and "A" for anything larger. For example,
          // value 3 gives "&3) …".
          this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("&" + ((int)subFolderCond < 10 ? ((int)subFolderCond).ToString() : "A") + ") " + subFolderCond, (s2, e2) => {
            SubFolderCond = subFolderCond;
          }) { Name = subFolderCond.ToString(), CheckState = SubFolderCond == subFolderCond ? CheckState.Checked : CheckState.Unchecked });
          // A separator follows the value 0 entry, splitting it from the remaining choices.
          if ((int)v == 0) {
            this.MainForm.DropDown.Items.Add(new ToolStripSeparator() { Enabled = false });
          }
        }
      };

      FilterMenu.DropDownOpening += (sender, e) => {
        // Filters is rebuilt from every checked item's Tag, in menu order: the gitignore item
        // first, then the favorites.
        EventHandler onFilterMenuItemClick = (s2, e2) => {
          var l = new List<FilterCond>();
          foreach (ToolStripItem m in MainForm.DropDown.Items) {
            if (m is ToolStripMenuItem && (m as ToolStripMenuItem).Checked) {
              l.Add(m.Tag as FilterCond);
            }
          }
          this.Filters = l.ToArray();
        };
        this.MainForm.DropDown.Items.Clear();
        // The gitignore filter, if active, is found in the current Filters. Only then is a refresh
        // item offered, since there is a cache to clear.
        var gitFilter = Filters.FirstOrDefault(fc => fc is FilterCond.GitIgnore) as FilterCond.GitIgnore;
        var gitItems = new List<ToolStripMenuSubItem>();
        if (gitFilter != null) {
          gitItems.Add(new ToolStripMenuSubItem("gitignore判定をリフレッシュ(&G)", (s2, e2) => {
            gitFilter.ClearCache();
          }));
        }
        gitItems.Add(new ToolStripMenuSubItem("git.exeパス指定変更(&X)", (s2, e2) => {
          (gitFilter ?? FilterCond.GitIgnore.Init()).FileDialog();
        }));
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("gitignore対象をSkip(&G)", (s2, e2) => {
          var tsmi = s2 as ToolStripMenuItem;
          var gf = tsmi.Tag as FilterCond.GitIgnore;
          // When the item has just been checked and the stored git path does not exist, the user
          // is asked to set it. Declining or cancelling the file dialog unchecks the item and
          // leaves Filters unchanged.
          if (tsmi != null && tsmi.Checked && !System.IO.File.Exists(gf.GitExe_Path)) {
            if (System.Windows.Forms.MessageBox.Show("git.exeのパスが設定されていません。設定しますか？", Program.FileDescription, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes) {
              tsmi.Checked = false;
              return;
            }
            if (!gf.FileDialog()) {
              tsmi.Checked = false;
              return;
            }
          }
          onFilterMenuItemClick(s2, e2);
        }) {
          // The active filter is reused when present. Otherwise a new instance is tagged, so
          // checking the item adds a fresh GitIgnore to Filters.
          Tag = gitFilter ?? FilterCond.GitIgnore.Init(),
          Checked = gitFilter != null,
          CheckOnClick = true,
          SubItems = gitItems.ToArray(),
          ToolTipText = gitFilter == null ? ".gitignoreで指定したファイル/フォルダは検索対象外とします。" + Environment.NewLine + "（要git.exe。遅くなります）" + Environment.NewLine + (String.IsNullOrEmpty(Properties.Settings.Default.GitExe_Path) ? "" : Properties.Settings.Default.GitExe_Path + " を使用します。") : (string)null
        });
        this.MainForm.DropDown.Items.Add(new ToolStripSeparator() { Enabled = false });
        // One set of edit, move-to-top and delete sub-items is shared by every favorite filter
        // item.
        ToolStripMenuSubItem[] editAndDelete = new ToolStripMenuSubItem[] {
          new ToolStripMenuSubItem("編集(&W)", ShowCondDialog, new Keys[]{ Keys.F2 }, "一覧でF2"),
          new ToolStripMenuSubItem("固定履歴の一番上へ(&Y)", AddFavorite<FilterCond>, new Keys[]{ Keys.D| Keys.Control }, "一覧でCtrl+D"),
          new ToolStripMenuSubItem("削除(&X)", RemoveFromFavorite<FilterCond>, new Keys[]{ Keys.Delete }, "一覧でDelete")
        };
        foreach (var f in this.CondHistories.Values<FilterCond>().Favorites) { // 子→親の順番でフィルタ
          var tsmi = new ToolStripMenuItemEx(f.FilterName, onFilterMenuItemClick) {
            Tag = f,
            Checked = Filters.Contains(f),
            CheckOnClick = true,
            SubItems = editAndDelete,
            ForeColor = Properties.Settings.Default.ForeColor_Favorite,
            ToolTipText = ToolHint.ShowItemToolTips((ToolHintDisplayStyle)Properties.Settings.Default.ToolHintDisplayStyle) ? f.Description : null
          };
          this.MainForm.DropDown.Items.Add(tsmi);
        }
        // Tagging the Type rather than an instance makes ShowCondDialog open an empty FilterForm.
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("新しい条件(&W)", ShowCondDialog) { Tag = typeof(FilterCond) });
      };

      #endregion

      #region 解読方式
      this.ReadJEnc.ComboBox.SelectedIndexChanged += (sender, e) => {
        this.Validate(ValidationTargetEnum.None);
      };
      this.BinaryMenu.DropDownOpening += (sender, e) => {
        var list = new List<ToolStripMenuSubItem>();
        // Builds the encoding sub-items. The current encoding is marked Indeterminate rather than
        // Checked.
        foreach (var c in Xdoc2txtUtil.Binary.Binary1ByteCharCode()) {
          var charCode = c;
          var item = new ToolStripMenuSubItem(charCode.Name, (s2, e2) => {
            Binary1ByteCharCode = charCode;
          });
          if (Binary1ByteCharCode == c) {
            item.CheckState = CheckState.Indeterminate;
          }
          list.Add(item);
        }
        var handler = new EventHandler((s2, e2) => {
          // Reads items 2 and 3 of the shared menu, so it depends on the add order below: 0 binary
          // toggle, 1 encoding submenu, 2 UTF16LE, 3 image files.
          BinaryCond = ((this.MainForm.DropDown.Items[2] as ToolStripMenuItem).Checked ? Cond.BinaryCondEnum.UTF16LEの２バイトデータを解読 : 0) | ((this.MainForm.DropDown.Items[3] as ToolStripMenuItem).Checked ? Cond.BinaryCondEnum.画像ファイル内も解読 : 0);
        });
        this.MainForm.DropDown.Items.Clear();
        // Checking binary search enables items 1–3. Unchecking disables them and closes the menu.
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("バイナリファイルも検索(&B)", (s2, e2) => {
          bool c = (s2 as ToolStripMenuItem).Checked;
          this.Binary = c;
          this.MainForm.DropDown.Items[1].Enabled = c;
          this.MainForm.DropDown.Items[2].Enabled = c;
          this.MainForm.DropDown.Items[3].Enabled = c;
          if (!c) {
            this.BinaryMenu.HideDropDown();
          }
        }) { CheckOnClick = true, Checked = this.Binary });
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("　バイナリ内解読文字エンコード(&1)") {
          Enabled = this.Binary,
          SubItems = list.ToArray(),
          DisplaySubItemsArrowAlways = true
        });
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("　UTF16LEの２バイトデータも解読(&2)", handler) {
          Enabled = this.Binary,
          CheckOnClick = true,
          Checked = this.BinaryCond.HasFlag(Cond.BinaryCondEnum.UTF16LEの２バイトデータを解読)
        });
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("　画像ファイル内も解読(&3)", handler) {
          Enabled = this.Binary,
          CheckOnClick = true,
          Checked = this.BinaryCond.HasFlag(Cond.BinaryCondEnum.画像ファイル内も解読)
        });
      };
      this.Xdoc2txt.Click += (sender, e) => {
        if ((Control.ModifierKeys & Keys.Control) > 0) {
          Xdoc2txtForm(sender, e);
        } else {
          // A new instance reports whether xdoc2txt.exe is available through Path. If it is
          // missing, the settings form can be opened, and a second instance reads the path again
          // afterwards.
          var x = new Xdoc2txtUtil.Xdoc2txt();
          if (x.Path == null) {
            if (MessageBox.Show("xdoc2txt.exeの準備が整っていません。設定しますか？", Program.FileDescription, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
              Xdoc2txtForm(sender, e);
            }
            x = new Xdoc2txtUtil.Xdoc2txt();
          }
          // Xdoc2txt has no CheckOnClick, so the check is managed here. Turning it off always
          // works, while turning it on needs a found path.
          this.Xdoc2txt.Checked = this.Xdoc2txt.Checked ? false : x.Path != null;
        }
      };
      this.Xdoc2txt.DoubleClick += Xdoc2txtForm;
      this.Xdoc2txt.MouseUp += (sender, e) => {
        if (e.Button == MouseButtons.Right) {
          Xdoc2txtForm(sender, e);
        }
      };
      this.Xdoc2txt.CheckedChanged += (sender, e) => {
        this.Validate(ValidationTargetEnum.None);
      };
      #endregion

      #region 検索モード
      // The grep mode decides whether a keyword is needed, which the keyword step of
      // Validate(string) uses to enable or disable the keyword controls.
      this.GrepMode.ComboBox.SelectedIndexChanged += KeywordCondUpdate;
      this.Keyword.ComboBox.KeyDown += ComboBoxKeyDown<KeywordCond>;
      this.Keyword.ComboBox.TextUpdate += (sender, e) => {
        this.Validate(ValidationTargetEnum.Keyword | ValidationTargetEnum.MayBeIME);
      };
      this.Keyword.ComboBox.SelectedIndexChanged += (sender, e) => {
        var cond = this.Keyword.ComboBox.SelectedItem as KeywordCond;
        if (cond != null) {
          InputModeEnum im = (InputModeEnum)Properties.Settings.Default.InputMode;
          // With this setting, a history pick restores every keyword option. Otherwise only the
          // text already placed in the combo is validated.
          if (im.HasFlag(InputModeEnum.プルダウン履歴でワイルドカード等も復元)) {
            LoadCond(cond);
          } else {
            this.Validate(ValidationTargetEnum.Keyword);
          }
        }
      };
      #region KeywordArea
      this.KeywordArea.TextBox.KeyDown += (sender, e) => {
        if (e.KeyData == (Keys.D | Keys.Control)) {
          // Ctrl+D in the text area saves the keyword only if the grep mode can build a searcher
          // from it. The searcher is disposed at once, and a CondException just skips saving.
          var cond = CreateKeywordCond();
          try {
            using ((GrepMode.ComboBox.SelectedItem as GrepMode).Create(cond)) {
              this.CondHistories.Append(cond, true);
              this.UpdateComboHistories(this.CondHistories.KeywordCond);
              e.Handled = true;
              e.SuppressKeyPress = true;
            }
          } catch (CondException) { }
        }
      };
      this.KeywordArea.TextBox.TextChanged += (sender, e) => {
        // TextChanged also fires on programmatic writes from SetText and SetMultiline. The
        // Available guard keeps the hidden area from queuing validations.
        if (KeywordArea.Available) {
          this.Validate(ValidationTargetEnum.Keyword | ValidationTargetEnum.MayBeIME);
        }
      };
      this.KeywordArea.TextBox.AllowDrop = true;
      this.KeywordArea.TextBox.DragEnter += (sender, e) => {
        if (e.Data.GetDataPresent(DataFormats.UnicodeText) || e.Data.GetDataPresent(DataFormats.Text)) {
          e.Effect = DragDropEffects.Copy;
        }
      };
      this.KeywordArea.TextBox.DragDrop += (sender, e) => {
        // Unicode text is preferred over ANSI text. The result is pasted at the caret rather than
        // replacing the content.
        string text = e.Data.GetDataPresent(DataFormats.UnicodeText) ? e.Data.GetData(DataFormats.UnicodeText).ToString() : e.Data.GetDataPresent(DataFormats.Text) ? e.Data.GetData(DataFormats.Text).ToString() : string.Empty;
        this.KeywordArea.TextBox.Paste(text);
      };

      #endregion
      this.IgnoreCase.CheckedChanged += KeywordCondUpdate;
      this.IgnoreZenhan.CheckedChanged += KeywordCondUpdate;
      this.IgnoreWhitespace.CheckedChanged += KeywordCondUpdate;
      this.KeywordRegex.CheckedChanged += KeywordCondUpdate;
      this.KeywordRegex.Click += (sender, e) => {
        if ((Control.ModifierKeys & Keys.Control) > 0) {
          EscapeKeywordRegex(sender, e);
        }
      };
      this.KeywordRegex.MouseUp += (sender, e) => {
        if (e.Button == MouseButtons.Right) {
          this.KeywordRegex.Checked = !this.KeywordRegex.Checked;
          EscapeKeywordRegex(sender, e);
        }
      };
      this.KeywordRegex.DoubleClick += EscapeKeywordRegex;
      this.RegexPlus.CheckedChanged += KeywordCondUpdate;
      this.WildcardQuestion.CheckedChanged += KeywordCondUpdate;
      this.WildcardAsterlisk.CheckedChanged += KeywordCondUpdate;
      this.WildcardAnd.CheckedChanged += KeywordCondUpdate;
      this.WildcardOr.CheckedChanged += KeywordCondUpdate;
      this.WordSearch.CheckedChanged += KeywordCondUpdate;
      this.IgnorePatternWhitespace.CheckedChanged += KeywordCondUpdate;
      this.OnigmoAscii.CheckedChanged += KeywordCondUpdate;

      #endregion

      #region プルダウンの文字を色づけする

      // UpdateComboHistories adds favorites before recents, so any index below Favorites.Length is
      // a favorite and gets the favorite color.
      this.TargetPath.ComboBox.OwnerDrawColorDecisionMethod = e => e.Index < CondHistories.TargetPathCond.Favorites.Length ? Properties.Settings.Default.ForeColor_Favorite : Properties.Settings.Default.ForeColor;
      this.FileName.ComboBox.OwnerDrawColorDecisionMethod = e => e.Index < CondHistories.FileNameCond.Favorites.Length ? Properties.Settings.Default.ForeColor_Favorite : Properties.Settings.Default.ForeColor;
      this.Keyword.ComboBox.OwnerDrawColorDecisionMethod = e => e.Index < CondHistories.KeywordCond.Favorites.Length ? Properties.Settings.Default.ForeColor_Favorite : Properties.Settings.Default.ForeColor;

      #endregion

      #endregion

      // Initial focus goes to whichever keyword input already has text, falling back to the grep
      // mode list.
      if (!String.IsNullOrEmpty(Keyword.ComboBox.Text) && Keyword.ComboBox.CanFocus) {
        Keyword.Focus();
      } else if (!String.IsNullOrEmpty(KeywordArea.TextBox.Text) && KeywordArea.TextBox.CanFocus) {
        KeywordArea.Focus();
      } else {
        GrepMode.Focus();
      }
    }

    // ファイルドラッグ時のイベント
    private DragDropEffects FileDrag(String[] drags, bool execute) {
      // Holding Ctrl appends the dropped paths to the current text. Without Ctrl, project and
      // condition files get the special handling below.
      bool appendMode = ModifierKeys.HasFlag(Keys.Control);
      if (!appendMode && drags != null) {
        bool projectOnly = true;
        for (int i = 0; i < drags.Length; i++) {
          if (!drags[i].EndsWith(".tgprj")) {
            projectOnly = false;
            break;
          }
        }
        // Two or more files, all with the project extension, are read into the current histories
        // one by one.
        if (drags.Length > 1 & projectOnly) {
          if (execute) {
            for (int i = 0; i < drags.Length; i++) {
              CondHistories.Read(drags[i]);
            }
          }
          return DragDropEffects.Link;
        } else if (drags.Length == 1 && drags[0].EndsWith(".tgprj")) {
          if (execute) {
            MainForm.ChangeProject(drags[0]);
          }
          return DragDropEffects.Link;
        } else if (drags.Length == 1 && drags[0].EndsWith(".tgcond")) {
          if (execute) {
            Cond cond = Cond.Read(drags[0]);
            if (cond != null) {
              LoadCond(cond);
            }
          }
          return DragDropEffects.Link;
        }
      }
      if (drags != null && drags.Length > 0) {
        if (execute) {
          // Paths are joined with ';'. For example, dropping a and b with Ctrl over the text c
          // gives "a;b;c". Without Ctrl the current text is replaced.
          var s = String.Join(";", drags);
          if (appendMode) {
            s = s + ";" + TargetPath.ComboBox.Text;
          }
          this.Validate(ValidationTargetEnum.TargetPath, path: s);
        }
        // The effect tells the drag source what will happen: Copy when appending, Move when
        // replacing, and None for empty data.
        return appendMode ? DragDropEffects.Copy : DragDropEffects.Move;
      }
      return DragDropEffects.None;
    }

    // 条件登録メニュー作成
    private void CreateCondMenuItem<T>(T value) where T : class, ICond {
      // Favorites get access keys A–V and recents 1–0. A current value found in neither list gets
      // a "&0)" entry with edit and add-to-favorites actions.
      CondHistories.History<T> histories = CondHistories.Values<T>();
      var selectedFavoriteAndRecent =
        CreateCondMenuItem(value, histories.Favorites, true, "ABCDEFGHIJKLMNOPQRSTUV") |
        CreateCondMenuItem(value, histories.Recents, false, "1234567890");
      if (value != null && !selectedFavoriteAndRecent) {
        // The entry has no click handler of its own. Its Tag lets the edit and add-to-favorites
        // sub-items act on the value.
        this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("&0) " + value.ToString(), (EventHandler)null) {
          Tag = value,
          CheckState = CheckState.Indeterminate,
          SubItems = new ToolStripMenuSubItem[]{
            new ToolStripMenuSubItem("編集(&W)", ShowCondDialog, new Keys[]{ Keys.F2 }, "一覧でF2"),
            new ToolStripMenuSubItem("固定履歴へ登録(&Y)", AddFavorite<T>, new Keys[]{ Keys.D| Keys.Control }, "一覧でCtrl+D")
          },
          DisplaySubItemsArrowAlways = true
        });
      }
      // Tagging typeof(T) makes ShowCondDialog open an empty dialog for this condition type.
      this.MainForm.DropDown.Items.Add(new ToolStripMenuItemEx("新しい条件(&W)", ShowCondDialog) { Tag = typeof(T) });
    }

    // 条件登録メニュー作成(同機能2種あるメニュー)
    private bool CreateCondMenuItem<T>(T value, T[] values, bool favorites, string accessKeys) where T : class, ICond {
      bool selectedFavoriteAndRecent = false;
      // A null or empty list adds nothing, not even the trailing separator.
      if (values == null || values.Length == 0) {
        return false;
      }
      var editAndDelete = new ToolStripMenuSubItem[] {
        new ToolStripMenuSubItem("編集(&W)", ShowCondDialog, new Keys[]{ Keys.F2 }, "一覧でF2"),
        new ToolStripMenuSubItem("固定履歴の一番上へ(&Y)", AddFavorite<T>, new Keys[]{ Keys.D| Keys.Control }, "一覧でCtrl+D"),
        new ToolStripMenuSubItem("削除(&X)", RemoveFromFavorite<T>, new Keys[]{ Keys.Delete }, "一覧でDelete")
      };
      for (int i = 0; i < values.Length; i++) {
        string s = values[i].ToString();
        // Only the first accessKeys.Length items get a key. For example, the eleventh recent has
        // no key because "1234567890" has ten characters.
        if (accessKeys != null && i < accessKeys.Length) {
          s = "&" + accessKeys[i] + ") " + s;
        }
        var m = new ToolStripMenuItemEx(s, SetCondFromTag) {
          Tag = values[i],
          SubItems = editAndDelete
        };
        // Matching uses Equals, so an equal condition from history is marked as current even when
        // it is a different instance.
        if (values[i].Equals(value)) {
          m.CheckState = CheckState.Indeterminate;
          m.DisplaySubItemsArrowAlways = true;
          selectedFavoriteAndRecent = true;
        }
        if (favorites) {
          m.ForeColor = Properties.Settings.Default.ForeColor_Favorite;
        }
        this.MainForm.DropDown.Items.Add(m);
      }
      this.MainForm.DropDown.Items.Add(new ToolStripSeparator() { Enabled = false });
      return selectedFavoriteAndRecent;
    }

    // 条件ダイアログ表示
    private void ShowCondDialog(object sender, EventArgs e) {
      var menu = sender as ToolStripItem;
      if (menu != null) {
        var tagCond = menu.Tag as ICond;
        // A tagged condition means editing that instance. A tagged Type means creating a new
        // condition of that type.
        var type = tagCond != null ? tagCond.GetType() : menu.Tag as Type;

        // ダイアログを開いて取込み
        if (type == typeof(TimestampCond)) {
          // A Timestamp or Size dialog replaces the current condition with its result on OK.
          using (var f = new TimestampForm(tagCond as TimestampCond)) {
            f.Location = MainForm.PointToScreen(ts3.Location);
            f.Left = f.Location.X + TimestampMenu.Bounds.X;
            if (f.ShowDialog(this.MainForm) == System.Windows.Forms.DialogResult.OK) {
              this.TimestampCond = f.Cond;
            };
          }
        } else if (type == typeof(SizeCond)) {
          using (var f = new SizeForm(tagCond as SizeCond)) {
            f.Location = MainForm.PointToScreen(ts3.Location);
            f.Left = f.Location.X + SizeMenu.Bounds.X;
            if (f.ShowDialog(this.MainForm) == System.Windows.Forms.DialogResult.OK) {
              this.SizeCond = f.Cond;
            };
          }
        } else if (type == typeof(FilterCond)) {
          using (var f = new FilterForm(menu.Tag as FilterCond, CondHistories)) {
            f.Location = MainForm.PointToScreen(ts3.Location);
            f.Left = f.Location.X + FilterMenu.Bounds.X;
            var result = f.ShowDialog(this.MainForm);
            if (result == System.Windows.Forms.DialogResult.OK) {
              // The edited filter is removed by reference and the dialog result appended, so an
              // edit moves the filter to the end. For a new filter the Tag is a Type and nothing
              // is removed. Abort removes the edited filter.
              this.Filters = this.Filters.Where(fc => fc != menu.Tag).Concat(new FilterCond[] { f.Cond }).ToArray();
            } else if (result == System.Windows.Forms.DialogResult.Abort) {
              this.Filters = this.Filters.Where(fc => fc != menu.Tag).ToArray();
            }
          }
        }
      }
    }

    // 条件メニューの項目が選択された場合
    private void SetCondFromTag(object sender, EventArgs e) {
      // Applies a history item picked from the Timestamp or Size menu to the matching property.
      // Filter items use onFilterMenuItemClick instead.
      var tagCond = (sender as ToolStripMenuItem).Tag;
      var type = tagCond != null ? tagCond.GetType() : tagCond as Type;
      if (type == typeof(TimestampCond)) {
        this.TimestampCond = tagCond as TimestampCond;
      }
      if (type == typeof(SizeCond)) {
        this.SizeCond = tagCond as SizeCond;
      }
    }

    // 設定メニューから固定履歴に追加する
    private void AddFavorite<T>(object sender, EventArgs e) where T : class, ICond {
      var value = (sender as ToolStripMenuItem).Tag as T;
      // Saves through the same Append call with true that Ctrl+D uses, then reopens the menu so it
      // is rebuilt with the updated history.
      this.CondHistories.Append(value, true);
      this.ShowDropDown(value);
    }

    // ドロップダウンから固定履歴解除する
    private void RemoveFromFavorite<T>(object sender, EventArgs e) where T : class, ICond {
      var value = (sender as ToolStripMenuItem).Tag as T;
      // Removing a history entry also clears it where it is in use: as the current timestamp or
      // size condition, or as an active filter matched by reference.
      this.CondHistories.Remove(value);
      if (value.Equals(this.TimestampCond)) {
        this.TimestampCond = null;
      }
      if (value.Equals(this.SizeCond)) {
        this.SizeCond = null;
      }
      // value as FilterCond is null for other condition types, so this branch applies only to
      // filters.
      if (this.Filters.Contains(value as FilterCond)) {
        this.Filters = this.Filters.Where(f => f != (object)value).ToArray();
      }
      // MainForm.DropDown.Showではイベントが発生しないため登録解除後に再表示する
      this.ShowDropDown(value);
    }

    // MainForm.DropDown.Showではイベントが発生しないため解除した条件別に再表示する
    private void ShowDropDown<T>(T value) where T : class, ICond {
      if (value is TimestampCond) {
        TimestampMenu.ShowDropDown();
      }
      if (value is SizeCond) {
        SizeMenu.ShowDropDown();
      }
      if (value is FilterCond) {
        FilterMenu.ShowDropDown();
      }
    }


    // Xdoc2txtユーザ定義関数設定画面を開く
    private void Xdoc2txtForm(object sender, EventArgs e) {
      using (var f = new TresGrep.src.config.Xdoc2txtForm()) {
        f.Location = this.MainForm.PointToScreen(ts2.Location);
        // The settings dialog is right-aligned to the second strip. An OK result revalidates
        // because the xdoc2txt setup may have changed.
        f.Left = f.Location.X + ts2.Width - f.Width; // 右詰め
        f.ShowDialog();
        if (f.DialogResult == DialogResult.OK) {
          Validate(ValidationTargetEnum.None);
        }
      }
    }

    // ComboBox KeyDown処理
    private void ComboBoxKeyDown<T>(object sender, KeyEventArgs e) where T : class, ICond {
      var c = sender as ComboBoxEx;
      if (c == null) {
        return;
      }
      #region Delete で固定履歴解除
      if (e.KeyData == Keys.Delete) {
        int i = c.SelectedIndex;
        // Delete removes an entry only while the list is open and an item is selected. For
        // editable combos the whole text must also be selected, so Delete still edits text that is
        // being typed.
        if (c.DroppedDown && c.Items.Count > 0 && i >= 0 && (c.DropDownStyle != ComboBoxStyle.DropDown || c.SelectedText == c.Text)) {
          var selected = c.SelectedItem as T;
          if (selected != null) {
            this.CondHistories.Remove(selected);
            c.DroppedDown = false;
            c.Items.RemoveAt(i);
            // The selection moves to the entry that took the removed one's place, or back one at
            // the end. For example, removing index 2 of three items selects index 1.
            c.SelectedIndex = (c.Items.Count > i ? i : i - 1);
            if (c.Items.Count > 0) {
              // The list is reopened only if entries remain, and editable text is reselected so
              // another Delete keeps removing entries.
              c.DroppedDown = true;
              if (c.DropDownStyle == ComboBoxStyle.DropDown) {
                c.SelectAll();
              }
            }
            e.SuppressKeyPress = true;
            return;
          }
        }
      #endregion
      #region ctrl + D で固定履歴の先頭に登録
      } else if (e.KeyData == (Keys.D | Keys.Control)) {
        T cond = default(T);
        CondHistories.History<T> h = null;
        if (c == TargetPath.ComboBox) {
          // Only a target path with no error and at least one entry is saved.
          var tPath = this.CreateTargetPathList();
          if (tPath.Error == null && tPath.Count > 0) {
            cond = tPath.CreateCond() as T;
            h = CondHistories.TargetPathCond as CondHistories.History<T>;
          }
        } else if (c == FileName.ComboBox) {
          var fCond = this.CreateFileNameCond();
          try {
            // A file-name condition is saved only if its regex builds without a CondException.
            fCond.CreateRegex();
            cond = fCond as T;
            h = CondHistories.FileNameCond as CondHistories.History<T>;
          } catch (CondException) { }
        } else if (c == Keyword.ComboBox) {
          var kCond = this.CreateKeywordCond();
          try {
            // A keyword condition is saved only if the grep mode can build a searcher from it. The
            // searcher is disposed right away.
            using ((this.GrepMode.ComboBox.SelectedItem as GrepMode).Create(kCond)) {
              cond = kCond as T;
              h = CondHistories.KeywordCond as CondHistories.History<T>;
            }
          } catch (CondException) { }
        }
        // The as-casts yield null when T does not match the combo, so nothing is saved for a
        // mismatched pairing.
        if (cond != null && h != null) {
          this.CondHistories.Append(cond, true);
          this.UpdateComboHistories(h);
          e.Handled = true;
          e.SuppressKeyPress = true;
        }
      }
      #endregion
    }

    // チェックボックスのチェックが変わったタイミングで入力欄ドロップダウンを閉じる
    private void FileNameCondUpdate(object sender, EventArgs e) {
      // Only button senders close an open list. Events raised while the list is in use by other
      // senders leave it open.
      if (sender is ctl.ToolStripButton) {
        if (FileName.ComboBox.DroppedDown) {
          FileName.ComboBox.DroppedDown = false;
        }
      }
      Validate(ValidationTargetEnum.FileMask);
    }

    // チェックボックスのチェックが変わったタイミングで入力欄ドロップダウンを閉じる
    private void KeywordCondUpdate(object sender, EventArgs e) {
      if (sender is ctl.ToolStripButton) {
        if (Keyword.ComboBox.DroppedDown) {
          Keyword.ComboBox.DroppedDown = false;
        }
      }
      Validate(ValidationTargetEnum.Keyword);
    }

    // Escape処理
    private void EscapeFilenameRegex(object sender, EventArgs e) {
      var c = CreateFileNameCond();
      // Converts the pattern to match the regex state just set: escaping it when regex is now on,
      // unescaping it when off.
      c.FileName = c.FileNameRegex ? c.Escape() : c.Unescape();
      this.FileName.ComboBox.Text = c.FileName;
      Validate(ValidationTargetEnum.FileMask);
    }

    // Escape処理
    private void EscapeKeywordRegex(object sender, EventArgs e) {
      var c = CreateKeywordCond();
      c.Keyword = c.KeywordRegex ? c.Escape() : c.Unescape();
      // The text is written through p so the TextChanged validations it triggers merge into this
      // single Keyword validation.
      Validate(ValidationTargetEnum.Keyword, p: () => SetText(c.Keyword));
    }

    // 検索キーワード入力欄にセット
    private void SetText(string value) {
      // Both keyword inputs are written so the hidden one is already in step if the input mode is
      // switched.
      this.Keyword.ComboBox.Text = value;
      this.KeywordArea.TextBox.Text = value;
    }

    // 通常モードの履歴をすべて更新
    internal void UpdateComboHistories() {
      UpdateComboHistories(this.CondHistories.TargetPathCond);
      UpdateComboHistories(this.CondHistories.FileNameCond);
      UpdateComboHistories(this.CondHistories.KeywordCond);
    }

    // 全固定履歴解除
    internal void ClearFavorites<T>(CondHistories.History<T> cond) where T : class, ICond {
      // Clears recents as well as favorites, saves the histories, then refreshes the matching
      // combo.
      cond.Favorites = new T[0];
      cond.Recents = new T[0];
      this.CondHistories.Save();
      UpdateComboHistories(cond);
    }

    // 通常モードの履歴を更新。
    internal void UpdateComboHistories<T>(CondHistories.History<T> cond) where T : class, ICond {
      ComboBoxEx comboBox = null;
      // Chooses the combo by history type. Histories of other types match no combo and change
      // nothing.
      if (cond is CondHistories.History<TargetPathCond>) {
        comboBox = TargetPath.ComboBox;
      } else if (cond is CondHistories.History<FileNameCond>) {
        comboBox = FileName.ComboBox;
      } else if (cond is CondHistories.History<KeywordCond>) {
        comboBox = Keyword.ComboBox;
      }
      if (comboBox != null) {
        // Clearing Items can disturb the edit text's selection, so the caret and selection are
        // saved and restored.
        int start = comboBox.SelectionStart;
        int len = comboBox.SelectionLength;
        comboBox.Items.Clear();
        comboBox.Items.AddRange(cond.Favorites);
        comboBox.Items.AddRange(cond.Recents);
        comboBox.Select(start, len);
      }
    }

    // 検索条件を作成
    internal Cond CreateCond() {
      // A snapshot of every control. The target path is parsed from the combo text, and Cond's
      // ReadJEnc and GrepMode are null when no item is selected.
      return new Cond() {
        TargetPathCond = TargetPathCond.Parse(this.TargetPath.ComboBox.Text),
        FileMask = this.FileMask.Checked,
        FileNameCond = CreateFileNameCond(),
        TimestampCond = this.TimestampCond,
        SizeCond = this.SizeCond,
        HiddenCond = this.HiddenCond,
        SubFolderCond = this.SubFolderCond,
        Filters = this.Filters,
        Binary = this.Binary,
        BinaryCond = this.BinaryCond,
        Binary1ByteCharCode = this.Binary1ByteCharCode,
        ReadJEnc = this.ReadJEnc.ComboBox.SelectedItem as Xdoc2txtUtil.ReadJEnc,
        Xdoc2txt = this.Xdoc2txt.Checked,
        GrepMode = this.GrepMode.ComboBox.SelectedItem as GrepMode,
        KeywordCond = CreateKeywordCond()
      };
    }

    // 検索条件から情報を設定
    internal void LoadCond(Cond cond, CondHistories h = null) {
      // All the setters run inside one Validate, so each of their nested Validate calls only adds
      // flags and a single validation follows. The path argument makes that validation parse
      // cond's path and write it into the combo.
      Validate(ValidationTargetEnum.TargetPath, path: cond.TargetPathCond.ToString(), p: () => {
        this.FileMask.Checked = cond.FileMask;
        LoadCond(cond.FileNameCond);
        this.TimestampCond = cond.TimestampCond;
        this.SizeCond = cond.SizeCond;
        this.HiddenCond = cond.HiddenCond;
        this.SubFolderCond = cond.SubFolderCond;
        this.Filters = cond.Filters;
        this.Binary = cond.Binary;
        this.BinaryCond = cond.BinaryCond;
        this.Binary1ByteCharCode = cond.Binary1ByteCharCode;
        this.ReadJEnc.ComboBox.SelectedItem = cond.ReadJEnc;
        this.Xdoc2txt.Checked = cond.Xdoc2txt;
        this.GrepMode.ComboBox.SelectedItem = cond.GrepMode;
        LoadCond(cond.KeywordCond);
      });
      // A passed history set replaces the current one only after the controls are loaded, and then
      // every combo is refreshed from it.
      if (h != null) {
        this.CondHistories = h;
        this.UpdateComboHistories();
      }
    }

    // ここからUcCondの検索条件生成処理
    // 検索対象コントロールから検索対象を返す
    internal TargetPathList CreateTargetPathList() {
      // Parses the current combo text with the default options, as the Ctrl+D handler needs.
      return TargetPathList.Parse(this.TargetPath.ComboBox.Text);
    }
    // ファイル名から生成
    private FileNameCond CreateFileNameCond() {
      return new FileNameCond() {
        FileName = this.FileName.ComboBox.Text,
        FileNameIgnoreZenhan = this.FileNameIgnoreZenhan.Checked,
        FileNameRegex = this.FileNameRegex.Checked,
        FileNameUnmatch = this.FileNameUnmatch.Checked,
        FileNamePartialMatch = this.FileNamePartialMatch.Checked,
        DirectoryTree = this.DirectoryTree.Checked
      };
    }
    // ファイル名読込
    private void LoadCond(FileNameCond cond) {
      // The option buttons raise FileNameCondUpdate as they change, but inside p those calls only
      // add FileMask flags.
      Validate(ValidationTargetEnum.FileMask, p: () => {
        this.FileName.ComboBox.Text = cond.FileName;
        this.FileNameIgnoreZenhan.Checked = cond.FileNameIgnoreZenhan;
        this.FileNameRegex.Checked = cond.FileNameRegex;
        this.FileNameUnmatch.Checked = cond.FileNameUnmatch;
        this.FileNamePartialMatch.Checked = cond.FileNamePartialMatch;
        this.DirectoryTree.Checked = cond.DirectoryTree;
      });
    }

    // キーワードから生成
    internal KeywordCond CreateKeywordCond() {
      return new KeywordCond() {
        Keyword = LinebreakUtil.Replace(this.KeywordArea.Available ? this.KeywordArea.TextBox.Text : this.Keyword.ComboBox.Text),
        IgnoreCase = this.IgnoreCase.Checked,
        IgnoreZenhan = this.IgnoreZenhan.Checked,
        IgnoreWhitespace = this.IgnoreWhitespace.Checked,
        KeywordRegex = this.KeywordRegex.Checked,
        RegexPlus = this.RegexPlus.Checked,
        WildcardQuestion = this.WildcardQuestion.Checked,
        WildcardAsterlisk = this.WildcardAsterlisk.Checked,
        WildcardAnd = this.WildcardAnd.Checked,
        WildcardOr = this.WildcardOr.Checked,
        WordSearch = this.WordSearch.Checked,
        IgnorePatternWhitespace = this.IgnorePatternWhitespace.Checked,
        OnigmoAscii = this.OnigmoAscii.Checked
      };
    }
    // キーワード読込
    internal void LoadCond(KeywordCond cond, bool textOnly = false) {
      Validate(ValidationTargetEnum.Keyword, p: () => {
        SetText(cond.Keyword);
        // With textOnly the option buttons keep their states and only the keyword text is
        // replaced.
        if (!textOnly) {
          this.IgnoreCase.Checked = cond.IgnoreCase;
          this.IgnoreZenhan.Checked = cond.IgnoreZenhan;
          this.IgnoreWhitespace.Checked = cond.IgnoreWhitespace;
          this.KeywordRegex.Checked = cond.KeywordRegex;
          this.RegexPlus.Checked = cond.RegexPlus;
          this.WildcardQuestion.Checked = cond.WildcardQuestion;
          this.WildcardAsterlisk.Checked = cond.WildcardAsterlisk;
          this.WildcardOr.Checked = cond.WildcardOr;
          this.WildcardAnd.Checked = cond.WildcardAnd;
          this.WordSearch.Checked = cond.WordSearch;
          this.IgnorePatternWhitespace.Checked = cond.IgnorePatternWhitespace;
          this.OnigmoAscii.Checked = cond.OnigmoAscii;
        }
      });
    }


    // コントロール状態やエラーメッセージ表示の更新
    private bool SuspendValidate = false; // 已に入力チェック中はtrue。対象パスでの再入力チェック抑止用。
    /// <summary>
    /// The last error this control posted. It decides whether the status label is still showing our
    /// message, and it is kept as the message while a path listing has not finished.
    /// </summary>
    private string Error;
    /// <summary>
    /// Volatile because Delay reads it from a thread-pool thread while the UI thread increments it.
    /// </summary>
    private volatile int validationCalledCount;
    internal void Validate(ValidationTargetEnum target, string path = null, Action p = null) {
      // Flags accumulate until Validate(string) resets them, so nested or rapid calls are all
      // covered by the next run.
      this.ValidationTarget |= target;
      var suspend = this.SuspendValidate;
      // While set, any Validate call, including those raised by setters inside p, only adds its
      // flags and runs its p. The flag stays set until Validate(string) finishes, which may be
      // after a delayed run.
      this.SuspendValidate = true;
      if (p != null) {
        p();
      }
      if (suspend) {
        return;
      }
      // Counts only calls that pass the suspension check. Delay compares against it so that only
      // the newest scheduled run goes ahead.
      validationCalledCount++;
      if (this.ValidationTarget.HasFlag(ValidationTargetEnum.MayBeIME)) {
        Delay(validationCalledCount, path);
      } else {
        this.Validate(path);
      }
    }

    // IME入力中等のものは遅延させて入力チェック
    private void Delay(int currentValidateCount, string path) {
      // Waits about 1 ms on a pool thread, then marshals back to the UI thread with BeginInvoke.
      // The count is checked both before and after marshaling so that a newer call supersedes this
      // one.
      Task.Run((Action)delegate {
        Task.Delay(1).Wait();
        if (currentValidateCount == validationCalledCount) {
          this.BeginInvoke((Action)delegate {
            if (currentValidateCount == validationCalledCount) {
              this.Validate(path);
            }
          });
        }
      });
    }

    // 入力チェック
    private bool Validate(string path) {
      // Builds a full condition from the controls. An explicit path replaces the parsed combo text
      // so the pending path is checked before it is shown.
      var c = CreateCond();
      if (path != null) {
        c.TargetPathCond = TargetPathCond.Parse(path);
      }
      TargetPathList targetPath = null;
      string error = null;
      if (ValidationTarget.HasFlag(ValidationTargetEnum.TargetPath)) {
        // The second Parse argument is 1 before OnShown, 100 when validating typed text, and
        // int.MaxValue when an explicit path was passed.
        targetPath = TargetPathList.Parse(c.TargetPathCond.TargetPath, this.MainForm == null ? 1 : path == null ? 100 : int.MaxValue);
        // The directory-only options stay enabled only when the target includes a directory. A
        // single file disables them.
        var fileEnabled = targetPath.HasDirectory;
        this.TimestampMenu.Enabled = fileEnabled;
        this.HiddenMenu.Enabled = fileEnabled;
        this.SubFolderMenu.Enabled = fileEnabled;
        this.FilterMenu.Enabled = fileEnabled;
        this.FileMask.Enabled = fileEnabled;
      }
      if (ValidationTarget.HasFlag(ValidationTargetEnum.FileMask)) {
        // The pattern box and its five option buttons are enabled together, only when FileMask is
        // both enabled and checked.
        FileName.Enabled = FileNameIgnoreZenhan.Enabled = FileNameRegex.Enabled = FileNameUnmatch.Enabled = FileNamePartialMatch.Enabled = DirectoryTree.Enabled = FileMask.Enabled && FileMask.Checked;
        FileName.ComboBox.Font = this.FileNameRegex.Checked ? Properties.Settings.Default.Font_CondRegex : Properties.Settings.Default.Font_Cond;
        UpdateRegexMenu();
      }
      // Runs on every validation, not just for FileMask targets, so a bad pattern keeps its error.
      // An empty pattern is colored as a warning, anything else as an error.
      if (FileName.Enabled) {
        try {
          c.FileNameCond.CreateFileChecker();
          FileName.ComboBox.BackColor = Properties.Settings.Default.BackColor;
        } catch (CondException e) {
          error = e.Source + "：" + e.Message;
          FileName.ComboBox.BackColor = String.IsNullOrEmpty(c.FileNameCond.FileName) ? Properties.Settings.Default.BackColor_Warn : Properties.Settings.Default.BackColor_Error;
        }
      }
      if (ValidationTarget.HasFlag(ValidationTargetEnum.Keyword)) {
        var gm = GrepMode.ComboBox.SelectedItem as GrepMode;
        var enabled = gm != null && gm.RequiresKeyword;
        Xdoc2txt.Enabled = this.BinaryMenu.Enabled = enabled;
        Keyword.Enabled = enabled;
        this.KeywordArea.Enabled = enabled;
        IgnoreCase.Enabled = enabled;
        IgnoreZenhan.Enabled = enabled;
        IgnoreWhitespace.Enabled = enabled;
        // Example: with regex on and plus off, the wildcard and word buttons are disabled and the
        // # button is enabled. Turning plus on swaps them. Ignoring whitespace disables regex
        // entirely.
        KeywordRegex.Enabled = enabled && !IgnoreWhitespace.Checked;
        RegexPlus.Enabled = enabled && KeywordRegex.Enabled && KeywordRegex.Checked;
        this.WildcardQuestion.Enabled = this.WildcardAsterlisk.Enabled = this.WildcardAnd.Enabled = this.WildcardOr.Enabled = this.WordSearch.Enabled = enabled && (!KeywordRegex.Enabled || !KeywordRegex.Checked || RegexPlus.Checked);
        this.IgnorePatternWhitespace.Enabled = enabled && (KeywordRegex.Enabled && KeywordRegex.Checked && !RegexPlus.Checked);
        // The ASCII option is shown only for grep modes whose display text contains 鬼雲.
        this.OnigmoAscii.Available = GrepMode.Text.Contains("鬼雲");
        var font = KeywordRegex.Enabled && KeywordRegex.Checked ? Properties.Settings.Default.Font_CondRegex : Properties.Settings.Default.Font_Cond;
        Keyword.Font = font;
        this.KeywordArea.Font = font;
        UpdateRegexMenu();
      }
      if (Keyword.Enabled) {
        try {
          using ((c.GrepMode.Create(c.KeywordCond))) {
            Keyword.ComboBox.BackColor = this.KeywordArea.TextBox.BackColor = Properties.Settings.Default.BackColor;
          }
        } catch (CondException e) {
          // A keyword error replaces an earlier file-name error only when the keyword was among
          // the changed targets.
          if (error == null || ValidationTarget.HasFlag(ValidationTargetEnum.Keyword)) {
            error = e.Source + "：" + e.Message;
          }
          Keyword.ComboBox.BackColor = this.KeywordArea.TextBox.BackColor = String.IsNullOrEmpty(c.KeywordCond.Keyword) ? Properties.Settings.Default.BackColor_Warn : Properties.Settings.Default.BackColor_Error;
        }
      }
      // With QuickGrep on and no error, a missing or unfinished path listing is parsed again with
      // default options.
      if (error == null && this.MainForm != null && this.MainForm.QuickGrep.Checked) {
        if (targetPath == null || !targetPath.Finished) {
          targetPath = TargetPathList.Parse(c.TargetPathCond.TargetPath);
        }
      }
      if (targetPath != null) {
        string pathError = null;
        // Three outcomes: a parse error is colored as an error, an empty list as a warning with
        // its own message, and an unfinished listing as a warning that keeps the previous error
        // text.
        if (targetPath.Error != null) {
          pathError = targetPath.Error;
          TargetPath.ComboBox.BackColor = Properties.Settings.Default.BackColor_Error;
        } else if (targetPath.Count == 0) {
          pathError = "対象パス：有効なフォルダ・ファイルが指定されていません。";
          TargetPath.ComboBox.BackColor = Properties.Settings.Default.BackColor_Warn;
        } else if (!targetPath.Finished) {
          pathError = this.Error;
          TargetPath.ComboBox.BackColor = Properties.Settings.Default.BackColor_Warn;
        } else {
          TargetPath.ComboBox.BackColor = Properties.Settings.Default.BackColor;
        }
        // The path error takes priority when the path is the target, or when no other error is
        // present; a valid path leaves an earlier keyword or file-mask error in place.
        if (pathError != null && (error == null || ValidationTarget.HasFlag(ValidationTargetEnum.TargetPath))) {
          error = pathError;
        }
        // Only an explicit path is written back. A finished listing uses its normalized string
        // form, otherwise the raw text is kept.
        if (path != null) {
          TargetPath.ComboBox.CommitAutoCompleteText();
          var old = TargetPath.ComboBox.Text;
          var current = targetPath.Finished ? targetPath.ToString() : c.TargetPathCond.TargetPath;
          if (old != current) { // 入力途中のテキストボックスの末尾に予測された残りを削除
            TargetPath.ComboBox.Text = current;
            TargetPath.ComboBox.Select(current.Length, 0);
          }
        }
      }
      if (this.MainForm != null) {
        // The label is overwritten when there is an error, or cleared when it still shows our
        // previous error. Example: label "X" from the last run and no error now gives "". A label
        // showing another message is left untouched.
        if (error != null || (this.Error != null && this.Error == this.MainForm.ToolStripStatusLabel.Text)) {
          this.MainForm.ToolStripStatusLabel.Text = error ?? "";
        }
        this.Error = error;
      }
      // File-set changes (path, Files, mask) ask for a realtime file refresh. The condition is
      // passed only when there is no error, and null otherwise.
      bool realtimeEnabled = ValidationTarget.HasFlag(ValidationTargetEnum.TargetPath) || ValidationTarget.HasFlag(ValidationTargetEnum.Files) || ValidationTarget.HasFlag(ValidationTargetEnum.FileMask);
      if (this.MainForm != null) {
        this.MainForm.TryRealtimeGrep(error == null ? c : null, files: realtimeEnabled);
      }
      // Resetting both fields here ends the merge window opened by Validate(target, …). The method
      // always returns true.
      this.ValidationTarget = ValidationTargetEnum.None;
      this.SuspendValidate = false;
      return true;
    }

    internal void UpdateRegexMenu() {
      // The regex-insert context menu is attached only when the setting enables it and the
      // matching regex button is checked, and it is removed otherwise.
      bool rightClick = ((InputModeEnum)Properties.Settings.Default.InputMode).HasFlag(InputModeEnum.入力欄右クリックで正規表現挿入);
      this.FileName.ComboBox.ContextMenuStrip = rightClick && this.FileNameRegex.Checked ? InsertRegexMenu.ContextMenuStrip : null;
      this.Keyword.ComboBox.ContextMenuStrip = rightClick && this.KeywordRegex.Checked ? InsertRegexMenu.ContextMenuStrip : null;
      this.KeywordArea.TextBox.ContextMenuStrip = rightClick && this.KeywordRegex.Checked ? InsertRegexMenu.ContextMenuStrip : null;
    }

  }
}
