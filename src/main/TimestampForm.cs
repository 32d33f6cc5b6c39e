/*
 * Dialog for editing a file timestamp condition, either as a From/To date range or as a number
 * with a unit and operator, plus which timestamp kind to test. The constructor fills the combo
 * boxes from enum values and loads an existing condition into the controls. Event handlers are
 * attached only in OnShown, so the constructor's own assignments don't trigger re-parsing. From
 * then on, every edit runs TextUpdate, which rebuilds Cond from all inputs, enables OK only when
 * parsing succeeds, and colours the fields that failed.
 */
using System;
using System.Windows.Forms;

using Properties = TresGrep.Properties;
using TresGrep.src.common;
using TresGrep.src.cond;
using TresGrep.src.ctl;

namespace TresGrep.src.main
{
	// *************************************************************************
	//	日時条件
	// *************************************************************************
	class TimestampForm : FormEx
	{
		/// <summary>
		/// The last successfully parsed condition, or null while the inputs don't parse; TextUpdate
		/// replaces it on every edit, so callers read it after the dialog closes.
		/// </summary>
		internal TimestampCond Cond;

		/// <param name="cond">null可</param>
		public TimestampForm(TimestampCond cond)
		{
			this.InitializeComponent();

			this.TimestampType.DataSource = Enum<TimestampCond.TimestampTypeEnum>.GetValues();
			this.Unit.DataSource = Enum<TimestampCond.UnitEnum>.GetValues();
			this.Operator.DataSource = Enum<TimestampCond.OperatorEnum>.GetValues();

			if (cond != null)
			{
				this.Cond = cond;
				this.Cond.CreateFileChecker();

				this.TimestampType.SelectedItem = this.Cond.TimestampType;
				this.optDatetime.Checked = (this.Cond.DatetimeFrom.HasValue || this.Cond.DatetimeTo.HasValue);
				this.DatetimeFrom.Text = XFormat.Format(this.Cond.DatetimeFrom);
				this.DatetimeTo.Text = XFormat.Format(this.Cond.DatetimeTo);
				this.optTimespan.Checked = this.Cond.TimespanValue.HasValue;
				this.TimespanValue.Text = this.Cond.TimespanValue.ToString();
				this.Unit.SelectedItem = this.Cond.Unit;
				this.Operator.SelectedItem = this.Cond.Operator;
			}
			else
			{
				this.TimestampType.SelectedItem = TimestampCond.TimestampTypeEnum.最終更新;
			}

			// Syncs the enabled state of the inputs with the radio buttons and parses once; the
			// null sender skips the digit filter.
			this.CheckedChanged(null, null);
			// Runs after the initial parse so OK stays disabled until the user changes something,
			// even if the loaded condition is valid.
			this.OK.Enabled = false;
		}
		protected override void OnShown(EventArgs be)
		{
			base.OnShown(be);

			// Subscribed here rather than in the constructor so that loading the fields from a
			// condition doesn't re-enter TextUpdate.
			this.optDatetime.CheckedChanged += this.CheckedChanged;
			this.optTimespan.CheckedChanged += this.CheckedChanged;

			this.DatetimeFrom.TextChanged += this.TextUpdate;
			this.DatetimeTo.TextChanged += this.TextUpdate;
			this.TimespanValue.TextChanged += this.TextUpdate;
			this.Unit.SelectedIndexChanged += this.TextUpdate;
			this.Operator.SelectedIndexChanged += this.TextUpdate;
			this.TimestampType.SelectedIndexChanged += this.TextUpdate;

			this.DatetimeFrom.Validated += this.Format;
			this.DatetimeTo.Validated += this.Format;
		}

		// =====================================================================

		private void CheckedChanged(object sender, EventArgs e)
		{
			this.DatetimeFrom.Enabled = this.optDatetime.Checked;
			this.DatetimeTo.Enabled = this.optDatetime.Checked;
			if (this.optDatetime.Checked)
			{
				this.DatetimeFrom.Focus();
			}

			this.TimespanValue.Enabled = this.optTimespan.Checked;
			this.Unit.Enabled = this.optTimespan.Checked;
			this.Operator.Enabled = this.optTimespan.Checked;
			if (this.optTimespan.Checked)
			{
				this.TimespanValue.Focus();
			}

			this.TextUpdate(sender, e);
		}
		/// <summary>
		/// Rewrites parseable date text into the XFormat layout once the box loses focus; text that
		/// doesn't parse is left as typed, so it stays flagged.
		/// </summary>
		private void Format(object sender, EventArgs e)
		{
			DateTime temp;
			if (DateTime.TryParse((sender as TextBox).Text, out temp))
			{
				(sender as TextBox).Text = XFormat.Format(temp);
			}
		}
		
		// =====================================================================

		private void TextUpdate(object sender, EventArgs e)
		{
			if (sender == this.TimespanValue)
			{
				// Strips every character that isn't an ASCII digit, so pasted text like "1a2"
				// becomes "12".
				this.TimespanValue.Text = TextUtil.Correct(this.TimespanValue.Text, "0123456789");
			}

			// The radio state decides which group of fields TryParse uses; flags reports the
			// fields it rejected.
			this.Cond = TimestampCond.TryParse(
				this.optTimespan.Checked,
				this.DatetimeFrom.Text, this.DatetimeTo.Text,
				this.TimespanValue.Text, (TimestampCond.UnitEnum)this.Unit.SelectedValue, (TimestampCond.OperatorEnum)this.Operator.SelectedValue,
				out var flags);
			this.OK.Enabled = (this.Cond != null);

			this.Color(this.TimespanValue, flags.HasFlag(TimestampCond.Fields.TimespanValue));
			this.Color(this.DatetimeFrom, flags.HasFlag(TimestampCond.Fields.DatetimeFrom));
			this.Color(this.DatetimeTo, flags.HasFlag(TimestampCond.Fields.DatetimeTo));

			if (this.Cond != null)
			{
				// TimestampType isn't an input to TryParse, so it is copied onto the new condition
				// here; otherwise each re-parse would drop the selection.
				this.Cond.TimestampType = (TimestampCond.TimestampTypeEnum)this.TimestampType.SelectedItem;
				// Mirrors the parsed result back into the inactive group: span mode shows the
				// computed From/To dates, while date mode shows the span value as text, which is
				// empty when it is null.
				if (this.Cond.TimespanValue.HasValue)
				{
					this.DatetimeFrom.Text = XFormat.Format(this.Cond.DatetimeFrom);
					this.DatetimeTo.Text = XFormat.Format(this.Cond.DatetimeTo);
				}
				else
				{
					this.TimespanValue.Text = this.Cond.TimespanValue.ToString();
				}
			}
		}
		private void Color(Control c, bool error)
		{
			// A flagged field that is empty gets the warning colour and a flagged non-empty field
			// gets the error colour, e.g. blank "n" → BackColor_Warn, while unparseable "2x" →
			// BackColor_Error.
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
			this.TimespanValue = new TextBoxEx();
			this.DatetimeTo = new TextBoxEx();
			this.DatetimeFrom = new TextBoxEx();
			this.optTimespan = new System.Windows.Forms.RadioButton();
			this.optDatetime = new System.Windows.Forms.RadioButton();
			this.Operator = new ComboBoxEx();
			this.Unit = new ComboBoxEx();
			this.TimestampType = new ComboBoxEx();
			System.Windows.Forms.Label label2;
			System.Windows.Forms.Label label1;
			label2 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(229, 49);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(17, 12);
			label2.TabIndex = 4;
			label2.Text = "～";
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 15);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(46, 12);
			label1.TabIndex = 0;
			label1.Text = "項目(&W)";
			// 
			// OK
			// 
			this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(206, 106);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(85, 23);
			this.OK.TabIndex = 10;
			this.OK.Text = "&OK";
			this.OK.UseVisualStyleBackColor = true;
			// 
			// Cancel
			// 
			this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(297, 106);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(85, 23);
			this.Cancel.TabIndex = 11;
			this.Cancel.Text = "キャンセル(&C)";
			this.Cancel.UseVisualStyleBackColor = true;
			// 
			// TimespanValue
			// 
			this.TimespanValue.Enabled = false;
			this.TimespanValue.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.TimespanValue.Location = new System.Drawing.Point(103, 72);
			this.TimespanValue.MaxLength = 5;
			this.TimespanValue.Name = "TimespanValue";
			this.TimespanValue.Size = new System.Drawing.Size(60, 19);
			this.TimespanValue.TabIndex = 7;
			this.TimespanValue.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.TimespanValue.WatermarkText = "n";
			// 
			// DatetimeTo
			// 
			this.DatetimeTo.Enabled = false;
			this.DatetimeTo.Location = new System.Drawing.Point(252, 46);
			this.DatetimeTo.Name = "DatetimeTo";
			this.DatetimeTo.Size = new System.Drawing.Size(120, 19);
			this.DatetimeTo.TabIndex = 5;
			this.DatetimeTo.WatermarkText = "To(指定なしも可)";
			// 
			// DatetimeFrom
			// 
			this.DatetimeFrom.Enabled = false;
			this.DatetimeFrom.Location = new System.Drawing.Point(103, 46);
			this.DatetimeFrom.Name = "DatetimeFrom";
			this.DatetimeFrom.Size = new System.Drawing.Size(120, 19);
			this.DatetimeFrom.TabIndex = 3;
			this.DatetimeFrom.WatermarkText = "From(指定なしも可)";
			// 
			// optTimespan
			// 
			this.optTimespan.AutoSize = true;
			this.optTimespan.Location = new System.Drawing.Point(12, 72);
			this.optTimespan.Name = "optTimespan";
			this.optTimespan.Size = new System.Drawing.Size(73, 16);
			this.optTimespan.TabIndex = 6;
			this.optTimespan.TabStop = true;
			this.optTimespan.Text = "日数等(&2)";
			this.optTimespan.UseVisualStyleBackColor = true;
			// 
			// optDatetime
			// 
			this.optDatetime.AutoSize = true;
			this.optDatetime.Location = new System.Drawing.Point(12, 47);
			this.optDatetime.Name = "optDatetime";
			this.optDatetime.Size = new System.Drawing.Size(85, 16);
			this.optDatetime.TabIndex = 2;
			this.optDatetime.TabStop = true;
			this.optDatetime.Text = "指定日時(&1)";
			this.optDatetime.UseVisualStyleBackColor = true;
			// 
			// Operator
			// 
			this.Operator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Operator.Enabled = false;
			this.Operator.FormattingEnabled = true;
			this.Operator.Location = new System.Drawing.Point(235, 71);
			this.Operator.Name = "Operator";
			this.Operator.Size = new System.Drawing.Size(80, 20);
			this.Operator.TabIndex = 9;
			// 
			// Unit
			// 
			this.Unit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Unit.Enabled = false;
			this.Unit.FormattingEnabled = true;
			this.Unit.Location = new System.Drawing.Point(169, 71);
			this.Unit.Name = "Unit";
			this.Unit.Size = new System.Drawing.Size(60, 20);
			this.Unit.TabIndex = 8;
			// 
			// TimestampType
			// 
			this.TimestampType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TimestampType.FormattingEnabled = true;
			this.TimestampType.Location = new System.Drawing.Point(64, 12);
			this.TimestampType.Name = "TimestampType";
			this.TimestampType.Size = new System.Drawing.Size(121, 20);
			this.TimestampType.TabIndex = 1;
			// 
			// TimestampForm
			// 
			this.AcceptButton = this.OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(394, 141);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.TimespanValue);
			this.Controls.Add(this.DatetimeTo);
			this.Controls.Add(this.DatetimeFrom);
			this.Controls.Add(this.optTimespan);
			this.Controls.Add(this.optDatetime);
			this.Controls.Add(this.Operator);
			this.Controls.Add(this.Unit);
			this.Controls.Add(this.TimestampType);
			this.Controls.Add(label2);
			this.Controls.Add(label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TimestampForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "日時条件";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button Cancel;
		private TextBoxEx TimespanValue;
		private TextBoxEx DatetimeTo;
		private TextBoxEx DatetimeFrom;
		private System.Windows.Forms.RadioButton optTimespan;
		private System.Windows.Forms.RadioButton optDatetime;
		/// <summary>
		/// Operator and Unit are bound to enum value lists in the constructor, which is why
		/// TextUpdate can cast their SelectedValue straight to the enum types.
		/// </summary>
		private ComboBoxEx Operator;
		private ComboBoxEx Unit;
		private ComboBoxEx TimestampType;
	}
}
