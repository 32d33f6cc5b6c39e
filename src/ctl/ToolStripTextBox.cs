using System.Drawing;
using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A tool strip item hosting a TextBoxEx. It derives from ToolStripControlHost, because the
	/// framework's ToolStripTextBox cannot be given another text box.
	/// </summary>
	public class ToolStripTextBox : ToolStripControlHost {
		public ToolStripTextBox() : base(new TextBoxEx()) {
		}

		public TextBoxEx TextBox {
			get { return (TextBoxEx)Control; }
		}

		/// <summary>
		/// As with the framework's ToolStripTextBox, the width given to the item is kept; a text
		/// box's own preferred width would shrink it to its text. The height is the text box's own.
		/// </summary>
		public override Size GetPreferredSize(Size constrainingSize) {
			var size = base.GetPreferredSize(constrainingSize);
			size.Width = TextBox.Width + Padding.Horizontal;
			return size;
		}

		public bool Multiline {
			get { return TextBox.Multiline; }
			set { TextBox.Multiline = value; }
		}
	}
}
