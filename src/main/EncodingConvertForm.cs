/*
 * Dialog that lets the user pick a target character encoding and a fallback string, then converts
 * a given list of grep result files through an EncodingConverter while showing progress in the
 * status strip. OnShown wires the handlers, Start asks for confirmation, locks the buttons and
 * awaits the converter, and Callback renders each progress report on the UI thread. The last
 * successfully used encoding and fallback are kept in static fields, so the next instance of the
 * dialog starts with them.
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
	internal class EncodingConvertForm : FormEx2 {
		/// <summary>
		/// Shared by every instance of the form; it is updated only after a run that returns true,
		/// and it is applied to the combo box in OnShown.
		/// </summary>
		private static CharCode _lastEncoding=CharCode.UTF8N;
		private static string _lastFallback="?";

		private readonly MainForm mainForm;
		private readonly IList<GrepFile> files;
		/// <summary>
		/// Result object of the run in progress; Callback compares each incoming report to it by
		/// reference, so reports about any other result object are dropped.
		/// </summary>
		private ConvertResult Result;
		/// <summary>
		/// Taken from the converter when a run starts, so that Abort and OnClosed can cancel it; it
		/// stays null until the first confirmed run.
		/// </summary>
		private System.Threading.CancellationTokenSource CancellationTokenSource;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private TresGrep.src.ctl.TextBoxEx Fallback;
		private TresGrep.src.ctl.StatusStripEx StatusStrip;
		private TresGrep.src.ctl.ToolStripStatusLabel ToolStripStatusLabel;
		private System.Windows.Forms.Button Exit;
		internal System.Windows.Forms.Button Abort;
		private System.Windows.Forms.Button Execute;
		private TresGrep.src.ctl.ComboBoxEx Encoding;

		public EncodingConvertForm(MainForm form,IList<GrepFile> files) {
			this.InitializeComponent();

			this.mainForm=form;
			this.files=files;
			// The combo box holds the CharCode objects themselves, so Start can cast SelectedItem
			// back and OnShown can select _lastEncoding directly.
			this.Encoding.Items.AddRange(new object[]{
				CharCode.UTF8N,
				CharCode.UTF8,
				CharCode.SJIS,
				CharCode.EUC,
				CharCode.JIS,
				CharCode.ANSI,
				CharCode.ISOKR,
				CharCode.BIG5TW,
				CharCode.EUCTW,
				CharCode.GB18030,
				CharCode.UHCKR,
				CharCode.CP1250,
				CharCode.CP1251,
				CharCode.CP1253,
				CharCode.CP1254,
				CharCode.CP1255,
				CharCode.CP1256,
				CharCode.CP1257,
				CharCode.CP1258,
				CharCode.TIS620,
				CharCode.UTF16,
				CharCode.UTF16B,
				CharCode.UTF16LE,
				CharCode.UTF16BE,
				CharCode.UTF32,
				CharCode.UTF32B,
			});

			this.Abort.Enabled=false;
			this.ToolStripStatusLabel.Text="変換対象："+XFormat.Format(files.Count)+"ファイル";
		}
		protected override void OnClosed(EventArgs e) {
			// Closing the window while a run is active requests cancellation rather than leaving
			// the conversion running.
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
			this.Encoding.SelectedIndexChanged+=(s2,e2) => {
				// The fallback box is enabled only when the shown encoding name lacks "UTF": for
				// example, SJIS enables it and UTF16 disables it.
				this.Fallback.Enabled=this.Encoding.Text.Contains("UTF")==false;
			};
			this.Execute.Click+=this.Start;
			this.Abort.Click+=(sender,e) => {
				if(this.CancellationTokenSource!=null) {
					this.CancellationTokenSource.Cancel();
				}
				this.Abort.Enabled=false;
			};
			this.Exit.Click+=(sender,e) => { this.Close(); };

			// 最終設定の反映
			this.Encoding.SelectedItem=_lastEncoding;
			// The SelectedIndexChanged handler is attached before the encoding is restored above,
			// so the fallback box's enabled state already matches the restored selection.
			this.Fallback.Text=_lastFallback;

			this.InitToolHint();
		}
		internal ToolHint.Manager InitToolHint() {
			this.ToolHint.Add(new ToolHint(this.Encoding,
				"変換後の文字エンコーディング",
				"文字エンコーディングを指定します。"
			) { Remarks=
				"ファイル内容がASCII文字(0x00～0x7F)のみで全角文字などが含まれていない場合、"+Environment.NewLine+
				"UTF8,ShiftJISなど1バイトのSBCS文字エンコーディングを指定して変換しても"+Environment.NewLine+
				"変換後の文字エンコーディングはASCIIのまま変わりません。",
			});
			this.ToolHint.Add(new ToolHint(this.Fallback,
				"変換不能時の代替文字",
				"指定された文字エンコーディングで表現できず文字化けが発生する際に、"+Environment.NewLine+
				"代わりに置き換える文字列を指定します。"
			) { Remarks=
				"非Unicodeのエンコーディングへ変換する際に、"+Environment.NewLine+
				"そのエンコーディングで未定義の文字が見つかった場合には"+Environment.NewLine+
				"確認ダイアログが表示されます。"+Environment.NewLine+
				"（代替文字で置き換えるか、そのファイルの変換をスキップするかを選択できます）",
			});
			this.ToolHint.Add(new ToolHint(this.Execute,
				"変換実行",
				"ファイルを指定した文字エンコーディングに一括変換します。"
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
			var charCode=this.Encoding.SelectedItem as CharCode;
			string fallback=this.Fallback.Text;
			// The converter is built before the confirmation prompt, and the using block disposes
			// it whether the user declines or the run ends.
			using(var converter=new EncodingConverter(this,this.files,charCode,fallback)) {
				if(MessageBox.Show(
						this.files.Count+"ファイルの文字エンコーディングを"+charCode.Name+"に変換します。"+Environment.NewLine+"よろしいですか？",
						"文字エンコーディング変換 - "+Program.FileDescription,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Exclamation,
						MessageBoxDefaultButton.Button1
					)==DialogResult.Yes
				) {
					// These are stored before awaiting, so Callback can recognise this run's
					// reports and the Abort button or closing the window can cancel it.
					this.Result=converter.Result;
					this.CancellationTokenSource=converter.CancellationTokenSource;
					this.Abort.Enabled=true;
					this.Execute.Enabled=false;
					this.Exit.Enabled=false;
					bool res=await converter.ExecuteAsync(this.Callback);
					this.Abort.Enabled=false;
					if(res) {
						converter.MessageBox(this.Result.SuccessFileCount>0?"変換しました。":"処理対象のファイルがありませんでした。",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
						// Settings are remembered whenever the run returns true, even if no file
						// was converted; the dialog closes only when at least one file succeeded.
						_lastEncoding=charCode;
						_lastFallback=fallback;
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
			// Reports about a result object other than the current run's, or reports arriving
			// after the form is disposed, are ignored.
			if(Object.ReferenceEquals(this.Result,result)==false || this.IsDisposed) {
				return;
			}
			if(this.InvokeRequired) {
				// Calls from another thread are re-posted to the UI thread, where the same checks
				// run again before the label is touched.
				this.BeginInvoke(new Action<ConvertResult>(this.Callback),result);
				return;
			}

			var totalStr=XFormat.Format(result.TotalFileCount);
			var procStr=XFormat.Format(result.ProcessedFileCount);
			var sb=new StringBuilder(result.State);
			if(result.ProcessedFileCount>0) {
				// Spaces pad the processed count to the width of the total plus one space: with a
				// total formatted as 4 characters and a processed count of 2 characters, three
				// spaces are appended.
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
			// Once the result carries a completion value, the main form is redrawn, provided it
			// still exists.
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
			this.Encoding=new TresGrep.src.ctl.ComboBoxEx();
			this.Fallback=new TresGrep.src.ctl.TextBoxEx();
			this.label1=new System.Windows.Forms.Label();
			this.label2=new System.Windows.Forms.Label();
			this.StatusStrip=new TresGrep.src.ctl.StatusStripEx();
			this.ToolStripStatusLabel=new TresGrep.src.ctl.ToolStripStatusLabel();
			this.Exit=new System.Windows.Forms.Button();
			this.Abort=new System.Windows.Forms.Button();
			this.Execute=new System.Windows.Forms.Button();
			this.StatusStrip.SuspendLayout();
			this.SuspendLayout();
			// Encoding
			this.Encoding.DisplayMember="Name";
			this.Encoding.DropDownStyle=System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Encoding.FormattingEnabled=true;
			this.Encoding.Location=new System.Drawing.Point(12,24);
			this.Encoding.Name="Encoding";
			this.Encoding.Size=new System.Drawing.Size(120,20);
			this.Encoding.TabIndex=1;
			// Fallback
			this.Fallback.ImeMode=System.Windows.Forms.ImeMode.Off;
			this.Fallback.Location=new System.Drawing.Point(192,24);
			this.Fallback.MaxLength=6;
			this.Fallback.Name="Fallback";
			this.Fallback.Size=new System.Drawing.Size(60,19);
			this.Fallback.TabIndex=3;
			// label1
			this.label1.AutoSize=true;
			this.label1.Location=new System.Drawing.Point(12,9);
			this.label1.Name="label1";
			this.label1.Size=new System.Drawing.Size(161,12);
			this.label1.TabIndex=0;
			this.label1.Text="変換後の文字エンコーディング(&E)";
			// label2
			this.label2.AutoSize=true;
			this.label2.Location=new System.Drawing.Point(191,9);
			this.label2.Name="label2";
			this.label2.Size=new System.Drawing.Size(138,12);
			this.label2.TabIndex=2;
			this.label2.Text="変換不能時の代替文字(&F)";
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
			// EncodingConvertForm
			this.AcceptButton=this.Execute;
			this.AutoScaleDimensions=new System.Drawing.SizeF(6F,12F);
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton=this.Exit;
			this.ClientSize=new System.Drawing.Size(384,111);
			this.Controls.Add(this.Exit);
			this.Controls.Add(this.Abort);
			this.Controls.Add(this.Execute);
			this.Controls.Add(this.StatusStrip);
			this.Controls.Add(this.Encoding);
			this.Controls.Add(this.Fallback);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.Name="EncodingConvertForm";
			this.StartPosition=System.Windows.Forms.FormStartPosition.Manual;
			this.Text="文字エンコーディング変換";
			this.StatusStrip.ResumeLayout(false);
			this.StatusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
