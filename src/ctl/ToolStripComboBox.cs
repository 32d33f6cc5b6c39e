using System.Windows.Forms;

namespace TresGrep.src.ctl {
	/// <summary>
	/// A tool strip item hosting a ComboBoxEx. It derives from ToolStripControlHost, because the
	/// framework's ToolStripComboBox cannot be given another combo box.
	/// </summary>
	public class ToolStripComboBox : ToolStripControlHost {
		public ToolStripComboBox() : base(new ComboBoxEx()) {
		}

		public ComboBoxEx ComboBox {
			get { return (ComboBoxEx)Control; }
		}

		public ComboBoxStyle DropDownStyle {
			get { return ComboBox.DropDownStyle; }
			set { ComboBox.DropDownStyle = value; }
		}

		public FlatStyle FlatStyle {
			get { return ComboBox.FlatStyle; }
			set { ComboBox.FlatStyle = value; }
		}
	}
}
