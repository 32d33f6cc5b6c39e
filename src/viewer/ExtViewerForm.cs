/*
 * Edits one external viewer definition in a dialog: a new entry when constructed with null, or an
 * existing one otherwise. The constructor and Show copy an ExtViewer into the controls and keep it
 * in the viewer field. OnShown then picks the mode, either locking the path for an existing entry
 * or wiring path typing, browsing and drag-and-drop for a new one, and attaches the change
 * handlers. In new mode each path change builds a fresh ExtViewer and disposes the previous one.
 * OK_Click copies the controls back into that viewer, may add a Windows SendTo shortcut, and sets
 * DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

namespace TresGrep.src.viewer
{
	using common;

	/// <summary>
	/// 外部ビューア編集フォーム
	/// ビューア定義リスト ビューア定義更新・新規定義 から表示・解除
	/// 表示名がWindowsの「送る」にも登録できる
	/// </summary>
	internal class ExtViewerForm : ctl.FormEx2
	{
		/// <summary>最新表示状態</summary>
		internal ExtViewer viewer;

		/// <summary>ファイル選択ダイアログのフィルタワード</summary>
		internal string Filter = $"Exeファイル(*.exe)|*.exe";

		/// <summary>設定初期化＆表示</summary>
		/// <param name="viewer">編集する定義情報</param>
		public ExtViewerForm(ExtViewer viewer)
		{
			InitializeComponent();
			//幅・高さ変更不可
			MinimumSize = new System.Drawing.Size(MinimumSize.Width, Height);
			// Pins the minimum and maximum height to the current Height but keeps the designer's
			// width limits (640 to 1080), so only the width can be resized.
			MaximumSize = new System.Drawing.Size(MaximumSize.Width, Height);
			//コントロール格納部初期化
			if (this.components == null)
				this.components = new System.ComponentModel.Container();
			//リスト値設定
			this.Type.DataSource = Enum<ExtViewer.TypeEnum>.GetValues();
			//現在保持しているビューアと各コントロールの值と関連付け
			if (viewer != null) Show(viewer);
		}

		/// <summary>最新内容で各コントロールを更新</summary>
		private void Show(ExtViewer viewer)
		{
			// Writes each field of viewer into its control. Changing these controls before OnShown
			// fires no handlers, because they are attached only there.
			this.FullPath.Text      = viewer.FullPath;
			// SelectedItem must match an element of the enum list bound in the constructor, which
			// is why DataSource is set before Show runs.
			this.Type.SelectedItem  = viewer.Type;
			this.Option.Text        = viewer.Option;
			this.Multi.Checked      = viewer.Multi;
			this.RowColOption.Text  = viewer.RowColOption;
			this.ViewerName.Text    = viewer.ViewerName;
			this.Title.Image        = viewer.Image;
			// The new viewer replaces the held one before the old one is disposed, so repeated
			// path edits leave only the latest ExtViewer held by the form.
			var prev = this.viewer;
			this.viewer = viewer;
			if (prev != null) prev.Dispose();
			//アイコン変更時
			if (viewer.Image != null)
			{
				// OK is enabled only when the new viewer has an icon, so a path that yields no
				// icon cannot be confirmed.
				OK.Enabled = true;
			}
			else
				OK.Enabled = false;
		}

		/// <summary>
		/// ダイアログ表示時はイベント登録・ToolTip表示
		/// </summary>
		protected override void OnShown(EventArgs be)
		{
			base.OnShown(be);
			//新規登録時のみパス指定可能
			if (this.viewer != null)
			{
				// A viewer present here came from the constructor, so the path is fixed; from here
				// on FileDialog.Enabled acts as the new-registration flag for drag-drop, Cancel
				// and OK.
				FullPath.ReadOnly = true;
				FileDialog.Enabled = false;
			}
			else
			{
				// New mode starts the path box in the warning color until FileChanged recolors it
				// on the first edit.
				FullPath.BackColor = Properties.Settings.Default.BackColor_Warn;
				FullPath.WatermarkText = "(ビューアexeファイルのパスを指定。Drag&Drop可)";
				FullPath.AutoCompleteMode = AutoCompleteMode.Append;
				FullPath.AutoCompleteSource = AutoCompleteSource.FileSystem;
				FullPath.TextChanged += FileChanged;
				FileDialog.Click += OpenFileDialog;
			}
			//行・列置換
			this.Row.Click += (sender, e) =>
			{
				// Replaces the selection in RowColOption with the token, or inserts it at the
				// caret, then selects it; e.g. "/l " with the caret at 3 becomes "/l <Y>" with
				// characters 3 to 5 selected.
				var text = this.RowColOption.Text;
				var st = this.RowColOption.SelectionStart;
				this.RowColOption.Text = text.Substring(0, st) + "<Y>" + text.Substring(st + this.RowColOption.SelectionLength);
				// Focuses the box first so that the selection set next is visible.
				this.RowColOption.Select();
				this.RowColOption.Select(st, 3/*<Y>=3文字*/);
			};
			this.Column.Click += (sender, e) =>
			{
				// Same as the row button, but inserts <X>.
				var text = this.RowColOption.Text;
				var st = this.RowColOption.SelectionStart;
				this.RowColOption.Text = text.Substring(0, st) + "<X>" + text.Substring(st + this.RowColOption.SelectionLength);
				this.RowColOption.Select();
				this.RowColOption.Select(st, 3/*<X>=3*/);
			};
			this.Keta.Click += (sender, e) =>
			{
				// The token is four characters, so the whole <K#> stays selected and the user can
				// type over it, for example to give <K4>.
				var text = this.RowColOption.Text;
				var st = this.RowColOption.SelectionStart;
				this.RowColOption.Text = text.Substring(0, st) + "<K#>" + text.Substring(st + this.RowColOption.SelectionLength);
				this.RowColOption.Select();
				this.RowColOption.Select(st, 4/*<K#>=4*/);
			};
			//変更時イベント登録
			Type.SelectedIndexChanged += TextChanged;
			// A later edit re-evaluates OK through TextChanged, which also requires a non-empty
			// display name.
			Option.TextChanged += TextChanged;
			RowColOption.TextChanged += TextChanged;
			ViewerName.TextChanged += TextChanged;
			Multi.CheckedChanged += TextChanged;
			//ボタンイベント登録
			OK.Click += OK_Click;
			// Runs alongside the button's designer-set DialogResult.Cancel. In new mode it
			// disposes the viewer built from the path, but an existing viewer passed in is left
			// alone.
			Cancel.Click += (sender, e) =>
			{
				if (viewer != null && this.FileDialog.Enabled)
				{
					this.viewer.Dispose();
					this.DialogResult = DialogResult.Cancel;
				}
			};
			// Set last, so the dialog opens with OK disabled even for an existing viewer with an
			// icon; this overrides Show, and only a later edit can enable OK.
			OK.Enabled = false;
			//ツールチップ表示
			InitToolHint();
		}

		/// <summary>ツールチップ初期化</summary>
		internal ctl.ToolHint.Manager InitToolHint()
		{
			// Each hint binds a title and text to one control in the form's ToolHint manager, and
			// that same manager is returned.
			ToolHint.Add(new ctl.ToolHint(FullPath
				,"外部ビューアパス"
				,"アプリケーションExeのフルパスを指定します。" + Environment.NewLine +
				"※指定したExeによっては、ビューア種類・起動オプションの既定値が自動設定されます。"));
			ToolHint.Add(new ctl.ToolHint(FileDialog
				,"ファイル選択"
				,"ファイル選択ダイアログを表示してアプリケーションのパスを指定します。"));

			ToolHint.Add(new ctl.ToolHint(Type
				,"ビューア種類"
				,"どの種類のファイルを表示する際に使用するビューアであるかを、指定します。" + Environment.NewLine +
				"テキストファイル以外を対象としたビューアも設定できます。"
				){
				Remarks =
				"テキスト：テキストファイルを開く際のビューアです。（テキストエディタ等）"                    + Environment.NewLine +
				"バイナリ：非テキストファイルの内容を表示するプログラムです。（Bz等のバイナリエディタ）"			+ Environment.NewLine +
				"画像：jpgなど画像ファイルを表示するプログラムです。"                                  + Environment.NewLine +
				"圧縮：zipなど圧縮ファイルの内容を表示するプログラムです。（Explzh,lhaforge等）"				+ Environment.NewLine +
				"その他：これらの分類に収まらないプログラムです。（他のgrepツール等）"				+ Environment.NewLine +
				"非表示：外部ビューア一覧に表示させたくないプログラムは、「非表示」を設定してください。"});

			ToolHint.Add(new ctl.ToolHint(Option
				,"起動パラメータ"
				,"アプリケーションExeを起動する際のコマンドオプションを指定できます。" + Environment.NewLine +
				"読み取り専用「/r」などのオプションを指定するよう推奨します。"));
			ToolHint.Add(new ctl.ToolHint(Multi
				,"複数ファイル一括起動可"
				,"チェックなし＝複数ファイルを一括で開く際、１ファイルごとにExeを起動します。" + Environment.NewLine+
				"チェックあり＝複数ファイルは１回のExe起動でまとめて呼び出されます。"));
			// The placeholders described here are the same strings that the Row, Column and Keta
			// buttons insert.
			ToolHint.Add(new ctl.ToolHint(RowColOption
				,"行・列オプション"
				,"テキストファイルを開く際の行指定・列指定オプションを指定します。" + Environment.NewLine+
				"例：「-Y=<Y> -X=<X>」「/l <Y> /cl <X>」等。起動時に<Y><X><K#>の部分が置き換えられます。"));
			ToolHint.Add(new ctl.ToolHint(Row
				,"行指定<Y>挿入"
				,"行番号指定<Y>を挿入します。"));
			ToolHint.Add(new ctl.ToolHint(Column
				,"列指定<X>挿入"
				,"行内の文字位置指定<X>を挿入します。" + Environment.NewLine +
				"（全角文字も半角文字も1文字としてカウントされます）"));
			ToolHint.Add(new ctl.ToolHint(Keta
				,"桁指定<K#>挿入"
				,"行内の桁位置指定<K#>を挿入します。" + Environment.NewLine +
				"（全角文字=2桁・半角文字=1桁でカウントされます）" + Environment.NewLine +
				"Tabも展開されます。TresGrepの設定と異なるTab幅としたい場合は、" + Environment.NewLine +
				"<K#>の#の部分に桁数を指定し<K4>などと設定してください。"){
				Remarks = "Tab桁数展開不要なエディタ（秀丸など）は、Tab幅1<K1>と設定してください。" });

			ToolHint.Add(new ctl.ToolHint(ViewerName
				,"表示名"
				,"外部ビューア（送る）メニューに表示する際の名前を指定します。"));

			ToolHint.Add(new ctl.ToolHint(OK
				,"OK"
				,"外部ビューア設定をこれで決定・登録します。このウィンドウを閉じます。" + Environment.NewLine +
				"（登録時、このビューアをWindowsの「送る」メニューにも登録できます）"));
			ToolHint.Add(new ctl.ToolHint(Cancel
				,"キャンセル"
				,"外部ビューア設定をとりやめ、このウィンドウを閉じます。"));

			return ToolHint;
		}
		/// <summary>D&amp;D時、ドロップ可能かを返す</summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			//ファイル選択時のみ
			if (!this.FileDialog.Enabled) return;
			if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
			{
				var files = ((string[])drgevent.Data.GetData(DataFormats.FileDrop, false));
				// Sets Effect only when the drag carries exactly one path that ExtViewer.IsExe
				// accepts; otherwise Effect is left unchanged.
				if (files != null && files.Length == 1 && ExtViewer.IsExe(files[0])) drgevent.Effect = drgevent.AllowedEffect;
			}
		}
		/// <summary>[ファイル参照]Drag&Dropされた場合呼び出される</summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			//ファイル選択時のみ
			if (!this.FileDialog.Enabled) return;
			var files = ((string[])drgevent.Data.GetData(DataFormats.FileDrop, false));
			// Repeats the same check at drop time; assigning FullPath.Text raises FileChanged,
			// which rebuilds the viewer.
			if (files != null && files.Length == 1 && ExtViewer.IsExe(files[0])) FullPath.Text = files[0];
		}

		/// <summary>[ファイル選択]ダイアログ表示</summary>
		private void OpenFileDialog(object sender, EventArgs e)
		{
			string filepath = null;
			using (OpenFileDialog d = new OpenFileDialog())
			{
				d.Title           = this.Text;
				d.Filter          = Filter;
				// Prefills the folder and file name only when the current text names an existing
				// file; otherwise the dialog opens with its defaults.
				if (System.IO.File.Exists(FullPath.Text))
				{
					d.InitialDirectory = System.IO.Path.GetDirectoryName(FullPath.Text);
					d.FileName         = System.IO.Path.GetFileName     (FullPath.Text);
				}
				d.RestoreDirectory= true;
				// filepath stays null on cancel, which leaves the path box untouched.
				if (d.ShowDialog() == DialogResult.OK) filepath = d.FileName;
			}
			//自動的に連動して更新
			if (filepath != null) FullPath.Text = filepath;
		}
		/// <summary>パスが変更されたら連動して設定を決定</summary>
		private void FileChanged(object sender, EventArgs e)
		{
			// Each change to the path text builds a new ExtViewer; Show disposes the previous one
			// and enables OK only if an icon was obtained.
			Show(new ExtViewer(FullPath.Text));
			// The color reflects that result: the error color when no icon was obtained, the
			// normal color otherwise.
			FullPath.BackColor = !OK.Enabled ?
				Properties.Settings.Default.BackColor_Error :
				Properties.Settings.Default.BackColor;
		}
		/// <summary>内容が更新されたらOKボタンを押せるようにする</summary>
		private void TextChanged(object sender, EventArgs e)
		{
			//選択中ならＯＫ押せる（アイコンの取れないパスは不可）
			this.OK.Enabled = (this.viewer != null && this.viewer.Image != null && !string.IsNullOrEmpty(this.ViewerName.Text));
		}

		/// <summary>
		/// OkButton クリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OK_Click(object sender, EventArgs e)
		{
			//ファイル新規登録時
			if (FileDialog.Enabled)
			{
				//すでに登録済みならNO
				if (ExtViewer.Find(FullPath.Text) != null &&
					MessageBox.Show(
						"すでに登録されているビューアです。別のビューアとして追加しますか？",
						Program.FileDescription, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					// Answering No to the duplicate prompt keeps the dialog open with nothing
					// changed; Yes, or a path Find does not match, goes on to register the entry.
					return;
				}
			}
			//プロパティ更新
			this.viewer.Type        = (ExtViewer.TypeEnum)Type.SelectedItem;
			// Properties are written before any shortcut prompt, so they stay on the viewer even
			// if shortcut creation later fails. FullPath is not written back because the viewer
			// was built from it.
			this.viewer.Option      = this.Option.Text;
			this.viewer.Multi       = this.Multi.Checked;
			this.viewer.RowColOption= this.RowColOption.Text;
			this.viewer.ViewerName  = this.ViewerName.Text;
			//Windows「送る」登録確認
			var folder = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
			// The shortcut is the display name plus .lnk in the user's SendTo folder; a name
			// Editor gives SendTo\Editor.lnk.
			var lnkPath = folder + @"\" + this.viewer.ViewerName + ".lnk";
			// The prompt appears only in new mode, only when no shortcut of that name exists, and
			// only when the name has no character invalid in a file name.
			if (FileDialog.Enabled && !System.IO.File.Exists(lnkPath) &&
				this.viewer.ViewerName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) == -1)
			{
				if (MessageBox.Show(
						"Windowsの「送る」メニューにもショートカットを追加しますか？",
						Program.FileDescription, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// The exe's version-info description becomes the shortcut's description.
					string desc = FileVersionInfo.GetVersionInfo(this.viewer.FullPath).FileDescription;
					var msg = ShortcutFile.Create(folder, this.viewer.ViewerName, this.viewer.FullPath, 0, desc);
					// A non-null message from ShortcutFile.Create counts as failure: it is shown,
					// DialogResult is not set and LnkPath stays unset.
					if (msg != null)
					{
						MessageBox.Show(msg, Program.FileDescription + " ショートカット作成エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					// LnkPath is recorded only after the shortcut was created.
					this.viewer.LnkPath = lnkPath;
				}
			}
			//登録OK
			this.DialogResult = DialogResult.OK;
		}

		// --------------------------------------------------------------------
		// Windows フォーム デザイナで生成されたコード
		// --------------------------------------------------------------------

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private System.Windows.Forms.CheckBox Multi;
		/// <summary>
		/// The text in ViewerName also becomes the SendTo shortcut file name in OK_Click.
		/// </summary>
		private src.ctl.TextBoxEx ViewerName;
		private src.ctl.TextBoxEx RowColOption;
		private src.ctl.TextBoxEx Option;
		private src.ctl.ComboBoxEx Type;
		private System.Windows.Forms.Button FileDialog;
		private src.ctl.TextBoxEx FullPath;
		/// <summary>
		/// Besides its caption, Title shows the viewer's icon, which Show assigns.
		/// </summary>
		private System.Windows.Forms.Label Title;
		private System.Windows.Forms.Button Row;
		private System.Windows.Forms.Button Column;
		private System.Windows.Forms.Button Keta;

		/// <summary>コンポーネント終了処理呼び出し</summary>
		protected override void Dispose( bool disposing )
		{
			// The constructor creates components if the designer did not, so this disposes
			// whatever was added to that container.
			if( disposing && (components != null) )
				components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.Title = new System.Windows.Forms.Label();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.Type = new src.ctl.ComboBoxEx();
			this.Multi = new System.Windows.Forms.CheckBox();
			this.ViewerName = new src.ctl.TextBoxEx();
			this.Option = new src.ctl.TextBoxEx();
			this.RowColOption = new src.ctl.TextBoxEx();
			this.FileDialog = new System.Windows.Forms.Button();
			this.FullPath = new src.ctl.TextBoxEx();
			this.Row = new System.Windows.Forms.Button();
			this.Column = new System.Windows.Forms.Button();
			this.Keta = new System.Windows.Forms.Button();
			var l2 = new System.Windows.Forms.Label();
			var l3 = new System.Windows.Forms.Label();
			var l4 = new System.Windows.Forms.Label();
			var l1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// l2
			// 
			l2.AutoSize = true;
			l2.Location = new System.Drawing.Point(27, 40);
			l2.Name = "l2";
			l2.Size = new System.Drawing.Size(79, 12);
			l2.TabIndex = 3;
			l2.Text = "ビューア種類(&T)";
			// 
			// l3
			// 
			l3.AutoSize = true;
			l3.Location = new System.Drawing.Point(19, 66);
			l3.Name = "l3";
			l3.Size = new System.Drawing.Size(88, 12);
			l3.TabIndex = 5;
			l3.Text = "起動パラメータ(&P)";
			// 
			// l4
			// 
			l4.AutoSize = true;
			l4.Location = new System.Drawing.Point(12, 91);
			l4.Name = "l4";
			l4.Size = new System.Drawing.Size(94, 12);
			l4.TabIndex = 8;
			l4.Text = "行・列オプション(&R)";
			// 
			// l1
			// 
			l1.AutoSize = true;
			l1.Location = new System.Drawing.Point(12, 9);
			l1.Name = "l1";
			l1.Size = new System.Drawing.Size(58, 24);
			l1.TabIndex = 0;
			l1.Text = "&Exeファイル\r\nのパス";
			// 
			// Title
			// 
			this.Title.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Title.Location = new System.Drawing.Point(12, 116);
			this.Title.Name = "Title";
			this.Title.Size = new System.Drawing.Size(86, 20);
			this.Title.TabIndex = 13;
			this.Title.Text = "表示名(&N)";
			this.Title.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// OK
			// 
			this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OK.Location = new System.Drawing.Point(446, 118);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(80, 23);
			this.OK.TabIndex = 15;
			this.OK.Text = "&OK";
			this.OK.UseVisualStyleBackColor = true;
			// 
			// Cancel
			// 
			this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(532, 118);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(80, 23);
			this.Cancel.TabIndex = 16;
			this.Cancel.Text = "キャンセル(&C)";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// Type
			// 
			this.Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Type.FormattingEnabled = true;
			this.Type.Location = new System.Drawing.Point(112, 37);
			this.Type.Name = "Type";
			this.Type.Size = new System.Drawing.Size(90, 20);
			this.Type.TabIndex = 4;
			// 
			// Multi
			// 
			this.Multi.AutoSize = true;
			this.Multi.Location = new System.Drawing.Point(297, 64);
			this.Multi.Name = "Multi";
			this.Multi.Size = new System.Drawing.Size(159, 16);
			this.Multi.TabIndex = 7;
			this.Multi.Text = "複数ファイル一括起動可(&M)";
			this.Multi.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.Multi.UseVisualStyleBackColor = true;
			// 
			// ViewerName
			// 
			this.ViewerName.Location = new System.Drawing.Point(104, 117);
			this.ViewerName.MaxLength = 256;
			this.ViewerName.Name = "ViewerName";
			this.ViewerName.Size = new System.Drawing.Size(159, 19);
			this.ViewerName.TabIndex = 14;
			this.ViewerName.WatermarkText = "(必須)";
			// 
			// Option
			// 
			this.Option.Location = new System.Drawing.Point(112, 63);
			this.Option.MaxLength = 64;
			this.Option.Name = "Option";
			this.Option.Size = new System.Drawing.Size(170, 19);
			this.Option.TabIndex = 6;
			this.Option.WatermarkText = "(任意：読取専用の/rなどを指定)";
			// 
			// RowColOption
			// 
			this.RowColOption.Location = new System.Drawing.Point(112, 88);
			this.RowColOption.MaxLength = 64;
			this.RowColOption.Name = "RowColOption";
			this.RowColOption.Size = new System.Drawing.Size(180, 19);
			this.RowColOption.TabIndex = 9;
			this.RowColOption.WatermarkText = "(任意：オープン時の位置指定など)";
			// 
			// FileDialog
			// 
			this.FileDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.FileDialog.AutoSize = true;
			this.FileDialog.Location = new System.Drawing.Point(591, 10);
			this.FileDialog.Name = "FileDialog";
			this.FileDialog.Size = new System.Drawing.Size(21, 23);
			this.FileDialog.TabIndex = 2;
			this.FileDialog.Text = "&...";
			this.FileDialog.UseVisualStyleBackColor = true;
			// 
			// FullPath
			// 
			this.FullPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.FullPath.Location = new System.Drawing.Point(88, 12);
			this.FullPath.MaxLength = 256;
			this.FullPath.Name = "FullPath";
			this.FullPath.Size = new System.Drawing.Size(497, 19);
			this.FullPath.TabIndex = 1;
			// 
			// Row
			// 
			this.Row.AutoSize = true;
			this.Row.Location = new System.Drawing.Point(297, 86);
			this.Row.Name = "Row";
			this.Row.Size = new System.Drawing.Size(100, 23);
			this.Row.TabIndex = 10;
			this.Row.Text = "行指定<&Y>挿入";
			this.Row.UseVisualStyleBackColor = true;
			// 
			// Column
			// 
			this.Column.Location = new System.Drawing.Point(403, 86);
			this.Column.Name = "Column";
			this.Column.Size = new System.Drawing.Size(100, 23);
			this.Column.TabIndex = 11;
			this.Column.Text = "列指定<&X>挿入";
			this.Column.UseVisualStyleBackColor = true;
			// 
			// Keta
			// 
			this.Keta.Location = new System.Drawing.Point(509, 86);
			this.Keta.Name = "Keta";
			this.Keta.Size = new System.Drawing.Size(100, 23);
			this.Keta.TabIndex = 12;
			this.Keta.Text = "桁指定<&K#>挿入";
			this.Keta.UseVisualStyleBackColor = true;
			// 
			// ExtViewerForm
			// 
			this.AcceptButton = this.OK;
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(624, 151);
			this.Controls.Add(this.Keta);
			this.Controls.Add(this.Column);
			this.Controls.Add(this.Row);
			this.Controls.Add(l1);
			this.Controls.Add(this.FullPath);
			this.Controls.Add(l2);
			this.Controls.Add(this.Type);
			this.Controls.Add(l3);
			this.Controls.Add(this.Option);
			this.Controls.Add(this.Multi);
			this.Controls.Add(l4);
			this.Controls.Add(this.RowColOption);
			this.Controls.Add(this.Title);
			this.Controls.Add(this.ViewerName);
			this.Controls.Add(this.FileDialog);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.MaximumSize = new System.Drawing.Size(1080, 400);
			this.MinimumSize = new System.Drawing.Size(640, 180);
			this.Name = "ExtViewerForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "外部ビューア設定";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
