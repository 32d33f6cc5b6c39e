namespace TresGrep.src.main
{
    internal partial class ReplForm
    {
	    /// <summary>
	    /// 必要なデザイナ変数です。
	    /// </summary>
	    private System.ComponentModel.IContainer components = null;

	    /// <summary>
	    /// 使用中のリソースをすべてクリーンアップします。
	    /// </summary>
	    /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
	    protected override void Dispose(bool disposing)
	    {
	        if (disposing && (components != null))
	        {
	            components.Dispose();
	        }
	        base.Dispose(disposing);
	    }

	    /// <summary>
	    /// デザイナ サポートに必要なコードです。このメソッドの内容を
	    /// コード エディタで変更しないでください。
	    /// </summary>
	    private void InitializeComponent()
	    {
	        this.StatusStrip = new TresGrep.src.ctl.StatusStripEx();
	        this.ToolStripStatusLabel = new TresGrep.src.ctl.ToolStripStatusLabel();
	        this.SplitContainer = new System.Windows.Forms.SplitContainer();
	        this.Panel = new System.Windows.Forms.Panel();
	        this.Summary = new System.Windows.Forms.Label();
	        this.TabControl = new System.Windows.Forms.TabControl();
	        this.TabMatch = new System.Windows.Forms.TabPage();
	        this.Matches = new TresGrep.src.ctl.ListViewEx();
	        this.TabFile = new System.Windows.Forms.TabPage();
	        this.Files = new TresGrep.src.ctl.ListViewEx();
	        this.Splitter = new System.Windows.Forms.Splitter();
	        this.Panel2 = new System.Windows.Forms.Panel();
	        this.ToolStrip = new TresGrep.src.ctl.ToolStripEx();
	        this.Title = new TresGrep.src.ctl.ToolStripTextBox();
	        System.Windows.Forms.ToolStripSeparator ts31 = new System.Windows.Forms.ToolStripSeparator();
	        this.PreviewAll = new TresGrep.src.ctl.ToolStripButton();
	        this.State = new System.Windows.Forms.TabControl();
	        this.Origin = new System.Windows.Forms.TabPage();
	        this.W0 = new TresGrep.src.ctl.WebBrowserEx();
	        this.Before = new System.Windows.Forms.TabPage();
	        this.W1 = new TresGrep.src.ctl.WebBrowserEx();
	        this.After = new System.Windows.Forms.TabPage();
	        this.W2 = new TresGrep.src.ctl.WebBrowserEx();
	        System.Windows.Forms.Panel Panel1 = new System.Windows.Forms.Panel();
	        this.All = new System.Windows.Forms.CheckBox();
	        this.TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
	        System.Windows.Forms.Panel ts2 = new System.Windows.Forms.Panel();
	        this.ts21 = new TresGrep.src.ctl.ToolStripEx();
	        this.ReplText = new TresGrep.src.ctl.ToolStripTextBox();
	        this.InputModeMenu = new TresGrep.src.ctl.ToolStripDropDownButton();
	        System.Windows.Forms.ToolStripSeparator ts22 = new System.Windows.Forms.ToolStripSeparator();
	        this.Keep = new System.Windows.Forms.RadioButton();
	        this.Remove = new System.Windows.Forms.RadioButton();
	        System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
	        System.Windows.Forms.Panel ts1 = new System.Windows.Forms.Panel();
	        System.Windows.Forms.ToolStrip ts11 = new System.Windows.Forms.ToolStrip();
	        this.KeywordText = new TresGrep.src.ctl.ToolStripTextBox();
	        System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
	        this.panel3 = new System.Windows.Forms.Panel();
	        this.Exit = new System.Windows.Forms.Button();
	        this.KeywordRegex = new System.Windows.Forms.CheckBox();
	        this.Execute = new System.Windows.Forms.Button();
	        this.Rollback = new System.Windows.Forms.CheckBox();
	        this.Abort = new System.Windows.Forms.Button();
	        this.StatusStrip.SuspendLayout();
	        ((System.ComponentModel.ISupportInitialize)(this.SplitContainer)).BeginInit();
	        this.SplitContainer.Panel1.SuspendLayout();
	        this.SplitContainer.Panel2.SuspendLayout();
	        this.SplitContainer.SuspendLayout();
	        this.Panel.SuspendLayout();
	        this.TabControl.SuspendLayout();
	        this.TabMatch.SuspendLayout();
	        this.TabFile.SuspendLayout();
	        this.Panel2.SuspendLayout();
	        this.ToolStrip.SuspendLayout();
	        this.State.SuspendLayout();
	        this.Origin.SuspendLayout();
	        this.Before.SuspendLayout();
	        this.After.SuspendLayout();
	        Panel1.SuspendLayout();
	        this.TableLayoutPanel.SuspendLayout();
	        ts2.SuspendLayout();
	        this.ts21.SuspendLayout();
	        ts1.SuspendLayout();
	        ts11.SuspendLayout();
	        this.panel3.SuspendLayout();
	        this.SuspendLayout();
	        // 
	        // StatusStrip
	        // 
	        this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
	            this.ToolStripStatusLabel});
	        this.StatusStrip.Location = new System.Drawing.Point(0, 299);
	        this.StatusStrip.Name = "StatusStrip";
	        this.StatusStrip.Size = new System.Drawing.Size(524, 22);
	        this.StatusStrip.TabIndex = 1;
	        // 
	        // ToolStripStatusLabel
	        // 
	        this.ToolStripStatusLabel.Name = "ToolStripStatusLabel";
	        this.ToolStripStatusLabel.Size = new System.Drawing.Size(509, 17);
	        this.ToolStripStatusLabel.Spring = true;
	        this.ToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
	        // 
	        // SplitContainer
	        // 
	        this.SplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.SplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.SplitContainer.Location = new System.Drawing.Point(0, 0);
	        this.SplitContainer.Name = "SplitContainer";
	        this.SplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
	        // 
	        // SplitContainer.Panel1
	        // 
	        this.SplitContainer.Panel1.Controls.Add(this.Panel);
	        this.SplitContainer.Panel1.Controls.Add(this.Splitter);
	        this.SplitContainer.Panel1.Controls.Add(Panel1);
	        this.SplitContainer.Panel1MinSize = 200;
	        // 
	        // SplitContainer.Panel2
	        // 
	        this.SplitContainer.Panel2.Controls.Add(this.Panel2);
	        this.SplitContainer.Panel2.Controls.Add(this.State);
	        this.SplitContainer.Size = new System.Drawing.Size(524, 299);
	        this.SplitContainer.SplitterDistance = 200;
	        this.SplitContainer.TabIndex = 0;
	        this.SplitContainer.TabStop = false;
	        // 
	        // Panel
	        // 
	        this.Panel.Controls.Add(this.Summary);
	        this.Panel.Controls.Add(this.TabControl);
	        this.Panel.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.Panel.Location = new System.Drawing.Point(0, 85);
	        this.Panel.Name = "Panel";
	        this.Panel.Size = new System.Drawing.Size(522, 113);
	        this.Panel.TabIndex = 2;
	        // 
	        // Summary
	        // 
	        this.Summary.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
	                    | System.Windows.Forms.AnchorStyles.Right)));
	        this.Summary.Location = new System.Drawing.Point(131, 3);
	        this.Summary.Name = "Summary";
	        this.Summary.Size = new System.Drawing.Size(388, 12);
	        this.Summary.TabIndex = 1;
	        this.Summary.TextAlign = System.Drawing.ContentAlignment.TopRight;
	        // 
	        // TabControl
	        // 
	        this.TabControl.Controls.Add(this.TabMatch);
	        this.TabControl.Controls.Add(this.TabFile);
	        this.TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.TabControl.Location = new System.Drawing.Point(0, 0);
	        this.TabControl.Name = "TabControl";
	        this.TabControl.SelectedIndex = 0;
	        this.TabControl.Size = new System.Drawing.Size(522, 113);
	        this.TabControl.TabIndex = 0;
	        // 
	        // TabMatch
	        // 
	        this.TabMatch.Controls.Add(this.Matches);
	        this.TabMatch.Location = new System.Drawing.Point(4, 22);
	        this.TabMatch.Name = "TabMatch";
	        this.TabMatch.Size = new System.Drawing.Size(514, 87);
	        this.TabMatch.TabIndex = 1;
	        this.TabMatch.Text = "マッチ箇所";
	        // 
	        // Matches
	        // 
	        this.Matches.CheckBoxes = true;
	        this.Matches.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.Matches.HideSelection = false;
	        this.Matches.Location = new System.Drawing.Point(0, 0);
	        this.Matches.Name = "Matches";
	        this.Matches.RightToLeft = System.Windows.Forms.RightToLeft.No;
	        this.Matches.Size = new System.Drawing.Size(514, 87);
	        this.Matches.TabIndex = 0;
	        this.Matches.UseCompatibleStateImageBehavior = false;
	        // 
	        // TabFile
	        // 
	        this.TabFile.Controls.Add(this.Files);
	        this.TabFile.Location = new System.Drawing.Point(4, 22);
	        this.TabFile.Name = "TabFile";
	        this.TabFile.Size = new System.Drawing.Size(514, 87);
	        this.TabFile.TabIndex = 4;
	        this.TabFile.Text = "結果サマリ";
	        // 
	        // Files
	        // 
	        this.Files.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.Files.HideSelection = false;
	        this.Files.Location = new System.Drawing.Point(0, 0);
	        this.Files.Name = "Files";
	        this.Files.RightToLeft = System.Windows.Forms.RightToLeft.No;
	        this.Files.Size = new System.Drawing.Size(514, 87);
	        this.Files.TabIndex = 0;
	        this.Files.UseCompatibleStateImageBehavior = false;
	        // 
	        // Splitter
	        // 
	        this.Splitter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.Splitter.Dock = System.Windows.Forms.DockStyle.Top;
	        this.Splitter.Location = new System.Drawing.Point(0, 80);
	        this.Splitter.MinExtra = 100;
	        this.Splitter.Name = "Splitter";
	        this.Splitter.Size = new System.Drawing.Size(522, 5);
	        this.Splitter.TabIndex = 1;
	        this.Splitter.TabStop = false;
		    // 
		    // Panel2
		    // 
		    this.Panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
		                | System.Windows.Forms.AnchorStyles.Right)));
		    this.Panel2.Controls.Add(this.ToolStrip);
		    this.Panel2.Location = new System.Drawing.Point(191, 0);
		    this.Panel2.Name = "Panel2";
		    this.Panel2.Size = new System.Drawing.Size(330, 24);
		    this.Panel2.TabIndex = 1;
		    // 
		    // ToolStrip
		    // 
		    this.ToolStrip.CanOverflow = false;
		    this.ToolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
		    this.ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
		            this.Title,
		            ts31,
		            this.PreviewAll});
		    this.ToolStrip.Location = new System.Drawing.Point(0, 0);
		    this.ToolStrip.Name = "ToolStrip";
		    this.ToolStrip.ShowItemToolTips = false;
		    this.ToolStrip.Size = new System.Drawing.Size(330, 24);
		    this.ToolStrip.TabIndex = 1;
		    // 
		    // Title
		    // 
		    this.Title.Name = "Title";
		    this.Title.Size = new System.Drawing.Size(262, 22);
		    // 
		    // ts31
		    // 
		    ts31.Name = "ts31";
		    ts31.Size = new System.Drawing.Size(6, 24);
		    // 
		    // PreviewAll
		    // 
		    this.PreviewAll.Name = "PreviewAll";
		    this.PreviewAll.Size = new System.Drawing.Size(59, 21);
		    this.PreviewAll.Text = "全行表示";
	        // 
	        // State
	        // 
	        this.State.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
	                    | System.Windows.Forms.AnchorStyles.Left)
	                    | System.Windows.Forms.AnchorStyles.Right)));
	        this.State.Controls.Add(this.Origin);
	        this.State.Controls.Add(this.Before);
	        this.State.Controls.Add(this.After);
	        this.State.Location = new System.Drawing.Point(0, 6);
	        this.State.Name = "State";
	        this.State.SelectedIndex = 0;
	        this.State.Size = new System.Drawing.Size(522, 88);
	        this.State.TabIndex = 0;
	        // 
	        // Origin
	        // 
	        this.Origin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.Origin.Controls.Add(this.W0);
	        this.Origin.Location = new System.Drawing.Point(4, 22);
	        this.Origin.Name = "Origin";
	        this.Origin.Size = new System.Drawing.Size(514, 62);
	        this.Origin.TabIndex = 0;
	        this.Origin.Text = "検索時点(推定)";
	        // 
	        // W0
	        // 
	        this.W0.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.W0.Location = new System.Drawing.Point(0, 0);
	        this.W0.Name = "W0";
	        this.W0.ScriptErrorsSuppressed = true;
	        this.W0.Size = new System.Drawing.Size(512, 60);
	        this.W0.TabIndex = 0;
	        // 
	        // Before
	        // 
	        this.Before.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.Before.Controls.Add(this.W1);
	        this.Before.Location = new System.Drawing.Point(4, 22);
	        this.Before.Name = "Before";
	        this.Before.Size = new System.Drawing.Size(514, 62);
	        this.Before.TabIndex = 1;
	        this.Before.Text = "現状";
	        // 
	        // W1
	        // 
	        this.W1.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.W1.Location = new System.Drawing.Point(0, 0);
	        this.W1.Name = "W1";
	        this.W1.ScriptErrorsSuppressed = true;
	        this.W1.Size = new System.Drawing.Size(512, 60);
	        this.W1.TabIndex = 0;
	        // 
	        // After
	        // 
	        this.After.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
	        this.After.Controls.Add(this.W2);
	        this.After.Location = new System.Drawing.Point(4, 22);
	        this.After.Name = "After";
	        this.After.Size = new System.Drawing.Size(514, 62);
	        this.After.TabIndex = 2;
	        this.After.Text = "置換後";
	        // 
	        // W2
	        // 
	        this.W2.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.W2.Location = new System.Drawing.Point(0, 0);
	        this.W2.Name = "W2";
	        this.W2.ScriptErrorsSuppressed = true;
	        this.W2.Size = new System.Drawing.Size(512, 60);
	        this.W2.TabIndex = 0;
	        // 
	        // Panel1
	        // 
	        Panel1.Controls.Add(this.All);
	        Panel1.Controls.Add(this.TableLayoutPanel);
	        Panel1.Dock = System.Windows.Forms.DockStyle.Top;
	        Panel1.Location = new System.Drawing.Point(0, 0);
	        Panel1.MinimumSize = new System.Drawing.Size(0, 80);
	        Panel1.Name = "Panel1";
	        Panel1.Size = new System.Drawing.Size(522, 80);
	        Panel1.TabIndex = 0;
	        // 
	        // All
	        // 
	        this.All.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
	        this.All.Location = new System.Drawing.Point(9, 63);
	        this.All.Name = "All";
	        this.All.Size = new System.Drawing.Size(76, 16);
	        this.All.TabIndex = 7;
	        this.All.Text = "全選択(&A)";
	        this.All.UseVisualStyleBackColor = true;
	        // 
	        // TableLayoutPanel
	        // 
	        this.TableLayoutPanel.ColumnCount = 3;
	        this.TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
	        this.TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
	        this.TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 250F));
	        this.TableLayoutPanel.Controls.Add(ts2, 1, 1);
	        this.TableLayoutPanel.Controls.Add(label3, 0, 1);
	        this.TableLayoutPanel.Controls.Add(ts1, 1, 0);
	        this.TableLayoutPanel.Controls.Add(label2, 0, 0);
	        this.TableLayoutPanel.Controls.Add(this.panel3, 2, 0);
	        this.TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
	        this.TableLayoutPanel.Name = "TableLayoutPanel";
	        this.TableLayoutPanel.RowCount = 2;
	        this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
	        this.TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
	        this.TableLayoutPanel.Size = new System.Drawing.Size(522, 80);
	        this.TableLayoutPanel.TabIndex = 0;
	        // 
	        // ts2
	        // 
	        ts2.Controls.Add(this.ts21);
	        ts2.Controls.Add(this.Keep);
	        ts2.Controls.Add(this.Remove);
	        ts2.Dock = System.Windows.Forms.DockStyle.Fill;
	        ts2.Location = new System.Drawing.Point(90, 41);
	        ts2.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
	        ts2.Name = "ts2";
	        ts2.Size = new System.Drawing.Size(182, 39);
	        ts2.TabIndex = 3;
	        // 
	        // ts21
	        // 
	        this.ts21.CanOverflow = false;
	        this.ts21.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.ts21.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
	        this.ts21.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
	            this.ReplText,
	            this.InputModeMenu,
	            ts22});
	        this.ts21.Location = new System.Drawing.Point(0, 0);
	        this.ts21.Name = "ts21";
	        this.ts21.ShowItemToolTips = false;
	        this.ts21.Size = new System.Drawing.Size(182, 39);
	        this.ts21.TabIndex = 1;
	        this.ts21.TabStop = true;
	        // 
	        // ReplText
	        // 
	        this.ReplText.Multiline = true;
	        this.ReplText.Name = "ReplText";
	        this.ReplText.Size = new System.Drawing.Size(158, 37);
	        // 
	        // InputModeMenu
	        // 
	        this.InputModeMenu.Name = "InputModeMenu";
	        this.InputModeMenu.Padding = new System.Windows.Forms.Padding(1);
	        this.InputModeMenu.Size = new System.Drawing.Size(15, 36);
	        // 
	        // ts22
	        // 
	        ts22.Name = "ts22";
	        ts22.Size = new System.Drawing.Size(6, 39);
	        // 
	        // Keep
	        // 
	        this.Keep.AutoSize = true;
	        this.Keep.Location = new System.Drawing.Point(0, 19);
	        this.Keep.Name = "Keep";
	        this.Keep.Size = new System.Drawing.Size(159, 16);
	        this.Keep.TabIndex = 5;
	        this.Keep.Text = "選択マッチ行以外全削除(&K)";
	        this.Keep.UseVisualStyleBackColor = true;
	        // 
	        // Remove
	        // 
	        this.Remove.AutoSize = true;
	        this.Remove.Checked = true;
	        this.Remove.Location = new System.Drawing.Point(0, 0);
	        this.Remove.Name = "Remove";
	        this.Remove.Size = new System.Drawing.Size(151, 16);
	        this.Remove.TabIndex = 4;
	        this.Remove.TabStop = true;
	        this.Remove.Text = "選択したマッチ行を削除(&D)";
	        this.Remove.UseVisualStyleBackColor = true;
	        // 
	        // label3
	        // 
	        label3.AutoSize = true;
	        label3.Location = new System.Drawing.Point(3, 46);
	        label3.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
	        label3.Name = "label3";
	        label3.Size = new System.Drawing.Size(80, 12);
	        label3.TabIndex = 2;
	        label3.Text = "置換文字列(&S)";
	        // 
	        // ts1
	        // 
	        ts1.Controls.Add(ts11);
	        ts1.Dock = System.Windows.Forms.DockStyle.Fill;
	        ts1.Location = new System.Drawing.Point(90, 1);
	        ts1.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
	        ts1.Name = "ts1";
	        ts1.Size = new System.Drawing.Size(182, 39);
	        ts1.TabIndex = 1;
	        // 
	        // ts11
	        // 
	        ts11.CanOverflow = false;
	        ts11.Dock = System.Windows.Forms.DockStyle.Fill;
	        ts11.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
	        ts11.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
	            this.KeywordText});
	        ts11.Location = new System.Drawing.Point(0, 0);
	        ts11.Name = "ts11";
	        ts11.ShowItemToolTips = false;
	        ts11.Size = new System.Drawing.Size(182, 39);
	        ts11.TabIndex = 0;
	        // 
	        // KeywordText
	        // 
	        this.KeywordText.Margin = new System.Windows.Forms.Padding(1, 1, 22, 1);
	        this.KeywordText.Multiline = true;
	        this.KeywordText.Name = "KeywordText";
	        this.KeywordText.Size = new System.Drawing.Size(127, 37);
	        // 
	        // label2
	        // 
	        label2.AutoSize = true;
	        label2.Location = new System.Drawing.Point(3, 6);
	        label2.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
	        label2.Name = "label2";
	        label2.Size = new System.Drawing.Size(79, 12);
	        label2.TabIndex = 0;
	        label2.Text = "検索文字列(&L)";
	        // 
	        // panel3
	        // 
	        this.panel3.Controls.Add(this.Exit);
	        this.panel3.Controls.Add(this.KeywordRegex);
	        this.panel3.Controls.Add(this.Execute);
	        this.panel3.Controls.Add(this.Rollback);
	        this.panel3.Controls.Add(this.Abort);
	        this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
	        this.panel3.Location = new System.Drawing.Point(272, 0);
	        this.panel3.Margin = new System.Windows.Forms.Padding(0);
	        this.panel3.Name = "panel3";
	        this.TableLayoutPanel.SetRowSpan(this.panel3, 2);
	        this.panel3.Size = new System.Drawing.Size(250, 80);
	        this.panel3.TabIndex = 4;
	        // 
	        // Exit
	        // 
	        this.Exit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	        this.Exit.AutoSize = true;
	        this.Exit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	        this.Exit.Location = new System.Drawing.Point(179, 51);
	        this.Exit.Name = "Exit";
	        this.Exit.Size = new System.Drawing.Size(60, 23);
	        this.Exit.TabIndex = 6;
	        this.Exit.Text = "終了(&C)";
	        // 
	        // KeywordRegex
	        // 
	        this.KeywordRegex.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	        this.KeywordRegex.AutoSize = true;
	        this.KeywordRegex.Location = new System.Drawing.Point(8, 11);
	        this.KeywordRegex.Name = "KeywordRegex";
	        this.KeywordRegex.Size = new System.Drawing.Size(112, 16);
	        this.KeywordRegex.TabIndex = 2;
	        this.KeywordRegex.Text = "正規表現置換(&R)";
	        this.KeywordRegex.UseVisualStyleBackColor = true;
	        // 
	        // Execute
	        // 
	        this.Execute.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	        this.Execute.AutoSize = true;
	        this.Execute.Location = new System.Drawing.Point(17, 51);
	        this.Execute.Name = "Execute";
	        this.Execute.Size = new System.Drawing.Size(90, 23);
	        this.Execute.TabIndex = 4;
	        this.Execute.Text = "置換実行(&X)";
	        // 
	        // Rollback
	        // 
	        this.Rollback.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
	        this.Rollback.AutoSize = true;
	        this.Rollback.Location = new System.Drawing.Point(126, 11);
	        this.Rollback.Name = "Rollback";
	        this.Rollback.Size = new System.Drawing.Size(119, 16);
	        this.Rollback.TabIndex = 3;
	        this.Rollback.Text = "検索時点に戻す(&B)";
	        this.Rollback.UseVisualStyleBackColor = true;
	        // 
	        // Abort
	        // 
	        this.Abort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
	        this.Abort.AutoSize = true;
	        this.Abort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
	        this.Abort.Location = new System.Drawing.Point(113, 51);
	        this.Abort.Name = "Abort";
	        this.Abort.Size = new System.Drawing.Size(60, 23);
	        this.Abort.TabIndex = 5;
	        this.Abort.Text = "中断(&A)";
	        // 
	        // ReplForm
	        // 
	        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
	        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	        this.ClientSize = new System.Drawing.Size(524, 321);
	        this.Controls.Add(this.SplitContainer);
	        this.Controls.Add(this.StatusStrip);
	        this.MinimumSize = new System.Drawing.Size(540, 360);
	        this.Name = "ReplForm";
	        this.Text = "一括置換　- TresGrep";
	        this.StatusStrip.ResumeLayout(false);
	        this.StatusStrip.PerformLayout();
	        this.SplitContainer.Panel1.ResumeLayout(false);
	        this.SplitContainer.Panel2.ResumeLayout(false);
	        ((System.ComponentModel.ISupportInitialize)(this.SplitContainer)).EndInit();
	        this.SplitContainer.ResumeLayout(false);
	        this.Panel.ResumeLayout(false);
	        this.TabControl.ResumeLayout(false);
	        this.TabMatch.ResumeLayout(false);
	        this.TabFile.ResumeLayout(false);
	        this.Panel2.ResumeLayout(false);
	        this.Panel2.PerformLayout();
	        this.ToolStrip.ResumeLayout(false);
	        this.ToolStrip.PerformLayout();
	        this.State.ResumeLayout(false);
	        this.Origin.ResumeLayout(false);
	        this.Before.ResumeLayout(false);
	        this.After.ResumeLayout(false);
	        Panel1.ResumeLayout(false);
	        this.TableLayoutPanel.ResumeLayout(false);
	        this.TableLayoutPanel.PerformLayout();
	        ts2.ResumeLayout(false);
	        ts2.PerformLayout();
	        this.ts21.ResumeLayout(false);
	        this.ts21.PerformLayout();
	        ts1.ResumeLayout(false);
	        ts1.PerformLayout();
	        ts11.ResumeLayout(false);
	        ts11.PerformLayout();
	        this.panel3.ResumeLayout(false);
	        this.panel3.PerformLayout();
	        this.ResumeLayout(false);
	        this.PerformLayout();

	    }

	    private TresGrep.src.ctl.StatusStripEx StatusStrip;
	    private System.Windows.Forms.SplitContainer SplitContainer;
	    private TresGrep.src.ctl.ListViewEx Matches;
	    private System.Windows.Forms.Splitter Splitter;
	    private System.Windows.Forms.CheckBox All;
	    private System.Windows.Forms.TableLayoutPanel TableLayoutPanel;
	    private TresGrep.src.ctl.ToolStripEx ts21;
	    private TresGrep.src.ctl.ToolStripDropDownButton InputModeMenu;
	    private System.Windows.Forms.CheckBox KeywordRegex;
	    private System.Windows.Forms.CheckBox Rollback;
	    private System.Windows.Forms.Button Execute;
	    private System.Windows.Forms.Button Exit;
	    private System.Windows.Forms.TabPage Origin;
	    private TresGrep.src.ctl.WebBrowserEx W0;
	    private System.Windows.Forms.TabPage Before;
	    private TresGrep.src.ctl.WebBrowserEx W1;
	    private System.Windows.Forms.TabPage After;
	    private TresGrep.src.ctl.WebBrowserEx W2;
	    private TresGrep.src.ctl.ToolStripStatusLabel ToolStripStatusLabel;
	    internal System.Windows.Forms.Button Abort;
	    private System.Windows.Forms.TabPage TabFile;
	    private TresGrep.src.ctl.ListViewEx Files;
	    private System.Windows.Forms.TabPage TabMatch;
	    private System.Windows.Forms.TabControl State;
	    private System.Windows.Forms.TabControl TabControl;
	    private System.Windows.Forms.Panel Panel;
	    private System.Windows.Forms.Label Summary;
	    private System.Windows.Forms.Panel Panel2;
	    private TresGrep.src.ctl.ToolStripEx ToolStrip;
	    internal TresGrep.src.ctl.ToolStripTextBox Title;
	    internal TresGrep.src.ctl.ToolStripButton PreviewAll;
	    private System.Windows.Forms.RadioButton Keep;
	    private System.Windows.Forms.RadioButton Remove;
	    private TresGrep.src.ctl.ToolStripTextBox ReplText;
	    private TresGrep.src.ctl.ToolStripTextBox KeywordText;
	    private System.Windows.Forms.Panel panel3;
    }
}
