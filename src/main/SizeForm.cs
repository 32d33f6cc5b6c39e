/*
 * Dialog for a file size condition, with a lower bound, an upper bound and a unit, and, through
 * its private constructor, for the search's file size limit in MB. The constructors only fill the
 * fields. Each later edit reparses them into Cond through SizeCond.TryParse, enables OK only when
 * Cond is set, and tints the fields the parse flags. The caller reads Cond after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Properties = TresGrep.Properties;
using TresGrep.src.common;
using TresGrep.src.cond;
using TresGrep.src.ctl;

namespace TresGrep.src.main
{
	// *************************************************************************
	//	サイズ条件
	// *************************************************************************
	class SizeForm : FormEx
	{
		/// <summary>
		/// Holds the given condition, or null. After each edit it holds the parse result, which
		/// stays null while the input does not parse.
		/// </summary>
		internal SizeCond Cond;

		/// <summary>
		/// True for the dialog that edits the search's file size limit rather than a condition.
		/// </summary>
		private readonly bool MaxSize;

		/// <param name="cond">null可</param>
		public SizeForm(SizeCond cond)
		{
			this.InitializeComponent();

			this.Unit.DataSource = Enum<SizeCond.UnitEnum>.GetValues();

			if (cond != null)
			{
				this.Cond = cond;

				this.SizeFrom.Text = XFormat.Format(this.Cond.SizeFrom);
				this.SizeTo.Text = XFormat.Format(this.Cond.SizeTo);
				this.Unit.SelectedItem = this.Cond.Unit;
			}
			else
			{
				this.Unit.SelectedItem = SizeCond.UnitEnum.KB;
			}

			// OK is forced off, so the user must edit something before confirming.
			this.OK.Enabled = false;
		}

		/// <summary>
		/// The limit dialog: only the upper bound is entered, always in MB.
		/// </summary>
		private SizeForm(ushort maxSizeMB)
		{
			this.InitializeComponent();
			this.MaxSize = true;
			this.Text = "検索ファイルサイズ上限変更";

			// Only MB is offered, so the parsed upper bound is already the limit in the unit the
			// setting stores.
			this.Unit.DataSource = new SizeCond.UnitEnum[] { SizeCond.UnitEnum.MB };
			this.Unit.Enabled = false;
			this.SizeFrom.Enabled = false;
			this.SizeTo.Text = XFormat.Format(maxSizeMB);

			this.OK.Enabled = false;
		}

		/// <summary>
		/// Edits Settings.Grep_MaxFilesizeMB, the size above which files are left out of the search.
		/// </summary>
		internal static void ShowMaxSizeDialog(Point location)
		{
			using (var f = new SizeForm(Properties.Settings.Default.Grep_MaxFilesizeMB))
			{
				f.Location = location;
				if (f.ShowDialog() == DialogResult.OK)
				{
					// The cast fits because TextUpdate clears Cond unless SizeTo is at most 65535,
					// and OK is enabled only while Cond is set.
					Properties.Settings.Default.Grep_MaxFilesizeMB = (ushort)f.Cond.SizeTo.Value;
				}
			}
		}

		protected override void OnShown(EventArgs be)
		{
			base.OnShown(be);

			// The handlers are hooked only after the dialog is shown, so filling the fields in the
			// constructors does not run TextUpdate and enable OK.
			this.SizeFrom.TextChanged += this.TextUpdate;
			this.SizeTo.TextChanged += this.TextUpdate;
			this.Unit.SelectedIndexChanged += this.TextUpdate;
		}

		// =====================================================================

		private void TextUpdate(object sender, EventArgs e)
		{
			this.Cond = SizeCond.TryParse(
				this.SizeFrom.Text, this.SizeTo.Text, (SizeCond.UnitEnum)this.Unit.SelectedValue,
				out var flags);
			// An empty upper bound also fails here, since the lifted comparison on a null SizeTo
			// is false. An upper bound of 65536 fails and 65535 passes.
			if (this.MaxSize && this.Cond != null && !(this.Cond.SizeTo <= ushort.MaxValue))
			{
				// The limit is stored as a ushort, and the upper bound is the limit.
				this.Cond = null;
				flags |= SizeCond.Fields.SizeTo;
			}
			this.OK.Enabled = (this.Cond != null);

			// The lower bound is never tinted in the limit dialog, where it is disabled and not
			// used.
			this.Color(this.SizeFrom, flags.HasFlag(SizeCond.Fields.SizeFrom) && !this.MaxSize);
			this.Color(this.SizeTo, flags.HasFlag(SizeCond.Fields.SizeTo));
		}
		private void Color(Control c, bool error)
		{
			// A flagged field that is empty gets the warning colour, and one holding typed text
			// gets the error colour.
			c.BackColor =
				error ?
				(string.IsNullOrEmpty(c.Text) ? Properties.Settings.Default.BackColor_Warn : Properties.Settings.Default.BackColor_Error) :
				Properties.Settings.Default.BackColor;
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.SizeFrom = new TextBoxEx();
			this.SizeTo = new TextBoxEx();
			this.Unit = new ComboBoxEx();
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label1;
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(175, 15);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(17, 12);
			label2.TabIndex = 2;
			label2.Text = "～";
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(46, 12);
			label1.TabIndex = 0;
			label1.Text = "サイズ(&S)";
			// 
			// OK
			// 
			this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(206, 46);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(85, 23);
			this.OK.TabIndex = 5;
			this.OK.Text = "&OK";
			this.OK.UseVisualStyleBackColor = true;
			// 
			// Cancel
			// 
			this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(297, 46);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(85, 23);
			this.Cancel.TabIndex = 6;
			this.Cancel.Text = "キャンセル(&C)";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// SizeFrom
			// 
			this.SizeFrom.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.SizeFrom.Location = new System.Drawing.Point(64, 12);
			this.SizeFrom.Name = "SizeFrom";
			this.SizeFrom.Size = new System.Drawing.Size(105, 19);
			this.SizeFrom.TabIndex = 1;
			this.SizeFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.SizeFrom.WatermarkText = "下限(指定なしも可)";
			// 
			// SizeTo
			// 
			this.SizeTo.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.SizeTo.Location = new System.Drawing.Point(198, 12);
			this.SizeTo.Name = "SizeTo";
			this.SizeTo.Size = new System.Drawing.Size(105, 19);
			this.SizeTo.TabIndex = 3;
			this.SizeTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.SizeTo.WatermarkText = "上限(指定なしも可)";
			// 
			// Unit
			// 
			this.Unit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Unit.FormattingEnabled = true;
			this.Unit.Location = new System.Drawing.Point(309, 11);
			this.Unit.Name = "Unit";
			this.Unit.Size = new System.Drawing.Size(73, 20);
			this.Unit.TabIndex = 4;
			// 
			// SizeForm
			// 
			this.AcceptButton = this.OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(394, 81);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.SizeFrom);
			this.Controls.Add(this.SizeTo);
			this.Controls.Add(this.Unit);
			this.Controls.Add(label2);
			this.Controls.Add(label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SizeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "サイズ条件";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private TextBoxEx SizeFrom;
		private TextBoxEx SizeTo;
		private ComboBoxEx Unit;
	}
}
