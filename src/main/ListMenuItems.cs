/*
 * Declares the list menu's items and their attributes, plus read-only state that other MainForm
 * code queries. The copy format is parsed from settings on every read. Whether the menu is open
 * comes from MainForm.ListMenu's drop-down. The Eval-tab check and the two conversion labels have
 * fixed results. The constructor stores the owning form, then runs Init.
 */
using System.Windows.Forms;

using TresGrep.src.common;
using TresGrep.src.ctl;
using TresGrep.src.grep;
using TresGrep.src.result;

namespace TresGrep.src.main
{
    partial class MainForm
    {
        static partial class Def
        {
            internal partial class ListMenuItems : FixedMenuBase
            {
                [AutoGenerateOption(AccessKey = "C", ImageResourceName = "Files")]
                [HintItem(Description = "検索結果選択行をクリップボードにコピーします。")]
                internal ToolStripMenuItemEx コピー;

                /// <summary>
                /// Indent = 1 is set only on this item in the list.
                /// </summary>
                [AutoGenerateOption(AccessKey = "S", Indent = 1)]
                [HintItem(Description = "クリップボードへコピーされるテキストの内容を切り替えます。",
                    Remarks = "Tab区切り：一覧表示内容をそのままExcel等に貼り付けられるTSV形式でコピーします。\r\n" +
                    "UnixGrep風：「ファイル名(行,列):検索結果行」形式のテキストでコピーします。\r\n" +
                    "ファイル名(パスなし)：検索結果選択行のファイルの名前をコピーします。\r\n" +
                    "ファイル・フルパス：検索結果選択行のファイルそのものとフルパスファイル名をコピーします。")]
                internal ToolStripMenuItemEx コピー形式変更;

                /// <summary>
                /// Like ごみ箱, this item is marked NotAdd. It is the only item here with
                /// CheckOnClick, and its Text is given explicitly.
                /// </summary>
                [AutoGenerateOption(Text = "一部Htmlタグを「＜」⇒「≪」に置換", AccessKey = "S", CheckOnClick = true, NotAdd = true)]
                [HintItem(Description = "チェックすると、Excelに貼り付けできない特定のHtmlタグを加工してコピーします。",
                    Remarks = "Excelの仕様不具合を回避するための設定です。\r\n" +
                    "htmlファイル等の検索結果が貼り付けられない場合に使用してください。\r\n" +
                    "置換対象のタグは、<html><head><script><body><table>および<!(DOCTYPE等全般)>です。")]
                internal ToolStripMenuItemEx Substitute;
                
                [AutoGenerateOption(AccessKey = "G")]
                [HintItem(Description = "選択した行のファイルを検索対象とし、新しい検索ウィンドウを開きます。")]
                internal ToolStripMenuItemEx 選択ファイルをさらにGrep;
                
                [AutoGenerateOption(AccessKey = "E")]
                [HintItem(Description =
                    "一括置換画面を起動し、選択行のファイルについて文字列の置換を行います。",
                    Remarks = 
                    "検索モード「通常検索」「行またぎ検索」「行またぎ厳密検索」は通常の置換を行います。\r\n" +
                    "検索モード「行集約検索」の場合は、置換ではなくマッチした行全体の削除を行います。")]
                internal ToolStripMenuItemEx 選択行を置換;

                [AutoGenerateOption(AccessKey = "A")]
                [HintItem(Description = "一覧行の表示内容をすべて選択します。")]
                internal ToolStripMenuItemEx すべて選択;

                internal ToolStripSeparator s02;

                [AutoGenerateOption(AccessKey = "O")]
                [HintItem(Description = "選択行のファイルを外部ビューアで表示します。\r\n" + "（一覧行のダブルクリックでも同じ操作ができます）")]
                internal ToolStripMenuItemEx 外部ビューアで開く;

                [AutoGenerateOption(AccessKey = "N")]
                [HintItem(Description = "選択行のファイルを特定の外部ビューア等で開きます。")]
                internal ToolStripMenuItemEx 送る;
                
                /// <summary>
                /// A verbatim string holding a single backslash as the access key.
                /// </summary>
                [AutoGenerateOption(AccessKey = @"\", NotAdd = true)]
                [HintItem(Description = "ファイルをごみ箱へ削除します。")]
                internal ToolStripMenuItemEx ごみ箱;
                
                /// <summary>
                /// The explicit Text differs from the field name コード変換, which is how other code
                /// refers to the item.
                /// </summary>
                [AutoGenerateOption(AccessKey = "V", Text = "文字・改行コード等変換")]
                [HintItem(Description = "変換ダイアログを起動し、選択行のファイルについて\r\n" + "文字エンコーディング・改行コードあるいはインデント使用文字を\r\n" + "一括で変換します。")]
                internal ToolStripMenuItemEx コード変換;
                
                internal ToolStripSeparator s01;

                [AutoGenerateOption(AccessKey = "B")]
                [HintItem(Description = "結果が見つかった前のファイルへ移動します。")]
                internal ToolStripMenuItemEx 前の検出ファイル;

                [AutoGenerateOption(AccessKey = "F")]
                [HintItem(Description = "結果が見つかった次のファイルへ移動します。")]
                internal ToolStripMenuItemEx 次の検出ファイル;

                [AutoGenerateOption(AccessKey = "L")]
                [HintItem(Description = "表示タブを切り替えます。")]
                internal ToolStripMenuItemEx 左のタブ;
                
                [AutoGenerateOption(AccessKey = "M")]
                [HintItem(Description = "表示タブを切り替えます。")]
                internal ToolStripMenuItemEx 右のタブ;

                internal ToolStripSeparator s03;

                [AutoGenerateOption(AccessKey = "U")]
                [HintItem(Description = "一覧表示する列を変更します。")]
                internal ToolStripMenuItemEx 表示列カスタマイズ;

                [AutoGenerateOption(AccessKey = "R")]
                [HintItem(Description =
                    "一覧表示順を切り替えます。\r\n" +
                    "列ヘッダをクリックしても並べ替えできます。", 
                    Remarks = "指定したソート順は、「ソート順を記憶・維持」チェックをONにすると\r\n" + 
                    "以降の（次回起動時含む）検索ウィンドウにも引き継がれます。")]
                internal ToolStripMenuItemEx 並べ替え;

                [AutoGenerateOption(AccessKey = "W", Text = "一覧・プレビュー欄分割")]
                [HintItem(Description = "プレビュー欄の分割表示比率・表示方向を設定します。")]
                internal ToolStripMenuItemEx 一覧プレビュー欄分割;

                [AutoGenerateOption(AccessKey = "T")]
                [HintItem(Description = "設定画面を開きます。")]
                internal ToolStripMenuItemEx 表示設定;

                /// <summary>
                /// Owning window; Visible reads the list menu through it.
                /// </summary>
                private readonly MainForm MainForm;

                internal CopyMode CopyMode
                {
                    // Parsed from Settings.Default.Copy on every read, so a change to the setting
                    // shows up on the next read. Inside this property, CopyMode.Values refers to
                    // the CopyMode type's member, not to the property.
                    get { return XTypeSafeEnum.TryParse(CopyMode.Values, (TresGrep.Properties.Settings.Default.Copy)); }
                }

                /// <summary>
                /// True while this menu is open, from the 一覧 button or as a list's context menu;
                /// both use the same drop-down.
                /// </summary>
                internal bool Visible
                {
                    // Queried on every read, so it reflects the drop-down's current state.
                    get { return MainForm.ListMenu.DropDown.Visible; }
                }

                /// <summary>
                /// The window has only the file and match tabs and no Eval list, so this is always
                /// false.
                /// </summary>
                internal bool IsCurrentTabEval()
                {
                    return false;
                }

                /// <summary>
                /// The conversion submenu shows no current-conversion labels, so both are null and
                /// the コード変換 shortcut follows the item's enabled state alone.
                /// </summary>
                internal string ConversionLabel1
                {
                    get { return null; }
                }
                internal string ConversionLabel2
                {
                    get { return null; }
                }

                internal ListMenuItems(MainForm MainForm)
                {
                    // Set before Init runs, so Init and the handlers it attaches can use MainForm.
                    this.MainForm = MainForm;
                    Init();
                }
            }
        }
    }
}
