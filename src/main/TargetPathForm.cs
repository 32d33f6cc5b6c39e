/*
 * Dialog listing the search targets one per line. The constructor expands the given target text
 * into its entries, and the buttons append folders or files chosen in the system dialogs.
 * TargetPath joins the non-blank lines back with ';' for the caller after OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using Environment = System.Environment;

namespace TresGrep.src.main
{
	/// <summary>
	/// Edits the search target as a list, one folder or file per line.
	/// </summary>
	internal class TargetPathForm : FormEx2
	{
		private IContainer components;
		private TextBoxEx PathList;
		private Button FolderDialog;
		private Button FileDialog;
		private Button OK;
		private Button Cancel;

		/// <param name="targetPath">検索対象パス（TargetPathList形式）</param>
		public TargetPathForm(string targetPath)
		{
			InitializeComponent();
			// InitializeComponent here never assigns components, so it is created here.
			if (components == null) components = new Container();
			// The path text is expanded into its entries, so "C:\test\abc.txt|def.txt" is listed
			// as two lines. Entries that do not resolve are listed as they were written.
			var parsed = TargetPathList.Parse(targetPath);
			var lines = new List<string>();
			for (int i = 0; i < parsed.Count; i++)
			{
				lines.Add(parsed.Values[i] != null ? parsed.Values[i].FullName : parsed.Keys[i]);
			}
			PathList.Lines = lines.ToArray();
		}

		/// <summary>
		/// The listed paths joined with ";", blank lines left out. The caller parses and
		/// normalises it like any typed target.
		/// </summary>
		internal string TargetPath
		{
			// For the lines " C:\a ", "" and "D:\b" this gives "C:\a;D:\b".
			get { return string.Join(";", PathList.Lines.Select(l => l.Trim()).Where(l => l.Length > 0)); }
		}

		protected override void OnShown(EventArgs be)
		{
			base.OnShown(be);
			// The buttons are hooked only once the form is shown. Each dialog starts at the
			// PathRoot of the list as it stands when the button is clicked.
			FolderDialog.Click += (sender, e) =>
			{
				using (var d = new FolderBrowserDialog())
				{
					d.Description = "検索対象に追加するフォルダの選択";
					d.SelectedPath = TargetPathList.Parse(TargetPath).PathRoot;
					d.ShowNewFolderButton = false;
					if (d.ShowDialog() == DialogResult.OK)
					{
						Append(d.SelectedPath);
					}
				}
			};
			FileDialog.Click += (sender, e) =>
			{
				using (var d = new OpenFileDialog())
				{
					d.Title = "検索対象に追加するファイルの選択";
					d.InitialDirectory = TargetPathList.Parse(TargetPath).PathRoot;
					d.RestoreDirectory = true;
					d.Multiselect = true;
					// Existence checks are off, so a name typed into the dialog is added even if
					// no such file or folder exists.
					d.CheckFileExists = false;
					d.CheckPathExists = false;
					if (d.ShowDialog() == DialogResult.OK)
					{
						Append(d.FileNames);
					}
				}
			};
			InitToolHint();
		}

		internal ToolHint.Manager InitToolHint()
		{
			ToolHint.Add(new ToolHint(PathList, "検索対象パス一覧", "検索対象とするフォルダ/ファイルをフルパスで、1行に1つずつ指定します。")
			{
				Remarks = "同一フォルダの複数ファイルは「|」区切りで、「C:\\test\\abc.txt|def.txt」などと1行に指定することもできます。" + Environment.NewLine
						+ "ワイルドカード「*」「?」も指定可能です。（OK後、自動的に展開されます）"
			});
			ToolHint.Add(new ToolHint(FolderDialog, "フォルダ追加", "フォルダ選択ダイアログで選んだフォルダを一覧の末尾に追加します。"));
			ToolHint.Add(new ToolHint(FileDialog, "ファイル追加", "ファイル選択ダイアログで選んだファイルを一覧の末尾に追加します。（複数選択可）"));
			ToolHint.Add(new ToolHint(OK, "OK", "一覧のフォルダ/ファイルを検索対象パスに設定し、このウィンドウを閉じます。"));
			ToolHint.Add(new ToolHint(Cancel, "キャンセル", "検索対象パスを変更せずに、このウィンドウを閉じます。"));
			return ToolHint;
		}

		private void Append(params string[] paths)
		{
			// Blank lines are dropped first, including the trailing empty one left by a final line
			// break. So "C:\a", "" plus "D:\b" becomes "C:\a", "D:\b".
			var lines = new List<string>(PathList.Lines.Where(l => l.Trim().Length > 0));
			lines.AddRange(paths);
			PathList.Lines = lines.ToArray();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			this.PathList = new TextBoxEx();
			this.FolderDialog = new Button();
			this.FileDialog = new Button();
			this.OK = new Button();
			this.Cancel = new Button();
			this.SuspendLayout();
			// 
			// PathList
			// 
			this.PathList.AcceptsReturn = true;
			this.PathList.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.PathList.Font = ((Font)(Settings.Default.Font_Cond));
			this.PathList.Location = new System.Drawing.Point(12, 12);
			this.PathList.Multiline = true;
			this.PathList.Name = "PathList";
			this.PathList.ScrollBars = ScrollBars.Both;
			this.PathList.Size = new System.Drawing.Size(570, 170);
			this.PathList.TabIndex = 0;
			this.PathList.WatermarkText = "(検索対象フォルダ/ファイルを1行に1つずつ指定)";
			this.PathList.WordWrap = false;
			// 
			// FolderDialog
			// 
			this.FolderDialog.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.FolderDialog.Image = ((Image)(Resources.Folder));
			this.FolderDialog.Location = new System.Drawing.Point(12, 188);
			this.FolderDialog.Name = "FolderDialog";
			this.FolderDialog.Size = new System.Drawing.Size(110, 23);
			this.FolderDialog.TabIndex = 1;
			this.FolderDialog.Text = "フォルダ追加(&D)";
			this.FolderDialog.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.FolderDialog.UseVisualStyleBackColor = true;
			// 
			// FileDialog
			// 
			this.FileDialog.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.FileDialog.Image = ((Image)(Resources.File));
			this.FileDialog.Location = new System.Drawing.Point(128, 188);
			this.FileDialog.Name = "FileDialog";
			this.FileDialog.Size = new System.Drawing.Size(110, 23);
			this.FileDialog.TabIndex = 2;
			this.FileDialog.Text = "ファイル追加(&F)";
			this.FileDialog.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.FileDialog.UseVisualStyleBackColor = true;
			// 
			// OK
			// 
			this.OK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.OK.DialogResult = DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(406, 188);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(85, 23);
			this.OK.TabIndex = 3;
			this.OK.Text = "&OK";
			this.OK.UseVisualStyleBackColor = true;
			// 
			// Cancel
			// 
			this.Cancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.Cancel.DialogResult = DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(497, 188);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(85, 23);
			this.Cancel.TabIndex = 4;
			this.Cancel.Text = "キャンセル(&C)";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// TargetPathForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = Cancel;
			this.ClientSize = new System.Drawing.Size(594, 223);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.FileDialog);
			this.Controls.Add(this.FolderDialog);
			this.Controls.Add(this.PathList);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(410, 200);
			this.Name = "TargetPathForm";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "検索対象パス追加・変更ウィンドウ";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
