/*
 * Previews the selected search result in an embedded browser: a whole file, a single match line,
 * or plain text, shown as HTML with marked spans and a header of file facts. Current holds the
 * object being shown, and GrepFile is set only while that file's full text is rendered, so a move
 * to another match of the same file passes just an index instead of rebuilding the HTML. OnShown
 * must run first: it wires the toolbar and starts the blank navigation after which Init turns
 * true. The Open button and its drop-down, rebuilt on each opening, hand Current to an external
 * viewer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Hnx8.ReadJEnc;
using TresGrep.Properties;
using TresGrep.src.common;
using TresGrep.src.config;
using TresGrep.src.ctl;
using TresGrep.src.result;
using TresGrep.src.viewer;

namespace TresGrep.src.main {
	public class UcPreview : UserControl {
		/// <summary>
		/// Callback index for the settings link; it is negative, so it cannot collide with match
		/// indexes, which start at 0.
		/// </summary>
		private const int CALLBACK_INDEX_SETTINGDIALOG = -1;
		/// <summary>
		/// Volatile because it is set on a thread-pool thread and read on the UI thread.
		/// </summary>
		private volatile bool Init = false;
		/// <summary>
		/// Holds a string, GrepFile, GrepMatch or null; the wait loops compare it after DoEvents to
		/// notice that a newer selection has replaced the one they are loading.
		/// </summary>
		private volatile object Current = null;
		/// <summary>
		/// File whose full text is currently rendered, else null; each file render clears it first
		/// and sets it only after a full-text render succeeds.
		/// </summary>
		private GrepFile GrepFile = null;
		/// <summary>
		/// Matches of the current file whether Current is the file or one of its matches; null for
		/// plain text or nothing.
		/// </summary>
		private GrepMatch[] GrepMatch {
			get {
				return
					Current is GrepFile ? (Current as GrepFile).GrepMatch :
					Current is GrepMatch ? (Current as GrepMatch).File.GrepMatch :
					null;
			}
		}
		/// <summary>
		/// Menu owned by MainForm and shared with it; DropDownOpening clears and refills it on each
		/// opening.
		/// </summary>
		private ContextMenuStripEx DropDown {
			get { return MainForm.DropDown; }
		}
		private MainForm MainForm;
		private ExtViewer ExtViewer = null;

		internal ToolStripMenuItemEx エクスプローラーで選択;
		internal ToolStripMenuItemEx 外部ビューア追加;

		private System.ComponentModel.IContainer components = null;
		private ToolStripEx ToolStrip;
		internal ctl.ToolStripSplitButton Open;
		internal ctl.ToolStripTextBox Title;
		internal ctl.ToolStripButton First;
		internal ctl.ToolStripButton Last;
		internal ctl.ToolStripButton PreviewOnSight;
		internal ctl.ToolStripButton PreviewAll;
		internal WebBrowserEx WebBrowserEx;
		private TextBox FileInfo;

		/// <summary>
		/// Open, First and Last stay disabled until something is shown.
		/// </summary>
		public UcPreview() {
			Program.Log("new Preview()");
			InitializeComponent();
			Title.TextBox.ReadOnly = true;
			Title.Text = Program.FileDescription;
			First.Enabled = Last.Enabled = Open.Enabled = false;
			PreviewAll.CheckOnClick = true;
		}

		/// <summary>
		/// The error handler is detached before it is attached again, so repeated calls leave a
		/// single handler on the window.
		/// </summary>
		internal void UpdateDesign() {
			Title.TextBox.Font = Settings.Default.Font_Cond;
			FileInfo.Font = Settings.Default.Font_Cond;
			FileInfo.ForeColor = Settings.Default.ForeColor_Preview;
			FileInfo.BackColor = Settings.Default.BackColor_Preview;
			if (Init) {
				if (WebBrowserEx.Document != null && WebBrowserEx.Document.Window != null) {
					WebBrowserEx.Document.Window.Error -= Error;
				}
				if (WebBrowserEx.Document != null) {
					PreviewHtmlUtil.Init(WebBrowserEx, CallBack).Window.Error += Error;
				}
				WebBrowserEx.EnableFind = true;
				// Branch order matters: a fully rendered file is redrawn with force so it stays
				// full, keeping the selected match if Current is one.
				if (Current is string) {
					Show(Title.Text, Current as string);
				} else if (GrepFile != null) {
					Show(GrepFile, Current as GrepMatch, true);
				} else if (Current is GrepFile) {
					var f = Current as GrepFile;
					// Current is cleared because Show(GrepFile) returns early when the file equals
					// Current.
					Current = null;
					Show(f);
				} else if (Current is GrepMatch) {
					var m = Current as GrepMatch;
					Current = null;
					Show(m);
				}
			}
		}

		internal void OnShown(MainForm f) {
			MainForm = f;
			ExtViewer = ExtViewer.Get(CharCode.UTF8, null);
			// Navigation is queued off the UI thread and run on it; Init turns true only afterwards,
			// and until then every Show returns without rendering. UpdateDesign is then run on the
			// UI thread to render what became current meanwhile.
			ThreadPool.QueueUserWorkItem((state) => {
				ThreadUtil.Invoke(this, new MethodInvoker(() => WebBrowserEx.Navigate("about:blank")));
				Init = true;
				ThreadUtil.Invoke(this, new MethodInvoker(UpdateDesign));
			});
			// explorer.exe with "/select," opens the folder with the file highlighted; the path is
			// quoted so spaces survive.
			エクスプローラーで選択 = new ToolStripMenuItemEx("エクスプローラーで選択(&;)", Resources.Folder, (Object sender, EventArgs e) => {
				GrepFile file = Current is GrepMatch ? (Current as GrepMatch).File : Current as GrepFile;
				if (file != null) {
					Process.Start("explorer.exe", "/select,\"" + file.FileInfo.FullName + "\"");
				}
			});
			外部ビューア追加 = new ToolStripMenuItemEx("外部ビューア追加(&A)", ExtViewerForm);
			// Alt+double-click on the title saves the rendered HTML to a timestamped file for
			// inspection.
			Title.DoubleClick += (sender, e) => {
				if ((ModifierKeys & Keys.Alt) == Keys.Alt && WebBrowserEx.Document != null) {
					using (StreamWriter sw = new StreamWriter(Program.GetFullPath("PreviewHtml_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".htm"), false)) {
						sw.WriteLine(WebBrowserEx.Document.Body.Parent.OuterHtml);
					}
				}
			};
			PreviewOnSight.Click += (sender, e) => {
				MainForm.UcCond.CondHistories.PreviewOnSight = PreviewOnSight.Checked;
				MainForm.UcCond.CondHistories.Save();
			};
			// CheckOnClick is false only after a text file was shown without its full text; the
			// button then acts as a one-shot request and forces the full render.
			PreviewAll.Click += (sender, e) => {
				if (PreviewAll.CheckOnClick == false) {   // 前回のチェック状態だったとき
					GrepMatch match = Current as GrepMatch;
					GrepFile file = match == null ? Current as GrepFile : match.File;
					Show(file, match, true);
				}
				MainForm.UcCond.CondHistories.PreviewAll = PreviewAll.Checked;
				MainForm.UcCond.CondHistories.Save();
			};
			// First and Last are enabled only when the match array is non-empty (see Show(string,
			// int?)), so index 0 exists here.
			First.Click += (sender, e) => {
				Select(GrepMatch[0]);
			};
			Last.Click += (sender, e) => {
				Select(GrepMatch[GrepMatch.Length - 1]);
			};
			Open.ButtonClick += (sender, e) => {
				Execute(ExtViewer);
			};
			Open.DropDown = DropDown;
			Open.DropDownOpening += (sender, e) => {
				DropDownOpening(true);
			};
		}

		/// <summary>
		/// Called from links in the rendered HTML with the index those links carry.
		/// </summary>
		public void CallBack(int index) {
			// Index -1 comes from the "設定変更" link built with PreviewHtmlUtil.Append(sb, CALLBACK_INDEX_SETTINGDIALOG, ...).
			if (index == CALLBACK_INDEX_SETTINGDIALOG) {
				ConfigForm.Show(ConfigForm.Tab.表示); // 設定ダイアログ表示
				return;
			}
			// With no matches the page is plain text, whose links are URLs; the element's text is
			// passed straight to Process.Start.
			var matches = GrepMatch;
			if (matches == null) {   // 非テキストの場合
				Process.Start(WebBrowserEx.Document.GetElementById("idx" + index).InnerText);
				return;
			}
			var match = matches[index];
			// クリックした箇所に再表示
			if (Current == match && !PreviewAll.CheckOnClick) {
				Show(match.File, match, true);
			} else {
				Select(match);
			}
		}
		// マッチ位置を表示し、画面の選択位置も変更する
		private void Select(GrepMatch match) {
			// A match with no file is not selected in the main list, but it is still shown.
			if (match.File != null) {
				MainForm.Select(match);
			}
			Show(match);
		}

		/// <summary>
		/// With all false, the separator and the "add viewer" item are left off.
		/// </summary>
		internal void DropDownOpening(bool all = true) {
			DropDown.Items.Clear();
			// A folder gets only the Explorer item, since no viewer applies.
			if (Current is GrepFile && (Current as GrepFile).CharCode is GrepFolder.FileType) {   // フォルダの場合
				DropDown.Items.Add(エクスプローラーで選択);
				return;
			}
			bool explorer = Current is GrepFile || Current is GrepMatch;
			foreach (ToolStripItem item in MenuItem(Execute, explorer)) {
				DropDown.Items.Add(item);
			}
			if (all) {
				if (explorer) {
					DropDown.Items.Add(new ToolStripSeparator() { Enabled = false });
				}
				DropDown.Items.Add(外部ビューア追加);
			}
		}

		// ファイルのコンテキストメニュー
		internal IEnumerable<ToolStripItem> MenuItem(EventHandler onClick, bool explorer) {
			// Hidden-type viewers are listed only while Shift is held; a disabled separator
			// follows each type that produced at least one item.
			foreach (var type in Enum<ExtViewer.TypeEnum>.GetValues()) {
				if (type != ExtViewer.TypeEnum.非表示 || ModifierKeys.HasFlag(Keys.Shift)) {
					bool separator = false;
					foreach (var v in ExtViewer.Items(type)) {
						var item = MenuItem(v);
						item.Click += onClick;
						yield return item;
						separator = true;
					}
					if (separator) {
						yield return new ToolStripSeparator() { Enabled = false };
					}
				}
			}
			// This runs only when the caller enumerates to the end, so the Explorer item lands
			// after every yielded item.
			if (explorer) {
				DropDown.Items.Add(エクスプローラーで選択);   // マッチ行などの場合の
			}
		}

		// MainFormのリストなどにクリックで開くメニューを付与
		private ToolStripMenuItemEx MenuItem(ExtViewer v) {
			// Path comparison ignores case, so the configured default viewer is checked even if
			// its stored casing differs.
			bool isDefaultViewer = String.Equals(v.FullPath, MainForm.UcCond.CondHistories.ExtViewer, StringComparison.OrdinalIgnoreCase);
			ToolStripMenuItemEx item = new ToolStripMenuItemEx(v.ViewerName) {
				Tag = v,
				Image = v.Image,
				ShortcutKeyDisplayString = "<" + v.Type.ToString() + ">",
				Checked = isDefaultViewer,
			};
			if (ToolHint.ShowItemToolTips((ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle)) {
				item.ToolTipText = v.ViewerName + "で開きます。";
				if (isDefaultViewer) {
					item.ToolTipText += "（テキスト既定ビューアです）";
				}
				item.ToolTipText += Environment.NewLine + "右クリックでビューア設定を変更します。";
			}
			var list = new List<ToolStripMenuSubItem>();
			if (v.Type == ExtViewer.TypeEnum.テキスト || v.Type == ExtViewer.TypeEnum.バイナリ) {
				// Only text and binary viewers can be the default; choosing the item toggles it,
				// storing null to clear it, then saves and refreshes the Open button.
				list.Add(new ToolStripMenuSubItem(isDefaultViewer ? "テキスト既定ビューアを解除(&R)" : "テキスト既定ビューアにする(&R)", (object sender, EventArgs e) => {
					MainForm.UcCond.CondHistories.ExtViewer = isDefaultViewer ? null : v.FullPath;
					MainForm.UcCond.CondHistories.Save();
					UpdateViewer();
				}));
			}
			list.Add(new ToolStripMenuSubItem("設定変更(&E)", ExtViewerForm, Keys.F2, "一覧でF2"));
			list.Add(new ToolStripMenuSubItem("削除(&D)", (object sender, EventArgs e) => {
				// Holding Shift skips the confirmation.
				if ((ModifierKeys & Keys.Shift) != Keys.Shift && DialogResult.No == MessageBox.Show("外部ビューア「" + v.ViewerName + "」を削除しますか？",
					Program.FileDescription, MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
					return;
				}
				// With no shortcut path the result stays None, so there is no Cancel exit and no
				// shortcut deletion; otherwise only the file name after the last backslash is
				// shown, e.g. "...\Viewer.lnk" gives "Viewer.lnk".
				var result = string.IsNullOrEmpty(v.LnkPath) ? DialogResult.None : MessageBox.Show(
					"Windows「送る」メニューの " + v.LnkPath.Substring(v.LnkPath.LastIndexOf('\\') + 1) + " も一緒に削除しますか？" + Environment.NewLine +
					"（削除しないと、次回TresGrep起動時にこのビューアが再登録されます）",
					Program.FileDescription, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (result == DialogResult.Cancel) {
					return;
				}
				ExtViewer.Remove(v);
				UpdateViewer();
				if (result == DialogResult.Yes) {
					string err = ShortcutFile.Delete(v.LnkPath);
					if (err != null) {
						MessageBox.Show(err, Program.FileDescription + " ショートカット削除エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}, Keys.Delete, "一覧でDelete"));
			item.SubItems = list.ToArray();
			return item;
		}

		/// <summary>
		/// The sender's Tag is the viewer to edit; the add item has no Tag, so the form gets null.
		/// </summary>
		private void ExtViewerForm(object sender, EventArgs e) {
			using (var f = new ExtViewerForm((sender as ToolStripItem)?.Tag as ExtViewer)) {
				f.Location = PointToScreen(FileInfo.Location);
				// Keeps the dialog's right edge at this control's right edge: with Width 400 and a
				// 500-wide dialog, Left moves 100 to the left.
				if (Width < f.Width) {
					f.Left = f.Location.X - (f.Width - Width);
				}
				if (f.ShowDialog() == DialogResult.OK) {
					ExtViewer.Add(f.viewer);
					UpdateViewer();
				}
			}
		}
		/// <summary>
		/// After opening, the viewer is passed to ExtViewer.Add and the Open button is refreshed.
		/// </summary>
		private void Execute(object sender, EventArgs e) {
			var v = (sender as ToolStripMenuItem).Tag as ExtViewer;
			Execute(v);
			ExtViewer.Add(v);
			UpdateViewer();
		}
		private bool Execute(ExtViewer viewer) {
			bool ret;
			if (viewer == null) {
				return false;
			}
			// Plain text is first written to a .txt file named after the title, spaces turned to
			// underscores, and that path is passed quoted.
			if (Current is string) {
				var fn = Program.GetFullPath(Title.Text.Replace(' ', '_') + ".txt");
				try {
					using (var sw = new StreamWriter(fn)) {
						sw.Write(Current as string);
					}
					ret = viewer.Open(new string[] { "\"" + fn + "\"" });
				} catch (IOException ex) {
					MessageBox.Show("外部ビューアで開けません：" + Environment.NewLine + ex.Message, Program.FileDescription, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			} else if (Current is GrepMatch) {
				return viewer.Open(new GrepMatch[] { Current as GrepMatch });

			} else if (Current is GrepFile) {
				return viewer.Open(new GrepFile[] { Current as GrepFile });
			} else {   // Countなど
				return false;
			}
			return ret;
		}

		internal void UpdateViewer() {
			// Nothing to open while the button is disabled, so the viewer choice is left as it is.
			if (!Open.Enabled) {
				return;
			}
			// Plain text and nothing shown both count as UTF8N when choosing a viewer.
			CharCode charCode =
				Current is GrepFile ? (Current as GrepFile).CharCode :
				Current is GrepMatch ? (Current as GrepMatch).File.CharCode :
				CharCode.UTF8N;
			var v = ExtViewer.Get(charCode, MainForm.UcCond.CondHistories.ExtViewer);
			ExtViewer = v;
			Open.Image = v == null ? Resources.File : v.Image;
			// "!" marks the button when the content is text and the configured default viewer is
			// still registered.
			Open.Text = charCode is CharCode.Text && MainForm.UcCond.CondHistories.ExtViewer != null && ExtViewer.Find(MainForm.UcCond.CondHistories.ExtViewer) != null ? "!" : "";
			// オススメにマークを付ける
			Open.DefaultItem = Open;
		}

		internal void Show(string title, string text) {
			// URLはリンクを付ける
			var mcs = Regex.Matches(text, @"(https?|ftp)(:\/\/[-_.!~*\'()a-zA-Z0-9;\/?:\@&=+\$,%#]+)");
			var ms = new PreviewHtmlUtil.Match[mcs.Count];
			for (int i = 0; i < mcs.Count; i++) {
				ms[i] = new PreviewHtmlUtil.Match() { Index = mcs[i].Index, Length = mcs[i].Length, CssClass = "url" };
			}
			Current = text;
			// Clearing GrepFile makes a later Show(GrepMatch) reload its file rather than pass
			// only an index.
			GrepFile = null;
			PreviewAll.CheckOnClick = true;
			FileInfo.BackColor = Settings.Default.BackColor_Preview;
			FileInfo.Text = String.IsNullOrEmpty(text) ? string.Empty : "↑外部ビューアボタンで別ウィンドウに表示できます。";
			var sb = new StringBuilder();
			PreviewHtmlUtil.Create(sb, text, 0, ms, ToolHint.ShowItemToolTips((ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle) ? "（クリックでブラウザ起動）" : null);
			Show(sb.ToString(), (int?)null);
			Open.Enabled = !String.IsNullOrEmpty(text);
			UpdateViewer();
			Title.Text = title;
			// The title goes into a script string literal, so JsString escapes it first.
			WebBrowserEx.Document?.InvokeScript("eval", new string[] { "document.title='" + JsString(title) + "';" });
		}

		// JavaScriptの文字列リテラル内に埋め込めるようにエスケープする
		private static string JsString(string s) {
			var sb = new StringBuilder(s.Length + 8);
			foreach (char c in s) {
				if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c < 0x20 || c == '\u2028' || c == '\u2029') {
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		internal void Show(GrepFile file) {
			// Skips reloading when the file is already rendered or already current.
			if (file == GrepFile || file == Current) {   // 同じファイルなら再読込しない
				return;
			}
			Current = file;
			if (file.CharCode != null) {   // 文字コードOKのとき
				// DoEvents lets pending selection changes run; if Current changed meanwhile, the
				// render is skipped.
				Application.DoEvents();
			}
			if (Current == file) {
				Show(file, null, false);
			}
		}

		internal void Show(GrepMatch match) {
			// The file's full text is already on screen, so a null body is passed with only the
			// match's index.
			if (match.File == GrepFile) {
				Current = match;
				Show(null, Array.IndexOf(GrepFile.GrepMatch, match));
			} else {
				Current = match;
				Application.DoEvents();
				// Pumps messages until this match's file has its match array, or stops once
				// another selection replaces Current.
				while (match.File.GrepMatch == null && Current == match) {
					System.Threading.Thread.Sleep(1);
					Application.DoEvents();
				}
				if (Current == match) {
					Show(match.File, match, false);
				}
			}
		}

		// プレビューする
		private void Show(GrepFile file, GrepMatch match, bool force) {
			GrepFile = null;
			if (!Init) {
				return;
			}
			// A render is full when forced, or when "all lines" is on and the file is under every
			// limit; e.g. with PreviewAll_MaxFilesizeKB 100 the file must be under 100000 bytes.
			bool preview = force ||
				(PreviewAll.Checked &&
					file.FileInfo is FileInfo && (file.FileInfo as FileInfo).Length < (Settings.Default.PreviewAll_MaxFilesizeKB * 1000) &&
					(file.Lines == null || file.Lines.Total < Settings.Default.PreviewAll_MaxLines) &&
					(file.GrepMatch == null || file.GrepMatch.Length < Settings.Default.PreviewAll_MaxMatches));

			string fileText = file.Refresh(preview);   // 必要になったときに読む（強制更新）
			bool Exists = file.Exists;
			// Text and Office/PDF files get the Open button's hint; other files go straight to an
			// external viewer.
			bool openBtn = file.Exists && (file.CharCode is CharCode.Text || file.CharCode is Xdoc2txtUtil.OfficeFile);   // 非テキストのときは外部ビューア

			var sb = new StringBuilder();
			bool warn = false;
			if (!file.Exists) {
				warn = true;
				sb.Append("【ファイル等は移動または削除されました】");
			} else {
				sb.Append("[ ")
					.Append(file.CharCode.Name);
				if (file.Lines != null) {
					sb.Append(" 改行").Append(GrepLines.Eol(file.Lines.EolIndent));
				}
				sb.Append(" ] ");
				if (file.Lines != null) {
					sb.Append(XFormat.Format(file.Lines.Total)).Append("行");
				}
				sb.Append(" ");
				if (file.FileInfo is FileInfo) {
					sb.Append(XFormat.Format((file.FileInfo as FileInfo).Length)).Append("Byte");
				}
				sb.Append(" 最終更新=").Append(XFormat.Format(file.FileInfo.LastWriteTime));
				if (file.Detect) {
					warn = true;
					if (file.Damaged) {
						sb.Append("　【検索実行後にファイルが更新されています（一括置換不可）】");
					} else {
						sb.Append("　【検索実行後にファイルが更新されています】");
					}
				} else if (file.Damaged && file.GrepMatch != null && file.GrepMatch.Length > 0) {
					warn = true;
					sb.Append("　【置換等により検索マッチ箇所が紐づかなくなりました】");
				}
			}
			FileInfo.BackColor = warn ? Settings.Default.BackColor_Warn : Settings.Default.BackColor_Preview;
			FileInfo.Text = sb.ToString();
			sb.Clear();

			if (preview && fileText != null) {   // テキストが取得できるとき
				// Match positions are dropped when the file is Damaged, because they no longer fit
				// its text.
				var ms = file.GrepMatch == null || file.Damaged ? null : new PreviewHtmlUtil.Match[file.GrepMatch.Length];
				if (ms != null) {
					for (int i = 0; i < ms.Length; i++) {
						ms[i] = new PreviewHtmlUtil.Match() { Index = file.GrepMatch[i].CharPos, Length = file.GrepMatch[i].Length, CssClass = "match" };
					}
				}
				PreviewHtmlUtil.Create(sb, fileText, 0, ms, null);
				// GrepFile is set only if the browser actually rendered, that is after Init.
				if (Show(sb.ToString(), match != null && ms != null ? Array.IndexOf(file.GrepMatch, match) : (int?)null)) {
					GrepFile = file;
					openBtn = false;
				}
			} else {
				if (file.CharCode is FileType.Image && file.Exists) {
					PreviewHtmlUtil.Create(sb, file.FileInfo as FileInfo);
				}
				if (match != null) {
					var ms = new PreviewHtmlUtil.Match[file.GrepMatch.Length];
					for (int i = 0; i < file.GrepMatch.Length; i++) {
						// CharPos - Column is where the match's line starts; e.g. a match at
						// CharPos 120, Column 20 puts the line start at 100, so another match at
						// 130 marks offset 30 in the line text.
						ms[i] = new PreviewHtmlUtil.Match() { Index = file.GrepMatch[i].CharPos - (match.CharPos - match.Column), Length = file.GrepMatch[i].Length, CssClass = "match" };
					}
					PreviewHtmlUtil.Create(sb, match.LineText, match.Line, ms,
						!openBtn || !ToolHint.ShowItemToolTips((ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle) ? null : "（クリックで全行表示）");
				}
				if (openBtn) {
					string msg = null;
					// Names the first limit the file exceeds; a file under every limit gets no
					// note.
					if (file.FileInfo is FileInfo && (file.FileInfo as FileInfo).Length >= (Settings.Default.PreviewAll_MaxFilesizeKB * 1000)) {
						msg = XFormat.Format((int)Settings.Default.PreviewAll_MaxFilesizeKB) + "KB以上";
					} else if (file.Lines != null && file.Lines.Total >= Settings.Default.PreviewAll_MaxLines) {
						msg = XFormat.Format((int)Settings.Default.PreviewAll_MaxLines) + "行以上";
					} else if (file.GrepMatch != null && file.GrepMatch.Length >= Settings.Default.PreviewAll_MaxMatches) {
						msg = "マッチ箇所" + XFormat.Format((int)Settings.Default.PreviewAll_MaxMatches) + "件以上";
					}
					if (msg != null) {
						sb.Append("<div>")
							.Append("（").Append(msg)
							.Append(PreviewAll.Checked ? "のファイルは、即時全行プレビューはしません" : "のファイルです。全行表示には多少時間がかかります")
							.Append("）");
						PreviewHtmlUtil.Append(sb, CALLBACK_INDEX_SETTINGDIALOG, "url", "設定変更", "設定ダイアログを表示します");
						sb.Append("</div>");
					} else if (file.CharCode is Xdoc2txtUtil.OfficeFile) {
						sb.Append("<div>（Office/PDF等のファイルです）</div>");
					}
				} else if (file.Exists && !(file.CharCode is FileType.Image)) {
					sb.Append("<div>（非テキストファイル）</div>");
					preview = true;
				}
				Show(sb.ToString(), match == null ? null : (int?)Array.IndexOf(file.GrepMatch, match));
			}
			Open.Enabled = Exists;
			UpdateViewer();
			// Files in the program's folder are titled by name alone; others by full path.
			var title = String.Equals(PathUtil.GetDirectoryName(file.FileInfo.FullName), Program.GetDirectoryName(), StringComparison.OrdinalIgnoreCase) ? file.FileInfo.Name : file.FileInfo.FullName;
			Title.Text = title;
			WebBrowserEx.Document?.InvokeScript("eval", new string[] { "document.title='" + JsString(title) + "';" });
			// False exactly when an Open button hint was set, so the next PreviewAll click forces
			// the full render (see its Click handler).
			PreviewAll.CheckOnClick = !openBtn;
		}

		/// <summary>
		/// Returns false before Init so callers do not record the file as rendered; e.g. five
		/// matches give "≫5" on Last, none give "≫-".
		/// </summary>
		private bool Show(string body, int? idx) {
			if (!Init) {
				return false;
			}
			var ms = GrepMatch;
			First.Enabled = ms != null && ms.Length > 0;
			Last.Enabled = ms != null && ms.Length > 0;
			Last.Text = "≫" + (ms == null ? "-" : ms.Length.ToString());
			ToolStrip.PerformLayout();
			PreviewHtmlUtil.Show(WebBrowserEx, body, idx);
			return true;
		}

		/// <summary>
		/// Dumps each script error, with the page HTML when the sender is a window, to a
		/// timestamped file; failures while writing are ignored.
		/// </summary>
		private static void Error(object sender, HtmlElementErrorEventArgs e) {
			try {
				using (StreamWriter sw = new StreamWriter(Program.GetFullPath("PreviewError_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".htm"), false)) {
					sw.WriteLine("line:" + e.LineNumber);
					sw.WriteLine(e.Description);
					var window = sender as HtmlWindow;
					if (window != null) {
						sw.WriteLine(window.Document.Body.Parent.OuterHtml);
					}
				}
			} catch (Exception) {   // 動作に支障がないので無視
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Controls are added fill-first, so docking stacks ToolStrip, FileInfo and the 1-pixel
		/// panel from the top and the browser fills the rest, matching the Locations set here.
		/// </summary>
		private void InitializeComponent() {
			this.FileInfo = new TextBox();
			this.WebBrowserEx = new WebBrowserEx();
			this.ToolStrip = new ToolStripEx();
			this.Open = new ctl.ToolStripSplitButton();
			this.Title = new ctl.ToolStripTextBox();
			this.First = new ctl.ToolStripButton();
			this.Last = new ctl.ToolStripButton();
			this.PreviewOnSight = new ctl.ToolStripButton();
			this.PreviewAll = new ctl.ToolStripButton();
			Panel panel1 = new Panel();
			ToolStripSeparator ts1 = new ToolStripSeparator();
			this.ToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// FileInfo
			// 
			this.FileInfo.BorderStyle = BorderStyle.None;
			this.FileInfo.Dock = DockStyle.Top;
			this.FileInfo.Location = new Point(0, 25);
			this.FileInfo.Name = "FileInfo";
			this.FileInfo.ReadOnly = true;
			this.FileInfo.Size = new Size(400, 12);
			this.FileInfo.TabIndex = 1;
			this.FileInfo.TabStop = false;
			// 
			// panel1
			// 
			panel1.BackColor = SystemColors.ControlDark;
			panel1.Dock = DockStyle.Top;
			panel1.Location = new Point(0, 37);
			panel1.Name = "panel1";
			panel1.Size = new Size(400, 1);
			panel1.TabIndex = 2;
			// 
			// WebBrowserEx
			// 
			this.WebBrowserEx.Dock = DockStyle.Fill;
			this.WebBrowserEx.Location = new Point(0, 38);
			this.WebBrowserEx.Name = "WebBrowserEx";
			this.WebBrowserEx.ScriptErrorsSuppressed = true;
			this.WebBrowserEx.Size = new Size(400, 62);
			this.WebBrowserEx.TabIndex = 3;
			// 
			// ToolStrip
			// 
			this.ToolStrip.CanOverflow = false;
			this.ToolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this.ToolStrip.Items.AddRange(new ToolStripItem[] {
				this.Open,
				this.Title,
				this.First,
				this.Last,
				ts1,
				this.PreviewOnSight,
				this.PreviewAll});
			this.ToolStrip.Location = new Point(0, 0);
			this.ToolStrip.Name = "ToolStrip";
			this.ToolStrip.ShowItemToolTips = false;
			this.ToolStrip.Size = new Size(400, 25);
			this.ToolStrip.TabIndex = 0;
			// 
			// Open
			// 
			this.Open.Image = Resources.File;
			this.Open.Name = "Open";
			this.Open.Size = new Size(32, 22);
			// 
			// Title
			// 
			this.Title.Name = "Title";
			this.Title.Size = new Size(238, 23);
			// 
			// First
			// 
			this.First.Name = "First";
			this.First.Size = new Size(16, 22);
			this.First.Text = "≪";
			// 
			// Last
			// 
			this.Last.Name = "Last";
			this.Last.Size = new Size(26, 22);
			this.Last.Text = "≫";
			// 
			// ts1
			// 
			ts1.Name = "ts1";
			ts1.Size = new Size(6, 25);
			// 
			// PreviewOnSight
			// 
			this.PreviewOnSight.CheckOnClick = true;
			this.PreviewOnSight.Name = "PreviewOnSight";
			this.PreviewOnSight.Size = new Size(20, 22);
			this.PreviewOnSight.Text = "即";
			// 
			// PreviewAll
			// 
			this.PreviewAll.Name = "PreviewAll";
			this.PreviewAll.Size = new Size(59, 22);
			this.PreviewAll.Text = "全行表示";
			// 
			// UcPreview
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.WebBrowserEx);
			this.Controls.Add(panel1);
			this.Controls.Add(this.FileInfo);
			this.Controls.Add(this.ToolStrip);
			this.Name = "UcPreview";
			this.Size = new Size(400, 100);
			this.ToolStrip.ResumeLayout(false);
			this.ToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
