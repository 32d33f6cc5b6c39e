/*
 * Builds one shared context menu of regex snippets, created on first access, and inserts the
 * chosen snippet into the TextBox or ComboBox on which the menu was opened. The menu definition
 * comes from a resource string, unless TresGrep_Regex.txt next to the entry assembly exists and
 * reads as text. Init disposes the cached menu so the next access rebuilds it. Each item stores
 * its snippet in Tag, and Insert substitutes the current selection for "●".
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TresGrep.src.ctl;
using TresGrep.src.common;
using System.IO;

namespace TresGrep.src.main
{
	internal static class InsertRegexMenu
	{
		// 正規表現挿入メニューアイテムを使いまわす
		private static ContextMenuStrip ContextMenuStripEx;

		internal static void Init()
		{
			if (ContextMenuStripEx != null)
			{
				ContextMenuStripEx.Dispose();
				ContextMenuStripEx = null;
			}
		}

		internal static ContextMenuStrip ContextMenuStrip
		{
			get
			{
				// 初回確保
				if (ContextMenuStripEx == null)
				{
					var cms = new ContextMenuStripEx();
					ToolStripMenuItemEx curmenu = null;
					var items = Properties.Resources.Regex;

					// 外部ファイルがあれば優先
					string path = PathUtil.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "TresGrep_Regex.txt";
					var file = new FileInfo( path );
					if( file.Exists)
					{
						using( var reader = new Xdoc2txtUtil.FileReader( null, false))
						{
							if( reader.Read( file) is Hnx8.ReadJEnc.CharCode.Text)
								items = reader.Text;
						}
					}

					foreach (var s in LinebreakUtil.Split(items, StringSplitOptions.None))
					{
						// A line starting with a tab is a continuation of the previous item:
						// prefixing "#" makes it split like an item line, so its text lands in
						// tabs[1]. Any line whose first token is not "#" ends the current item.
						var tabs = (s.StartsWith("\t") ? "#" + s : s).
							Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
						if (tabs.Length == 0 || tabs[0] != "#")
						{
							curmenu = null;
						}
						else
						if (curmenu != null && s.StartsWith("\t") && 2 <= tabs.Length)
						{
							curmenu.ToolTipText = curmenu.ToolTipText + Environment.NewLine + tabs[1];
						}
						else
						if (tabs.Length < 3)
						{
							// A "#" line with fewer than three tokens (no snippet plus label)
							// becomes a separator.
							cms.Items.Add(new ToolStripSeparator());
							curmenu = null;
						}
						else
						{
							var ins = tabs[1];
							// The token "改行" stands for CRLF; such items show only their label,
							// without the snippet text in front.
							if (ins == "改行")
								ins = "\r\n";

							curmenu = new ToolStripMenuItemEx(
								(ins == "\r\n" ? "" : tabs[1] + "　　") + tabs[2], Insert);
							curmenu.Tag = ins;
							curmenu.ToolTipText = tabs.Length > 3 ? tabs[3] : null;

							cms.Items.Add(curmenu);
							curmenu.MouseEnter += MouseEnter;
						}
					}

					cms.Items.Add(new ToolStripMenuItemEx("正規表現検索について(&A)", Properties.Resources.Help,
						(sender, e) =>
						{
							// ContextMenuStrip here is this class's own static property, so
							// SourceControl is the control the shared menu was opened on.
							var form = ContextMenuStrip.SourceControl.FindForm() as MainForm;
							if (form != null)
								form.UcPreview.Show("TresGrepの正規表現検索について", Properties.Resources.Regex);
						}));

					ContextMenuStripEx = cms;
				}

				return ContextMenuStripEx;
			}
		}

		private static void MouseEnter(object sender, EventArgs e)
		{
			ContextMenuStripEx.ShowItemToolTips = ToolHint.ShowItemToolTips(
				(ToolHintDisplayStyle)Properties.Settings.Default.ToolHintDisplayStyle);
		}

		private static void Insert(object sender,  EventArgs e)
		{
			var menu = sender as ToolStripMenuItemEx;
			if (menu != null)
			{
				var con = ContextMenuStripEx.SourceControl;
				var ins = menu.Tag as string;
				// selpos is measured in the unreplaced snippet, so only the first "●" decides
				// where the reselection starts.
				var selpos = ins.IndexOf("●");
				if (con is TextBox)
				{
					var box = con as TextBox;
					var selbeg = box.SelectionStart;
					var seltxt = box.SelectedText;
					box.Paste(ins.Replace("●", seltxt));
					// For example, snippet "(●)" with "ab" selected at position 5 pastes "(ab)",
					// and selpos 1 reselects positions 6 to 8, which is the "ab".
					if (0 <= selpos)
						box.Select(selbeg + selpos, seltxt.Length);
				}
				else if (con is ComboBox)
				{
					var box = con as ComboBox;
					var selbeg = box.SelectionStart;
					var seltxt = box.SelectedText;
					box.SelectedText = ins.Replace("●", seltxt);
					if (0 <= selpos)
						box.Select(selbeg + selpos, seltxt.Length);
				}
			}
		}
	}
}
