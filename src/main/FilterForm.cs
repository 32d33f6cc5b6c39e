/*
 * Provides a dialog for creating, editing, importing and deleting a named search filter, which is
 * a FilterCond held in CondHistories favorites. The constructor fills the fields from the passed
 * condition before any handlers exist. OnShown then wires the handlers, so only user edits, file
 * imports and drops reach TextUpdate, which rebuilds Cond on each change and gates OK. OK and
 * Delete change CondHistories directly and report through DialogResult, with OK for a save and
 * Abort for a deletion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Hnx8.ReadJEnc;
using TresGrep.Properties;
using TresGrep.src.cond;
using TresGrep.src.ctl;
using Environment = System.Environment;

namespace TresGrep.src.main
{
	internal class FilterForm : FormEx2
	{
		const string WINMERGE_URL = "https://winmergejp.bitbucket.io/";
		/// <summary>
		/// Set only when the edited condition is found in the favorites. The OK and Delete handlers
		/// use it to find the entry being replaced or deleted.
		/// </summary>
		internal readonly FilterCond OldCond;
		internal FilterCond Cond;
		internal CondHistories CondHistories;

		private IContainer components;
		private Button FileDialog;
		private TextBoxEx FilterName;
		private TextBoxEx Description;
		private RadioButton Exclude;
		private RadioButton Include;
		private TextBoxEx Files;
		private TextBoxEx Directories;
		private Button OK;
		private Button Cancel;
		private TresGrep.src.ctl.ToolStripStatusLabel ToolStripStatusLabel;
		private TresGrep.src.ctl.ToolStripStatusLabel Url;
		private Button Delete;

		public FilterForm(FilterCond cond, CondHistories h)
		{
			InitializeComponent();
			if (components == null) components = new Container();
			Cond = cond;
			CondHistories = h;
			// Array.IndexOf compares with Equals, so a favorite that equals cond also counts as
			// the edited one.
			OldCond = (Array.IndexOf(CondHistories.FilterCond.Favorites, cond) >= 0 ? cond : null);
			// Importing is allowed only for a brand-new filter, so an existing condition cannot be
			// overwritten by a drop or a file.
			FileDialog.Enabled = (cond == null);
			Delete.Enabled = (OldCond != null);
			Show(Cond);
			// A non-favorite condition, such as one passed in for saving, can be accepted at once.
			// A new empty form waits for TextUpdate to find it valid.
			OK.Enabled = (cond != null && OldCond == null);
		}

		protected override void OnShown(EventArgs be)
		{
			base.OnShown(be);
			// Attaching handlers after the constructor's Show call keeps the initial field fill
			// from running TextUpdate, which would rebuild Cond and reset OK.Enabled.
			FileDialog.Click += OpenFileDialog;
			// ひととおり終わったので、Eventsをアサインする
			Include.CheckedChanged += TextUpdate;
			FilterName.TextChanged += TextUpdate;
			Description.TextChanged += TextUpdate;
			Files.TextChanged += TextUpdate;
			Directories.TextChanged += TextUpdate;
			OK.Click += (sender, e) =>
			{
				// Collects favorites to delete before appending Cond. For example, renaming "A" to
				// "B" while another, different "B" exists first offers to erase that "B", then
				// asks whether to keep "A".
				IList<FilterCond> remove = new List<FilterCond>();
				foreach (FilterCond c in CondHistories.FilterCond.Favorites)
					if (c.FilterName == Cond.FilterName && !ReferenceEquals(c, OldCond))
					{
						if (c.Equals(Cond))
						{
							if (MessageBox.Show("同名・同一内容のフィルタが既に登録されています。" + Environment.NewLine + "既存のフィルタを上書きしますか？", Program.FileDescription, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
							{
								return;
							}
						}
						else
						{
							remove.Add(c);
						}
					}
				if (remove.Count > 0)
				{
					DialogResult answer = MessageBox.Show("同名（別内容）のフィルタが既に登録されています。" + Environment.NewLine + "既存のフィルタは残したまま、同名の別フィルタとして登録しますか？" + Environment.NewLine + "（「いいえ」を選ぶと既存の同名フィルタを抹消します）", Program.FileDescription, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.Cancel)
					{
						return;
					}
					if (answer == DialogResult.Yes)
					{
						// Yes keeps the differing same-name filters alongside the new one, so
						// nothing is queued for them.
						remove.Clear();
					}
				}
				if (OldCond != null && OldCond.FilterName != Cond.FilterName)
				{
					DialogResult answer = MessageBox.Show("フィルタ名が変更されています。" + Environment.NewLine + "変更前のフィルタ「" + OldCond.FilterName + "」は削除せず残しますか？", Program.FileDescription, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
					if (answer == DialogResult.Cancel)
					{
						return;
					}
					if (answer == DialogResult.No)
					{
						remove.Add(OldCond);
					}
				}
				else if (OldCond != null)
				{
					// The name is unchanged, so the old entry is always replaced by the edited
					// one.
					remove.Add(OldCond);
				}
				// Removals run before Append, and returning early at any prompt leaves
				// CondHistories untouched.
				foreach (FilterCond c in remove)
					CondHistories.Remove(c);
				CondHistories.Append(Cond, true);
				DialogResult = DialogResult.OK;
			};
			Delete.Click += (sender, e) =>
			{
				if (MessageBox.Show("このフィルタを削除します。よろしいですか？", Program.FileDescription, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return;
				}
				CondHistories.Remove(OldCond);
				// Abort tells the caller the filter was deleted rather than saved.
				DialogResult = DialogResult.Abort;
			};
			Url.Click += (sender, e) => Process.Start(WINMERGE_URL);
			InitToolHint();
		}

		internal ToolHint.Manager InitToolHint()
		{
			ToolHint.Add(new ToolHint(FilterName, "フィルタ名", "フィルタ一覧メニューに表示する際の名前を指定します。" + Environment.NewLine + "※WinMergeのフィルタ設定ファイル(*.flt)をこの画面にDrag&Dropすることで、そのフィルタ設定を取り込むこともできます。"));
			ToolHint.Add(new ToolHint(FileDialog, "fltファイルを読込", "ファイル選択ダイアログを表示し、WinMergeのフィルタ設定ファイル(*.flt)を選択して取り込みます。"));
			ToolHint.Add(new ToolHint(Description, "フィルタ概要", "フィルタ一覧メニューにマウスを乗せた際に表示される説明テキストを設定します。"));
			ToolHint.Add(new ToolHint(Include, "動作：以下のフォルダ・ファイルを検索対象外", "フィルタの正規表現にマッチしたファイル／フォルダは、検索対象外とします。") { Remarks = "WinMergeのフィルタタイプincludeに相当します。" });
			ToolHint.Add(new ToolHint(Exclude, "動作：以下のフォルダ・ファイルのみ検索対象", "フィルタの正規表現にマッチしたファイル／フォルダのみを検索対象とします。") { Remarks = "WinMergeのフィルタタイプexcludeに相当します。" + Environment.NewLine + "※ディレクトリのフィルタ正規表現を「\\\\.*$」などと適切に設定してください。" });
			ToolHint.Add(new ToolHint(Files, "ファイルフィルタ正規表現", "検索対象（外）とするファイル名の正規表現を指定します。") { Remarks = "例：「\\.txt$」等。" + Environment.NewLine + "※改行区切りで複数のファイル名正規表現を指定できます。" });
			ToolHint.Add(new ToolHint(Directories, "フォルダフィルタ正規表現", "検索対象（外）とするフォルダ名の正規表現を指定します。") { Remarks = "例：「\\\\\\.svn$」等。なおフォルダ名の開始の条件は「^」ではなく「\\」のエスケープで指定します。" + Environment.NewLine + "※改行区切りで複数のフォルダ名正規表現を指定できます。" });
			ToolHint.Add(new ToolHint(Delete, "削除", "フィルタ一覧メニューからこのフィルタ設定を削除します。このウィンドウを閉じます。"));
			ToolHint.Add(new ToolHint(OK, "OK", "フィルタ設定をこれで決定・登録します。このウィンドウを閉じます。"));
			ToolHint.Add(new ToolHint(Cancel, "キャンセル", "フィルタ設定をとりやめ、このウィンドウを閉じます。"));
			ToolHint.Add(new ToolHint(Url, "", "リンクをクリックすると、ブラウザで「WinMerge 日本語版」のページ" + Environment.NewLine + "（" + WINMERGE_URL + "）を表示します。" + Environment.NewLine + "WinMerge自体の概要説明などは、このURLの内容をご確認ください。" + Environment.NewLine + Environment.NewLine + "※フィルタ設定ファイル(*.flt)は、ダウンロードファイル展開後の「Filters」フォルダに入っています。"));
			return ToolHint;
		}

		private void OpenFileDialog(object sender, EventArgs e)
		{
			using (OpenFileDialog d = new OpenFileDialog())
			{
				d.Filter = "WinMergeフィルタファイル(*.flt)|*.flt|すべてのファイル(*.*)|*.*";
				d.Title = "インポートするフィルタファイルの選択（複数ファイル選択時は一括登録）";
				d.RestoreDirectory = true;
				d.Multiselect = true;
				if (d.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				// With two or more files, each is registered directly and the form closes. A
				// single file is only loaded into the fields for review.
				if (d.FileNames.Length >= 2)
				{
					IList<FilterCond> c = new List<FilterCond>();
					foreach (string file in d.FileNames)
					{
						FileInfo f = new FileInfo(file);
						try
						{
							using (FileReader fr = new FileReader(f))
							{
								if (fr.Read(f) is CharCode.Text)
								{
									FilterCond cond = FilterCond.Read(fr.Text);
									if (cond != null && !string.IsNullOrEmpty(cond.FilterName))
									{
										c.Add(cond);
										continue;
									}
								}
							}
						}
						catch (Exception) { }
						// Unreadable files and exceptions end in the same warning, as in Read.
						MessageBox.Show("有効なフィルタ設定を読み込めませんでした。" + Environment.NewLine + "ファイル名：" + file, Program.FileDescription, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						// Import is all-or-nothing: one bad file stops the loop before any parsed
						// condition is appended.
						return;
					}
					foreach (FilterCond cond in c)
						CondHistories.Append(cond, true);
					// Closing with None tells the caller the batch is already saved and was not a
					// normal OK.
					DialogResult = DialogResult.None;
					Close();
				}
				else
				{
					Read(d.FileName);
				}
			}
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			// Drops follow the same rule as the file button and are ignored when editing an
			// existing condition.
			if (!FileDialog.Enabled)
			{
				return;
			}
			if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = (string[])drgevent.Data.GetData(DataFormats.FileDrop, false);
				// Only a single file ending in ".flt", in any letter case, shows a drop effect.
				// Otherwise the effect stays unset and the drop is refused.
				if (files != null && files.Length == 1 && files[0].ToLower().EndsWith(".flt"))
				{
					drgevent.Effect = drgevent.AllowedEffect;
				}
			}
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			if (!FileDialog.Enabled)
			{
				return;
			}
			string[] files = (string[])drgevent.Data.GetData(DataFormats.FileDrop, false);
			if (files != null && files.Length == 1 && files[0].ToLower().EndsWith(".flt"))
				Read(files[0]);
		}

		/// <summary>
		/// Returns true only when the file decodes as text and yields a condition with a non-empty
		/// name. Any failure or exception falls through to the single warning.
		/// </summary>
		private bool Read(string path)
		{
			try
			{
				FileInfo f = new FileInfo(path);
				using (FileReader fr = new FileReader(f))
				{
					if (fr.Read(f) is CharCode.Text)
					{
						FilterCond c = FilterCond.Read(fr.Text);
						if (c != null && !string.IsNullOrEmpty(c.FilterName))
						{
							Show(c);
							// Calling TextUpdate directly makes sure Cond and the OK state match
							// the loaded fields, even when Show left every text unchanged.
							TextUpdate(this, new EventArgs());
							return true;
						}
					}
				}
			}
			catch (Exception) { }
			MessageBox.Show("有効なフィルタ設定を読み込めませんでした。", Program.FileDescription, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		private void Show(FilterCond cond)
		{
			// A null condition leaves the designer defaults in place, which are empty fields with
			// Include checked.
			if (cond != null)
			{
				FilterName.Text = cond.FilterName;
				Description.Text = cond.Description;
				Include.Checked = cond.Unmatch;
				Exclude.Checked = !cond.Unmatch;
				// Each pattern goes on its own line, matching the line-separated input that
				// TryParse reads back.
				Files.Text = string.Join(Environment.NewLine, cond.Files);
				Directories.Text = string.Join(Environment.NewLine, cond.Directories);
			}
		}

		/// <summary>
		/// Runs on every edit. It replaces Cond with a freshly parsed condition and enables OK only
		/// when TryParse reports no error.
		/// </summary>
		private void TextUpdate(object sender, EventArgs e)
		{
			FilterCond.Fields f;
			string error;
			// NewのFilterCondインスタンスを作る
			Cond = FilterCond.TryParse(Include.Checked, FilterName.Text, Description.Text, Files.Text, Directories.Text, out error, out f);
			ToolStripStatusLabel.Text = error;
			OK.Enabled = string.IsNullOrEmpty(error);
			// The flags from TryParse mark the fields to highlight. Description is never
			// highlighted.
			Color(FilterName, f.HasFlag(FilterCond.Fields.FilterName));
			Color(Files, f.HasFlag(FilterCond.Fields.Files));
			Color(Directories, f.HasFlag(FilterCond.Fields.Directories));
		}

		private void Color(Control c, bool error)
		{
			// A flagged field that is empty gets the warning color, and a flagged field with text
			// gets the error color. For example, a blank name shows the warning color, not the
			// error color.
			c.BackColor = error ? (string.IsNullOrEmpty(c.Text) ? Settings.Default.BackColor_Warn : Settings.Default.BackColor_Error) : Settings.Default.BackColor;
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
		/// <summary>
		/// Builds the layout. Include starts checked, Cancel closes with DialogResult.Cancel, and
		/// AllowDrop enables the .flt drop handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.ToolStripStatusLabel = new TresGrep.src.ctl.ToolStripStatusLabel();
			this.Url = new TresGrep.src.ctl.ToolStripStatusLabel();
			this.FileDialog = new Button();
			this.FilterName = new TextBoxEx();
			this.Description = new TextBoxEx();
			this.Exclude = new RadioButton();
			this.Include = new RadioButton();
			this.Files = new TextBoxEx();
			this.Directories = new TextBoxEx();
			this.OK = new Button();
			this.Cancel = new Button();
			this.Delete = new Button();
			Label label1 = new Label();
			Label label2 = new Label();
			Label label3 = new Label();
			Label label4 = new Label();
			Label label5 = new Label();
			StatusStripEx StatusStripEx = new StatusStripEx();
			ToolStripSeparator ts1 = new ToolStripSeparator();
			StatusStripEx.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(66, 12);
			label1.TabIndex = 0;
			label1.Text = "フィルタ名(&N)";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(12, 48);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(44, 12);
			label2.TabIndex = 3;
			label2.Text = "概要(&S)";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(12, 78);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(29, 12);
			label3.TabIndex = 5;
			label3.Text = "動作";
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(10, 127);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(135, 12);
			label4.TabIndex = 8;
			label4.Text = "ファイルフィルタ正規表現(&F)";
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(196, 127);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(137, 12);
			label5.TabIndex = 10;
			label5.Text = "フォルダフィルタ正規表現(&D)";
			// 
			// StatusStripEx
			// 
			StatusStripEx.Items.AddRange(new ToolStripItem[] {
			this.ToolStripStatusLabel,
			ts1,
			this.Url});
			StatusStripEx.Location = new System.Drawing.Point(0, 272);
			StatusStripEx.Name = "StatusStripEx";
			StatusStripEx.Size = new System.Drawing.Size(394, 23);
			StatusStripEx.TabIndex = 15;
			// 
			// ToolStripStatusLabel
			// 
			this.ToolStripStatusLabel.Name = "ToolStripStatusLabel";
			this.ToolStripStatusLabel.Size = new System.Drawing.Size(240, 18);
			this.ToolStripStatusLabel.Spring = true;
			this.ToolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ts1
			// 
			ts1.Name = "ts1";
			ts1.Size = new System.Drawing.Size(6, 23);
			// 
			// Url
			// 
			this.Url.IsLink = true;
			this.Url.Name = "Url";
			this.Url.Size = new System.Drawing.Size(102, 18);
			this.Url.Text = "WinMergeを取得";
			// 
			// FileDialog
			// 
			this.FileDialog.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.FileDialog.Image = ((Image)(Resources.File));
			this.FileDialog.Location = new System.Drawing.Point(302, 3);
			this.FileDialog.Name = "FileDialog";
			this.FileDialog.Size = new System.Drawing.Size(80, 36);
			this.FileDialog.TabIndex = 2;
			this.FileDialog.Text = "fltﾌｧｲﾙを\r\n読込(&A)";
			this.FileDialog.TextImageRelation = TextImageRelation.ImageBeforeText;
			this.FileDialog.UseVisualStyleBackColor = true;
			// 
			// FilterName
			// 
			this.FilterName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.FilterName.Location = new System.Drawing.Point(90, 12);
			this.FilterName.MaxLength = 127;
			this.FilterName.Name = "FilterName";
			this.FilterName.Size = new System.Drawing.Size(206, 19);
			this.FilterName.TabIndex = 1;
			this.FilterName.WatermarkText = "(必須、fltファイルDragDrop可)";
			// 
			// Description
			// 
			this.Description.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.Description.Location = new System.Drawing.Point(90, 45);
			this.Description.MaxLength = 127;
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(292, 19);
			this.Description.TabIndex = 4;
			this.Description.WatermarkText = "(任意：補足説明があれば記入)";
			// 
			// Exclude
			// 
			this.Exclude.AutoSize = true;
			this.Exclude.Location = new System.Drawing.Point(47, 98);
			this.Exclude.Name = "Exclude";
			this.Exclude.Size = new System.Drawing.Size(216, 16);
			this.Exclude.TabIndex = 7;
			this.Exclude.Text = "以下のフォルダ・ファイルのみ検索対象(&E)";
			this.Exclude.UseVisualStyleBackColor = true;
			// 
			// Include
			// 
			this.Include.AutoSize = true;
			this.Include.Checked = true;
			this.Include.Location = new System.Drawing.Point(47, 76);
			this.Include.Name = "Include";
			this.Include.Size = new System.Drawing.Size(212, 16);
			this.Include.TabIndex = 6;
			this.Include.TabStop = true;
			this.Include.Text = "以下のフォルダ・ファイルを検索対象外(&I)";
			this.Include.UseVisualStyleBackColor = true;
			// 
			// Files
			// 
			this.Files.AcceptsReturn = true;
			this.Files.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left))));
			this.Files.Font = ((Font)(Settings.Default.Font_CondRegex));
			this.Files.Location = new System.Drawing.Point(12, 142);
			this.Files.Multiline = true;
			this.Files.Name = "Files";
			this.Files.ScrollBars = ScrollBars.Vertical;
			this.Files.Size = new System.Drawing.Size(180, 97);
			this.Files.SymbolEolColor = global::TresGrep.Properties.Settings.Default.ForeColor_TabEOL;
			this.Files.SymbolTabColor = global::TresGrep.Properties.Settings.Default.ForeColor_TabEOL;
			this.Files.TabIndex = 9;
			// 
			// Directories
			// 
			this.Directories.AcceptsReturn = true;
			this.Directories.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
			this.Directories.Font = ((Font)(Settings.Default.Font_CondRegex));
			this.Directories.Location = new System.Drawing.Point(198, 142);
			this.Directories.Multiline = true;
			this.Directories.Name = "Directories";
			this.Directories.ScrollBars = ScrollBars.Vertical;
			this.Directories.Size = new System.Drawing.Size(180, 97);
			this.Directories.SymbolEolColor = global::TresGrep.Properties.Settings.Default.ForeColor_TabEOL;
			this.Directories.SymbolTabColor = global::TresGrep.Properties.Settings.Default.ForeColor_TabEOL;
			this.Directories.TabIndex = 11;
			// 
			// OK
			// 
			this.OK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.OK.Location = new System.Drawing.Point(211, 245);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(85, 23);
			this.OK.TabIndex = 12;
			this.OK.Text = "&OK";
			this.OK.UseVisualStyleBackColor = true;
			// 
			// Cancel
			// 
			this.Cancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.Cancel.DialogResult = DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(302, 245);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(85, 23);
			this.Cancel.TabIndex = 13;
			this.Cancel.Text = "キャンセル(&C)";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// Delete
			// 
			this.Delete.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
			this.Delete.Location = new System.Drawing.Point(14, 245);
			this.Delete.Name = "Delete";
			this.Delete.Size = new System.Drawing.Size(85, 23);
			this.Delete.TabIndex = 14;
			this.Delete.Text = "削除(&R)";
			this.Delete.UseVisualStyleBackColor = true;
			// 
			// FilterForm
			// 
			this.AcceptButton = OK;
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = Cancel;
			this.ClientSize = new System.Drawing.Size(394, 295);
			this.Controls.Add(StatusStripEx);
			this.Controls.Add(this.Delete);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.Directories);
			this.Controls.Add(label5);
			this.Controls.Add(this.Files);
			this.Controls.Add(label4);
			this.Controls.Add(this.Exclude);
			this.Controls.Add(this.Include);
			this.Controls.Add(label3);
			this.Controls.Add(this.Description);
			this.Controls.Add(label2);
			this.Controls.Add(this.FileDialog);
			this.Controls.Add(this.FilterName);
			this.Controls.Add(label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(410, 330);
			this.Name = "FilterForm";
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "フィルタ";
			StatusStripEx.ResumeLayout(false);
			StatusStripEx.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
