/*
 * Dialog that edits the xdoc2txt settings kept in Properties.Settings: the executable path, its
 * command option, the extensions it handles and the extra IFilter extensions. The constructor
 * loads the stored values, and OnShown attaches the handlers afterwards, so loading does not
 * trigger them. FileChanged re-checks the path on each edit or re-activation, and TextChanged
 * gates the OK button. OK_Click writes every field back to the settings and closes the dialog with
 * DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using static TresGrep.src.common.Xdoc2txtUtil;

namespace TresGrep.src.config
{
    class Xdoc2txtForm : src.ctl.FormEx2
    {
        private System.ComponentModel.IContainer components;
        private src.ctl.TextBoxEx FullPath;
        private Label Warning;
        private Button FileDialog;
        private LinkLabel Url;
        private System.Windows.Forms.CheckedListBox Extension;
        private src.ctl.TextBoxEx Option;
        private CheckBox IFilter;
        private src.ctl.TextBoxEx IFilterExts;
        private Button OK;
        private Button Cancel;

        /// <summary>
        /// Used as the OpenFileDialog filter, so the picker lists only files named xdoc2txt.exe.
        /// </summary>
        internal string Filter = "xdoc2txt.exe|xdoc2txt.exe";

        public Xdoc2txtForm()
        {
            this.InitializeComponent();
            // Ensures components exists so Dispose has a container to release.
            if (this.components == null) this.components = new System.ComponentModel.Container();

            Xdoc2txt x2t = new Xdoc2txt();

            this.FullPath.WatermarkText = Default;
            this.FullPath.Text = Properties.Settings.Default.Xdoc2txt_Path;
            this.Option.Text = Properties.Settings.Default.Xdoc2txt_Option;
            this.Extension.Items.Clear();
            foreach (OfficeFile o in OfficeFile.All)
            {
                // Each known office file type is listed and pre-checked when the default Xdoc2txt
                // extension map already contains it.
                this.Extension.Items.Add(o, x2t.Extension.ContainsValue(o));
            }
            this.IFilter.Checked = !string.IsNullOrEmpty(Properties.Settings.Default.Xdoc2txt_IFilterExts);
            // The setting stores extensions comma-separated; they are shown one per line, and
            // OK_Click accepts either separator.
            this.IFilterExts.Text = string.Join(Environment.NewLine, Properties.Settings.Default.Xdoc2txt_IFilterExts.Split(new char[] { ',' }));
            this.IFilterExts.SymbolTabColor = Properties.Settings.Default.ForeColor_TabEOL;
            this.IFilterExts.SymbolEolColor = Properties.Settings.Default.ForeColor_TabEOL;

            // Runs the validation once so colours and enabled states match the loaded path before
            // any handler is attached.
            this.FileChanged(this, EventArgs.Empty);
        }

        protected override void OnShown(EventArgs be)
        {
            base.OnShown(be);

            // Re-validating on activation lets the dialog notice an exe placed or removed while
            // another window had focus.
            this.Activated += FileChanged;
            this.FullPath.TextChanged += FileChanged;
            this.Url.LinkClicked += delegate { System.Diagnostics.Process.Start("http://ebstudio.info/home/xdoc2txt.html"); };
            this.FileDialog.Click += FileDialog_Click;
            this.Option.TextChanged += TextChanged;
            this.Extension.ItemCheck += TextChanged;
            this.IFilter.CheckedChanged += FileChanged;
            this.IFilterExts.TextChanged += TextChanged;

            this.FullPath.AutoCompleteMode = AutoCompleteMode.Append;
            this.FullPath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.FullPath.WatermarkText = Default;
            this.IFilterExts.WatermarkText = "iFilter対象拡張子を" + Environment.NewLine + "改行区切りで入力";

            this.OK.Click += OK_Click;
            // OK starts disabled, overriding the constructor's check; the next handler call (any
            // edit or re-activation) enables it again when the path resolves.
            this.OK.Enabled = false;
            this.InitToolHint();
        }

        /// <summary>
        /// Returns the form's hint manager after adding one hint per interactive control.
        /// </summary>
        internal src.ctl.ToolHint.Manager InitToolHint()
        {
            this.ToolHint.Add(new src.ctl.ToolHint(this.FullPath, "配置パス", "xdoc2txt.exeのフルパスを指定します。" + Environment.NewLine + "省略時はTresGrep.exeと同一フォルダ（グレー表示）のパスが指定されたとみなされます。"));
            this.ToolHint.Add(new src.ctl.ToolHint(this.FileDialog, "ファイル選択", "ファイル選択ダイアログを表示してxdoc2txt.exeのパスを指定します。"));
            this.ToolHint.Add(new src.ctl.ToolHint(this.Url, "", "リンクをクリックすると、ブラウザで http://ebstudio.info/home/xdoc2txt.html を表示します。" + Environment.NewLine + "xdoc2txt自体の概要説明などは、このURLの内容をご確認ください。"));
            this.ToolHint.Add(new src.ctl.ToolHint(this.Option, "起動パラメータ", "xdoc2txt.exeを呼び出す際のコマンドオプションをカスタム指定できます。" + Environment.NewLine + "省略時は適切なオプション値（グレーの表示内容）が自動指定されます。"));
            this.ToolHint.Add(new src.ctl.ToolHint(this.Extension, "対象拡張子", "xdoc2txtでテキスト抽出するファイルの拡張子を選択します。"));
            this.ToolHint.Add(new src.ctl.ToolHint(this.IFilter, "IFilter使用", "xdoc2txt対応外のファイルもiFilterでテキスト抽出する場合、チェックします。" + Environment.NewLine + "チェックONの場合は、入力された拡張子のファイルについて" + Environment.NewLine + "「xdoc2txt -i」オプション付きでテキスト抽出を試みるようになります。"));
            this.ToolHint.Add(new src.ctl.ToolHint(this.OK, "OK", "xdoc2txt設定をこれで決定・登録します。このウィンドウを閉じます。"));
            this.ToolHint.Add(new src.ctl.ToolHint(this.Cancel, "キャンセル", "xdoc2txt設定をとりやめ、このウィンドウを閉じます。"));

            return this.ToolHint;
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            // Drops are ignored while the browse button is disabled, keeping drag and drop in step
            // with the file picker.
            if (!this.FileDialog.Enabled) return;
            if (drgevent.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] dragArg = (string[])drgevent.Data.GetData(DataFormats.FileDrop, false);
                // Accepts only a single dropped item that Xdoc2txt resolves to a path; otherwise
                // Effect is left unchanged and the drop is refused.
                if (dragArg != null && dragArg.Length == 1 && (new Xdoc2txt(dragArg[0])).Path != null)
                {
                    drgevent.Effect = drgevent.AllowedEffect;
                }
            }
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if (!this.FileDialog.Enabled) return;

            string[] dragArg = (string[])drgevent.Data.GetData(DataFormats.FileDrop, false);
            // The same check is repeated on drop, since it decides the path actually written.
            if (dragArg != null && dragArg.Length == 1 && (new Xdoc2txt(dragArg[0])).Path != null)
            {
                this.FullPath.Text = dragArg[0];
            }
        }

        void FileDialog_Click(object sender, EventArgs e)
        {
            string fileName = null;
            using (OpenFileDialog diag = new OpenFileDialog())
            {
                diag.Title = "xdoc2txt.exe 所在パス指定";
                diag.Filter = this.Filter;
                // Opens the picker at the current file only if it exists; otherwise the dialog
                // uses its own starting folder.
                if (File.Exists(this.FullPath.Text))
                {
                    diag.InitialDirectory = Path.GetDirectoryName(this.FullPath.Text);
                    diag.FileName = Path.GetFileName(this.FullPath.Text);
                }
                diag.RestoreDirectory = true;
                if (diag.ShowDialog() == DialogResult.OK)
                {
                    fileName = diag.FileName;
                }
            }
            // Setting Text raises TextChanged on FullPath, which runs FileChanged and
            // re-validates.
            if (fileName != null)
            {
                this.FullPath.Text = fileName;
            }
        }

        private void FileChanged(object sender, EventArgs e)
        {
            Xdoc2txt x2t = new Xdoc2txt(this.FullPath.Text);
            bool isX2t = (x2t.Path != null);

            // Colour depends on the path's state: valid with IFilter support gives the normal
            // colour; valid without it, or an empty box, gives the warning colour; non-empty text
            // that does not resolve gives the error colour.
            this.FullPath.BackColor = isX2t ? (x2t.IFilter ? Properties.Settings.Default.BackColor : Properties.Settings.Default.BackColor_Warn) : (string.IsNullOrEmpty(this.FullPath.Text) ? Properties.Settings.Default.BackColor_Warn : Properties.Settings.Default.BackColor_Error);
            this.Option.WatermarkText = x2t.Option;
            this.Option.Enabled = isX2t;
            this.Extension.Enabled = isX2t;

            this.Warning.Visible = (isX2t && !x2t.IFilter);
            this.IFilter.Enabled = (isX2t && x2t.IFilter);
            // The extension box is editable only when the exe supports IFilter and the checkbox is
            // on; focus moves there when the checkbox itself enabled it.
            this.IFilterExts.Enabled = (isX2t && x2t.IFilter && this.IFilter.Checked);
            if (sender == this.IFilter && this.IFilterExts.Enabled) this.IFilterExts.Focus();

            TextChanged(sender, e);
        }

        /// <summary>
        /// Only the path decides whether OK is enabled; the option and extension edits route here
        /// just to refresh that state.
        /// </summary>
        private void TextChanged(object sender, EventArgs e)
        {
            Xdoc2txt x2t = new Xdoc2txt(this.FullPath.Text);
            this.OK.Enabled = (x2t.Path != null);
        }

        private void OK_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.Xdoc2txt_Path = this.FullPath.Text;
            Properties.Settings.Default.Xdoc2txt_Option = this.Option.Text;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Checked types are joined in list order, e.g. two checked items give "ext1,ext2" with
            // no spaces.
            for (int i = 0; i < this.Extension.Items.Count; ++i)
            {
                if (this.Extension.GetItemChecked(i))
                {
                    if (sb.Length > 0) sb.Append(',');
                    sb.Append(((OfficeFile)this.Extension.Items[i]).Extension);
                }
            }
            Properties.Settings.Default.Xdoc2txt_Extension = sb.ToString();

            System.Text.StringBuilder iFilterExtensions = new System.Text.StringBuilder();
            if (this.IFilter.Enabled && this.IFilter.Checked)
            {
                // Dots, commas, semicolons, spaces and line breaks all separate entries, and each
                // entry gets one leading dot. For example, "doc\r\n.rtf x" becomes ".doc,.rtf,.x".
                foreach (string s in this.IFilterExts.Text.Split(new char[] { ',', ';', '.', '\n', '\r', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (iFilterExtensions.Length > 0) iFilterExtensions.Append(',');
                    iFilterExtensions.Append('.');
                    iFilterExtensions.Append(s);
                }
            }
            // When IFilter is disabled or unchecked this stores an empty string, which the
            // constructor reads back as unchecked.
            Properties.Settings.Default.Xdoc2txt_IFilterExts = iFilterExtensions.ToString();

            // Setting DialogResult closes the modal dialog; Cancel closes through its own
            // DialogResult without writing any setting.
            this.DialogResult = DialogResult.OK;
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
        /// Builds the layout in code. The labels are locals because nothing refers to them later.
        /// AllowDrop must stay true for the drag handlers to run. OK and Cancel are the Accept and
        /// Cancel buttons. StartPosition is Manual, so placement is left to the caller.
        /// </summary>
        private void InitializeComponent()
        {
            this.Warning = new System.Windows.Forms.Label();
            this.FullPath = new src.ctl.TextBoxEx();
            this.FileDialog = new System.Windows.Forms.Button();
            this.Url = new System.Windows.Forms.LinkLabel();
            this.Option = new src.ctl.TextBoxEx();
            this.IFilter = new System.Windows.Forms.CheckBox();
            this.Extension = new System.Windows.Forms.CheckedListBox();
            this.IFilterExts = new src.ctl.TextBoxEx();
            this.OK = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();

            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 9);
            label1.Name = "l1";
            label1.Size = new System.Drawing.Size(69, 24);
            label1.TabIndex = 0;
            label1.Text = "xdoc2txt.&exe\r\n配置パス";

            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(248, 84);
            label3.Name = "l3";
            label3.Size = new System.Drawing.Size(88, 12);
            label3.TabIndex = 4;
            label3.Text = "起動パラメータ(&P)";

            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(12, 84);
            label4.Name = "l4";
            label4.Size = new System.Drawing.Size(179, 12);
            label4.TabIndex = 6;
            label4.Text = "テキスト抽出するファイルの拡張子(&T)";

            this.Warning.AutoSize = true;
            this.Warning.Location = new System.Drawing.Point(248, 103);
            this.Warning.Name = "Warning";
            this.Warning.Size = new System.Drawing.Size(264, 12);
            this.Warning.TabIndex = 12;
            this.Warning.Text = "※exeがUnicode版か判別できません（一部機能制限）";
            this.Warning.Visible = false;

            this.FullPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FullPath.Location = new System.Drawing.Point(87, 12);
            this.FullPath.MaxLength = 256;
            this.FullPath.Name = "FullPath";
            this.FullPath.Size = new System.Drawing.Size(397, 19);
            this.FullPath.TabIndex = 1;
            this.FileDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.FileDialog.AutoSize = true;
            this.FileDialog.Location = new System.Drawing.Point(490, 10);
            this.FileDialog.Name = "FileDialog";
            this.FileDialog.Size = new System.Drawing.Size(21, 23);
            this.FileDialog.TabIndex = 2;
            this.FileDialog.Text = "&...";
            this.FileDialog.UseVisualStyleBackColor = true;
            this.Url.AutoSize = true;
            this.Url.LinkArea = new System.Windows.Forms.LinkArea(0, 13);
            this.Url.Location = new System.Drawing.Point(87, 34);
            this.Url.Name = "Url";
            this.Url.Size = new System.Drawing.Size(332, 41);
            this.Url.TabIndex = 3;
            this.Url.TabStop = true;
            this.Url.Text = "xdoc2txt配布ページよりxdoc2txt(Ver2.x)をダウンロード・解凍し、\r\ncommandフォルダの「xdoc2txt.exe」を上記パスに配置してください。\r\n（または、解凍したxdo" +
    "c2txt.exeのパスを指定してください）";
            this.Url.UseCompatibleTextRendering = true;
            this.Option.Location = new System.Drawing.Point(342, 81);
            this.Option.MaxLength = 64;
            this.Option.Name = "Option";
            this.Option.Size = new System.Drawing.Size(120, 19);
            this.Option.TabIndex = 5;
            this.IFilter.AutoSize = true;
            this.IFilter.Location = new System.Drawing.Point(250, 130);
            this.IFilter.Name = "IFilter";
            this.IFilter.Size = new System.Drawing.Size(215, 16);
            this.IFilter.Text = "以下の拡張子は「-&i」でiFilterにより抽出";
            this.IFilter.TabIndex = 8;
            this.Extension.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.Extension.CheckOnClick = true;
            this.Extension.FormattingEnabled = true;
            this.Extension.IntegralHeight = false;
            this.Extension.Location = new System.Drawing.Point(12, 99);
            this.Extension.Name = "Extension";
            this.Extension.Size = new System.Drawing.Size(210, 170);
            this.Extension.TabIndex = 7;

            this.IFilterExts.AcceptsReturn = true;
            this.IFilterExts.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.IFilterExts.Location = new System.Drawing.Point(268, 152);
            this.IFilterExts.MaxLength = 64;
            this.IFilterExts.Multiline = true;
            this.IFilterExts.Name = "IFilterExts";
            this.IFilterExts.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.IFilterExts.Size = new System.Drawing.Size(168, 92);
            this.IFilterExts.TabIndex = 9;
            this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OK.Location = new System.Drawing.Point(343, 250);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(80, 23);
            this.OK.TabIndex = 10;
            this.OK.Text = "&OK";
            this.OK.UseVisualStyleBackColor = true;
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(429, 250);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(80, 23);
            this.Cancel.TabIndex = 11;
            this.Cancel.Text = "キャンセル(&C)";
            this.Cancel.UseVisualStyleBackColor = true;

            this.AcceptButton = this.OK;
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(524, 281);
            this.Controls.Add(label1);
            this.Controls.Add(this.FullPath);
            this.Controls.Add(this.FileDialog);
            this.Controls.Add(this.Url);
            this.Controls.Add(label3);
            this.Controls.Add(this.Option);
            this.Controls.Add(label4);
            this.Controls.Add(this.IFilter);
            this.Controls.Add(this.Extension);
            this.Controls.Add(this.IFilterExts);
            this.Controls.Add(this.Warning);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.Cancel);
            this.MaximumSize = new System.Drawing.Size(1080, 640);
            this.MinimumSize = new System.Drawing.Size(540, 320);
            this.Name = "Xdoc2txtForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "xdoc2txt・検索対象ファイル拡張子設定";

            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
