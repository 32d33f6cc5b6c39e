/*
 * Settings dialog for the application's user settings. Show opens a modal instance, and OnShown
 * then runs Init, Load and InitToolHint in that order. Init wires the handlers, Load copies
 * Settings.Default into the controls, and InitToolHint registers the hover help. Colours and fonts
 * are edited as Settings<T> rows inside list boxes, which hold working copies. OK calls Save to
 * write every control and row back, then refreshes the open forms. The shortcut and
 * file-association check boxes act as soon as they are clicked, not on OK, and afterwards their
 * state is re-read from disk or the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using TresGrep.src.common;
using TresGrep.src.ctl;
using TresGrep.src.main;
using TresGrep.Properties;

namespace TresGrep.src.config
{
	class ConfigForm : FormEx2
	{
		/// <summary>
		/// One list box row: the display text taken from a settings property's description, the
		/// PropertyInfo that Save writes back through, and a working copy of the value that the
		/// dialogs edit.
		/// </summary>
		class Settings<T>
		{
			internal String Name;
			internal PropertyInfo PropertyInfo;
			internal T Value;
			// 全体設定プロパティをすべて取得する
			internal static Settings<T>[] Get(String prefix=null)
			{
				// Collects every property of the Settings class whose type can be assigned to T
				// and whose name starts with prefix (a null prefix matches every name), reading
				// each current value from Settings.Default.
				List<Settings<T>> settings = new List<Settings<T>>();
				foreach(PropertyInfo pi in typeof(TresGrep.Properties.Settings).GetProperties()){
					// T filters by type: Settings<Color> picks the Color-typed properties and
					// Settings<Font> the Font-typed ones.
					if(typeof(T).IsAssignableFrom(pi.PropertyType)){
						if(prefix == null || pi.Name.StartsWith(prefix)){
							String name=null;
							Boolean userScope=false;
							foreach(Attribute attr in pi.GetCustomAttributes(false)){
								if(attr is SettingsDescriptionAttribute){
									name = (attr as SettingsDescriptionAttribute).Description;
									continue;
								}
								if(attr is UserScopedSettingAttribute){
									userScope = true;
									continue;
								}
							}
							// A property is listed only when it has both a description and user
							// scope, so a setting without a description never appears in any list.
							if(name != null && userScope){
								settings.Add(new Settings<T>(){
			             				  Name=name
			             				  , PropertyInfo=pi
			             				  , Value=(T)pi.GetValue(TresGrep.Properties.Settings.Default, null)
								});
							}
						}
					}
				}
				// Values are copied out at this moment, so later edits to a row leave
				// Settings.Default untouched until Save.
				return settings.ToArray();
			}
		}
		
		IContainer components;
		Button FontDialog;
		CheckBox AllowScriptChange;
		CheckBox IEのクイック起動バー;
		/// <summary>
		/// The four shortcut check boxes share the ShortcutFile click handler. Their control Name
		/// appears in its confirmation prompts, and ShortcutDir maps each box to a folder.
		/// </summary>
		CheckBox 送るメニュー;
		CheckBox デスクトップ;
		CheckBox スタートメニュー;
		/// <summary>
		/// Fonts allows several rows to be selected, and a font chosen in the dialog is applied to
		/// every selected row.
		/// </summary>
		ListBox Fonts;
		CheckBox PreviewMatchUnderline;
		CheckBox PreviewTabExtractSpace;
		Button Cancel;
		Button OK;
		Button ColorDialog;
		ListBox FontColor;
		TabControl TabControl;
		NumericUpDown PreviewAll_MaxFilesizeKB;
		NumericUpDown PreviewAll_MaxLines;
		NumericUpDown TabIndent;
		NumericUpDown CondMaxRecents;
		NumericUpDown ExtViewer_MaximumFiles;
		CheckBox PreviewMatchBold;
		Button BackColorDialog;
		/// <summary>
		/// In expressions, Color names this ListBox rather than the drawing type, which is why the
		/// swatch border pen spells out System.Drawing.Color.White.
		/// </summary>
		ListBox Color;
		NumericUpDown PreviewScrollMargin;
		CheckBox Extension;
		NumericUpDown Grep_Limit;
		NumericUpDown PreviewAll_MaxMatches;
		TabPage その他;
		TabPage 表示;
		CheckBox QuickGrepOnFormShown;
		CheckBox FetchKeywordOnStartup;
		CheckBox ResumeStartPosition;

		/// <summary>
		/// Tab indexes for Show, in the order the tabs are added to TabControl. Default opens the
		/// first tab, as the designer leaves it.
		/// </summary>
		internal static class Tab
		{
			internal const Int32 表示 = 0;
			internal const Int32 Default = 表示;
		}

		/// <summary>
		/// ダイアログを表示する
		/// </summary>
		public static DialogResult Show(Int32 tab)
		{
			// The using block disposes the form once ShowDialog returns. The result is OK when the
			// OK button closes the form, because its DialogResult is set in the designer, and
			// Cancel otherwise.
			using(ConfigForm f=new ConfigForm()){
				f.StartPosition = FormStartPosition.CenterParent;
				f.TabControl.SelectedIndex = tab;
				return f.ShowDialog();
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		internal ConfigForm()
		{
			// InitializeComponent
			InitializeComponent();
		}

		/// <summary>
		/// フォームが初めて表示された直後に発生します。
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			// Init must run before Load: the list boxes are OwnerDrawVariable, so MeasureItem
			// fires as Load adds their items, and the handlers have to be attached by then.
			base.OnShown(e);
			Init();
			Load();
			// The manager returned by InitToolHint is not used here.
			InitToolHint();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Init()
		{
			// フォント
			Fonts.DrawItem += delegate(Object sender, DrawItemEventArgs e){
				// The background is painted before the index check, so an empty list (Index -1) is
				// still cleared.
				e.DrawBackground();
				if(e.Index > -1){
					Settings<Font> item = Fonts.Items[e.Index] as Settings<Font>;
					// Each row uses the setting's family and style but the list's own size, so
					// rows stay a uniform height. The real size is shown in the text instead, e.g.
					// "<description>＝<font name>(12pt)".
					using(Font font=new Font(item.Value.FontFamily, Fonts.Font.Size, item.Value.Style)){
						// NoPrefix draws an '&' in a name literally instead of treating it as a
						// mnemonic.
						var fmt = TextFormatFlags.NoPrefix;
						TextRenderer.DrawText(e.Graphics
						                      , item.Name + "＝" + item.Value.Name + "(" + item.Value.Size + "pt)"
						                      , font, e.Bounds, e.ForeColor, fmt);
					}
				}
			};
			Fonts.MeasureItem += delegate(Object sender, MeasureItemEventArgs e){
				if(e.Index > -1){
					Settings<Font> item = Fonts.Items[e.Index] as Settings<Font>;
					// Height is measured on the description alone in the regular style of the
					// family, plus one pixel of spacing.
					using(Font font=new Font(item.Value.FontFamily, Fonts.Font.Size)){
						e.ItemHeight = TextRenderer.MeasureText(item.Name
						                                        , font
						                                       ).Height+1;
					}
				}
			};
			Fonts.SelectedIndexChanged += delegate(Object sender, EventArgs e){
				// The change button is usable only while at least one row is selected.
				FontDialog.Enabled = (Fonts.SelectedItem != null);
			};
			Fonts.DoubleClick += delegate(Object sener, EventArgs e){
				// Double-clicking reuses the button's handler, so both paths behave the same.
				FontDialog.PerformClick();
			};
			FontDialog.Click += delegate(Object sender, EventArgs e){
				// SelectedItem is the first selected row; its font seeds the dialog, but the
				// result is applied to all selected rows.
				Settings<Font> item = Fonts.SelectedItem as Settings<Font>;
				if(item == null){
					return;
				}
				using(FontDialog fd=new FontDialog()){
					fd.Font = item.Value;
					// Sizes offered in the dialog are limited to 6 to 72 points.
					fd.MaxSize = 72;
					fd.MinSize = 6;
					fd.FontMustExist = false;
					fd.AllowVerticalFonts = false;
					// The check box is read on each click, so toggling it affects the next time
					// the dialog opens.
					fd.AllowScriptChange = AllowScriptChange.Checked;
					fd.ShowColor = false;
					if(fd.ShowDialog() == DialogResult.OK){
						foreach(Object obj in Fonts.SelectedItems){
							(obj as Settings<Font>).Value = fd.Font;
						}
						// ListBoxの再描画
						Fonts.DrawMode = DrawMode.OwnerDrawFixed;
						Fonts.DrawMode = DrawMode.OwnerDrawVariable;
						Fonts.Focus();
					}
				}
			};
			// 前景色・背景色
			FontColor.MeasureItem += new MeasureItemEventHandler(ColorListBox_MeasureItem);
			// Both colour lists share one measure/draw pair, and both change buttons share
			// ColorDialog_Click, which picks its list from the sender.
			Color.MeasureItem += new MeasureItemEventHandler(ColorListBox_MeasureItem);
			FontColor.DrawItem += new DrawItemEventHandler(ColorListBox_DrawItem);
			Color.DrawItem += new DrawItemEventHandler(ColorListBox_DrawItem);
			FontColor.SelectedIndexChanged += delegate(Object sender, EventArgs e){
				ColorDialog.Enabled = (FontColor.SelectedItem != null);
			};
			Color.SelectedIndexChanged += delegate(Object sender, EventArgs e){
				BackColorDialog.Enabled = (Color.SelectedItem != null);
			};
			FontColor.DoubleClick += delegate(Object sener, EventArgs e){
				ColorDialog.PerformClick();
			};
			Color.DoubleClick += delegate(Object sener, EventArgs e){
				BackColorDialog.PerformClick();
			};
			ColorDialog.Click += new EventHandler(ColorDialog_Click);
			BackColorDialog.Click += new EventHandler(ColorDialog_Click);
			// CheckBox
			デスクトップ.Click += new EventHandler(ShortcutFile);
			スタートメニュー.Click += new EventHandler(ShortcutFile);
			送るメニュー.Click += new EventHandler(ShortcutFile);
			IEのクイック起動バー.Click += new EventHandler(ShortcutFile);
			// This goes to the two-argument AssociateExtension overload, which writes the
			// registry; the no-argument one only reads it.
			Extension.Click += new EventHandler(AssociateExtension);
			// ボタン
			OK.Click += delegate(Object sender, EventArgs e){
				// Save runs first, so the settings are already written before the other forms are
				// redesigned and repainted.
				Save();
				foreach(Form form in Application.OpenForms){
					// 再描画
					if(form != this && !form.IsDisposed && form is MainForm) (form as MainForm).UpdateDesign();
					if(form.Visible) form.Refresh();
				}
				// Because OK carries DialogResult.OK, Show returns OK after this Close.
				this.Close();
			};
		}
		
		/// <summary>
		/// ToolHintの初期化
		/// </summary>
		internal ToolHint.Manager InitToolHint()
		{
			// Each entry attaches a title, a description and optional remarks to one control; the
			// same manager is returned at the end.
			ToolHint.Add(new ToolHint(表示, "表示タブ", "画面の見た目にかかわる設定項目です。"));
			ToolHint.Add(new ToolHint(Grep_Limit, "検索打ち切り上限件数", "検索マッチ箇所が多すぎる場合、何件以上マッチしたら検索を打ち切るか件数の上限を指定します。"));
			ToolHint.Add(new ToolHint(CondMaxRecents, "コンボボックス等直近履歴表示数", "プルダウンに表示される検索キーワードなどの履歴(黒色)について、保持する最大件数を指定します。"){
			             	Remarks="最大件数超過分の履歴は、古い内容から抹消されます。" + Environment.NewLine
			             	+ "※固定履歴(青色/Ctrl+Dなどの操作で登録)については、件数は無制限です。黒色の履歴とは別に管理されます。"
			             });
			ToolHint.Add(new ToolHint(TabIndent, "Tab表示幅", "プレビュー欄や複数行テキスト入力欄にて、Tabを半角何文字分で表示するか指定します。"));
			ToolHint.Add(new ToolHint(PreviewTabExtractSpace, "プレビューではSpaceに展開", "チェックありの場合、Tabは半角スペースに展開されてプレビュー欄に表示されます。"){
			             	Remarks="チェックすると、Tabを大量に含むファイルのプレビュー表示が若干速くなります。"+ Environment.NewLine
			             	+"※プレビュー表示内容をクリップボードにコピーすると、Tabではなく半角スペースとしてコピーされます。"
			             });
			ToolHint.Add(new ToolHint(PreviewAll_MaxLines, "全行プレビューしきい値・行", "指定行数以上のファイルは、プレビュー全行表示ON時でもマッチ箇所のみプレビュー表示とします。"){
			             	Remarks="プレビュー全行表示に時間がかかりそうなファイルは、あらためて「全行表示」をクリックして全行表示します。"
			             });
			ToolHint.Add(new ToolHint(PreviewAll_MaxFilesizeKB, "全行プレビューしきい値・サイズKB", "指定サイズ以上のファイルは、プレビュー全行表示ON時でもマッチ箇所のみプレビュー表示とします。"){
			             	Remarks="プレビュー全行表示に時間がかかりそうなファイルは、あらためて「全行表示」をクリックして全行表示します。"
			             });
			ToolHint.Add(new ToolHint(PreviewAll_MaxMatches, "全行プレビューしきい値・マッチ箇所", "マッチ箇所が指定件数以上のファイルは、プレビュー全行表示ON時でもマッチ箇所のみプレビュー表示とします。" ){
			             	Remarks="プレビュー全行表示に時間がかかりそうなファイルは、あらためて「全行表示」をクリックして全行表示します。"
			             });
			ToolHint.Add(new ToolHint(PreviewMatchUnderline, "プレビュー選択行下線表示", "チェックすると、選択しているマッチ箇所の行をプレビュー欄で下線つき表示します。"));
			// The remark refers to the indeterminate state of this three-state box, which Save
			// stores as the CheckState name.
			ToolHint.Add(new ToolHint(PreviewMatchBold, "プレビューマッチ箇所太字表示", "チェックすると、マッチ箇所をプレビュー欄で太字表示します。"){
			             	Remarks="半チェック（■）の場合は、選択しているマッチ箇所１か所のみ太字表示します。"
			             });
			ToolHint.Add(new ToolHint(PreviewScrollMargin, "プレビュー欄スクロールマージンpx", "マッチ箇所一覧の選択箇所がプレビュー欄に表示される際の、マッチ箇所表示位置"+ Environment.NewLine
			                          +"（プレビュー欄の上端からのピクセル数）を指定します。"));
			ToolHint.Add(new ToolHint(FontColor, "前景色", "選択した部位の文字色をカスタマイズできます。"));
			ToolHint.Add(new ToolHint(ColorDialog, "前景色変更ボタン", "色選択ダイアログを表示します。"));
			ToolHint.Add(new ToolHint(Color, "背景色", "選択した部位の色をカスタマイズできます。"));
			ToolHint.Add(new ToolHint(BackColorDialog, "背景色変更ボタン", "色選択ダイアログを表示します。"));
			ToolHint.Add(new ToolHint(Fonts, "フォント", "選択した部位の文字フォントをカスタマイズできます。"));
			ToolHint.Add(new ToolHint(FontDialog, "フォント変更ボタン", "フォント選択ダイアログを表示します。"));
			ToolHint.Add(new ToolHint(AllowScriptChange, "日本語フォント以外も選択", "チェックなし：日本語のフォントのみ選択可能です。"+ Environment.NewLine+
			                          "チェックあり：日本語以外のフォントも選択できるようになります。"));
			ToolHint.Add(new ToolHint(その他, "その他タブ", "全般的な環境などの設定項目です。"));
			// The indeterminate state described here is the one Load(CheckBox) sets when the
			// shortcut points at another executable.
			ToolHint.Add(new ToolHint(デスクトップ, "TresGrep起動ショートカット・デスクトップ", "チェックのON/OFFを切り替えると、デスクトップにショートカットを作成/削除します。"){
			             	Remarks="半チェック（■）の場合は、既に他フォルダのTresGrep.exeがショートカット登録されています。"
			             });
			ToolHint.Add(new ToolHint(スタートメニュー, "TresGrep起動ショートカット・スタートメニュー", "チェックのON/OFFを切り替えると、スタートメニューにショートカットを作成/削除します。"){
			             	Remarks="半チェック（■）の場合は、既に他フォルダのTresGrep.exeがショートカット登録されています。"
			             });
			ToolHint.Add(new ToolHint(送るメニュー, "TresGrep起動ショートカット・送るメニュー", "チェックのON/OFFを切り替えると、エクスプローラ右クリックの送るメニューにショートカットを作成/削除します。"){
			             	Remarks="半チェック（■）の場合は、既に他フォルダのTresGrep.exeがショートカット登録されています。"
			             });
			ToolHint.Add(new ToolHint(IEのクイック起動バー, "TresGrep起動ショートカット・QuickLaunch", "チェックのON/OFFを切り替えると、IEのクイック起動バーにショートカットを作成/削除します。"){
			             	Remarks="半チェック（■）の場合は、既に他フォルダのTresGrep.exeがショートカット登録されています。"
			             });
			ToolHint.Add(new ToolHint(ResumeStartPosition, "アプリ起動時にウィンドウ位置復元", "チェックすると、TresGrep起動時に前回終了時のウィンドウ位置を復元します。"));
			ToolHint.Add(new ToolHint(FetchKeywordOnStartup, "アプリ起動時にクリップボードから検索語取込", "チェックすると、TresGrep起動時点のクリップボード文字列を検索キーワードの初期値とします。"+ Environment.NewLine +
			                          "※チェックなしの場合でも、Ctrlキーを押しながらTresGrepを起動すると、クリップボードから検索語を取り込みます。"));
			ToolHint.Add(new ToolHint(QuickGrepOnFormShown, "ウィンドウ起動時もリアルタイム検索有効", "チェックすると、検索ウィンドウを開いた時点でただちに"+ Environment.NewLine +
			                          "指定されている検索条件によるリアルタイム検索を行います。"));
			ToolHint.Add(new ToolHint(ExtViewer_MaximumFiles, "外部ビューア一括起動警告ファイル数", "ファイルを指定件数よりも多く選択して外部ビューアを起動しようとした際、"+ Environment.NewLine+
			                          "一括でファイルを開いてよいか確認ダイアログが表示されます。"));
			ToolHint.Add(new ToolHint(Extension, "拡張子*.tgcond/*.tgprjを関連付け", "チェックのON/OFFを切り替えると、*.tgcond/*.tgprjの拡張子関連付けを設定/削除します"){
			             	Remarks="レジストリ（拡張子の関連付け）を書き換えます。"
			             });
			ToolHint.Add(new ToolHint(OK, "設定保存", "設定変更内容を保存します。"){
			             	Remarks="設定は、AppData\\Local\\TresGrep配下のフォルダに、ファイルとして保存されます。"
			             });
			ToolHint.Add(new ToolHint(Cancel, "キャンセル", "環境設定ウィンドウを閉じます。"));
			return ToolHint;
		}
		
		/// <summary>
		/// 各色のカスタマイズダイアログ表示
		/// </summary>
		void ColorDialog_Click(Object sender, EventArgs e)
		{
			// The foreground button selects FontColor; any other sender, in practice
			// BackColorDialog, selects the background list.
			ListBox lb = sender == ColorDialog ? FontColor : Color;
			Settings<Color> item = lb.SelectedItem as Settings<Color>;
			if(item == null){
				return;
			}
			using(ColorDialog cd=new ColorDialog()){
				// CustomColorsは、ListBoxの全アイテムからセットする。これにより「基本色」のカスタマイズ色がON/OFFできなくなる
				// ここでの不都合ポイントは、カスタム色の色そのものを変更すると「基本色」のアイテムが追加ではなく上書きされてしまうことで、
				// もしも「基本色」よりも明確に暗い色を「カスタム色」設定したら、「基本色」のアイテムが「カスタム色」と同一色に上書きされて
				// 「基本色」にチェックが入らなくなってしまう。
				Int32[] customColors = new Int32[lb.Items.Count];
				for (int i = 0; i < lb.Items.Count; i++) {
					// ToWin32 packs the colour as 0x00BBGGRR, e.g. pure red (255,0,0) becomes
					// 0x0000FF = 255.
					customColors[i] = ColorTranslator.ToWin32((lb.Items[i] as Settings<Color>).Value);
				}
				cd.Color = item.Value;
				cd.CustomColors = customColors;
				cd.AnyColor = true;	// アプリに保存されている色に含まれなくても、どんな色でも作成する（AnyColor=false では指定色が独自色にない物は黒固定となる）
				cd.FullOpen = true;	// 色の詳細定義の表示
				if(cd.ShowDialog() == DialogResult.OK){
					// Only the row's working copy changes here; nothing is persisted until OK runs
					// Save.
					item.Value = cd.Color;
					lb.Focus();
					// Invalidate is enough here because row height does not depend on the colour.
					lb.Invalidate();
				}
			}
		}

		void ColorListBox_MeasureItem(Object sender, MeasureItemEventArgs e)
		{
			Font font = (sender as Control).Font;
			// Every colour row has the height of the "■" glyph in the list font plus one pixel,
			// and the swatch square is sized from that height.
			e.ItemHeight = TextRenderer.MeasureText("■", font).Height + 1;
		}

		void ColorListBox_DrawItem(Object sender, DrawItemEventArgs e)
		{
			ListBox lb = sender as ListBox;
			if(e.Index > -1){
				e.DrawBackground();
				Settings<Color> item = lb.Items[e.Index] as Settings<Color>;
				// 色見本描画
				using(Brush b=new SolidBrush(item.Value)){
					using(Pen p=new Pen(System.Drawing.Color.White)){
						// The swatch is a square of side Height-1 at the row's left edge; a 15px
						// row gives a 14×14 fill with a white outline.
						e.Graphics.FillRectangle(b, e.Bounds.Left, e.Bounds.Top
						                         , e.Bounds.Height-1, e.Bounds.Height-1);
						e.Graphics.DrawRectangle(p, e.Bounds.Left, e.Bounds.Top
						                         , e.Bounds.Height-1, e.Bounds.Height-1);
					}
				}
				// テキスト描画
				var fmt = TextFormatFlags.NoPrefix;
				// The text rectangle starts one row height to the right, just past the swatch.
				Rectangle bounds = new Rectangle(e.Bounds.Left + e.Bounds.Height, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
				TextRenderer.DrawText(e.Graphics, item.Name, e.Font, bounds, e.ForeColor, fmt);
			}
		}

		/// <summary>
		/// TresGrepショートカットの作成/削除
		/// </summary>
		void ShortcutFile(Object sender, EventArgs e)
		{
			// By the time Click fires, the box already shows its new state, so Checked means the
			// user asked to create the shortcut.
			CheckBox cb = sender as CheckBox;
			if(cb.Checked){
				if(MessageBox.Show(cb.Name + "に起動ショートカットを作成します。"+ Environment.NewLine
				                   + "よろしいですか？", Program.FileDescription
				                   , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes){
					String description = "";
					// The entry assembly's description becomes the shortcut comment. It stays an
					// empty string when no such attribute exists, and if several were returned the
					// last would win.
					foreach(Attribute attr in Assembly.GetEntryAssembly().GetCustomAttributes(true)){
						if(attr.GetType() == typeof(AssemblyDescriptionAttribute)){
							description = (attr as AssemblyDescriptionAttribute).Description;
						}
					}
					String destination = ShortcutDir(cb);
					// スタートメニュー選択時の作成先フォルダ指定
					// Mono has no Start menu folder (""): then there is no sub-folder to pick.
					if(sender == スタートメニュー && destination != ""){
						using(FolderBrowserDialog fb=new FolderBrowserDialog()){
							fb.Description = "ショートカットの作成先";
							fb.RootFolder = Environment.SpecialFolder.Programs;
							// Cancelling the folder picker sets destination to null, so no
							// shortcut is created.
							destination = (fb.ShowDialog() == DialogResult.OK) ? fb.SelectedPath : null;
						}
					}
					if(destination != null){
						// Create returns an error message, or null on success, which is how the
						// branches below decide what to show.
						String error = TresGrep.src.common.ShortcutFile.Create(destination, Program.ProductName, Assembly.GetEntryAssembly().Location, 0, description);
						if(error != null){
							MessageBox.Show(error, Program.FileDescription + " ショートカット作成エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}else if(sender == IEのクイック起動バー){
							MessageBox.Show("ショートカットを作成しました。クイック起動バーは、"+ Environment.NewLine
							                + "Windowsタスクバーを右クリック→[ツールバー]→[新規ツールバー]で"+ Environment.NewLine
							                + "フォルダ「shell:Quick Launch」を選択することで、"+ Environment.NewLine
							                + "タスクバーに追加できます。"
							                , Program.FileDescription + " ショートカット作成", MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
				}
			}else{
				// The path is resolved before asking, so the prompt and the delete refer to the
				// same file.
				String ファイル = ShortcutFile(cb);
				if(MessageBox.Show(cb.Name + "から起動ショートカットを削除します。"+ Environment.NewLine
				                   + "よろしいですか？", Program.FileDescription
				                   , MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes){
					String error = TresGrep.src.common.ShortcutFile.Delete(ファイル);
					if(error != null){
						MessageBox.Show(error, Program.FileDescription + " ショートカット削除エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			// The box is always re-read from disk, so a declined prompt or a failed create/delete
			// snaps it back to the real state.
			Load(cb);
		}
		string ShortcutFile(CheckBox cb)
		{
			// Builds the expected shortcut path from the box's folder and the product name; the
			// flag is true only for the Start menu box.
			return TresGrep.src.common.ShortcutFile.GetFullPath(
				ShortcutDir(cb)
				, Program.ProductName
				, cb == スタートメニュー
			);
		}
		string ShortcutDir(CheckBox cb)
		{
			if(cb == デスクトップ){
				return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			}
			if(cb == スタートメニュー){
				return Environment.GetFolderPath(Environment.SpecialFolder.Programs);
			}
			if(cb == 送るメニュー){
				return Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
			}
			if(cb == IEのクイック起動バー){
				return Environment.GetEnvironmentVariable("appdata") + @"\Microsoft\Internet Explorer\Quick Launch";
			}
			// A check box not mapped above gets an empty folder.
			return "";
		}
		
		void Load(CheckBox cb)
		{
			try{
				// ToRealPath resolves the shortcut to its target. No target means Unchecked; a
				// target other than the running executable (compared case-insensitively) means
				// Indeterminate; a matching target means Checked.
				string path = TresGrep.src.common.ShortcutFile.ToRealPath(ShortcutFile(cb));
				if(string.IsNullOrEmpty(path)){
					cb.CheckState = CheckState.Unchecked;
				} else if(!Assembly.GetEntryAssembly().Location.Equals(path, StringComparison.OrdinalIgnoreCase)){
					cb.CheckState = CheckState.Indeterminate;
				} else {
					cb.CheckState = CheckState.Checked;
				}
			}catch(Exception){
				// Any failure while reading disables the box, so the user cannot toggle a state
				// that could not be determined.
				cb.Enabled = false;
			}
		}
		
		IEnumerable<Tuple<String, String, Object>> RegistryValues()
		{
			// Eight entries, four per extension: extension → ProgID, ProgID → display name, open
			// command, and default icon. A null name (Item2) addresses the key's default value,
			// and Format with no arguments returns the text unchanged.
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\.tgcond"), null
			                                               , "TresGrep.CondFile");
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\{0}", "TresGrep.CondFile"), null
			                                               , "TresGrep 検索条件ファイル");
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\{0}\shell\open\command", "TresGrep.CondFile"), null
			                                               , "\"" + Application.ExecutablePath + "\" \"%1\"");
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\{0}\DefaultIcon", "TresGrep.CondFile"), null
			                                               , Application.ExecutablePath + ",0");
			
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\.tgprj"), null
			                                               , "TresGrep.ProjectFile");
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\{0}", "TresGrep.ProjectFile"), null
			                                               , "TresGrep 検索プロジェクトファイル");
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\{0}\shell\open\command", "TresGrep.ProjectFile"), null
			                                               , "\"" + Application.ExecutablePath + "\" \"%1\"");
			yield return new Tuple<String, String, Object>(String.Format(@"HKEY_CLASSES_ROOT\{0}\DefaultIcon", "TresGrep.ProjectFile"), null
			                                               , Application.ExecutablePath + ",0");
		}
		
		/// <summary>
		/// TresGrepファイルの関連付け/削除（チェックボックスのステートの初期設定）
		/// </summary>
		void AssociateExtension()
		{
			//レジストリの状況で設定する
			Boolean isDefined = false;
			Boolean isDefinedOther = false;
			foreach(Tuple<String, String, Object> tuple in RegistryValues()){
				// Registry.GetValue returns the supplied default, null, when the key or the value
				// is missing.
				Object value = Registry.GetValue(tuple.Item1, tuple.Item2, null);
				if(value != null){
					isDefined = true;
					// Equals is an exact string comparison, so any difference in case or path
					// counts as defined by another program.
					if(!tuple.Item3.Equals(value)){
						isDefinedOther = true;
					}
				}
			}
			//我々の定義が全く無い […Unchecked]、テを入れているが登録なし […Indeterminate]、適切に定義済 […Checked]
			Extension.CheckState = isDefined ? (isDefinedOther ? CheckState.Indeterminate : CheckState.Checked) : CheckState.Unchecked;
		}
		/// <summary>
		/// TresGrepファイルの関連付け/削除
		/// </summary>
		void AssociateExtension(Object sender, EventArgs e)
		{
			// A separate .reg file name is used for registering and for removing, chosen by the
			// box's new state and placed in the program directory.
			string path = Program.GetDirectoryName() + "TresGrepファイル関連付け" + (Extension.Checked ? "登録" : "解除") + ".reg";
			if(File.Exists(path)){
				File.Delete(path);
			}
			// If the old file survives the delete, the box is disabled and nothing is written or
			// imported.
			if(File.Exists(path)){
				//既存の解除用ファイルを削除できなかったら中断する
				Extension.Enabled = false;
				return;
			}
			if(Extension.Checked){
				//関連付けを登録
				if(MessageBox.Show("TresGrep 検索条件ファイル(*.tgcond)、および"+Environment.NewLine+
				                   "TresGrep 検索プロジェクトファイル(*.tgprj)の"+Environment.NewLine+
				                   "拡張子関連付けを登録します。"+Environment.NewLine+
				                   "（レジストリを書き換えます）"+Environment.NewLine+
				                   "よろしいですか？"
				                   , Program.FileDescription
				                   , MessageBoxButtons.YesNo, MessageBoxIcon.Question
				                  ) == DialogResult.Yes){
					// Every entry from RegistryValues is written into the .reg file, which reg.exe
					// then imports through UacUtil.Execute with a hidden window.
					var regCreator = new RegFileCreator();
					foreach(Tuple<String, String, Object> tuple in RegistryValues()){
						regCreator.Add(tuple.Item1, new KeyValuePair<String, Object>(tuple.Item2, tuple.Item3));
					}
					regCreator.Save(path);
					UacUtil.Execute(this, ProcessWindowStyle.Hidden, "reg.exe", "import \"" + path + "\"");
				}
			}else{
				// 関連付けを解除
				if(MessageBox.Show("TresGrep 検索条件ファイル(*.tgcond)、および"+Environment.NewLine+
				                   "TresGrep 検索プロジェクトファイル(*.tgprj)の"+Environment.NewLine+
				                   "拡張子関連付けを解除します。"+Environment.NewLine+
				                   "（レジストリを書き換え前に戻します）"+Environment.NewLine+
				                   "よろしいですか？"
				                   , Program.FileDescription
				                   , MessageBoxButtons.YesNo, MessageBoxIcon.Question
				                  ) == DialogResult.Yes){
					var regCreator = new RegFileCreator();
					foreach(Tuple<String, String, Object> tuple in RegistryValues()){
						// Removing runs per key, so the extension keys and their subkeys such as
						// shell\open\command are listed for deletion.
						regCreator.Remove(tuple.Item1);
					}
					regCreator.Save(path);
					UacUtil.Execute(this, ProcessWindowStyle.Hidden, "reg.exe", "import \"" + path + "\"");
				}
			}
			// The box is set again from the registry, so a declined prompt leaves it showing the
			// state that was actually found.
			AssociateExtension(); // ファイルの関連付けを再確認
		}

		/// <summary>
		/// 設定の読み込み
		/// </summary>
		void Load()
		{
			// 表示
			QuickGrepOnFormShown.Checked = Settings.Default.QuickGrepOnFormShown;
			// NumericUpDown.Value throws ArgumentOutOfRangeException outside the designer's
			// Minimum/Maximum; e.g. a stored TabIndent of 0 falls outside its range of 1 to 99.
			FetchKeywordOnStartup.Checked = Settings.Default.FetchKeywordOnStartup;
			ResumeStartPosition.Checked = Settings.Default.ResumeStartPosition;
			CondMaxRecents.Value = Settings.Default.CondMaxRecents;
			TabIndent.Value = Settings.Default.TabIndent;
			PreviewTabExtractSpace.Checked = Settings.Default.PreviewTabExtractSpace;
			PreviewAll_MaxLines.Value = Settings.Default.PreviewAll_MaxLines;
			PreviewAll_MaxFilesizeKB.Value = Settings.Default.PreviewAll_MaxFilesizeKB;
			PreviewAll_MaxMatches.Value = Settings.Default.PreviewAll_MaxMatches;
			PreviewMatchUnderline.Checked = Settings.Default.PreviewMatchUnderline;
			// The state is kept as a string because Save writes CheckState.ToString(), e.g.
			// "Indeterminate".
			PreviewMatchBold.CheckState = Enum<CheckState>.TryParse(Settings.Default.PreviewMatchBold);
			PreviewScrollMargin.Value = Settings.Default.PreviewScrollMargin;
			FontColor.Items.Clear();
			// The two prefixes split the Color properties between the lists; a Color property
			// matching neither prefix appears in neither. Fonts take every Font property.
			FontColor.Items.AddRange(Settings<Color>.Get("ForeColor"));
			Color.Items.Clear();
			Color.Items.AddRange(Settings<Color>.Get("BackColor"));
			Fonts.Items.Clear();
			Fonts.Items.AddRange(Settings<Font>.Get());
			
			// その他
			// 各種ショートカットを取得
			Load(デスクトップ);
			// Each box's state comes from the shortcut found on disk, not from settings.
			Load(スタートメニュー);
			Load(送るメニュー);
			Load(IEのクイック起動バー);
			// 拡張子アイコン
			this.Extension.Image = UacUtil.GetShieldIcon(true).ToBitmap();
			// ファイルの関連付けを確認
			AssociateExtension();
			// 外部ビューア
			ExtViewer_MaximumFiles.Value = (Int32)Settings.Default.ExtViewer_MaximumFiles;
			// 検索条件
			Grep_Limit.Value = (Int32)Settings.Default.Grep_Limit;
		}
		
		/// <summary>
		/// 設定の保存
		/// </summary>
		void Save()
		{
			// 表示
			Settings.Default.QuickGrepOnFormShown = QuickGrepOnFormShown.Checked;
			Settings.Default.FetchKeywordOnStartup = FetchKeywordOnStartup.Checked;
			Settings.Default.ResumeStartPosition = ResumeStartPosition.Checked;
			// The casts cannot overflow within the designer maxima: CondMaxRecents ≤ 999 fits
			// UInt16, TabIndent ≤ 99 fits Byte, and Grep_Limit ≤ 9,999,999 fits UInt32.
			Settings.Default.CondMaxRecents = (UInt16)CondMaxRecents.Value;
			Settings.Default.TabIndent = (Byte)TabIndent.Value;
			Settings.Default.PreviewTabExtractSpace = PreviewTabExtractSpace.Checked;
			Settings.Default.PreviewAll_MaxLines = (UInt32)PreviewAll_MaxLines.Value;
			Settings.Default.PreviewAll_MaxFilesizeKB = (UInt32)PreviewAll_MaxFilesizeKB.Value;
			Settings.Default.PreviewAll_MaxMatches = (UInt32)PreviewAll_MaxMatches.Value;
			Settings.Default.PreviewMatchUnderline = PreviewMatchUnderline.Checked;
			Settings.Default.PreviewMatchBold = PreviewMatchBold.CheckState.ToString();
			Settings.Default.PreviewScrollMargin = (UInt16)PreviewScrollMargin.Value;
			// Each row writes its working copy back through its PropertyInfo, including rows the
			// user never changed.
			foreach(Settings<Color> row in FontColor.Items){
				row.PropertyInfo.SetValue(Settings.Default, row.Value, null);
			}
			foreach(Settings<Color> row in Color.Items){
				row.PropertyInfo.SetValue(Settings.Default, row.Value, null);
			}
			foreach(Settings<Font> row in Fonts.Items){
				row.PropertyInfo.SetValue(Settings.Default, row.Value, null);
			}
			
			// その他
			// 外部ビューア
			Settings.Default.ExtViewer_MaximumFiles = (UInt16)ExtViewer_MaximumFiles.Value;
			// 検索条件
			Settings.Default.Grep_Limit = (UInt32)Grep_Limit.Value;
			// Records the product version that saved these settings.
			Settings.Default.Version = Application.ProductVersion;
			// Only this call persists the values; every assignment above only updates
			// Settings.Default in memory.
			Settings.Default.Save();
		}
		
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			// components is released only when disposing explicitly; base.Dispose then releases
			// the form and its controls.
			if(disposing){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region デザイナで管理されるコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		void InitializeComponent()
		{
			System.Windows.Forms.GroupBox groupBox2;
			System.Windows.Forms.Label label2;
			System.Windows.Forms.GroupBox groupBox4;
			System.Windows.Forms.GroupBox groupBox1;
			System.Windows.Forms.Label label1;
			System.Windows.Forms.Label label4;
			System.Windows.Forms.GroupBox groupBox7;
			System.Windows.Forms.Label label3;
			System.Windows.Forms.Label label9;
			System.Windows.Forms.Label label8;
			System.Windows.Forms.Label label7;
			System.Windows.Forms.Label label6;
			System.Windows.Forms.Label label5;
			System.Windows.Forms.GroupBox groupBox6;
			System.Windows.Forms.GroupBox groupBox3;
			System.Windows.Forms.GroupBox groupBox5;
			System.Windows.Forms.GroupBox groupBox8;
			groupBox2 = new System.Windows.Forms.GroupBox();
			this.ExtViewer_MaximumFiles = new System.Windows.Forms.NumericUpDown();
			label2 = new System.Windows.Forms.Label();
			groupBox4 = new System.Windows.Forms.GroupBox();
			this.デスクトップ = new System.Windows.Forms.CheckBox();
			this.スタートメニュー = new System.Windows.Forms.CheckBox();
			this.送るメニュー = new System.Windows.Forms.CheckBox();
			this.Extension = new System.Windows.Forms.CheckBox();
			this.IEのクイック起動バー = new System.Windows.Forms.CheckBox();
			groupBox1 = new System.Windows.Forms.GroupBox();
			this.Grep_Limit = new System.Windows.Forms.NumericUpDown();
			label4 = new System.Windows.Forms.Label();
			this.CondMaxRecents = new System.Windows.Forms.NumericUpDown();
			label1 = new System.Windows.Forms.Label();
			groupBox7 = new System.Windows.Forms.GroupBox();
			this.PreviewScrollMargin = new System.Windows.Forms.NumericUpDown();
			label3 = new System.Windows.Forms.Label();
			label9 = new System.Windows.Forms.Label();
			label8 = new System.Windows.Forms.Label();
			this.PreviewAll_MaxMatches = new System.Windows.Forms.NumericUpDown();
			this.PreviewAll_MaxFilesizeKB = new System.Windows.Forms.NumericUpDown();
			label7 = new System.Windows.Forms.Label();
			this.PreviewAll_MaxLines = new System.Windows.Forms.NumericUpDown();
			label6 = new System.Windows.Forms.Label();
			this.PreviewMatchBold = new System.Windows.Forms.CheckBox();
			this.PreviewMatchUnderline = new System.Windows.Forms.CheckBox();
			this.PreviewTabExtractSpace = new System.Windows.Forms.CheckBox();
			this.TabIndent = new System.Windows.Forms.NumericUpDown();
			label5 = new System.Windows.Forms.Label();
			groupBox6 = new System.Windows.Forms.GroupBox();
			this.ColorDialog = new System.Windows.Forms.Button();
			this.FontColor = new System.Windows.Forms.ListBox();
			groupBox3 = new System.Windows.Forms.GroupBox();
			this.BackColorDialog = new System.Windows.Forms.Button();
			this.Color = new System.Windows.Forms.ListBox();
			groupBox5 = new System.Windows.Forms.GroupBox();
			this.FontDialog = new System.Windows.Forms.Button();
			this.Fonts = new System.Windows.Forms.ListBox();
			this.AllowScriptChange = new System.Windows.Forms.CheckBox();
			groupBox8 = new System.Windows.Forms.GroupBox();
			this.ResumeStartPosition = new System.Windows.Forms.CheckBox();
			this.QuickGrepOnFormShown = new System.Windows.Forms.CheckBox();
			this.FetchKeywordOnStartup = new System.Windows.Forms.CheckBox();
			this.その他 = new System.Windows.Forms.TabPage();
			this.表示 = new System.Windows.Forms.TabPage();
			this.Cancel = new System.Windows.Forms.Button();
			this.OK = new System.Windows.Forms.Button();
			this.TabControl = new System.Windows.Forms.TabControl();
			groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ExtViewer_MaximumFiles)).BeginInit();
			groupBox4.SuspendLayout();
			groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.Grep_Limit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CondMaxRecents)).BeginInit();
			groupBox7.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.PreviewScrollMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PreviewAll_MaxMatches)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PreviewAll_MaxFilesizeKB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PreviewAll_MaxLines)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TabIndent)).BeginInit();
			groupBox6.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBox5.SuspendLayout();
			groupBox8.SuspendLayout();
			this.その他.SuspendLayout();
			this.表示.SuspendLayout();
			this.TabControl.SuspendLayout();
			this.SuspendLayout();
			// groupBox2
			groupBox2.Controls.Add(this.ExtViewer_MaximumFiles);
			groupBox2.Controls.Add(label2);
			groupBox2.Location = new System.Drawing.Point(219, 127);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(348, 100);
			groupBox2.TabIndex = 1;
			groupBox2.TabStop = false;
			groupBox2.Text = "その他上限値";
			// ExtViewer_MaximumFiles
			this.ExtViewer_MaximumFiles.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.ExtViewer_MaximumFiles.Location = new System.Drawing.Point(209, 18);
			this.ExtViewer_MaximumFiles.Maximum = new decimal(new int[] {
									999,
									0,
									0,
									0});
			this.ExtViewer_MaximumFiles.Minimum = new decimal(new int[] {
									1,
									0,
									0,
									0});
			this.ExtViewer_MaximumFiles.Name = "ExtViewer_MaximumFiles";
			this.ExtViewer_MaximumFiles.Size = new System.Drawing.Size(50, 19);
			this.ExtViewer_MaximumFiles.TabIndex = 1;
			this.ExtViewer_MaximumFiles.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.ExtViewer_MaximumFiles.Value = new decimal(new int[] {
									999,
									0,
									0,
									0});
			// label2
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(6, 20);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(197, 12);
			label2.TabIndex = 0;
			label2.Text = "外部ビューア一括起動警告ファイル数(&F)";
			// groupBox4
			groupBox4.Controls.Add(this.デスクトップ);
			groupBox4.Controls.Add(this.スタートメニュー);
			groupBox4.Controls.Add(this.送るメニュー);
			groupBox4.Controls.Add(this.Extension);
			groupBox4.Controls.Add(this.IEのクイック起動バー);
			groupBox4.Location = new System.Drawing.Point(8, 6);
			groupBox4.Name = "groupBox4";
			groupBox4.Size = new System.Drawing.Size(205, 148);
			groupBox4.TabIndex = 0;
			groupBox4.TabStop = false;
			groupBox4.Text = "TresGrep起動ショートカット";
			// デスクトップ
			this.デスクトップ.AutoSize = true;
			this.デスクトップ.Location = new System.Drawing.Point(6, 18);
			this.デスクトップ.Name = "デスクトップ";
			this.デスクトップ.Size = new System.Drawing.Size(124, 16);
			this.デスクトップ.TabIndex = 0;
			this.デスクトップ.Text = "デスクトップに作成(&D)";
			this.デスクトップ.UseVisualStyleBackColor = true;
			// スタートメニュー
			this.スタートメニュー.AutoSize = true;
			this.スタートメニュー.Location = new System.Drawing.Point(6, 40);
			this.スタートメニュー.Name = "スタートメニュー";
			this.スタートメニュー.Size = new System.Drawing.Size(142, 16);
			this.スタートメニュー.TabIndex = 1;
			this.スタートメニュー.Text = "スタートメニューに登録(&S)";
			this.スタートメニュー.UseVisualStyleBackColor = true;
			// 送るメニュー
			this.送るメニュー.AutoSize = true;
			this.送るメニュー.Location = new System.Drawing.Point(6, 62);
			this.送るメニュー.Name = "送るメニュー";
			this.送るメニュー.Size = new System.Drawing.Size(129, 16);
			this.送るメニュー.TabIndex = 2;
			this.送るメニュー.Text = "送るメニューに登録(&N)";
			this.送るメニュー.UseVisualStyleBackColor = true;
			// Extension
			this.Extension.AutoSize = true;
			this.Extension.Location = new System.Drawing.Point(6, 112);
			this.Extension.Name = "Extension";
			this.Extension.Size = new System.Drawing.Size(148, 28);
			this.Extension.TabIndex = 4;
			this.Extension.Text = "拡張子*.tgcond/*.tgprjを\r\n関連付け(&A)";
			this.Extension.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.Extension.UseVisualStyleBackColor = true;
			// IEのクイック起動バー
			this.IEのクイック起動バー.AutoSize = true;
			this.IEのクイック起動バー.Location = new System.Drawing.Point(6, 84);
			this.IEのクイック起動バー.Name = "IEのクイック起動バー";
			this.IEのクイック起動バー.Size = new System.Drawing.Size(138, 16);
			this.IEのクイック起動バー.TabIndex = 3;
			this.IEのクイック起動バー.Text = "QuickLaunchに登録(&Q)";
			this.IEのクイック起動バー.UseVisualStyleBackColor = true;
			// groupBox1
			groupBox1.Controls.Add(this.Grep_Limit);
			groupBox1.Controls.Add(label4);
			groupBox1.Controls.Add(this.CondMaxRecents);
			groupBox1.Controls.Add(label1);
			groupBox1.Location = new System.Drawing.Point(6, 6);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(252, 96);
			groupBox1.TabIndex = 0;
			groupBox1.TabStop = false;
			groupBox1.Text = "検索条件";
			// Grep_Limit
			this.Grep_Limit.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.Grep_Limit.Location = new System.Drawing.Point(166, 18);
			this.Grep_Limit.Maximum = new decimal(new int[] {
									9999999,
									0,
									0,
									0});
			this.Grep_Limit.Minimum = new decimal(new int[] {
									1,
									0,
									0,
									0});
			this.Grep_Limit.Name = "Grep_Limit";
			this.Grep_Limit.Size = new System.Drawing.Size(74, 19);
			this.Grep_Limit.TabIndex = 2;
			this.Grep_Limit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Grep_Limit.ThousandsSeparator = true;
			this.Grep_Limit.Value = new decimal(new int[] {
									9999999,
									0,
									0,
									0});
			// label4
			label4.AutoSize = true;
			label4.Location = new System.Drawing.Point(6, 20);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(133, 12);
			label4.TabIndex = 1;
			label4.Text = "検索打ち切り上限件数(&Y)";
			// CondMaxRecents
			this.CondMaxRecents.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.CondMaxRecents.Location = new System.Drawing.Point(190, 43);
			this.CondMaxRecents.Maximum = new decimal(new int[] {
									999,
									0,
									0,
									0});
			this.CondMaxRecents.Name = "CondMaxRecents";
			this.CondMaxRecents.Size = new System.Drawing.Size(50, 19);
			this.CondMaxRecents.TabIndex = 4;
			this.CondMaxRecents.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.CondMaxRecents.Value = new decimal(new int[] {
									999,
									0,
									0,
									0});
			// label1
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(6, 45);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(178, 12);
			label1.TabIndex = 3;
			label1.Text = "コンボボックス等直近履歴表示数(&H)";
			// groupBox7
			groupBox7.Controls.Add(this.PreviewScrollMargin);
			groupBox7.Controls.Add(label3);
			groupBox7.Controls.Add(label9);
			groupBox7.Controls.Add(label8);
			groupBox7.Controls.Add(this.PreviewAll_MaxMatches);
			groupBox7.Controls.Add(this.PreviewAll_MaxFilesizeKB);
			groupBox7.Controls.Add(label7);
			groupBox7.Controls.Add(this.PreviewAll_MaxLines);
			groupBox7.Controls.Add(label6);
			groupBox7.Controls.Add(this.PreviewMatchBold);
			groupBox7.Controls.Add(this.PreviewMatchUnderline);
			groupBox7.Controls.Add(this.PreviewTabExtractSpace);
			groupBox7.Controls.Add(this.TabIndent);
			groupBox7.Controls.Add(label5);
			groupBox7.Location = new System.Drawing.Point(6, 108);
			groupBox7.Name = "groupBox7";
			groupBox7.Size = new System.Drawing.Size(252, 227);
			groupBox7.TabIndex = 1;
			groupBox7.TabStop = false;
			groupBox7.Text = "結果表示";
			// PreviewScrollMargin
			this.PreviewScrollMargin.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.PreviewScrollMargin.Location = new System.Drawing.Point(186, 183);
			this.PreviewScrollMargin.Maximum = new decimal(new int[] {
									999,
									0,
									0,
									0});
			this.PreviewScrollMargin.Name = "PreviewScrollMargin";
			this.PreviewScrollMargin.Size = new System.Drawing.Size(50, 19);
			this.PreviewScrollMargin.TabIndex = 13;
			this.PreviewScrollMargin.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.PreviewScrollMargin.Value = new decimal(new int[] {
									999,
									0,
									0,
									0});
			// label3
			label3.AutoSize = true;
			label3.Location = new System.Drawing.Point(6, 185);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(174, 12);
			label3.TabIndex = 12;
			label3.Text = "プレビュー欄スクロールマージンpx(&M)";
			// label9
			label9.AutoSize = true;
			label9.Location = new System.Drawing.Point(94, 116);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(70, 12);
			label9.TabIndex = 8;
			label9.Text = "マッチ箇所(&G)";
			// label8
			label8.AutoSize = true;
			label8.Location = new System.Drawing.Point(100, 91);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(64, 12);
			label8.TabIndex = 6;
			label8.Text = "サイズKB(&K)";
			// PreviewAll_MaxMatches
			this.PreviewAll_MaxMatches.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.PreviewAll_MaxMatches.Location = new System.Drawing.Point(170, 114);
			this.PreviewAll_MaxMatches.Maximum = new decimal(new int[] {
									99999,
									0,
									0,
									0});
			this.PreviewAll_MaxMatches.Minimum = new decimal(new int[] {
									1,
									0,
									0,
									0});
			this.PreviewAll_MaxMatches.Name = "PreviewAll_MaxMatches";
			this.PreviewAll_MaxMatches.Size = new System.Drawing.Size(60, 19);
			this.PreviewAll_MaxMatches.TabIndex = 9;
			this.PreviewAll_MaxMatches.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.PreviewAll_MaxMatches.ThousandsSeparator = true;
			this.PreviewAll_MaxMatches.Value = new decimal(new int[] {
									99999,
									0,
									0,
									0});
			// PreviewAll_MaxFilesizeKB
			this.PreviewAll_MaxFilesizeKB.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.PreviewAll_MaxFilesizeKB.Location = new System.Drawing.Point(170, 89);
			this.PreviewAll_MaxFilesizeKB.Maximum = new decimal(new int[] {
									99999,
									0,
									0,
									0});
			this.PreviewAll_MaxFilesizeKB.Minimum = new decimal(new int[] {
									1,
									0,
									0,
									0});
			this.PreviewAll_MaxFilesizeKB.Name = "PreviewAll_MaxFilesizeKB";
			this.PreviewAll_MaxFilesizeKB.Size = new System.Drawing.Size(60, 19);
			this.PreviewAll_MaxFilesizeKB.TabIndex = 7;
			this.PreviewAll_MaxFilesizeKB.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.PreviewAll_MaxFilesizeKB.ThousandsSeparator = true;
			this.PreviewAll_MaxFilesizeKB.Value = new decimal(new int[] {
									99999,
									0,
									0,
									0});
			// label7
			label7.AutoSize = true;
			label7.Location = new System.Drawing.Point(133, 66);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(31, 12);
			label7.TabIndex = 4;
			label7.Text = "行(&L)";
			// PreviewAll_MaxLines
			this.PreviewAll_MaxLines.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.PreviewAll_MaxLines.Location = new System.Drawing.Point(170, 64);
			this.PreviewAll_MaxLines.Maximum = new decimal(new int[] {
									99999,
									0,
									0,
									0});
			this.PreviewAll_MaxLines.Minimum = new decimal(new int[] {
									1,
									0,
									0,
									0});
			this.PreviewAll_MaxLines.Name = "PreviewAll_MaxLines";
			this.PreviewAll_MaxLines.Size = new System.Drawing.Size(60, 19);
			this.PreviewAll_MaxLines.TabIndex = 5;
			this.PreviewAll_MaxLines.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.PreviewAll_MaxLines.ThousandsSeparator = true;
			this.PreviewAll_MaxLines.Value = new decimal(new int[] {
									1999,
									0,
									0,
									0});
			// label6
			label6.AutoSize = true;
			label6.Location = new System.Drawing.Point(6, 66);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(113, 12);
			label6.TabIndex = 3;
			label6.Text = "全行プレビューしきい値";
			// PreviewMatchBold
			this.PreviewMatchBold.AutoSize = true;
			this.PreviewMatchBold.Location = new System.Drawing.Point(6, 161);
			this.PreviewMatchBold.Name = "PreviewMatchBold";
			this.PreviewMatchBold.Size = new System.Drawing.Size(181, 16);
			this.PreviewMatchBold.TabIndex = 11;
			this.PreviewMatchBold.Text = "プレビューマッチ箇所太字表示(&V)";
			this.PreviewMatchBold.ThreeState = true;
			this.PreviewMatchBold.UseVisualStyleBackColor = true;
			// PreviewMatchUnderline
			this.PreviewMatchUnderline.AutoSize = true;
			this.PreviewMatchUnderline.Location = new System.Drawing.Point(6, 139);
			this.PreviewMatchUnderline.Name = "PreviewMatchUnderline";
			this.PreviewMatchUnderline.Size = new System.Drawing.Size(168, 16);
			this.PreviewMatchUnderline.TabIndex = 10;
			this.PreviewMatchUnderline.Text = "プレビュー選択行下線表示(&U)";
			this.PreviewMatchUnderline.UseVisualStyleBackColor = true;
			// PreviewTabExtractSpace
			this.PreviewTabExtractSpace.AutoSize = true;
			this.PreviewTabExtractSpace.Location = new System.Drawing.Point(72, 43);
			this.PreviewTabExtractSpace.Name = "PreviewTabExtractSpace";
			this.PreviewTabExtractSpace.Size = new System.Drawing.Size(152, 16);
			this.PreviewTabExtractSpace.TabIndex = 2;
			this.PreviewTabExtractSpace.Text = "プレビューでは&Spaceに展開";
			this.PreviewTabExtractSpace.UseVisualStyleBackColor = true;
			// TabIndent
			this.TabIndent.ImeMode = System.Windows.Forms.ImeMode.Disable;
			this.TabIndent.Location = new System.Drawing.Point(72, 18);
			this.TabIndent.Maximum = new decimal(new int[] {
									99,
									0,
									0,
									0});
			this.TabIndent.Minimum = new decimal(new int[] {
									1,
									0,
									0,
									0});
			this.TabIndent.Name = "TabIndent";
			this.TabIndent.Size = new System.Drawing.Size(40, 19);
			this.TabIndent.TabIndex = 1;
			this.TabIndent.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.TabIndent.Value = new decimal(new int[] {
									99,
									0,
									0,
									0});
			// label5
			label5.AutoSize = true;
			label5.Location = new System.Drawing.Point(6, 20);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(60, 12);
			label5.TabIndex = 0;
			label5.Text = "&Tab表示幅";
			// groupBox6
			groupBox6.Controls.Add(this.ColorDialog);
			groupBox6.Controls.Add(this.FontColor);
			groupBox6.Location = new System.Drawing.Point(264, 6);
			groupBox6.Name = "groupBox6";
			groupBox6.Size = new System.Drawing.Size(148, 186);
			groupBox6.TabIndex = 2;
			groupBox6.TabStop = false;
			groupBox6.Text = "前景色(&R)";
			// ColorDialog
			this.ColorDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ColorDialog.AutoSize = true;
			this.ColorDialog.Enabled = false;
			this.ColorDialog.Location = new System.Drawing.Point(87, 157);
			this.ColorDialog.Name = "ColorDialog";
			this.ColorDialog.Size = new System.Drawing.Size(55, 23);
			this.ColorDialog.TabIndex = 1;
			this.ColorDialog.Text = "変更(&R)";
			this.ColorDialog.UseVisualStyleBackColor = true;
			// FontColor
			this.FontColor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.FontColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.FontColor.IntegralHeight = false;
			this.FontColor.Location = new System.Drawing.Point(6, 18);
			this.FontColor.Name = "FontColor";
			this.FontColor.Size = new System.Drawing.Size(136, 133);
			this.FontColor.TabIndex = 0;
			// groupBox3
			groupBox3.Controls.Add(this.BackColorDialog);
			groupBox3.Controls.Add(this.Color);
			groupBox3.Location = new System.Drawing.Point(418, 6);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new System.Drawing.Size(150, 186);
			groupBox3.TabIndex = 3;
			groupBox3.TabStop = false;
			groupBox3.Text = "背景色(&B)";
			// BackColorDialog
			this.BackColorDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.BackColorDialog.AutoSize = true;
			this.BackColorDialog.Enabled = false;
			this.BackColorDialog.Location = new System.Drawing.Point(89, 157);
			this.BackColorDialog.Name = "BackColorDialog";
			this.BackColorDialog.Size = new System.Drawing.Size(55, 23);
			this.BackColorDialog.TabIndex = 1;
			this.BackColorDialog.Text = "変更(&B)";
			this.BackColorDialog.UseVisualStyleBackColor = true;
			// Color
			this.Color.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.Color.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.Color.IntegralHeight = false;
			this.Color.Location = new System.Drawing.Point(6, 18);
			this.Color.Name = "Color";
			this.Color.Size = new System.Drawing.Size(138, 133);
			this.Color.TabIndex = 0;
			// groupBox5
			groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			groupBox5.Controls.Add(this.FontDialog);
			groupBox5.Controls.Add(this.Fonts);
			groupBox5.Controls.Add(this.AllowScriptChange);
			groupBox5.Location = new System.Drawing.Point(264, 198);
			groupBox5.Name = "groupBox5";
			groupBox5.Size = new System.Drawing.Size(304, 139);
			groupBox5.TabIndex = 4;
			groupBox5.TabStop = false;
			groupBox5.Text = "フォント(&F)";
			// FontDialog
			this.FontDialog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.FontDialog.AutoSize = true;
			this.FontDialog.Enabled = false;
			this.FontDialog.Location = new System.Drawing.Point(242, 110);
			this.FontDialog.Name = "FontDialog";
			this.FontDialog.Size = new System.Drawing.Size(56, 23);
			this.FontDialog.TabIndex = 1;
			this.FontDialog.Text = "変更(&F)";
			this.FontDialog.UseVisualStyleBackColor = true;
			// Fonts
			this.Fonts.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.Fonts.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.Fonts.IntegralHeight = false;
			this.Fonts.Location = new System.Drawing.Point(6, 18);
			this.Fonts.Name = "Fonts";
			this.Fonts.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.Fonts.Size = new System.Drawing.Size(292, 85);
			this.Fonts.TabIndex = 0;
			// AllowScriptChange
			this.AllowScriptChange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.AllowScriptChange.AutoSize = true;
			this.AllowScriptChange.Location = new System.Drawing.Point(75, 114);
			this.AllowScriptChange.Name = "AllowScriptChange";
			this.AllowScriptChange.Size = new System.Drawing.Size(161, 16);
			this.AllowScriptChange.TabIndex = 2;
			this.AllowScriptChange.Text = "日本語フォント以外も選択(&I)";
			this.AllowScriptChange.UseVisualStyleBackColor = true;
			// groupBox8
			groupBox8.Controls.Add(this.ResumeStartPosition);
			groupBox8.Controls.Add(this.QuickGrepOnFormShown);
			groupBox8.Controls.Add(this.FetchKeywordOnStartup);
			groupBox8.Location = new System.Drawing.Point(220, 6);
			groupBox8.Name = "groupBox8";
			groupBox8.Size = new System.Drawing.Size(348, 100);
			groupBox8.TabIndex = 2;
			groupBox8.TabStop = false;
			groupBox8.Text = "起動時動作";
			// ResumeStartPosition
			this.ResumeStartPosition.AutoSize = true;
			this.ResumeStartPosition.Location = new System.Drawing.Point(6, 18);
			this.ResumeStartPosition.Name = "ResumeStartPosition";
			this.ResumeStartPosition.Size = new System.Drawing.Size(199, 16);
			this.ResumeStartPosition.TabIndex = 1;
			this.ResumeStartPosition.Text = "アプリ起動時にウィンドウ位置復元(&L)";
			this.ResumeStartPosition.UseVisualStyleBackColor = true;
			// QuickGrepOnFormShown
			this.QuickGrepOnFormShown.AutoSize = true;
			this.QuickGrepOnFormShown.Location = new System.Drawing.Point(6, 62);
			this.QuickGrepOnFormShown.Name = "QuickGrepOnFormShown";
			this.QuickGrepOnFormShown.Size = new System.Drawing.Size(228, 16);
			this.QuickGrepOnFormShown.TabIndex = 3;
			this.QuickGrepOnFormShown.Text = "ウィンドウ起動時もリアルタイム検索有効(&X)";
			this.QuickGrepOnFormShown.UseVisualStyleBackColor = true;
			// FetchKeywordOnStartup
			this.FetchKeywordOnStartup.AutoSize = true;
			this.FetchKeywordOnStartup.Location = new System.Drawing.Point(6, 40);
			this.FetchKeywordOnStartup.Name = "FetchKeywordOnStartup";
			this.FetchKeywordOnStartup.Size = new System.Drawing.Size(249, 16);
			this.FetchKeywordOnStartup.TabIndex = 2;
			this.FetchKeywordOnStartup.Text = "アプリ起動時にクリップボードから検索語取込(&W)";
			this.FetchKeywordOnStartup.UseVisualStyleBackColor = true;
			// その他
			this.その他.Controls.Add(groupBox8);
			this.その他.Controls.Add(groupBox2);
			this.その他.Controls.Add(groupBox4);
			this.その他.Location = new System.Drawing.Point(4, 22);
			this.その他.Name = "その他";
			this.その他.Padding = new System.Windows.Forms.Padding(3);
			this.その他.Size = new System.Drawing.Size(574, 343);
			this.その他.TabIndex = 1;
			this.その他.Text = "その他";
			this.その他.UseVisualStyleBackColor = true;
			// 表示
			this.表示.Controls.Add(groupBox3);
			this.表示.Controls.Add(groupBox1);
			this.表示.Controls.Add(groupBox6);
			this.表示.Controls.Add(groupBox5);
			this.表示.Controls.Add(groupBox7);
			this.表示.Location = new System.Drawing.Point(4, 22);
			this.表示.Name = "表示";
			this.表示.Padding = new System.Windows.Forms.Padding(3);
			this.表示.Size = new System.Drawing.Size(574, 343);
			this.表示.TabIndex = 0;
			this.表示.Text = "表示";
			this.表示.UseVisualStyleBackColor = true;
			// Cancel
			this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(492, 376);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(80, 23);
			this.Cancel.TabIndex = 2;
			this.Cancel.Text = "キャンセル(&C)";
			this.Cancel.UseVisualStyleBackColor = true;
			// OK
			this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(406, 376);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(80, 23);
			this.OK.TabIndex = 1;
			this.OK.Text = "設定保存(&O)";
			this.OK.UseVisualStyleBackColor = true;
			// TabControl
			this.TabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.TabControl.Controls.Add(this.表示);
			this.TabControl.Controls.Add(this.その他);
			this.TabControl.Location = new System.Drawing.Point(1, 1);
			this.TabControl.Name = "TabControl";
			this.TabControl.SelectedIndex = 0;
			this.TabControl.Size = new System.Drawing.Size(582, 369);
			this.TabControl.TabIndex = 0;
			// ConfigForm
			this.AcceptButton = this.OK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.ClientSize = new System.Drawing.Size(584, 411);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.TabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "ConfigForm";
			this.Text = "TresGrep 環境設定";
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ExtViewer_MaximumFiles)).EndInit();
			groupBox4.ResumeLayout(false);
			groupBox4.PerformLayout();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.Grep_Limit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CondMaxRecents)).EndInit();
			groupBox7.ResumeLayout(false);
			groupBox7.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.PreviewScrollMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PreviewAll_MaxMatches)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PreviewAll_MaxFilesizeKB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PreviewAll_MaxLines)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TabIndent)).EndInit();
			groupBox6.ResumeLayout(false);
			groupBox6.PerformLayout();
			groupBox3.ResumeLayout(false);
			groupBox3.PerformLayout();
			groupBox5.ResumeLayout(false);
			groupBox5.PerformLayout();
			groupBox8.ResumeLayout(false);
			groupBox8.PerformLayout();
			this.その他.ResumeLayout(false);
			this.表示.ResumeLayout(false);
			this.TabControl.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
