using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A tool bar button whose checked state is drawn by RenderButtonBackground.
	/// </summary>
	public class ToolStripButton : System.Windows.Forms.ToolStripButton {
		/// <summary>
		/// Hooked on the application-wide renderer (ToolStripEx), so it sees every button and acts
		/// only on this class.
		/// </summary>
		internal static void RenderButtonBackground(object sender, ToolStripItemRenderEventArgs e) {
			var item = e.Item as ToolStripButton;
			if (item != null && item.Checked) {
				RenderCheckedBackground(sender, e);
			}
		}

		/// <summary>
		/// Draws the checked look of the professional renderer over the background: the checked
		/// gradient, or the pressed one while the mouse is over the item, inside the selection border.
		/// </summary>
		internal static void RenderCheckedBackground(object sender, ToolStripItemRenderEventArgs e) {
			var renderer = sender as ToolStripProfessionalRenderer;
			var colors = renderer != null ? renderer.ColorTable : new ProfessionalColorTable();
			var item = e.Item;
			var bounds = new Rectangle(Point.Empty, item.Size);
			if (bounds.Width <= 1 || bounds.Height <= 1) {
				return;
			}
			var hot = item.Selected || item.Pressed;
			using (var brush = new LinearGradientBrush(bounds,
				hot ? colors.ButtonPressedGradientBegin : colors.ButtonCheckedGradientBegin,
				hot ? colors.ButtonPressedGradientEnd : colors.ButtonCheckedGradientEnd,
				LinearGradientMode.Vertical)) {
				e.Graphics.FillRectangle(brush, bounds);
			}
			using (var pen = new Pen(colors.ButtonSelectedBorder)) {
				e.Graphics.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
			}
		}
	}
}
