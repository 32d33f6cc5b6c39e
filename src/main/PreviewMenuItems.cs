/*
 * Decides which preview menu items can be used, and builds the submenu that sets how the list and
 * preview panes are split. SetEnabled reads the browser selection, whether this menu is open, and
 * the Enabled state of the preview's Open control. SendKeys forwards a key string stored in a menu
 * item's Tag to the embedded browser. SetSplitter refills the form's shared drop-down each time it
 * is called, so its check marks always match the split container's current state.
 */
using System;
using System.Windows.Forms;
using TresGrep.src.ctl;
using TresGrep.Properties;

namespace TresGrep.src.main
{
	partial class MainForm
	{
		partial class Def
		{
			/// <summary>
			/// プレビュー設定
			/// </summary>
			internal partial class PreviewMenuItems : FixedMenuBase
			{
				/// <summary>
				/// メニューイベント設定
				/// </summary>
				public void SetEnabled()
				{
					// 選択文字列系は、メニュー表示中は強制抑止
					var f = MainForm.UcPreview.WebBrowserEx.Selected() || !MainForm.PreviewMenu.DropDown.Visible;
					// While this menu is closed copy and grep-selection stay enabled, so their
					// shortcuts work; while it is open they follow the browser selection.
					コピー.Enabled = (f);
					選択テキストでさらにGrep.Enabled = (f);
					// Select-all is only greyed out, while the viewer and print items below are
					// hidden through Available and drop out of the menu layout.
					すべて選択.Enabled = MainForm.UcPreview.Open.Enabled;
					外部ビューアで開く.Available = MainForm.UcPreview.Open.Enabled;
					外部ビューア選択.Available = MainForm.UcPreview.Open.Enabled;
					印刷.Available = MainForm.UcPreview.Open.Enabled;
					印刷プレビュー.Available = MainForm.UcPreview.Open.Enabled;
				}

				/// <summary>
				/// ウィンドウレベルの特殊キー押下をブラウザーに送る
				/// </summary>
				private void SendKeys(object sender, EventArgs e)
				{
					var item = sender as ToolStripMenuItem;
					// The key sequence to send is carried as a string in the clicked item's Tag.
					var keys = item.Tag as string;
					MainForm.UcPreview.WebBrowserEx.SendKeys(keys);
				}

				/// <summary>
				/// 分割レイアウト設定
				/// </summary>
				private void SetSplitter(object sender, EventArgs e)
				{
					// MainForm.DropDown is a single drop-down shared by several menus, so it is
					// cleared and filled again on each call.
					var d = MainForm.DropDown;
					d.Items.Clear();
					// The orientation handlers call the form's parameterless SetSplitter first,
					// then the overload with the chosen orientation; the check mark shows the
					// current orientation.
					d.Items.Add(new ToolStripMenuItemEx("上下に分割(&U)",
						 delegate(object s2, EventArgs e2) { MainForm.SetSplitter(); MainForm.SetSplitter(Orientation.Horizontal); }) { CheckState = (MainForm.SplitContainer.Orientation == Orientation.Horizontal ? CheckState.Checked : CheckState.Unchecked) });
					d.Items.Add(new ToolStripMenuItemEx("左右に分割(&L)",
						 delegate(object s2, EventArgs e2) { MainForm.SetSplitter(); MainForm.SetSplitter(Orientation.Vertical); }) { CheckState = (MainForm.SplitContainer.Orientation == Orientation.Vertical ? CheckState.Checked : CheckState.Unchecked) });
					d.Items.Add(new ToolStripSeparator());
					// These three items choose which panel keeps its size when the window is
					// resized; exactly one of them is checked, matching SplitContainer.FixedPanel.
					d.Items.Add(new ToolStripMenuItemEx("一覧表示エリアサイズを固定(&1)",
						 delegate(object s2, EventArgs e2) { MainForm.SplitContainer.FixedPanel = FixedPanel.Panel1; }) { CheckState = (MainForm.SplitContainer.FixedPanel == FixedPanel.Panel1 ? CheckState.Checked : CheckState.Unchecked) });
					d.Items.Add(new ToolStripMenuItemEx("プレビュー欄サイズを固定(&2)",
						 delegate(object s2, EventArgs e2) { MainForm.SplitContainer.FixedPanel = FixedPanel.Panel2; }) { CheckState = (MainForm.SplitContainer.FixedPanel == FixedPanel.Panel2 ? CheckState.Checked : CheckState.Unchecked) });
					d.Items.Add(new ToolStripMenuItemEx("一覧／プレビュー欄比率を維持(&0)",
						 delegate(object s2, EventArgs e2) { MainForm.SplitContainer.FixedPanel = FixedPanel.None; }) { CheckState = (MainForm.SplitContainer.FixedPanel == FixedPanel.None ? CheckState.Checked : CheckState.Unchecked) });
				}
			}
		}
	}
}
