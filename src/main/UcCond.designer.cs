namespace TresGrep.src.main
{
  partial class UcCond
  {
    /// <summary> 
    /// 必要なデザイナー変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region コンポーネント デザイナで生成されたコード

    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
      this.ts3 = new TresGrep.src.ctl.ToolStripEx();
      this.GrepMode = new TresGrep.src.ctl.ToolStripComboBox();
      this.Keyword = new TresGrep.src.ctl.ToolStripComboBox();
      this.KeywordArea = new TresGrep.src.ctl.ToolStripTextBox();
      this.InputModeMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.IgnoreCase = new TresGrep.src.ctl.ToolStripButton();
      this.IgnoreZenhan = new TresGrep.src.ctl.ToolStripButton();
      this.IgnoreWhitespace = new TresGrep.src.ctl.ToolStripButton();
      this.KeywordRegex = new TresGrep.src.ctl.ToolStripButton();
      this.RegexPlus = new TresGrep.src.ctl.ToolStripButton();
      this.WildcardQuestion = new TresGrep.src.ctl.ToolStripButton();
      this.WildcardAsterlisk = new TresGrep.src.ctl.ToolStripButton();
      this.WildcardAnd = new TresGrep.src.ctl.ToolStripButton();
      this.WildcardOr = new TresGrep.src.ctl.ToolStripButton();
      this.WordSearch = new TresGrep.src.ctl.ToolStripButton();
      this.IgnorePatternWhitespace = new TresGrep.src.ctl.ToolStripButton();
      this.ts2 = new TresGrep.src.ctl.ToolStripEx();
      this.SizeMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.TimestampMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.HiddenMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.FilterMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.FileMask = new TresGrep.src.ctl.ToolStripButton();
      this.FileName = new TresGrep.src.ctl.ToolStripComboBox();
      this.FileNameUnmatch = new TresGrep.src.ctl.ToolStripButton();
      this.FileNamePartialMatch = new TresGrep.src.ctl.ToolStripButton();
      this.DirectoryTree = new TresGrep.src.ctl.ToolStripButton();
      this.FileNameIgnoreZenhan = new TresGrep.src.ctl.ToolStripButton();
      this.FileNameRegex = new TresGrep.src.ctl.ToolStripButton();
      this.ReadJEnc = new TresGrep.src.ctl.ToolStripComboBox();
      this.BinaryMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.Xdoc2txt = new TresGrep.src.ctl.ToolStripButton();
      this.ts1 = new TresGrep.src.ctl.ToolStripEx();
      this.TargetMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.TargetPath = new TresGrep.src.ctl.ToolStripComboBox();
      this.SubFolderMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.TargetButton = new TresGrep.src.ctl.ToolStripButton();
      this.HelpMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
      this.OnigmoAscii = new TresGrep.src.ctl.ToolStripButton();
      System.Windows.Forms.ToolStripSeparator ts31 = new System.Windows.Forms.ToolStripSeparator();
      System.Windows.Forms.ToolStripSeparator ts32 = new System.Windows.Forms.ToolStripSeparator();
      System.Windows.Forms.ToolStripSeparator ts21 = new System.Windows.Forms.ToolStripSeparator();
      System.Windows.Forms.ToolStripSeparator ts22 = new System.Windows.Forms.ToolStripSeparator();
      System.Windows.Forms.ToolStripSeparator ts11 = new System.Windows.Forms.ToolStripSeparator();
      this.ts3.SuspendLayout();
      this.ts2.SuspendLayout();
      this.ts1.SuspendLayout();
      this.SuspendLayout();
      // 
      // ts31
      // 
      ts31.Name = "ts31";
      ts31.Size = new System.Drawing.Size(6, 25);
      // 
      // ts32
      // 
      ts32.Name = "ts32";
      ts32.Size = new System.Drawing.Size(6, 25);
      // 
      // ts21
      // 
      ts21.Name = "ts21";
      ts21.Size = new System.Drawing.Size(6, 25);
      // 
      // ts22
      // 
      ts22.Name = "ts22";
      ts22.Size = new System.Drawing.Size(6, 25);
      // 
      // ts11
      // 
      ts11.Name = "ts11";
      ts11.Size = new System.Drawing.Size(6, 25);
      // 
      // ts3
      // 
      this.ts3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ts3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.ts3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.GrepMode,
            this.Keyword,
            this.KeywordArea,
            this.InputModeMenu,
            ts31,
            this.IgnoreCase,
            this.IgnoreZenhan,
            this.IgnoreWhitespace,
            ts32,
            this.KeywordRegex,
            this.RegexPlus,
            this.WildcardQuestion,
            this.WildcardAsterlisk,
            this.WildcardAnd,
            this.WildcardOr,
            this.WordSearch,
            this.IgnorePatternWhitespace,
            this.OnigmoAscii});
      this.ts3.Location = new System.Drawing.Point(0, 50);
      this.ts3.Name = "ts3";
      this.ts3.ShowItemToolTips = false;
      this.ts3.Size = new System.Drawing.Size(730, 25);
      this.ts3.TabIndex = 2;
      // 
      // GrepMode
      // 
      this.GrepMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.GrepMode.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
      this.GrepMode.Name = "GrepMode";
      this.GrepMode.Size = new System.Drawing.Size(34, 23);
      // 
      // Keyword
      // 
      this.Keyword.Name = "Keyword";
      this.Keyword.Size = new System.Drawing.Size(183, 23);
      // 
      // KeywordArea
      // 
      this.KeywordArea.Multiline = true;
      this.KeywordArea.Name = "KeywordArea";
      this.KeywordArea.Size = new System.Drawing.Size(183, 23);
      // 
      // InputModeMenu
      // 
      this.InputModeMenu.Name = "InputModeMenu";
      this.InputModeMenu.Padding = new System.Windows.Forms.Padding(1);
      this.InputModeMenu.Size = new System.Drawing.Size(15, 22);
      // 
      // IgnoreCase
      // 
      this.IgnoreCase.CheckOnClick = true;
      this.IgnoreCase.Name = "IgnoreCase";
      this.IgnoreCase.Size = new System.Drawing.Size(20, 22);
      this.IgnoreCase.Text = "英";
      // 
      // IgnoreZenhan
      // 
      this.IgnoreZenhan.CheckOnClick = true;
      this.IgnoreZenhan.Name = "IgnoreZenhan";
      this.IgnoreZenhan.Size = new System.Drawing.Size(20, 22);
      this.IgnoreZenhan.Text = "全";
      // 
      // IgnoreWhitespace
      // 
      this.IgnoreWhitespace.CheckOnClick = true;
      this.IgnoreWhitespace.Name = "IgnoreWhitespace";
      this.IgnoreWhitespace.Size = new System.Drawing.Size(20, 22);
      this.IgnoreWhitespace.Text = "空";
      // 
      // KeywordRegex
      // 
      this.KeywordRegex.CheckOnClick = true;
      this.KeywordRegex.DoubleClickEnabled = true;
      this.KeywordRegex.Name = "KeywordRegex";
      this.KeywordRegex.Size = new System.Drawing.Size(35, 22);
      this.KeywordRegex.Text = "正規";
      // 
      // RegexPlus
      // 
      this.RegexPlus.CheckOnClick = true;
      this.RegexPlus.Name = "RegexPlus";
      this.RegexPlus.Size = new System.Drawing.Size(20, 22);
      this.RegexPlus.Text = "＋";
      // 
      // WildcardQuestion
      // 
      this.WildcardQuestion.CheckOnClick = true;
      this.WildcardQuestion.Name = "WildcardQuestion";
      this.WildcardQuestion.Size = new System.Drawing.Size(20, 22);
      this.WildcardQuestion.Text = "？";
      // 
      // WildcardAsterlisk
      // 
      this.WildcardAsterlisk.CheckOnClick = true;
      this.WildcardAsterlisk.Name = "WildcardAsterlisk";
      this.WildcardAsterlisk.Size = new System.Drawing.Size(20, 22);
      this.WildcardAsterlisk.Text = "＊";
      // 
      // WildcardAnd
      // 
      this.WildcardAnd.CheckOnClick = true;
      this.WildcardAnd.Name = "WildcardAnd";
      this.WildcardAnd.Size = new System.Drawing.Size(20, 22);
      this.WildcardAnd.Text = "＆";
      // 
      // WildcardOr
      // 
      this.WildcardOr.CheckOnClick = true;
      this.WildcardOr.Name = "WildcardOr";
      this.WildcardOr.Size = new System.Drawing.Size(20, 22);
      this.WildcardOr.Text = "｜";
      // 
      // WordSearch
      // 
      this.WordSearch.CheckOnClick = true;
      this.WordSearch.Name = "WordSearch";
      this.WordSearch.Size = new System.Drawing.Size(20, 22);
      this.WordSearch.Text = "語";
      // 
      // IgnorePatternWhitespace
      // 
      this.IgnorePatternWhitespace.CheckOnClick = true;
      this.IgnorePatternWhitespace.Name = "IgnorePatternWhitespace";
      this.IgnorePatternWhitespace.Size = new System.Drawing.Size(20, 22);
      this.IgnorePatternWhitespace.Text = "＃";
      // 
      // ts2
      // 
      this.ts2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.ts2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SizeMenu,
            this.TimestampMenu,
            this.HiddenMenu,
            this.FilterMenu,
            ts21,
            this.FileMask,
            this.FileName,
            this.FileNameUnmatch,
            this.FileNamePartialMatch,
            this.DirectoryTree,
            this.FileNameIgnoreZenhan,
            this.FileNameRegex,
            ts22,
            this.ReadJEnc,
            this.BinaryMenu,
            this.Xdoc2txt});
      this.ts2.Location = new System.Drawing.Point(0, 25);
      this.ts2.Name = "ts2";
      this.ts2.ShowItemToolTips = false;
      this.ts2.Size = new System.Drawing.Size(730, 25);
      this.ts2.TabIndex = 1;
      // 
      // SizeMenu
      // 
      this.SizeMenu.Name = "SizeMenu";
      this.SizeMenu.Size = new System.Drawing.Size(49, 22);
      this.SizeMenu.Text = "サイズ";
      // 
      // TimestampMenu
      // 
      this.TimestampMenu.Name = "TimestampMenu";
      this.TimestampMenu.Size = new System.Drawing.Size(68, 22);
      this.TimestampMenu.Text = "日時条件";
      // 
      // HiddenMenu
      // 
      this.HiddenMenu.Name = "HiddenMenu";
      this.HiddenMenu.Size = new System.Drawing.Size(41, 22);
      this.HiddenMenu.Text = "隠し";
      // 
      // FilterMenu
      // 
      this.FilterMenu.Name = "FilterMenu";
      this.FilterMenu.Size = new System.Drawing.Size(53, 22);
      this.FilterMenu.Text = "フィルタ";
      // 
      // FileMask
      // 
      this.FileMask.CheckOnClick = true;
      this.FileMask.Name = "FileMask";
      this.FileMask.Size = new System.Drawing.Size(86, 22);
      this.FileMask.Text = "ファイル名絞込:";
      // 
      // FileName
      // 
      this.FileName.Name = "FileName";
      this.FileName.Size = new System.Drawing.Size(146, 23);
      // 
      // FileNameUnmatch
      // 
      this.FileNameUnmatch.CheckOnClick = true;
      this.FileNameUnmatch.Name = "FileNameUnmatch";
      this.FileNameUnmatch.Size = new System.Drawing.Size(35, 22);
      this.FileNameUnmatch.Text = "以外";
      // 
      // FileNamePartialMatch
      // 
      this.FileNamePartialMatch.CheckOnClick = true;
      this.FileNamePartialMatch.Name = "FileNamePartialMatch";
      this.FileNamePartialMatch.Size = new System.Drawing.Size(35, 22);
      this.FileNamePartialMatch.Text = "部分";
      // 
      // DirectoryTree
      // 
      this.DirectoryTree.CheckOnClick = true;
      this.DirectoryTree.Name = "DirectoryTree";
      this.DirectoryTree.Size = new System.Drawing.Size(35, 22);
      this.DirectoryTree.Text = "階層";
      // 
      // FileNameIgnoreZenhan
      // 
      this.FileNameIgnoreZenhan.CheckOnClick = true;
      this.FileNameIgnoreZenhan.Name = "FileNameIgnoreZenhan";
      this.FileNameIgnoreZenhan.Size = new System.Drawing.Size(20, 22);
      this.FileNameIgnoreZenhan.Text = "全";
      // 
      // FileNameRegex
      // 
      this.FileNameRegex.CheckOnClick = true;
      this.FileNameRegex.DoubleClickEnabled = true;
      this.FileNameRegex.Name = "FileNameRegex";
      this.FileNameRegex.Size = new System.Drawing.Size(35, 22);
      this.FileNameRegex.Text = "正規";
      // 
      // ReadJEnc
      // 
      this.ReadJEnc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ReadJEnc.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
      this.ReadJEnc.Name = "ReadJEnc";
      this.ReadJEnc.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
      this.ReadJEnc.Size = new System.Drawing.Size(34, 23);
      // 
      // BinaryMenu
      // 
      this.BinaryMenu.Name = "BinaryMenu";
      this.BinaryMenu.Size = new System.Drawing.Size(38, 22);
      this.BinaryMenu.Text = "Bin";
      // 
      // Xdoc2txt
      // 
      this.Xdoc2txt.DoubleClickEnabled = true;
      this.Xdoc2txt.Name = "Xdoc2txt";
      this.Xdoc2txt.Size = new System.Drawing.Size(38, 22);
      this.Xdoc2txt.Text = "xdoc";
      // 
      // ts1
      // 
      this.ts1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.ts1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TargetMenu,
            this.TargetPath,
            this.SubFolderMenu,
            this.TargetButton,
            ts11,
            this.HelpMenu});
      this.ts1.Location = new System.Drawing.Point(0, 0);
      this.ts1.Name = "ts1";
      this.ts1.ShowItemToolTips = false;
      this.ts1.Size = new System.Drawing.Size(730, 25);
      this.ts1.TabIndex = 0;
      // 
      // TargetMenu
      // 
      this.TargetMenu.Name = "TargetMenu";
      this.TargetMenu.Size = new System.Drawing.Size(80, 22);
      this.TargetMenu.Text = "対象パス(&F)";
      // 
      // TargetPath
      // 
      this.TargetPath.Name = "TargetPath";
      this.TargetPath.Size = new System.Drawing.Size(447, 23);
      // 
      // SubFolderMenu
      // 
      this.SubFolderMenu.Name = "SubFolderMenu";
      this.SubFolderMenu.Size = new System.Drawing.Size(74, 22);
      this.SubFolderMenu.Text = "サブフォルダ";
      // 
      // TargetButton
      // 
      this.TargetButton.Image = global::TresGrep.Properties.Resources.Multi;
      this.TargetButton.Name = "TargetButton";
      this.TargetButton.Size = new System.Drawing.Size(23, 22);
      // 
      // HelpMenu
      // 
      this.HelpMenu.Name = "HelpMenu";
      this.HelpMenu.Size = new System.Drawing.Size(97, 22);
      this.HelpMenu.Text = "設定/ヘルプ(&H)";
      // 
      // OnigmoAscii
      // 
      this.OnigmoAscii.CheckOnClick = true;
      this.OnigmoAscii.Name = "OnigmoAscii";
      this.OnigmoAscii.Size = new System.Drawing.Size(30, 22);
      this.OnigmoAscii.Text = "鬼a";
      // 
      // UcCond
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.ts3);
      this.Controls.Add(this.ts2);
      this.Controls.Add(this.ts1);
      this.Name = "UcCond";
      this.Size = new System.Drawing.Size(730, 75);
      this.ts3.ResumeLayout(false);
      this.ts3.PerformLayout();
      this.ts2.ResumeLayout(false);
      this.ts2.PerformLayout();
      this.ts1.ResumeLayout(false);
      this.ts1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    private ctl.ToolStripEx ts1;
    internal ctl.ToolStripDropDownButton TargetMenu;
    internal ctl.ToolStripComboBox TargetPath;
    internal ctl.ToolStripDropDownButton SubFolderMenu;
    internal ctl.ToolStripButton TargetButton;
    internal ctl.ToolStripDropDownButton HelpMenu;
    private ctl.ToolStripEx ts2;
    internal ctl.ToolStripDropDownButton SizeMenu;
    internal ctl.ToolStripDropDownButton TimestampMenu;
    internal ctl.ToolStripDropDownButton HiddenMenu;
    internal ctl.ToolStripDropDownButton FilterMenu;
    internal ctl.ToolStripButton FileMask;
    internal ctl.ToolStripComboBox FileName;
    internal ctl.ToolStripButton FileNameIgnoreZenhan;
    internal ctl.ToolStripButton FileNameRegex;
    internal ctl.ToolStripButton FileNamePartialMatch;
    internal ctl.ToolStripButton DirectoryTree;
    internal ctl.ToolStripComboBox ReadJEnc;
    internal ctl.ToolStripDropDownButton BinaryMenu;
    internal ctl.ToolStripButton Xdoc2txt;
    private ctl.ToolStripEx ts3;
    internal ctl.ToolStripComboBox GrepMode;
    internal ctl.ToolStripComboBox Keyword;
    internal ctl.ToolStripTextBox KeywordArea;
    internal ctl.ToolStripDropDownButton InputModeMenu;
    internal ctl.ToolStripButton IgnoreCase;
    internal ctl.ToolStripButton IgnoreZenhan;
    internal ctl.ToolStripButton IgnoreWhitespace;
    internal ctl.ToolStripButton KeywordRegex;
    internal ctl.ToolStripButton RegexPlus;
    internal ctl.ToolStripButton WildcardQuestion;
    internal ctl.ToolStripButton WildcardAsterlisk;
    internal ctl.ToolStripButton WildcardAnd;
    internal ctl.ToolStripButton WildcardOr;
    internal ctl.ToolStripButton WordSearch;
    internal ctl.ToolStripButton IgnorePatternWhitespace;
    internal ctl.ToolStripButton FileNameUnmatch;
    internal ctl.ToolStripButton OnigmoAscii;
  }
}
