/*
 * Builds the main window's help menu and renders its help texts into the main form's preview pane
 * through UcPreview.Show. The constructor stores the owning form, then Init attaches a handler to
 * each item. The shortcut list walks MainForm.ToolHint twice: once to find the widest title, then
 * to pad each row so the key columns line up. The screen-description handler creates each dialog
 * only long enough to take its tool-hint manager, and createScreenDescription turns that manager
 * into text. The nested ToolTipMenu combines the Tag flags of its checked items into a
 * ToolHintDisplayStyle, which is saved to settings and also applied to ToolHint.Manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TresGrep.src.common;
using TresGrep.src.config;
using TresGrep.src.ctl;
using TresGrep.src.viewer;
using TresGrep.Properties;
using System.Reflection;

namespace TresGrep.src.main
{
    partial class MainForm
    {
        static partial class Def
        {
            /// <summary>
            /// Item fields are listed in menu order, with the separators s01 and s03 between
            /// groups. The attributes hold each item's access key, optional icon and hint text.
            /// Init dereferences every item field, so all of them must exist before the constructor
            /// calls it.
            /// </summary>
            internal class HelpMenuItems : FixedMenuBase
            {
                [AutoGenerateOption(AccessKey = "K", ImageResourceName = "Help")]
                [HintItem(Description = "プレビュー欄にショートカットキーの一覧を表示します。")]
                internal ToolStripMenuItemEx キーボードショートカット一覧;
            
                [AutoGenerateOption(AccessKey = "D", ImageResourceName = "Help")]
                [HintItem(Description =
                    "プレビュー欄に各画面の項目説明を表示します。\r\n" +
                    "（個々の項目にマウスを乗せた時の表示内容と同一です）")]
                internal ToolStripMenuItemEx 項目説明一括表示;

                [AutoGenerateOption(AccessKey = "T")]
                [HintItem(Description = "ツールヒントの表示内容を切り替えます。")]
                internal ToolStripMenuItemEx ツールヒント表示設定;
                /// <summary>
                /// Set in Init. The check items of the tool-hint submenu live here and are copied
                /// into MainForm.DropDown each time that submenu opens.
                /// </summary>
                internal FixedMenuBase ToolTip;

                internal ToolStripSeparator s01;

                [AutoGenerateOption(AccessKey = "O")]
                [HintItem(Description = "設定画面を開きます。")]
                internal ToolStripMenuItemEx その他詳細設定;

                internal ToolStripSeparator s03;

                [AutoGenerateOption(AccessKey = "R", ImageResourceName = "Help")]
                [HintItem(Description = "プレビュー欄にReadmeを表示します。")]
                internal ToolStripMenuItemEx Readmeを表示;

                [AutoGenerateOption(AccessKey = "G", ImageResourceName = "Help")]
                [HintItem(Description = "プレビュー欄にTresGrepの正規表現検索についての説明を表示します。")]
                internal ToolStripMenuItemEx 正規表現検索について;

                [AutoGenerateOption(AccessKey = "E", ImageResourceName = "Help")]
                [HintItem(Description = "プレビュー欄に、ファイル/マッチ箇所一覧の各列についての説明を表示します。")]
                internal ToolStripMenuItemEx 一覧表示列について;

                [AutoGenerateOption(AccessKey = "A")]
                [HintItem(Description = "プレビュー欄にバージョン情報を表示します。")]
                internal ToolStripMenuItemEx TresGrepについて;

                /// <summary>
                /// Owning window; the preview pane, hint list, shortcut table and shared drop-down
                /// are all read through it.
                /// </summary>
                private readonly MainForm MainForm;

                internal HelpMenuItems(MainForm MainForm)
                {
                    // Assigned before Init, because Init reads MainForm.DropDown at once and every
                    // handler reads this field when it fires.
                    this.MainForm = MainForm;
                    Init();
                }

                private void Init()
                {
                    // キーボードショートカット一覧
                    this.キーボードショートカット一覧.Click += (sender, e) =>
                    {
                        // infoLength ends as the widest title measured by
                        // TextUtil.HalfWidthLength. Padding every title to it makes the
                        // tab-separated key columns start at the same place.
                        StringBuilder toolHint = new StringBuilder();
                        int infoLength = 0;
                        foreach (var info in MainForm.ToolHint)
                        {
                            // Null entries are group breaks and have no title, so they are left
                            // out of the width scan.
                            if (info != null)
                            {
                                // Example: titles measuring 6 and 10 leave infoLength at 10, so
                                // the shorter title later gets 4 spaces of padding at the padding
                                // step.
                                int width = TextUtil.HalfWidthLength(info.Title, 1);
                                if (infoLength < width) infoLength = width;
                            }
                        }
                        // A leading blank line separates the header block from the first row.
                        toolHint.AppendLine();
                        foreach (var info in MainForm.ToolHint)
                        {
                            if (info == null)
                            {
                                // A null entry becomes an empty line, which keeps the grouping of
                                // MainForm.ToolHint in the output.
                                toolHint.AppendLine();
                            }
                            else
                            {
                                toolHint.Append('\t');
                                toolHint.Append(info.Title);
                                int len = TextUtil.HalfWidthLength(info.Title, 1);
                                // Padding is appended only when the title is narrower than the
                                // widest one. The widest title gets none.
                                if (len < infoLength) toolHint.Append(' ', infoLength - len);
                                // The shortcut table is keyed by the hint's component when it has
                                // one, and otherwise by the hint itself. The (object) cast gives
                                // both operands of ?? a common type. Each key assigned to that
                                // entry becomes one more tab-separated column.
                                foreach (var item in MainForm.ShortcutKeys.Get((object)info.Component ?? info).Get())
                                {
                                    // An entry equal to Keys.Modifiers produces no column.
                                    if (item == Keys.Modifiers) continue;
                                    toolHint.Append('\t');
                                    toolHint.Append(XShortcutKeys.ShortcutKeyDisplayString(item));
                                }
                                toolHint.AppendLine();
                            }
                        }
                        // The title passed to Show names the preview. The body is a banner with
                        // product name and version, followed by the rows built above.
                        MainForm.UcPreview.Show("TresGrep キーボードショートカット一覧", 
                            "================================================================================" + Environment.NewLine +
                            " " + Application.ProductName + " キーボードショートカット一覧 (Version " + Program.ProductVersion + ")" + Environment.NewLine +
                            "================================================================================" + Environment.NewLine + 
                            toolHint.ToString());
                    };

                    // 項目説明一括表示
                    this.項目説明一括表示.Click += (sender, e) =>
                    {
                        // Collects the sections for all twelve screens in their numbered order;
                        // the finished text is shown in one preview at the end.
                        StringBuilder desc = new StringBuilder();

                        // 「1. メイン画面」
                        desc.Append(createScreenDescription("１．メイン画面",
                            "検索条件入力・検索結果表示を行う画面です。", MainForm.ToolHint));

                        // 「2. 検索対象パス追加・変更ウィンドウ」
                        using (TargetPathForm form = new TargetPathForm(""))
                        {
                            // The dialog exists only to build its hint list; it is disposed when
                            // the using block ends. createScreenDescription reads the manager
                            // before that happens, inside the block.
                            var hintManager = form.InitToolHint();
                            // Sections built from a null manager, such as the size and timestamp
                            // windows, get the placeholder line instead of item descriptions.
                            desc.Append(createScreenDescription("２．検索対象パス追加・変更ウィンドウ",
                                "検索対象とするフォルダ・ファイルをリスト形式で指定する画面です。" + Environment.NewLine +
                                "メイン画面右上の「対象パス指定ウィンドウ起動ボタン」を押すと開きます。",
                                hintManager));
                        }

                        //「3. ファイルサイズ条件指定ウィンドウ」
                        desc.Append(createScreenDescription("３．ファイルサイズ条件指定ウィンドウ",
                            "対象とするファイルの容量による絞り込み条件値を入力する画面です。" + Environment.NewLine +
                            "サイズメニュー「新しい条件」（または既存条件の「編集」）を押すと開きます。" + Environment.NewLine +
                            Environment.NewLine +
                            "ファイルサイズは下限～上限／下限値のみ／上限値のみのいずれの指定も可能です。" + Environment.NewLine +
                            "ファイルサイズの単位MB/KB/Byteは1KB=1000Byteです。", null));

                        //「4. タイムスタンプ条件指定ウィンドウ」
                        desc.Append(createScreenDescription("４．タイムスタンプ条件指定ウィンドウ",
                            "対象とするファイルの日時による絞り込み条件値を入力する画面です。" + Environment.NewLine +
                            "日時条件メニュー「新しい条件」（または既存条件の「編集」）を押すと開きます。" + Environment.NewLine +
                            Environment.NewLine +
                            "「作成日時」「最終更新日時」「最終アクセス日時」のいずれかの項目を条件として指定します。" + Environment.NewLine + 
                            "指定日時の条件は、日時範囲From～To／日時Fromのみ／日時Toのみのいずれの指定も可能です。" + Environment.NewLine + 
                            "日数等の条件は、現在日時からの期間で条件を指定します。（例：30分以内、2か月以上前、など）", null));

                        //「5. フィルタ条件ウィンドウ」
                        using (FilterForm form = new FilterForm(null, MainForm.UcCond.CondHistories))
                        {
                            // FilterForm receives the main form's condition histories so it can be
                            // constructed here; only its hints are used.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("５．フィルタ条件ウィンドウ",
                                "対象とするフォルダ・ファイルを限定するフィルタの内容を設定する画面です。" + Environment.NewLine +
                                "フィルタメニュー「新しい条件」（または既存フィルタの「編集」）を押すと開きます。",
                                hintManager));
                        }

                        //「6. xdoc2txt詳細設定ウィンドウ」
                        using (Xdoc2txtForm form = new Xdoc2txtForm())
                        {
                            // Xdoc2txtForm needs no arguments. Its hint list is read the same way
                            // as the other dialogs'.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("６．xdoc2txt詳細設定ウィンドウ",
                                "Excel/Word/PDFファイル等を検索する際のxdoc2txt起動パラメータ等を設定する画面です。" + Environment.NewLine +
                                "xdoc2txtの設定が済んでいない場合に【xdoc】ボタンをクリックすると開きます。" + Environment.NewLine +
                                "設定済の場合は【xdoc】ボタンの右クリック（またはダブルクリック・Ctrl＋クリック）で開きます。",
                                hintManager));
                        }

                        //「7. 一括置換画面」
                        using (ReplForm form = new ReplForm(this.MainForm, null, null, null))
                        {
                            // The replace window is built with only the main form and nulls;
                            // nothing but its hint manager is read before disposal.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("７．一括置換画面", 
                                "検索結果のうち一覧で選択した行の内容を一括置換する画面です。" + Environment.NewLine + 
                                "一覧メニュー右クリック「選択行を置換」を押すと開きます。", hintManager));
                        }

                        //「8. 文字エンコーディング変換ウィンドウ」
                        using (EncodingConvertForm form = new EncodingConvertForm(this.MainForm, new result.GrepFile[] { }))
                        {
                            // An empty GrepFile array is enough to construct the window, since
                            // only InitToolHint is called on it.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("８．文字エンコーディング変換ウィンドウ",
                                "一覧で選択しているファイルの文字エンコーディングを一括で変換する画面です。" + Environment.NewLine +
                                "一覧メニュー右クリック「文字・改行コード等変換」の「文字エンコーディング変換」で開きます。",
                                hintManager));
                        }

                        //「9. 改行コード変換ウィンドウ」
                        using (LinebreakConvertForm form = new LinebreakConvertForm(this.MainForm, new result.GrepFile[] { }))
                        {
                            // Same pattern as the encoding window: an empty file array, with only
                            // the hints read.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("９．改行コード変換ウィンドウ",
                                "一覧で選択しているファイルの改行コードを一括で変換する画面です。" + Environment.NewLine +
                                "一覧メニュー右クリック「文字・改行コード等変換」の「改行コード変換」で開きます。",
                                hintManager));
                        }

                        //「10. インデント変換ウィンドウ」
                        using (IndentConvertForm form = new IndentConvertForm(this.MainForm, new result.GrepFile[] { }))
                        {
                            // Same pattern again, for the indent window.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("１０．インデント変換ウィンドウ",
                                "一覧で選択しているファイルのインデント文字(TAB/スペース)を一括で変換する画面です。" + Environment.NewLine +
                                "一覧メニュー右クリック「文字・改行コード等変換」の「インデント変換」で開きます。",
                                hintManager));
                        }

                        //「11. 外部ビューア設定ウィンドウ」
                        using (ExtViewerForm form = new ExtViewerForm(null))
                        {
                            // ExtViewerForm gets null as its only argument; its hints feed section
                            // 11.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("１１．外部ビューア設定ウィンドウ",
                                "外部ビューアとして利用するアプリケーションの起動パラメータ等を設定する画面です。" + Environment.NewLine +
                                "プレビュー表示エリア左上にある「外部ビューアアイコン」のプルダウンを展開し、" + Environment.NewLine +
                                "「外部ビューア追加」（または既存外部ビューアの「設定変更」）を押すと開きます。",
                                hintManager));
                        }

                        //「12. 環境設定ウィンドウ」
                        using (ConfigForm form = new ConfigForm())
                        {
                            // A throwaway ConfigForm instance supplies the hints. The その他詳細設定 item
                            // instead opens the real window through ConfigForm.Show.
                            var hintManager = form.InitToolHint();
                            desc.Append(createScreenDescription("１２．TresGrep環境設定ウィンドウ",
                                "TresGrep全体の設定を行う画面です。" + Environment.NewLine +
                                "設定/ヘルプメニュー「その他詳細設定」（または一覧/プレビューメニュー「表示設定」）を押すと開きます。",
                                hintManager));
                        }

                        // The header adds a note that holding Ctrl over an item shows its full
                        // tool hint even when hints are hidden. It is placed before all twelve
                        // sections.
                        MainForm.UcPreview.Show("TresGrep 画面項目説明",
                            "================================================================================" + Environment.NewLine +
                            " " + Application.ProductName + " 画面項目一覧 (Version " + Program.ProductVersion + ")" + Environment.NewLine +
                            "================================================================================" + Environment.NewLine +
                            "※ツールヒントを非表示にした場合でも、Ctrlキーを押しながらマウスを乗せると" + Environment.NewLine +
                            "  その項目のツールヒントが詳細表示されます（項目説明の内容を確認できます）" + Environment.NewLine + 
                            Environment.NewLine + desc.ToString());
                    };

                    // The submenu uses MainForm's ContextMenuStripEx rather than its own
                    // drop-down, so its contents are rebuilt on every opening.
                    this.ツールヒント表示設定.DropDown = MainForm.DropDown;
                    // Creating ToolTipMenu reads the saved display style and sets the initial
                    // check marks.
                    this.ToolTip = new ToolTipMenu();
                    this.ツールヒント表示設定.DropDownOpening += (sender, e) =>
                    {
                        // Clearing before AddRange keeps any earlier contents of the shared strip
                        // from remaining next to the tool-hint items.
                        ContextMenuStripEx dd = MainForm.DropDown;
                        dd.Items.Clear();
                        dd.Items.AddRange(ToolTip.Items);
                    };

                    // その他詳細設定
                    this.その他詳細設定.Click += (sender, e) => ConfigForm.Show(ConfigForm.Tab.Default);
                    
                    // Readmeを表示
                    this.Readmeを表示.Click += (sender, e) => MainForm.UcPreview.Show("TresGrep_Readme", Resources.TresGrep_Readme);

                    // 正規表現検索について
                    this.正規表現検索について.Click += (sender, e) => MainForm.UcPreview.Show("TresGrepの正規表現検索について", Resources.Regex);

                    // 一覧表示列について
                    this.一覧表示列について.Click += (sender, e) => MainForm.UcPreview.Show("ファイル・マッチ箇所一覧表示列について", Resources.TresGrep_一覧表示列);

                    // TresGrepについて
                    this.TresGrepについて.Click += (sender, e) =>
                        {
                            string description = Program.ProductName;
                            string copyright = "";
                            // Any exception while reading the attributes is swallowed, so the
                            // About text is still shown with the fallback values.
                            try
                            {
                                // アセンブリ情報にアクセス
                                foreach (var attr in Assembly.GetExecutingAssembly().GetCustomAttributes(true))
                                {
                                    // The match uses exact runtime types (GetType() ==), so only
                                    // AssemblyDescriptionAttribute and AssemblyCopyrightAttribute
                                    // themselves are picked up. If an attribute appears more than
                                    // once, the last one read wins.
                                    if (attr.GetType() == typeof(AssemblyDescriptionAttribute))
                                    {
                                        description = ((AssemblyDescriptionAttribute)attr).Description;
                                    }
                                    else if (attr.GetType() == typeof(AssemblyCopyrightAttribute))
                                    {
                                        copyright = ((AssemblyCopyrightAttribute)attr).Copyright;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                            MainForm.UcPreview.Show(this.TresGrepについて.Name, 
                                "================================================================================" + Environment.NewLine + Environment.NewLine +
                                " " + description + "  (Version " + Program.ProductVersion + ")" + Environment.NewLine + Environment.NewLine + 
                                " " + copyright + Environment.NewLine + 
                                " http://tresgrep.example/" + Environment.NewLine + Environment.NewLine + 
                                "================================================================================" + Environment.NewLine + Environment.NewLine +
                                 " <実行中のexeファイル>" + Environment.NewLine +
                                 " " + Assembly.GetEntryAssembly().Location + Environment.NewLine + Environment.NewLine +
                                " <データフォルダ>" + Environment.NewLine +
                                " " + Program.GetDirectoryName() + Environment.NewLine + Environment.NewLine +
                                "  ※設定を初期化する場合は、コマンドラインから「TresGrep.exe /reset」と起動するか、" + Environment.NewLine +
                                "    データフォルダ配下の「user.config」をすべて削除してください。" + Environment.NewLine
                                );
                        };
                }
                /// <summary>
                /// Formats one screen section: a dashed rule, the title in ≪≫, then the
                /// tab-indented description and one block per hint entry. A null manager produces
                /// only the placeholder line. Null entries inside the manager become a short dashed
                /// divider.
                /// </summary>
                private string createScreenDescription(string title, string description, ctl.ToolHint.Manager toolHintManager)
                {
                    StringBuilder desc = new StringBuilder();
                    desc.AppendLine("------------------------------------------------------------");
                    desc.AppendLine("≪" + title + "≫");
                    if (!string.IsNullOrEmpty(description))
                    {
                        desc.Append('\t');
                        // Each line of a multi-line text keeps its tab indent. Example: "A\r\nB"
                        // becomes "\tA", newline, "\tB".
                        desc.AppendLine(string.Join(Environment.NewLine + "\t", LinebreakUtil.Split(description, StringSplitOptions.None)));
                    }
                    desc.AppendLine();
                    if (toolHintManager == null)
                    {
                        desc.AppendLine("（個々の画面項目の説明は、未整備です。）");
                        desc.AppendLine();
                    }
                    else
                    {
                        foreach (var info in toolHintManager)
                        {
                            if (info == null)
                            {
                                desc.AppendLine("----------");
                                desc.AppendLine();
                            }
                            else
                            {
                                // Each entry's heading starts with ■, followed by its Title or,
                                // without one, a label taken from the component's text in 「」.
                                desc.Append('■');

                                if (!string.IsNullOrEmpty(info.Title))
                                {
                                    desc.Append(info.Title);
                                }
                                else
                                {
                                    string name = "";
                                    // LinkLabel is tested before Control because it derives from
                                    // Control. Only the linked part of its text is used as the
                                    // name.
                                    if (info.Component is LinkLabel)
                                    {
                                        var linkLabel = (info.Component as LinkLabel);
                                        // Example: Text "Open folder" with LinkArea starting at 5
                                        // with length 6 gives "folder".
                                        name = linkLabel.Text.Substring(linkLabel.LinkArea.Start, linkLabel.LinkArea.Length);
                                    }
                                    else if (info.Component is Control)
                                    {
                                        name = ((Control)info.Component).Text;
                                    }
                                    else if (info.Component is ToolStripItem)
                                    {
                                        name = ((ToolStripItem)info.Component).Text;
                                    }
                                    // Removing & drops WinForms access-key markers, and removing
                                    // line breaks keeps the heading on one line. Example:
                                    // "&Save\r\nAll" becomes "SaveAll". A component of another
                                    // type leaves the name empty and prints 「」.
                                    name = name.Replace("&", "").Replace("\n", "").Replace("\r", "");
                                    desc.Append("「" + name + "」");
                                }
                                desc.AppendLine();
                                desc.AppendLine();
                                // Description and Remarks are each optional. Remarks, when
                                // present, is set off from the description by a blank line.
                                if (info.Description != null)
                                {
                                    desc.Append('\t');
                                    desc.AppendLine(string.Join(Environment.NewLine + "\t", LinebreakUtil.Split(info.Description, StringSplitOptions.None)));
                                }
                                if (info.Remarks != null)
                                {
                                    desc.AppendLine();
                                    desc.Append('\t');
                                    desc.AppendLine(string.Join(Environment.NewLine + "\t", LinebreakUtil.Split(info.Remarks, StringSplitOptions.None)));
                                }
                                // A blank line closes each entry, so the next ■ heading stands
                                // apart.
                                desc.AppendLine();
                            }
                        }
                    }
                    return desc.ToString();
                }

                /// <summary>
                /// Check items for the tool-hint submenu. Each item's Tag holds the
                /// ToolHintDisplayStyle flag it controls, and CheckedChanged ORs together the tags
                /// of the checked items.
                /// </summary>
                private class ToolTipMenu : FixedMenuBase
                {
                    [AutoGenerateOption(AccessKey = "N", CheckOnClick = true, Tag = ToolHintDisplayStyle.ToolTipTitle)]
                    [HintItem(Description = "チェックすると、ツールヒントに項目名を表示します。")]
                    internal ToolStripMenuItemEx 項目名を表示;

                    [AutoGenerateOption(AccessKey = "K", CheckOnClick = true, Tag = ToolHintDisplayStyle.ShortcutKeys)]
                    [HintItem(Description = "チェックすると、ツールヒントにショートカットキーを表示します。")]
                    internal ToolStripMenuItemEx ショートカットキーを表示;

                    [AutoGenerateOption(AccessKey = "D", CheckOnClick = true, Tag = ToolHintDisplayStyle.Description)]
                    [HintItem(Description =
                        "チェックすると、ツールヒントにその項目の概要説明を表示します。\r\n" +
                        "※補足ありツールヒント項目は、Ctrlキーを押すと詳細情報を表示します。",
                        Remarks =
                        "Ctrlキーを押しながらマウスカーソルを合わせた場合、\r\n" +
                        "ツールヒント非表示と設定した場合でもツールヒントが強制表示されます。\r\n" +
                        "また、ツールヒント表示時間が60秒と長めになります。")]
                    internal ToolStripMenuItemEx 概要説明を表示;

                    [AutoGenerateOption(AccessKey = "M", CheckOnClick = true, Tag = ToolHintDisplayStyle.MenuItem)]
                    [HintItem(Description = 
                        "チェックすると、メニュー項目もツールヒントを表示します。\r\n" +
                        "※補足ありツールヒント項目は、Ctrlキーを押すと詳細情報を表示します。",
                        Remarks =
                        "Ctrlキーを押しながらマウスカーソルを合わせると、\r\n" +
                        "メニュー項目の説明を非表示とした場合でもツールチップが表示されます。\r\n" +
                        "また、ツールヒント表示時間が60秒と長めになります。")]
                    internal ToolStripMenuItemEx メニュー項目も説明を表示;

                    [AutoGenerateOption(AccessKey = "A", CheckOnClick = true, Tag = ToolHintDisplayStyle.AccessKey)]
                    [HintItem(Description = "チェックすると、Altキーを単独で押したときに\r\n" + "画面各項目のキーヒント（アクセスキー）を一覧表示します。")]
                    internal ToolStripMenuItemEx Altキーでアクセスキーを表示;

                    internal ToolTipMenu()
                    {
                        // The setting stores the flags as a number, the same ushort written back
                        // in CheckedChanged. Each item is checked when its flag is set.
                        ToolHintDisplayStyle style = (ToolHintDisplayStyle)Settings.Default.ToolHintDisplayStyle;

                        this.項目名を表示.Checked = style.HasFlag(ToolHintDisplayStyle.ToolTipTitle);
                        this.ショートカットキーを表示.Checked = style.HasFlag(ToolHintDisplayStyle.ShortcutKeys);
                        this.概要説明を表示.Checked = style.HasFlag(ToolHintDisplayStyle.Description);
                        this.メニュー項目も説明を表示.Checked = style.HasFlag(ToolHintDisplayStyle.MenuItem);
                        this.Altキーでアクセスキーを表示.Checked = style.HasFlag(ToolHintDisplayStyle.AccessKey);

                        // Handlers are attached only after the initial Checked values are set, so
                        // loading the saved style does not write it back or fire CheckedChanged.
                        this.項目名を表示.CheckedChanged += CheckedChanged;
                        this.ショートカットキーを表示.CheckedChanged += CheckedChanged;
                        this.概要説明を表示.CheckedChanged += CheckedChanged;
                        this.メニュー項目も説明を表示.CheckedChanged += CheckedChanged;
                        this.Altキーでアクセスキーを表示.CheckedChanged += CheckedChanged;
                    }
                    /// <summary>
                    /// Rebuilds the whole style from every checked item rather than toggling one
                    /// flag, so the result always matches the check marks. Example: with 項目名を表示 and
                    /// 概要説明を表示 checked, the style is ToolTipTitle | Description.
                    /// </summary>
                    private void CheckedChanged(object sender, EventArgs e)
                    {
                        ToolHintDisplayStyle style = ToolHintDisplayStyle.None;

                        foreach (ToolStripItem item in this.Items)
                        {
                            // Separators and other non-menu items are skipped.
                            if (item is ToolStripMenuItem && ((ToolStripMenuItem)item).Checked)
                            {
                                // A Tag that is not a ToolHintDisplayStyle makes "as" give null,
                                // so None is added and the style is unchanged.
                                style |= (item.Tag as ToolHintDisplayStyle?) ?? ToolHintDisplayStyle.None;
                            }
                        }
                        // The settings value and the static ToolHint.Manager style are both
                        // updated. The manager change applies immediately; the settings value is
                        // what the constructor reads back next time.
                        Settings.Default.ToolHintDisplayStyle = (ushort)style;
                        ctl.ToolHint.Manager.ToolHintDisplayStyle = style;
                    }
                }
            }
        }
    }
}
