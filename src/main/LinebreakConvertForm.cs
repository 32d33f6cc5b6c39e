/*
 * Dialog that converts the line-break code of a list of grep result files, with a choice for the
 * end of the text, driven by a LinebreakConverter. OnShown wires the handlers and restores the
 * last choices. Start asks for confirmation and awaits the converter with the buttons locked, and
 * Callback renders progress on the UI thread. The last choices are remembered by display name in
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Hnx8.ReadJEnc;

using TresGrep.src.common;
using TresGrep.src.ctl;
using TresGrep.src.repl;
using TresGrep.src.result;

namespace TresGrep.src.main {
	internal class LinebreakConvertForm : FormEx2 {
		/// <summary>
		/// Defaults come from the first entries of the converter's option lists; they are stored as
		/// names and found again with FindStringExact, which leaves no selection if a name is not
		/// found.
		/// </summary>
		private static string _lastNewLine=LinebreakConverter.NewLineConds[0].Name;
		private static string _lastEndOfText=LinebreakConverter.EndOfTextConds[0].Name;

		private readonly MainForm mainForm;
		private readonly IList<GrepFile> files;
		private ConvertResult Result;
		/// <summary>
		/// Set only when a run starts; Abort and OnClosed cancel through it.
		/// </summary>
		private System.Threading.CancellationTokenSource CancellationTokenSource;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private TresGrep.src.ctl.StatusStripEx StatusStrip;
		private TresGrep.src.ctl.ToolStripStatusLabel ToolStripStatusLabel;
		private System.Windows.Forms.Button Exit;
		internal System.Windows.Forms.Button Abort;
		private System.Windows.Forms.Button Execute;
		private TresGrep.src.ctl.ComboBoxEx NewLine;
		private TresGrep.src.ctl.ComboBoxEx EndOfText;

		public LinebreakConvertForm(MainForm form,IList<GrepFile> files) {
			this.InitializeComponent();

			this.mainForm=form;
			this.files=files;
			// The option objects themselves are the items, and the combo boxes show their Name
			// property, which is what the saved names are matched against.
			this.NewLine.Items.AddRange(LinebreakConverter.NewLineConds);
			this.EndOfText.Items.AddRange(LinebreakConverter.EndOfTextConds);

			this.Abort.Enabled=false;
			this.ToolStripStatusLabel.Text="変換対象："+XFormat.Format(files.Count)+"ファイル";
		}
		protected override void OnClosed(EventArgs e) {
			if(this.CancellationTokenSource!=null) {
				this.CancellationTokenSource.Cancel();
			}
			base.OnClosed(e);
		}
		protected override void OnShown(EventArgs e) {
			base.OnShown(e);
			this.OnShown();
		}
		private void OnShown() {
			// コントロールの初期化・イベントハンドラの登録
			this.Execute.Click+=this.Start;
			this.Abort.Click+=(sender,e) => {
				if(this.CancellationTokenSource!=null) {
					this.CancellationTokenSource.Cancel();
				}
				this.Abort.Enabled=false;
			};
			this.Exit.Click+=(sender,e) => { this.Close(); };

			// 最終設定の反映
			this.NewLine.SelectedIndex=this.NewLine.FindStringExact(_lastNewLine);
			this.EndOfText.SelectedIndex=this.EndOfText.FindStringExact(_lastEndOfText);

			this.InitToolHint();
		}
		internal ToolHint.Manager InitToolHint() {
			this.ToolHint.Add(new ToolHint(this.NewLine,
				"変換後の改行コード",
				"改行に使用する制御文字を指定します。"
			));
			this.ToolHint.Add(new ToolHint(this.EndOfText,
				"文末改行有無の統一",
				"テキストファイル末尾の改行コード有無も変更する場合、指定します。"
			));
			this.ToolHint.Add(new ToolHint(this.Execute,
				"変換実行",
				"ファイルを指定した改行コードに一括変換します。"
			));
			this.ToolHint.Add(new ToolHint(this.Abort,
				"中断",
				"実行中の変換処理を強制停止します。"
			));
			this.ToolHint.Add(new ToolHint(this.Exit,
				"終了",
				"このウィンドウを閉じて検索画面に戻ります。"
			));
			return this.ToolHint;
		}
		private async void Start(object sender,EventArgs e) {
			// The items were added as option objects, so these casts recover the newline option
			// and the end-of-text function option.
			var newline=this.NewLine.SelectedItem as TypeSafeEnum<string>;
			var endOfText=this.EndOfText.SelectedItem as TypeSafeEnum<Func<string,string,string>>;
			// Disposed when the block ends, including when the user declines the prompt below.
			using(var converter=new LinebreakConverter(this,this.files,newline,endOfText)) {
				if(MessageBox.Show(
						this.files.Count+"ファイルの改行コードを"+newline.Name+"に変換します。"+Environment.NewLine+"よろしいですか？",
						"改行コード変換 - "+Program.FileDescription,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Exclamation,
						MessageBoxDefaultButton.Button1
					)==DialogResult.Yes
				) {
					// Captured before the await, so progress reports can be matched to this run
					// and Abort can reach its cancellation token.
					this.Result=converter.Result;
					this.CancellationTokenSource=converter.CancellationTokenSource;
					this.Abort.Enabled=true;
					this.Execute.Enabled=false;
					this.Exit.Enabled=false;
					bool res=await converter.ExecuteAsync(this.Callback);
					this.Abort.Enabled=false;
					if(res) {
						converter.MessageBox(this.Result.SuccessFileCount>0?"変換しました。":"処理対象のファイルがありませんでした。",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
						// Names are saved after any run that returns true; a run with no successes
						// keeps the dialog open but still remembers the choices.
						_lastNewLine=newline.Name;
						_lastEndOfText=endOfText.Name;
						if(this.Result.SuccessFileCount>0) {
							this.Close();
						}
					}
					else {
						converter.MessageBox("処理を中止しました。",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
					}
					this.Execute.Enabled=true;
					this.Exit.Enabled=true;
				}
			}
		}
		private void Callback(ConvertResult result) {
			// Only the current run's result object is rendered, and never after the form is
			// disposed.
			if(Object.ReferenceEquals(this.Result,result)==false || this.IsDisposed) {
				return;
			}
			if(this.InvokeRequired) {
				// Calls from a worker thread are moved onto the UI thread before the status label
				// is updated.
				this.BeginInvoke(new Action<ConvertResult>(this.Callback),result);
				return;
			}

			var totalStr=XFormat.Format(result.TotalFileCount);
			var procStr=XFormat.Format(result.ProcessedFileCount);
			var sb=new StringBuilder(result.State);
			if(result.ProcessedFileCount>0) {
				// Left-pads the processed count to the width of the total plus one space: for
				// example, 3 spaces when the total is 5 characters and the processed count is 3.
				sb.Append(' ',totalStr.Length-procStr.Length+1).Append(procStr).Append('/').Append(totalStr).Append("ファイル　");
				if(result.SuccessFileCount>0) {
					sb.AppendFormat("成功:{0}ファイル ",XFormat.Format(result.SuccessFileCount));
				}
				if(result.FailedFileCount>0) {
					sb.AppendFormat("失敗:{0}ファイル ",XFormat.Format(result.FailedFileCount));
				}
				if(result.SkippedFileCount>0) {
					sb.AppendFormat("スキップ:{0}ファイル ",XFormat.Format(result.SkippedFileCount));
				}
			}
			this.ToolStripStatusLabel.Text=sb.ToString();
			// The main form is redrawn once the run reports completion, unless it has already been
			// disposed.
			if(result.Completed!=null && this.mainForm!=null && this.mainForm.IsDisposed==false) {
				this.mainForm.Refresh();
			}
		}
		protected override void Dispose(bool disposing) {
			if(disposing && this.components!=null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.NewLine=new TresGrep.src.ctl.ComboBoxEx();
			this.label1=new System.Windows.Forms.Label();
			this.label2=new System.Windows.Forms.Label();
			this.StatusStrip=new TresGrep.src.ctl.StatusStripEx();
			this.ToolStripStatusLabel=new TresGrep.src.ctl.ToolStripStatusLabel();
			this.Exit=new System.Windows.Forms.Button();
			this.Abort=new System.Windows.Forms.Button();
			this.Execute=new System.Windows.Forms.Button();
			this.EndOfText=new TresGrep.src.ctl.ComboBoxEx();
			this.StatusStrip.SuspendLayout();
			this.SuspendLayout();
			// NewLine
			this.NewLine.DisplayMember="Name";
			this.NewLine.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.NewLine.FormattingEnabled=true;
			this.NewLine.Location=new System.Drawing.Point(12,24);
			this.NewLine.Name="NewLine";
			this.NewLine.Size=new System.Drawing.Size(136,20);
			this.NewLine.TabIndex=1;
			// label1
			this.label1.AutoSize=true;
			this.label1.Location=new System.Drawing.Point(12,9);
			this.label1.Name="label1";
			this.label1.Size=new System.Drawing.Size(116,12);
			this.label1.TabIndex=0;
			this.label1.Text="変換後の改行コード(&L)";
			// label2
			this.label2.AutoSize=true;
			this.label2.Location=new System.Drawing.Point(160,9);
			this.label2.Name="label2";
			this.label2.Size=new System.Drawing.Size(126,12);
			this.label2.TabIndex=2;
			this.label2.Text="文末改行有無の統一(&F)";
			// StatusStrip
			this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.ToolStripStatusLabel });
			this.StatusStrip.Location=new System.Drawing.Point(0,89);
			this.StatusStrip.Name="StatusStrip";
			this.StatusStrip.Size=new System.Drawing.Size(384,22);
			this.StatusStrip.SizingGrip=false;
			this.StatusStrip.TabIndex=7;
			// ToolStripStatusLabel
			this.ToolStripStatusLabel.Name="ToolStripStatusLabel";
			this.ToolStripStatusLabel.Size=new System.Drawing.Size(338,17);
			this.ToolStripStatusLabel.Spring=true;
			this.ToolStripStatusLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
			// Exit
			this.Exit.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right;
			this.Exit.AutoSize=true;
			this.Exit.DialogResult=System.Windows.Forms.DialogResult.Cancel;
			this.Exit.Location=new System.Drawing.Point(312,55);
			this.Exit.Name="Exit";
			this.Exit.Size=new System.Drawing.Size(60,23);
			this.Exit.TabIndex=6;
			this.Exit.Text="終了(&C)";
			// Abort
			this.Abort.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right;
			this.Abort.AutoSize=true;
			this.Abort.Location=new System.Drawing.Point(246,55);
			this.Abort.Name="Abort";
			this.Abort.Size=new System.Drawing.Size(60,23);
			this.Abort.TabIndex=5;
			this.Abort.Text="中断(&A)";
			// Execute
			this.Execute.Anchor=System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right;
			this.Execute.AutoSize=true;
			this.Execute.Location=new System.Drawing.Point(150,55);
			this.Execute.Name="Execute";
			this.Execute.Size=new System.Drawing.Size(90,23);
			this.Execute.TabIndex=4;
			this.Execute.Text="変換実行(&X)";
			// EndOfText
			this.EndOfText.DisplayMember="Name";
			this.EndOfText.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.EndOfText.FormattingEnabled=true;
			this.EndOfText.Location=new System.Drawing.Point(162,24);
			this.EndOfText.Name="EndOfText";
			this.EndOfText.Size=new System.Drawing.Size(180,20);
			this.EndOfText.TabIndex=3;
			// LinebreakConvertForm
			this.AcceptButton=this.Execute;
			this.AutoScaleDimensions=new System.Drawing.SizeF(6F,12F);
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton=this.Exit;
			this.ClientSize=new System.Drawing.Size(384,111);
			this.Controls.Add(this.Exit);
			this.Controls.Add(this.Abort);
			this.Controls.Add(this.Execute);
			this.Controls.Add(this.StatusStrip);
			this.Controls.Add(this.EndOfText);
			this.Controls.Add(this.NewLine);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.Name="LinebreakConvertForm";
			this.StartPosition=System.Windows.Forms.FormStartPosition.Manual;
			this.Text="改行コード変換";
			this.StatusStrip.ResumeLayout(false);
			this.StatusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
