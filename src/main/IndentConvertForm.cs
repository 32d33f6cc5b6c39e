/*
 * Runs a bulk indent conversion over a list of grep result files, with the options taken from
 * radio buttons, a numeric box and check boxes. Execute asks for confirmation, builds an
 * IndentConverter from the control values and awaits its ExecuteAsync while only Abort stays
 * enabled. Progress comes back through Callback and is written to the status bar. The converter's
 * result and cancellation source are kept in fields so that Callback can drop reports from other
 * runs, and so that Abort or closing the form can cancel the run. Options from a completed run are
 * kept in static fields, so the next dialog opens with them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.common;
using TresGrep.src.ctl;
using TresGrep.src.repl;
using TresGrep.src.result;

namespace TresGrep.src.main
{
    class IndentConvertForm : FormEx2
    {
        /// <summary>
        /// These static fields outlive each form instance and are written only after a run
        /// completes, so an aborted run leaves them unchanged; the indent size starts from the
        /// application settings.
        /// </summary>
        static int _lastIndentSize = Settings.Default.TabIndent;
        static bool _lastSpace2Tab = false;
        static bool _lastConvertFullWidthSpace = false;
        static bool _lastConvertNbspEtc = true;
        static bool _lastTrimIndentOnlyLine = false;
        static bool _lastTrimTrailingWhiteSpace = false;

        readonly MainForm mainForm;
        readonly IList<GrepFile> files;

        /// <summary>
        /// Both fields are null until the first confirmed run; Result identifies the current run
        /// for Callback.
        /// </summary>
        ConvertResult Result;
        CancellationTokenSource CancellationTokenSource;

        public IndentConvertForm(MainForm form, IList<GrepFile> files)
        {
            InitializeComponent();

            mainForm = form;

            this.files = files;

            // Nothing can be aborted before a run starts.
            Abort.Enabled = false;
            ToolStripStatusLabel.Text = "変換対象：" + XFormat.Format(this.files.Count) + "ファイル";
        }
        protected override void OnClosed(EventArgs e)
        {
            // Closing the window cancels a run that is still going; the source is null if no run
            // was confirmed.
            if (CancellationTokenSource != null) CancellationTokenSource.Cancel();

            base.OnClosed(e);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            OnShown();
        }
        void OnShown()
        {
            Execute.Click += Start;
            Abort.Click += (sender, e) => {
                if (CancellationTokenSource != null) CancellationTokenSource.Cancel();
                Abort.Enabled = false;
            };
            Exit.Click += (sender, e) => Close();
            
            // Each show restores the options last used, and Tab2Space is always the complement of
            // Space2Tab.
            Space2Tab.Checked         = _lastSpace2Tab;
            Tab2Space.Checked        = !_lastSpace2Tab;
            // The designer limits IndentSize to 0 through 99, and NumericUpDown throws if the
            // stored setting falls outside that range.
            IndentSize.Value = _lastIndentSize;
            ConvertFullWidthSpace.Checked = _lastConvertFullWidthSpace;
            ConvertNbspEtc.Checked      = _lastConvertNbspEtc;
            TrimIndentOnlyLine.Checked = _lastTrimIndentOnlyLine;
            TrimTrailingWhiteSpace.Checked    = _lastTrimTrailingWhiteSpace;

            InitToolHint();
        }
        internal ToolHint.Manager InitToolHint()
        {
            ToolHint.Add(new ToolHint(Tab2Space, "Tab → Spaceに統一", "インデント文字を半角Spaceで統一する場合、チェックします。"));
            ToolHint.Add(new ToolHint(Space2Tab, "Space → Tabに統一", "インデント文字をTabで統一する場合、チェックします。"));
            ToolHint.Add(new ToolHint(IndentSize, "インデント字数", "Tab1文字を半角スペース何文字分としてインデント変換するか設定します。"));
            ToolHint.Add(new ToolHint(ConvertFullWidthSpace, "全角Spaceも変換", "全角空白(U+3000)も2文字分のインデント文字とみなして変換する場合、チェックします。"));
            ToolHint.Add(new ToolHint(ConvertNbspEtc, "NBSPなどの特殊空白も変換",
                "特殊な空白文字もインデント文字とみなして変換する場合、チェックします。")
            {
                Remarks =
                "具体的には以下の文字を特殊な空白文字とみなします。" + Environment.NewLine +
                "U+00A0(nbsp)、U+1680(OGHAM)、U+180E(MONGOLIAN)、" + Environment.NewLine +
                "U+2000～U+200D(特殊幅スペース等)、U+202F(狭幅nbsp)、U+205F(数式用)、" + Environment.NewLine +
                "U+2060(NoBreak)、U+FEFF(ゼロ幅スペース)。"
            });
            ToolHint.Add(new ToolHint(TrimIndentOnlyLine, "インテント文字のみの行を空行に変換", "インデント文字だけで改行されている行を空行にする場合、チェックします。"));
            ToolHint.Add(new ToolHint(TrimTrailingWhiteSpace, "行末の空白を除去", "各行の末尾についている空白文字を除去する場合、チェックします。"));
            ToolHint.Add(new ToolHint(Execute, "変換実行", "指定した条件でインデント一括変換を実行します。"));
            ToolHint.Add(new ToolHint(Abort,   "中断", "実行中の変換処理を強制停止します。"));
            ToolHint.Add(new ToolHint(Exit,    "終了", "このウィンドウを閉じて検索画面に戻ります。"));
            return ToolHint;
        }
        /// <summary>
        /// The converter is disposed by the using block only after the awaited run returns, so it
        /// is still alive while results are shown.
        /// </summary>
        async void Start(object sender, EventArgs e)
        {
            var converter = new IndentConverter(this, files)
            {
                IndentSize      = (int)IndentSize.Value,
                Space2Tab          =     Space2Tab.Checked,
                ConvertFullWidthSpace = ConvertFullWidthSpace.Checked,
                ConvertNbspEtc      =      ConvertNbspEtc.Checked,
                TrimIndentOnlyLine = TrimIndentOnlyLine.Checked,
                TrimTrailingWhiteSpace    =    TrimTrailingWhiteSpace.Checked,
            };
            using (converter)
            {
                if (MessageBox.Show(files.Count + "ファイルのインデントを" + (converter.Space2Tab ? "Tab" : "Space") + "へと変換します。" + Environment.NewLine
                                  + "よろしいですか？", "インデント変換 - " + Program.FileDescription,
                                   MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    // These are assigned before ExecuteAsync so that Callbacks from this run pass
                    // the identity check in Callback and Abort can cancel it.
                    Result            = converter.Result;
                    CancellationTokenSource = converter.CancellationTokenSource;

                    // While a run is active, Execute and Exit are disabled so a second run cannot
                    // start; closing through the title bar still cancels the run through OnClosed.
                    Abort.Enabled = true;
                    Execute.Enabled  = false;
                    Exit.Enabled  = false;
                    var completed = await converter.ExecuteAsync(Callback);
                    Abort.Enabled = false;

                    if (completed)
                    {
                        converter.MessageBox(Result.SuccessFileCount > 0 ? "変換しました。" : "処理対象のファイルがありませんでした。",
                                             MessageBoxButtons.OK, MessageBoxIcon.Information);
                        _lastIndentSize             = converter.IndentSize;
                        _lastSpace2Tab                 = converter.Space2Tab;
                        _lastConvertFullWidthSpace = converter.ConvertFullWidthSpace;
                        _lastConvertNbspEtc      = converter.ConvertNbspEtc;
                        _lastTrimIndentOnlyLine = converter.TrimIndentOnlyLine;
                        _lastTrimTrailingWhiteSpace    = converter.TrimTrailingWhiteSpace;
                        // The form closes only if at least one file was converted; otherwise it
                        // stays open so the options can be changed.
                        if (Result.SuccessFileCount > 0) Close();
                    }
                    else
                    {
                        converter.MessageBox("処理を中止しました。", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    Execute.Enabled = true;
                    Exit.Enabled = true;
                }
            }
        }
        /// <summary>
        /// This may be called off the UI thread, so it re-posts itself with BeginInvoke; reports
        /// from a run other than the one in Result, or after disposal, are dropped.
        /// </summary>
        void Callback(ConvertResult result)
        {
            if (Result != result || IsDisposed) return;

            if (InvokeRequired)
            {
                BeginInvoke(new Action<ConvertResult>(Callback), result);
                return;
            }

            var totalCount = XFormat.Format(result.TotalFileCount);
            var procCount  = XFormat.Format(result.ProcessedFileCount);

            var sb = new StringBuilder(result.State);
            if (result.ProcessedFileCount > 0)
            {
                // Left-pads the processed count to the width of the total plus one separating
                // space; for example, if the total formats to 5 characters and the processed count
                // to 2, 4 spaces are appended.
                sb.Append(' ', totalCount.Length - procCount.Length + 1).Append(procCount).Append('/').Append(totalCount).Append("ファイル\u3000");
                if (result.SuccessFileCount > 0) sb.AppendFormat("成功:{0}ファイル ", XFormat.Format(result.SuccessFileCount));
                if (result.FailedFileCount  > 0) sb.AppendFormat("失敗:{0}ファイル ", XFormat.Format(result.FailedFileCount));
                if (result.SkippedFileCount > 0) sb.AppendFormat("スキップ:{0}ファイル ", XFormat.Format(result.SkippedFileCount));
            }
            ToolStripStatusLabel.Text = sb.ToString();
            // The main form is repainted only once result.Completed is set, and only while it is
            // still alive.
            if (result.Completed != null && mainForm != null && !mainForm.IsDisposed) mainForm.Refresh();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The designer default IndentSize of 99 is always overwritten in OnShown by the remembered
        /// value.
        /// </summary>
        void InitializeComponent()
        {
            this.ConvertFullWidthSpace = new System.Windows.Forms.CheckBox();
            this.ConvertNbspEtc = new System.Windows.Forms.CheckBox();
            this.TrimIndentOnlyLine = new System.Windows.Forms.CheckBox();
            this.TrimTrailingWhiteSpace = new System.Windows.Forms.CheckBox();
            this.StatusStrip = new TresGrep.src.ctl.StatusStripEx();
            this.ToolStripStatusLabel = new TresGrep.src.ctl.ToolStripStatusLabel();
            this.Exit = new System.Windows.Forms.Button();
            this.Abort = new System.Windows.Forms.Button();
            this.Execute = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Tab2Space = new System.Windows.Forms.RadioButton();
            this.Space2Tab = new System.Windows.Forms.RadioButton();
            this.IndentSize = new System.Windows.Forms.NumericUpDown();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox groupBox4 = new System.Windows.Forms.GroupBox();
            groupBox4.SuspendLayout();
            this.StatusStrip.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IndentSize)).BeginInit();
            this.SuspendLayout();
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(169, 33);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(107, 12);
            label5.TabIndex = 2;
            label5.Text = "Tabインデント字数(&L)";
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(this.ConvertFullWidthSpace);
            groupBox4.Controls.Add(this.ConvertNbspEtc);
            groupBox4.Controls.Add(this.TrimIndentOnlyLine);
            groupBox4.Controls.Add(this.TrimTrailingWhiteSpace);
            groupBox4.Location = new System.Drawing.Point(12, 94);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(360, 110);
            groupBox4.TabIndex = 7;
            groupBox4.TabStop = false;
            groupBox4.Text = "変換オプション";
            // 
            // ConvertFullWidthSpace
            // 
            this.ConvertFullWidthSpace.AutoSize = true;
            this.ConvertFullWidthSpace.Location = new System.Drawing.Point(6, 18);
            this.ConvertFullWidthSpace.Name = "ConvertFullWidthSpace";
            this.ConvertFullWidthSpace.Size = new System.Drawing.Size(127, 16);
            this.ConvertFullWidthSpace.TabIndex = 0;
            this.ConvertFullWidthSpace.Text = "全角Spaceも変換(&Z)";
            this.ConvertFullWidthSpace.UseVisualStyleBackColor = true;
            // 
            // ConvertNbspEtc
            // 
            this.ConvertNbspEtc.AutoSize = true;
            this.ConvertNbspEtc.Location = new System.Drawing.Point(6, 40);
            this.ConvertNbspEtc.Name = "ConvertNbspEtc";
            this.ConvertNbspEtc.Size = new System.Drawing.Size(180, 16);
            this.ConvertNbspEtc.TabIndex = 1;
            this.ConvertNbspEtc.Text = "NBSPなどの特殊空白も変換(&N)";
            this.ConvertNbspEtc.UseVisualStyleBackColor = true;
            // 
            // TrimIndentOnlyLine
            // 
            this.TrimIndentOnlyLine.AutoSize = true;
            this.TrimIndentOnlyLine.Location = new System.Drawing.Point(6, 62);
            this.TrimIndentOnlyLine.Name = "TrimIndentOnlyLine";
            this.TrimIndentOnlyLine.Size = new System.Drawing.Size(212, 16);
            this.TrimIndentOnlyLine.TabIndex = 2;
            this.TrimIndentOnlyLine.Text = "インテント文字のみの行を空行に変換(&I)";
            this.TrimIndentOnlyLine.UseVisualStyleBackColor = true;
            // 
            // TrimTrailingWhiteSpace
            // 
            this.TrimTrailingWhiteSpace.AutoSize = true;
            this.TrimTrailingWhiteSpace.Location = new System.Drawing.Point(6, 84);
            this.TrimTrailingWhiteSpace.Name = "TrimTrailingWhiteSpace";
            this.TrimTrailingWhiteSpace.Size = new System.Drawing.Size(130, 16);
            this.TrimTrailingWhiteSpace.TabIndex = 3;
            this.TrimTrailingWhiteSpace.Text = "行末の空白を除去(&E)";
            this.TrimTrailingWhiteSpace.UseVisualStyleBackColor = true;
            // 
            // StatusStrip
            // 
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripStatusLabel});
            this.StatusStrip.Location = new System.Drawing.Point(0, 247);
            this.StatusStrip.Name = "StatusStrip";
            this.StatusStrip.Size = new System.Drawing.Size(384, 22);
            this.StatusStrip.SizingGrip = false;
            this.StatusStrip.TabIndex = 5;
            // 
            // ToolStripStatusLabel
            // 
            this.ToolStripStatusLabel.Name = "ToolStripStatusLabel";
            this.ToolStripStatusLabel.Size = new System.Drawing.Size(338, 17);
            this.ToolStripStatusLabel.Spring = true;
            this.ToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Exit
            // 
            this.Exit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Exit.AutoSize = true;
            this.Exit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Exit.Location = new System.Drawing.Point(312, 213);
            this.Exit.Name = "Exit";
            this.Exit.Size = new System.Drawing.Size(60, 23);
            this.Exit.TabIndex = 4;
            this.Exit.Text = "終了(&C)";
            // 
            // Abort
            // 
            this.Abort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Abort.AutoSize = true;
            this.Abort.Location = new System.Drawing.Point(246, 213);
            this.Abort.Name = "Abort";
            this.Abort.Size = new System.Drawing.Size(60, 23);
            this.Abort.TabIndex = 3;
            this.Abort.Text = "中断(&A)";
            // 
            // Execute
            // 
            this.Execute.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Execute.AutoSize = true;
            this.Execute.Location = new System.Drawing.Point(150, 213);
            this.Execute.Name = "Execute";
            this.Execute.Size = new System.Drawing.Size(90, 23);
            this.Execute.TabIndex = 2;
            this.Execute.Text = "変換実行(&X)";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Tab2Space);
            this.groupBox1.Controls.Add(this.Space2Tab);
            this.groupBox1.Controls.Add(this.IndentSize);
            this.groupBox1.Controls.Add(label5);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(360, 76);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "インデント形式";
            // 
            // Tab2Space
            // 
            this.Tab2Space.AutoSize = true;
            this.Tab2Space.Location = new System.Drawing.Point(10, 22);
            this.Tab2Space.Name = "Tab2Space";
            this.Tab2Space.Size = new System.Drawing.Size(141, 16);
            this.Tab2Space.TabIndex = 0;
            this.Tab2Space.TabStop = true;
            this.Tab2Space.Text = "Tab → Spaceに統一(&S)";
            this.Tab2Space.UseVisualStyleBackColor = true;
            // 
            // Space2Tab
            // 
            this.Space2Tab.AutoSize = true;
            this.Space2Tab.Location = new System.Drawing.Point(10, 44);
            this.Space2Tab.Name = "Space2Tab";
            this.Space2Tab.Size = new System.Drawing.Size(141, 16);
            this.Space2Tab.TabIndex = 1;
            this.Space2Tab.TabStop = true;
            this.Space2Tab.Text = "Space → Tabに統一(&T)";
            this.Space2Tab.UseVisualStyleBackColor = true;
            // 
            // IndentSize
            // 
            this.IndentSize.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.IndentSize.Location = new System.Drawing.Point(282, 31);
            this.IndentSize.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.IndentSize.Name = "IndentSize";
            this.IndentSize.Size = new System.Drawing.Size(40, 19);
            this.IndentSize.TabIndex = 3;
            this.IndentSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.IndentSize.Value = new decimal(new int[] {
            99,
            0,
            0,
            0});
            // 
            // IndentConvertForm
            // 
            this.AcceptButton = this.Execute;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Exit;
            this.ClientSize = new System.Drawing.Size(384, 269);
            this.Controls.Add(groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.Exit);
            this.Controls.Add(this.Abort);
            this.Controls.Add(this.Execute);
            this.Controls.Add(this.StatusStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IndentConvertForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "インデント変換";
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.IndentSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        IContainer components;
        ctl.ToolStripStatusLabel ToolStripStatusLabel;
        StatusStripEx        StatusStrip;
        Button Exit;
        /// <summary>
        /// Unlike the other controls, Abort is internal, so code elsewhere in the assembly can
        /// reach it.
        /// </summary>
        internal Button Abort;
        Button Execute;
        GroupBox groupBox1;
        RadioButton Tab2Space;
        RadioButton Space2Tab;
        NumericUpDown IndentSize;
        CheckBox ConvertFullWidthSpace;
        CheckBox ConvertNbspEtc;
        CheckBox TrimIndentOnlyLine;
        CheckBox TrimTrailingWhiteSpace;
    }
}
