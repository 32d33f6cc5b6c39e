/*
 * Registers the hover hints and keyboard shortcuts for the main search window's controls and menu
 * items in a single pass. Set takes the form and reads its condition panel, preview panel and menu
 * item sets into locals. It then fills the form's hint collection: each entry pairs a control with
 * a title, a description, and optional remarks or a live-value callback, and each menu item set
 * adds its own hints after its menu's entry. Next it binds keys on the form's shortcut collection,
 * many of them guarded by lambdas that read focus or state only when invoked. The hint block must
 * run first, because the viewer-list hint it creates is later given keys of its own.
 */
using System;
using System.Windows.Forms;

using TresGrep.src.ctl;
using static System.Environment;

namespace TresGrep.src.main
{
    partial class MainForm
    {
        private static partial class Def
        {
            /// <summary>
            /// Dereferences ME.UcCond, ME.UcPreview and each menu item set directly, so all of them
            /// must already exist when this runs, or a NullReferenceException stops registration
            /// partway through.
            /// </summary>
            internal static void Set(MainForm MainForm)
            {
                var ME = MainForm;

                var ShortcutKeys = ME.ShortcutKeys;
                var ToolHint = ME.ToolHint;

                // The lambdas below capture these locals, so they keep using the panel and menu
                // objects read here even if the form's properties later point elsewhere. Lambdas
                // written with ME.UcPreview, by contrast, read the property each time they run.
                var UcCond = ME.UcCond;
                var UcPreview = ME.UcPreview;
                var TargetMenuItems = ME.TargetMenuItems;
                var HelpMenuItems = ME.HelpMenuItems;
                var ListMenuItems = ME.ListMenuItems;
                var PreviewMenuItems = ME.PreviewMenuItems;
                var ExportMenuItems = ME.ExportMenuItems;
                var InputModeMenuItems = ME.InputModeMenuItems;

                // Declared outside the hint block so the shortcut block can still reach it after
                // the hint block closes. It is assigned exactly once, when the viewer-list hint is
                // added.
                ToolHint viewerListHint;
                var tooltips = ToolHint;
                {
                    // Each hint is built from the control, a title and a main text. Extra detail
                    // goes in the Remarks initializer, and current-state text goes in the GetValue
                    // initializer.
                    tooltips.Add(new ToolHint(UcCond.TargetPath, "検索対象パス入力欄", "検索対象とするフォルダ/ファイル名をフルパスで入力します。")
                    {
                        Remarks = "複数のパスは「;」区切りで、「C:\\data;C:\\work」などと指定できます。" + NewLine
                                + "同一フォルダの複数ファイルは「|」区切りで、「C:\\test\\abc.txt|def.txt」などと指定できます。" + NewLine
                                + "パス入力時はワイルドカード「*」「?」も指定可能です。（入力後、自動的に展開されます）" + NewLine
                                + NewLine
                                + "Ctrl+Dキーで、入力しているパスをプルダウン固定履歴に追加できます。" + NewLine
                                + "プルダウン表示中は、選択しているプルダウン履歴をDeleteキーで個別削除できます。" + NewLine
                                + NewLine
                                + "フォルダ等のDrag&Dropでも検索対象パスを指定できます（Ctrl同時押しの場合は検索対象に追加）" + NewLine
                                + "保存した検索条件ファイル(*.tgcond)をDrag&Dropすると、その検索条件が復元されます。" + NewLine
                                + "保存したプロジェクトファイル(*.tgprj)をDrag&Dropすると、そのプロジェクトが開かれます。" + NewLine
                                + "*.tgprjファイルを複数まとめてDrag&Dropすると、プロジェクト一覧（切り替えメニュー）へ一括登録されます。"
                    });
                    // GetValue is a lambda, so the depth and selection are read whenever the hint
                    // text is requested, not when it is registered.
                    tooltips.Add(new ToolHint(UcCond.SubFolderMenu, "サブフォルダ探索階層", "検索対象フォルダ配下のサブフォルダも探索対象とするか指定します。")
                    {
                        GetValue = () =>
                        {
                            // A depth of 0 adds no suffix. A depth of 3 gives "現在の設定： " +
                            // SelectedText + "  3階層", with two spaces before the number.
                            var depth = UcCond.SubFolderDepth.ToString();
                            return "現在の設定： " + UcCond.SubFolderMenu.SelectedText + (depth == "0" ? "" : "  "+depth+"階層");
                        },
                    });
                    tooltips.Add(new ToolHint(UcCond.TargetButton, "対象パス指定ウィンドウ起動ボタン", "検索対象パス追加・変更画面を開き、対象フォルダ/ファイルを一覧表示して指定します。"));

                    // Null entries are placed between groups of hints. This one ends the
                    // search-target group, and the file-narrowing controls follow.
                    tooltips.Add(null);
                    // As with the other menu hints, the lambda reads SelectedText on each call, so
                    // the shown setting follows later changes to the menu.
                    tooltips.Add(new ToolHint(UcCond.SizeMenu, "ファイルサイズ条件", "ファイルの大きさによる絞り込み条件を指定します。")
                    {
                        GetValue = () => "現在の設定： " + UcCond.SizeMenu.SelectedText,
                        Remarks = "TresGrepでは、検索パフォーマンス向上のため、巨大ファイルは検索対象外としています。" + NewLine
                                + "巨大ファイルと判定する境界値は、" + NewLine
                                + "「絞込なし」-「検索ファイルサイズ上限変更」メニューより変更できます。" + NewLine
                                + "条件の履歴は右クリックするとメンテナンスサブメニューが表示されます。"
                    });
                    tooltips.Add(new ToolHint(UcCond.TimestampMenu, "タイムスタンプ条件", "ファイルの更新日時等による絞り込み条件を指定します。")
                    {
                        GetValue = () => "現在の設定： " + UcCond.TimestampMenu.SelectedText,
                        Remarks = "条件の履歴は右クリックするとメンテナンスサブメニューが表示されます。"
                    });
                    tooltips.Add(new ToolHint(UcCond.HiddenMenu, "隠しファイル条件", "隠しファイルなどを探索対象とするか指定します。")
                    {
                        GetValue = () => "現在の設定： " + UcCond.HiddenMenu.SelectedText,
                    });
                    tooltips.Add(new ToolHint(UcCond.FilterMenu, "フィルタ適用", "探索対象フォルダ/ファイルを限定するフィルタを指定します。")
                    {
                        GetValue = () => "現在の選択： " + UcCond.FilterMenu.SelectedText,
                        Remarks = "フィルタは複数指定できます。" + NewLine
                                + "組み込みフィルタ「gitignore対象をSkip」が利用できます。（要gitインストール）" + NewLine
                                + NewLine
                                + "カスタムのフィルタも設定できます。（WinMergeを常用している人向けの機能です）" + NewLine
                                + "カスタムフィルタの仕様はWinMergeのファイルフィルタと同一です。" + NewLine
                                + "WinMergeのフィルタ設定ファイル(*.flt)を取り込んで利用できます。" + NewLine
                                + "登録したフィルタを右クリックすると、メンテナンスサブメニューが表示されます。"
                    });
                    tooltips.Add(new ToolHint(UcCond.FileMask, "ファイルマスク適用", "チェックすると、条件に合う名前のファイルのみ探索対象とします。"));
                    // The main text is built from two concatenated lines, and the Remarks carry
                    // the examples. Both are plain strings that are fixed when the hint is
                    // created.
                    tooltips.Add(new ToolHint(UcCond.FileName, "検索ファイル名入力欄", "ファイル名の条件を指定します。" + NewLine
                                                  + "ワイルドカード『*』『?』、区切り文字『|』『;』も使用できます。")
                    {
                        Remarks = "指定例：「abc.txt」「*.??proj」、部分一致で「2017」" + NewLine
                                + "複数指定例：「*.cs|*.cpp」「*.txt;*.log」（パイプ/セミコロンとも意味はほぼ同じ）" + NewLine
                                + "Ctrl+Dキーで、入力している条件をプルダウン固定履歴に追加できます。" + NewLine
                                + "プルダウン表示中は、選択しているプルダウン履歴をDeleteキーで個別削除できます。"
                    });
                    tooltips.Add(new ToolHint(UcCond.FileNameUnmatch, "該当ファイルを対象外", "チェックすると、条件を満たしたファイル名のファイルを探索対象から除外します。"));
                    tooltips.Add(new ToolHint(UcCond.FileNamePartialMatch, "ファイル名部分一致探索", "チェックあり＝部分一致（ファイル名の一部に指定文字列が含まれていればOK）" + NewLine
                                                       + "チェックなし＝完全一致（ファイル名が指定文字列と等しければOK）で判定します。"));
                    tooltips.Add(new ToolHint(UcCond.DirectoryTree, "ファイル名階層パス指定", "チェックすると、「サブフォルダ\\ファイル名」の絞り込み条件を指定できます。")
                    {
                        Remarks = "指定例「src\\*\\model\\*test.cs」：*ワイルドカードはフォルダをまたがない範囲で有効" + NewLine
                                + "指定例「/data/**/2017????.txt」：**で任意の複数フォルダ階層を表現可" + NewLine
                                + "複数指定例「/*view/**/*.xaml;/*func/*.cs」：セミコロン区切りで複数階層パス指定" + NewLine
                                + "複数指定例「/*doc/**/*.docx|*一覧.xlsx」：「|」区切りで同一フォルダ内の複数ファイルを指定" + NewLine
                                + "部分一致での指定例「form」：サブフォルダ名またはファイル名にformが含まれているファイルすべてを対象" + NewLine
                                + "※フォルダ区切りは「\\」「/」どちらでも可、正規表現モードでは「/」を使うと入力が楽です。"
                    });
                    tooltips.Add(new ToolHint(UcCond.FileNameIgnoreZenhan, "ファイル名の全角/半角を区別しない", "チェックすると、半角ファイル名／全角ファイル名を区別せず探索します。"));
                    tooltips.Add(new ToolHint(UcCond.FileNameRegex, "ファイル名正規表現探索", "チェックすると、探索ファイル名を正規表現パターンで指定できます。" + NewLine
                                                        + "（右クリック・ダブルクリックまたはCtrl同時押しで、正規表現をエスケープ/解除します）"));
                    // Only a fixed Remarks text is given here, with no GetValue, so the hint does
                    // not show which language is currently selected.
                    tooltips.Add(new ToolHint(UcCond.ReadJEnc, "判別対象言語", "非Unicodeテキストファイルの文字エンコード判別対象とする言語を選択します。")
                    {
                        Remarks = "非Unicodeテキストファイルは、以下の文字エンコードで読み込みを試みます。" + NewLine
                                + "　日本語：ShiftJIS,EUC-JP,ANSI1252" + NewLine
                                + "　欧文（西欧）：ANSI1252のみ" + NewLine
                                + "　繁体字中国語：Big5,EUC-TW,ANSI1252" + NewLine
                                + "　簡体字中国語：GB18030,ANSI1252" + NewLine
                                + "　ハングル：UHC,ANSI1252" + NewLine
                                + "　中央東欧言語：CP1250" + NewLine 
                                + "　キリル言語：CP1251,ANSI1252" + NewLine
                                + "　ギリシャ語：CP1253,ANSI1252" + NewLine 
                                + "　トルコ語：CP1254" + NewLine 
                                + "　ヘブライ語：CP1255,ANSI1252" + NewLine 
                                + "　アラビア語：CP1256,ANSI1252" + NewLine 
                                + "　バルト言語：CP1257" + NewLine 
                                + "　ベトナム語：CP1258" + NewLine 
                                + "　タイ語：TIS620,ANSI1252"
                    });
                    tooltips.Add(new ToolHint(UcCond.BinaryMenu, "バイナリ検索要否", "テキストファイル以外も検索対象とするか、検索する際の解読対象文字エンコード等を指定します。")
                    {
                        GetValue = () => "現在の設定： " + UcCond.BinaryMenu.SelectedText,
                    });
                    tooltips.Add(new ToolHint(UcCond.Xdoc2txt, "xdoc2txtでテキスト抽出検索", "チェックすると、Excel/Word/PDFファイルなども検索対象とします。" + NewLine
                                                  + "※xdoc2txt.exeが必要です。")
                    {
                        Remarks = "xdoc2txtを呼び出して文書ファイルからテキストを抽出し、検索を行うようになります。" + NewLine
                                + "右クリック・ダブルクリックまたはCtrl＋クリックで、xdoc2txt詳細設定画面を表示します。"
                    });
                    // Null boundary: the keyword-related controls and options follow.
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(UcCond.GrepMode, "検索モード", "テキスト検索の方法をプルダウンリストで指定します。")
                    {
                        Remarks = "通常検索：ファイル内のテキスト各行ごとに文字列を検索し、マッチ箇所をすべて表示します。" + NewLine
                                + "行集約検索：同一行に複数マッチ箇所があっても１件に集約して表示します。マッチした行数＝検索結果件数になります。" + NewLine
                                + "行またぎ検索：複数行にまたがる（改行を含む）文字列も検索対象とします。 ※検索が遅くなります" + NewLine
                                + "行またぎ厳密検索：複数行にまたがる文字列も検索対象としますが、ワイルドカードは改行にマッチしません。" + NewLine
                                + "鬼雲検索：正規表現ライブラリ「鬼雲」を用いて検索します。※bregonig.dll(32bit版)が必要です。" + NewLine
                                + "（鬼雲検索R：正規表現オプションRを適用し、LFに加えCRLFも改行として扱います。ワイルドカード等に影響します）" + NewLine
                                + NewLine
                                + "探索のみ：ファイル内容は読み出さず、ファイル名等の一覧表示のみ行います。 ※高速です" + NewLine
                                + "改行インデント検査：ファイル内の改行コード・TABインデント異常箇所を検出します。" + NewLine
                                + "ハッシュ算出：ファイル一覧タブに各ファイルのハッシュ値を一括算出して表示します。"
                    });
                    tooltips.Add(new ToolHint(UcCond.Keyword, "検索キーワード入力欄", "検索対象とする文字列を入力します。")
                    {
                        Remarks = "Ctrl+Dキーで、入力している検索文字列をキーワード固定履歴に追加できます。" + NewLine
                                + "プルダウン表示中は、選択しているプルダウン履歴をDeleteキーで個別削除できます。" + NewLine
                                + "入力欄下の境界線をドラッグすると、入力欄の高さを複数行に広げられます。"
                    });
                    tooltips.Add(new ToolHint(UcCond.KeywordArea, "検索キーワード複数行入力欄", "検索対象とする文字列を複数行で入力します。")
                    {
                        Remarks = "通常検索・行集約検索では、検索キーワードを改行区切りで複数指定できます。" + NewLine
                                + "行またぎ検索では、改行も検索対象文字列の一部となります。" + NewLine
                                + "（入力した複数行のテキスト塊がそのまま検索条件となります）" + NewLine
                                + "Tabキーも入力を受け付け、検索対象文字として扱います。" + NewLine
                                + "Ctrl+Dキーで、入力している検索文字列をキーワード固定履歴に追加できます。"
                    });
                    tooltips.Add(new ToolHint(UcCond.InputModeMenu, "入力モード切替/履歴メニュー", "検索キーワード欄について、複数行入力等のモード切り替えや" + NewLine
                                                              + "入力履歴からの検索キーワードの選択を行います。")
                    {
                        Remarks = "入力履歴を右クリックすると、メンテナンスサブメニューが表示されます。"
                    });
                    // Each hint yielded for the input-mode menu items is added in order, directly
                    // after the input-mode menu's own hint.
                    foreach (var component in InputModeMenuItems.ToolHint("[入力モード]")) tooltips.Add(component);

                    tooltips.Add(new ToolHint(UcCond.IgnoreCase, "英大文字/小文字あいまい検索", "チェックすると、アルファベットの大文字小文字を区別せず検索します。"));
                    tooltips.Add(new ToolHint(UcCond.IgnoreZenhan, "全角/半角あいまい検索", "チェックすると、半角文字／全角文字を区別せず検索します。")
                    {
                        Remarks = "検索結果を置換する際には、正規表現置換はできなくなります。"
                    });
                    tooltips.Add(new ToolHint(UcCond.IgnoreWhitespace, "空白あいまい検索", "チェックすると、検索対象ファイルの空白文字類(スペース等)を読み飛ばして検索します。")
                    {
                        Remarks = "例：検索キーワード「あいう」⇒「あ　い　う」と文字間にスペースがあってもマッチします。" + NewLine
                                + "（行またぎ検索の場合は、「あ　い<改行>う」と途中で改行されていてもマッチします）" + NewLine
                                + "正規表現との併用はできません。"
                    });
                    tooltips.Add(new ToolHint(UcCond.KeywordRegex, "正規表現で検索", "チェックすると、検索文字列を正規表現パターンで指定できます。" + NewLine
                                                    + "（右クリック・ダブルクリックまたはCtrl同時押しで、正規表現をエスケープ/解除します）"));
                    tooltips.Add(new ToolHint(UcCond.RegexPlus, "正規表現＋ワイルドカード併用", "チェックすると、正規表現パターン/ワイルドカードを併用できます。"));
                    tooltips.Add(new ToolHint(UcCond.WildcardQuestion, "ワイルドカード「?」使用", "チェックすると、『?』で任意の一文字を条件指定できます。"));
                    tooltips.Add(new ToolHint(UcCond.WildcardAsterlisk, "ワイルドカード「*」使用", "チェックすると、『*』で任意の文字列(0文字以上)を条件指定できます。")
                    {
                        Remarks = "文字として「*」を検索する場合は、『**』と２文字重ねて入力します。"
                    });
                    tooltips.Add(new ToolHint(UcCond.WildcardAnd, "AND検索条件「&」使用", "チェックすると、『&』区切りのすべての文字列を含む箇所を検索します。※検索が遅くなります")
                    {
                        Remarks = "文字として「&」を検索する場合は、『&&』と２文字重ねて入力します。" + NewLine
                                + "※総当たりのOR条件正規表現に展開されます。（例：『Ａ&Ｂ』⇒『Ａ.*?Ｂ|Ｂ.*?Ａ』）" + NewLine
                                + "　 AND条件個数が増えると組み合わせが膨大になりパフォーマンスが極端に悪化します。"
                    });
                    tooltips.Add(new ToolHint(UcCond.WildcardOr, "OR検索条件「|」使用", "チェックすると、『|』区切りのいずれかの文字列が含まれる箇所を検索します。")
                    {
                        Remarks = "文字として「|」を検索する場合は、『||』と２文字重ねて入力します。" + NewLine
                                + "AND/OR条件両方を有効にした場合は、『&』のほうが先に解釈されます。" + NewLine
                                + "（例：「Ａ&Ｂ|Ｃ」⇒「Ａ&Ｂ」または「Ｃ」と解釈）" + NewLine
                                + "正規表現併用時は、カッコ『(』『)』でAnd/Orの優先順位指定もできます。" + NewLine
                                + "（例：「Ａ&(Ｂ|Ｃ)」⇒「Ａ&Ｂ」または「Ａ&Ｃ」と解釈）"
                    });
                    tooltips.Add(new ToolHint(UcCond.WordSearch, "単語検索", "チェックすると、キーワードが単語としてマッチするもののみ対象にします。")
                    {
                        Remarks = "例「fix」で検索：単語検索ONだと「prefix」はマッチしなくなります。" + NewLine
                                + "（単語境界の正規表現「\\b」が適用されます）"
                    });
                    tooltips.Add(new ToolHint(UcCond.IgnorePatternWhitespace, "正規表現コメント使用", "チェックすると、検索文字列に正規表現コメントが記述できます。")
                    {
                        Remarks = "検索キーワード各行で『#』以降に記載された内容はコメントとして無視されます。" + NewLine
                                + "また空白文字も検索キーワードとみなされなくなります。" + NewLine
                                + "（.NETFramework正規表現のIgnorePatternWhitespace／鬼雲オプションxが適用されます）"
                    });
                    tooltips.Add(new ToolHint(UcCond.OnigmoAscii, "鬼雲正規表現オプションaを適用","チェックあり：鬼雲検索時に正規表現オプションa(ASCII)を適用します。" + NewLine
                        + "チェックなし：鬼雲検索時に正規表現オプションu(Unicode)を適用します。")
                    {
                        Remarks = "チェックすると、\\d,\\s,\\wなどが非ASCII文字にはマッチしなくなります。" + NewLine
                                + "鬼雲検索時のみ有効となります。" + NewLine
                                + "通常の.NET Frameworkによる検索時には常時オフ(uオプション相当の動作)となります。"
                    });
                    // Null boundary: the execute, abort and incremental-search controls follow.
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(ME.QuickGrep, "リアルタイム検索チェックボックス", "チェックすると、インクリメンタルサーチを有効にします。" + NewLine
                                                 + "検索条件欄のキー押下・マウス操作（検索条件変更）でただちに検索を開始します。")
                    {
                        Remarks = "検索実行ボタンを押さなくとも検索実行されるようになります。" + NewLine
                                + "半チェック（■表示）の場合は、検索対象となるファイルの探索のみを行い、検索は行いません。" + NewLine
                                + "入力した検索条件は「検索実行」ボタンから検索を行わないと履歴に記録されません。"
                    });
                    tooltips.Add(new ToolHint(ME.Execute, "検索実行", "指定した検索条件でファイルの検索を行います。")
                    {
                        Remarks = "検索完了後、入力した検索条件がプルダウンなどの検索履歴に反映されます。"
                    });
                    tooltips.Add(new ToolHint(ME.Abort, "検索中断", "実行中の検索を強制停止します。"));
                    // Null boundary: the result tabs and the file-list display filter follow.
                    tooltips.Add(null);

                    tooltips.Add(new ToolHint(ME.TabFile, "ファイル一覧タブ", "検索対象となったファイルが一覧表示されます。"));
                    tooltips.Add(new ToolHint(ME.TabMatch, "マッチ箇所一覧タブ", "検索条件にマッチした箇所が一覧表示されます。"));
                    tooltips.Add(new ToolHint(ME.FilesFilter, "ファイル一覧表示対象", "マッチ箇所なしのファイル等をファイル一覧に表示するか切り替えます。")
                    {
                        Remarks = "ファイル一覧タブ表示中、かつ検索結果にマッチ箇所ありの場合のみ表示されます。"
                    });
                    // Null boundary: the preview panel controls follow.
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(UcPreview.WebBrowserEx, "プレビュー表示内容エリア", "一覧タブで選択したファイルの内容などが表示されます。"));
                    tooltips.Add(new ToolHint(UcPreview.Open, "外部ビューア起動ボタン", "表示中のファイルについて、外部ビューアを起動して表示します。")
                    {
                        Remarks = "初期状態では、Windows「送る」メニューに登録されているアプリケーションが外部ビューアとして利用できます。" + NewLine
                                + "ボタンクリックで、アイコン画像の（ファイルの種類に応じた）アプリケーションが起動します。" + NewLine
                                + NewLine
                                + "プルダウンには、利用可能なビューアの一覧／新規ビューア追加メニューが表示されます。" + NewLine
                                + "（Shiftキーを押しながらプルダウンを開くと、ビューア種類を＜非表示＞にしたビューアも表示されます）" + NewLine
                                + "プルダウンのビューアをクリックすると、現在選択中のファイルをそのビューアで開きます。" + NewLine
                                + "プルダウンの各項目を右クリックすると、ビューアの設定変更等を行うためのサブメニューが表示されます。" + NewLine
                                + "右クリックで「テキスト既定ビューア」にすると、テキストファイルは常に指定したアプリケーションで開かれます。"
                    });
                    // This hint has no control (null), so it is kept in viewerListHint and bound
                    // to keys through a ShortcutKeys wrapper further down. It must be created
                    // here, before the shortcut block uses it.
                    tooltips.Add(viewerListHint = new ToolHint(null, "外部ビューア一覧メニュー", $"外部ビューア起動ボタンの右側▼ボタンをクリックすると、外部ビューアの一覧が表示されます。{NewLine}プルダウンの各項目を右クリックすると設定変更ができます。"));
                    tooltips.Add(new ToolHint(UcPreview.エクスプローラーで選択, "[外部ビューア一覧]エクスプローラーで選択", "エクスプローラーを起動し、そのファイルを選択状態にします。"));
                    tooltips.Add(new ToolHint(UcPreview.外部ビューア追加, "[外部ビューア一覧]外部ビューア追加", $"外部ビューアとして使用するアプリケーションを追加します。{NewLine}（設定ダイアログを開きます）"));
                    tooltips.Add(new ToolHint(UcPreview.Title, "プレビュー表示ファイル名", "一覧タブで選択したファイルの名前などが表示されます。"));
                    tooltips.Add(new ToolHint(UcPreview.First, "先頭へ", "最初のマッチ箇所へ移動します。"));
                    tooltips.Add(new ToolHint(UcPreview.Last, "末尾へ", $"最後のマッチ箇所へ移動します。{NewLine}※「≫」の後の数字はマッチ箇所の件数です。"));
                    tooltips.Add(new ToolHint(UcPreview.PreviewOnSight, "即プレビュー表示", $"チェックすると、検索実行で最初に見つかったファイルを{NewLine}自動的に一覧タブで選択・プレビュー表示します。"));
                    tooltips.Add(new ToolHint(UcPreview.PreviewAll, "プレビュー全行表示", $"一覧タブで選択したファイルの内容をプレビュー欄に全行表示します。{NewLine}またチェックをONにすると、選択行のファイル内容が常に全行表示されるようになります。")
                    {
                        Remarks = "チェックOFFの場合、このボタンをクリックするまではマッチ行など最小限の内容が表示されます。" + NewLine
                                + "一定サイズ以上のファイルはチェックONでも自動全行表示にはなりません。" + NewLine
                                + "（サイズのしきい値は設定画面にて変更できます）"
                    });
                    // Null boundaries separate each menu's hint and the item hints that follow it:
                    // export, list, preview, target path, then settings/help.
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(ME.ExportMenu, "検索結果出力メニュー", "検索結果をファイルやクリップボードに出力します。"));
                    foreach (var component in ExportMenuItems.ToolHint("[結果出力]")) tooltips.Add(component);
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(ME.ListMenu, "一覧メニュー", "一覧表示内容を操作します。"));
                    // The list menu items get the same treatment as the other menus, except that
                    // the copy item's GetValue is replaced before the hint is added.
                    foreach (var component in ListMenuItems.ToolHint("[一覧]"))
                    {
                        // Matched by reference to the copy menu item. The new GetValue reads the
                        // item's current Text and puts "× " before "[&". For example, "X [&C]"
                        // becomes "X × [&C]", and Text without "[&" is returned unchanged.
                        if (component.Component == ListMenuItems.コピー) component.GetValue = new Func<string>(() => ListMenuItems.コピー.Text.Replace(@"[&", "× [&"));
                        tooltips.Add(component);
                    }
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(ME.PreviewMenu, "プレビューメニュー", "プレビュー表示内容を操作します。"));
                    // AddRange appends the preview item hints in the order they are yielded, just
                    // as the foreach loops do for the other menus.
                    tooltips.AddRange(PreviewMenuItems.ToolHint("[プレビュー]"));
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(UcCond.TargetMenu, "対象パスメニュー", "対象パスや検索条件の指定・読み込み・保存等を行います。"));
                    foreach (var component in TargetMenuItems.ToolHint("[対象パス]")) tooltips.Add(component);
                    tooltips.Add(null);
                    tooltips.Add(new ToolHint(UcCond.HelpMenu, "設定/ヘルプメニュー", "各種環境設定や、ヘルプ・Readme等の表示を行います。"));
                    foreach (var component in HelpMenuItems.ToolHint("[設定/ヘルプ]")) tooltips.Add(component);
                }

                // These predicates are Func delegates rather than bool values, so focus and mode
                // are tested each time a shortcut consults them.
                var isEditMask = new Func<bool>(() => UcCond.IsEditMaskPattern() && !UcCond.IsUnMask());        // 編集可能、かつ非解除モード
                var isListFocused = new Func<bool>(() => ME.Matches.Focused || ME.Files.Focused);               // 一覧にフォーカスあり
                // True when either result list has focus, or when the preview browser has focus
                // with nothing selected. A browser selection therefore leaves this false, so
                // shortcuts guarded by it stay out of the way of the browser's own keys.
                var isListOrPreviewFocused = new Func<bool>(() => (isListFocused() || (ME.UcPreview.WebBrowserEx.Focused && ME.UcPreview.WebBrowserEx.SelectionLength == 0)));
                var current_eval = new Func<bool>(() => ListMenuItems.IsCurrentTabEval());                      // Eval一覧

                // Each Add call takes the target, an optional guard predicate, and the keys to
                // bind. Several key combinations appear on more than one target and are told apart
                // only by these guards.
                var ShortCut = ShortcutKeys;
                {
                    // MainFormショートカット
                    ShortCut.Add(ME.Abort, Keys.Escape);

                    // SearchArea
                    // 検索対象パス
                    ShortCut.Add(UcCond.TargetPath,          () => (TargetMenuItems.TargetMenu.DropDown.Visible), Keys.F6, Keys.Alt|Keys.D, Keys.Control|Keys.L, Keys.F4);
                    // Shares F6, Alt+D and Ctrl+L with the target path box just above, which is
                    // guarded by the target menu drop-down being visible. This button has no guard
                    // and also takes Alt+G, Ctrl+G and Shift+F6.
                    ShortCut.Add(UcCond.TargetButton,                                                             Keys.Alt|Keys.G, Keys.Control|Keys.G,                 Keys.F6, Keys.Shift|Keys.F6, Keys.Alt|Keys.D, Keys.Control|Keys.L);
                    // 対象フォルダの範囲
                    ShortCut.Add(UcCond.SubFolderMenu,                                                            Keys.Alt|Keys.Y);
                    // ファイル名
                    ShortCut.Add(UcCond.FileName,          () => !UcCond.IsStringEmpty(UcCond.FileMask),          Keys.Alt|Keys.N, Keys.Control|Keys.E);
                    ShortCut.Add(UcCond.FileMask,                                                                 Keys.Alt|Keys.N, Keys.Alt|Keys.Shift|Keys.N, Keys.Control|Keys.E, Keys.Control|Keys.Shift|Keys.E);
                    // The file-name option check boxes are guarded by isEditMask. Their keys are
                    // the same ones later given to the keyword options, which have no guard.
                    ShortCut.Add(UcCond.FileNameIgnoreZenhan,           isEditMask,                               Keys.Control|Keys.B, Keys.Alt|Keys.Z);
                    ShortCut.Add(UcCond.FileNameRegex,                  isEditMask,                               Keys.Control|Keys.R, Keys.Alt|Keys.R, Keys.Alt|Keys.Shift|Keys.R, Keys.Control|Keys.Shift|Keys.R);
                    // 各ファイルの表示
                    ShortCut.Add(UcCond.FileNameUnmatch,                () => !isListOrPreviewFocused(),          Keys.Alt|Keys.OemMinus, Keys.Control|Keys.OemMinus);
                    // Ctrl+OemSemicolon and Alt+OemSemicolon are shared with the "*" wildcard
                    // option, and Ctrl+Oemtilde and Alt+W are shared with word search. This
                    // file-name option carries the isEditMask guard, while those keyword options
                    // carry none.
                    ShortCut.Add(UcCond.FileNamePartialMatch,           isEditMask,                               Keys.Control|Keys.OemSemicolon, Keys.Alt|Keys.OemSemicolon, Keys.Control|Keys.Oemtilde, Keys.Alt|Keys.W);
                    // 階層パス
                    ShortCut.Add(UcCond.DirectoryTree,                  isEditMask,                               Keys.Control|Keys.OemQuestion, Keys.Alt|Keys.OemQuestion, Keys.Control|Keys.OemPipe, Keys.Alt|Keys.OemPipe);
                    // サイズ
                    ShortCut.Add(UcCond.SizeMenu,                                                                 Keys.Alt|Keys.M);
                    // タイムスタンプ
                    ShortCut.Add(UcCond.TimestampMenu,                                                            Keys.Alt|Keys.J);
                    // 隠しファイル
                    ShortCut.Add(UcCond.HiddenMenu,                                                               Keys.Alt|Keys.K);
                    // フィルタ
                    ShortCut.Add(UcCond.FilterMenu,                                                               Keys.Alt|Keys.L);
                    // 文字エンコード判別対象
                    ShortCut.Add(UcCond.ReadJEnc,                                                                 Keys.Alt|Keys.OemOpenBrackets);
                    // バイナリ
                    ShortCut.Add(UcCond.BinaryMenu,                                                               Keys.Alt|Keys.B);
                    // xdoc2txt
                    ShortCut.Add(UcCond.Xdoc2txt,                                                                 Keys.Alt|Keys.O, Keys.Alt|Keys.Shift|Keys.O);

                    // 検索キーワード
                    ShortCut.Add(UcCond.Keyword,           () => !UcCond.KeywordHistory.IsEnabled || ListMenuItems.Visible, Keys.F3, Keys.Alt|Keys.S, Keys.Control|Keys.F, Keys.Escape);
                    ShortCut.Add(UcCond.KeywordArea,       () => !UcCond.KeywordAreaHistory.IsEnabled || !ListMenuItems.Visible, Keys.F3, Keys.Alt|Keys.S, Keys.Control|Keys.F, Keys.Escape);
                    // 検索モード
                    ShortCut.Add(UcCond.GrepMode,                                                                 Keys.Alt|Keys.Q, Keys.F3, Keys.Shift|Keys.F3, Keys.Alt|Keys.Shift|Keys.S, Keys.Control|Keys.F, Keys.Control|Keys.Shift|Keys.F);
                    // メニュー
                    ShortCut.Add(UcCond.InputModeMenu,                                                            Keys.Control|Keys.OemPeriod, Keys.Alt|Keys.OemPeriod);
                    // 英大文字・小文字
                    ShortCut.Add(UcCond.IgnoreCase,                                                               Keys.Control|Keys.I, Keys.Alt|Keys.I);
                    // Same keys as the file-name zen/han option, which alone has the isEditMask
                    // guard. The same pairing recurs for KeywordRegex with FileNameRegex,
                    // WildcardQuestion and WildcardOr with DirectoryTree, and WildcardAsterlisk
                    // and WordSearch with FileNamePartialMatch.
                    ShortCut.Add(UcCond.IgnoreZenhan,                                                             Keys.Control|Keys.B, Keys.Alt|Keys.Z);
                    ShortCut.Add(UcCond.IgnoreWhitespace,                                                         Keys.Control|Keys.U, Keys.Alt|Keys.U);
                    ShortCut.Add(UcCond.KeywordRegex,                                                             Keys.Control|Keys.R, Keys.Alt|Keys.R, Keys.Alt|Keys.Shift|Keys.R, Keys.Control|Keys.Shift|Keys.R);
                    // Ctrl+= and Alt+= are left alone while the list or preview has focus. Ctrl+= is
                    // also the preview zoom-in key.
                    ShortCut.Add(UcCond.RegexPlus,                      () => !isListOrPreviewFocused(),          Keys.Control|Keys.Oemplus, Keys.Alt|Keys.Oemplus);
                    ShortCut.Add(UcCond.WildcardQuestion,                                                         Keys.Control|Keys.OemQuestion, Keys.Alt|Keys.OemQuestion);
                    ShortCut.Add(UcCond.WildcardAsterlisk,                                                        Keys.Control|Keys.OemSemicolon, Keys.Alt|Keys.OemSemicolon);
                    ShortCut.Add(UcCond.WildcardAnd,                                                              Keys.Control|Keys.D6, Keys.Alt|Keys.D6);
                    ShortCut.Add(UcCond.WildcardOr,                                                               Keys.Control|Keys.OemPipe, Keys.Alt|Keys.OemPipe);
                    ShortCut.Add(UcCond.WordSearch,                                                               Keys.Control|Keys.Oemtilde, Keys.Alt|Keys.W);
                    // Uses Ctrl+D7 and Alt+D3, not a Ctrl/Alt pair on one key. Alt+D7 goes to the
                    // file-list display filter a few lines below.
                    ShortCut.Add(UcCond.IgnorePatternWhitespace,                                                  Keys.Control|Keys.D7, Keys.Alt|Keys.D3);
                    ShortCut.Add(UcCond.OnigmoAscii,                                                              Keys.Control|Keys.OemCloseBrackets, Keys.Alt|Keys.OemCloseBrackets);
                    // Return is also bound to opening in the external viewer from the list, where
                    // it is guarded by list focus.
                    ShortCut.Add(ME.Execute,                                                                      Keys.F5, Keys.Modifiers, Keys.Return);
                    ShortCut.Add(ME.FilesFilter,                                                                  Keys.Alt|Keys.D7);
                    ShortCut.Add(ME.TabFile,                                                                      Keys.Alt|Keys.D1);
                    ShortCut.Add(ME.TabMatch,                                                                     Keys.Alt|Keys.D2);
                    // Only while a result list has focus, so pressing Return elsewhere does not
                    // open a viewer from this item.
                    ShortCut.Add(ListMenuItems.外部ビューアで開く,                  isListFocused,               Keys.Control|Keys.O, Keys.Return);
                    // Also allowed while the current tab is the Eval list, even without list
                    // focus. Ctrl+Shift+O is shared with the viewer-list hint binding.
                    ShortCut.Add(ListMenuItems.送る,                                 () => (isListFocused() || current_eval()),   Keys.Control|Keys.Shift|Keys.O);
                    // [一覧]
                    ShortCut.Add(ListMenuItems.ごみ箱,                               isListFocused,               Keys.Delete);
                    // The preview copy item also takes Ctrl+C, guarded instead by current_eval.
                    ShortCut.Add(ListMenuItems.コピー,                               isListOrPreviewFocused,      Keys.Control|Keys.C, Keys.Control|Keys.Insert);
                    // This guard repeats the isListOrPreviewFocused expression written out in
                    // full, so changing one of them does not change the other.
                    ShortCut.Add(ListMenuItems.コピー形式変更,                       () => (isListFocused() || (ME.UcPreview.WebBrowserEx.Focused && ME.UcPreview.WebBrowserEx.SelectionLength == 0)), Keys.Shift|Keys.Control|Keys.C, 
                                                                                                                   Keys.Control|Keys.Shift|Keys.Insert);
                    // Ctrl+N also appears on the preview grep item (guarded by preview focus) and
                    // on the new-window item.
                    ShortCut.Add(ListMenuItems.選択ファイルをさらにGrep,              isListFocused,               Keys.Control|Keys.N);
                    ShortCut.Add(ListMenuItems.すべて選択,                                                          Keys.Modifiers, Keys.Control|Keys.A);
                    ShortCut.Add(ListMenuItems.選択行を置換,                                                         Keys.Control|Keys.H);
                    // "&&" binds tighter than "||", so this is true when either label is neither
                    // "変換なし" nor "(対象外)". For example, labels "変換なし" and "(対象外)" give false, while
                    // labels "変換なし" and any other text give true.
                    ShortCut.Add(ListMenuItems.コード変換,                           () => ListMenuItems.ConversionLabel1 != "変換なし" && ListMenuItems.ConversionLabel1 != "(対象外)" 
                                                                                                                   || ListMenuItems.ConversionLabel2 != "変換なし" && ListMenuItems.ConversionLabel2 != "(対象外)", 
                                                                                                                      Keys.Control|Keys.Shift|Keys.H);
                    ShortCut.Add(ListMenuItems.前の検出ファイル,                                                     Keys.Alt|Keys.Up);
                    ShortCut.Add(ListMenuItems.次の検出ファイル,                                                     Keys.Alt|Keys.Down);
                    ShortCut.Add(ListMenuItems.左のタブ,                                                            Keys.Alt|Keys.Left, Keys.Alt|Keys.PageUp);
                    ShortCut.Add(ListMenuItems.右のタブ,                                                            Keys.Alt|Keys.Right, Keys.Alt|Keys.PageDown);
                    // [プレビューペイン]
                    ShortCut.Add(UcPreview.WebBrowserEx,                                                            Keys.Alt|Keys.D0);
                    ShortCut.Add(UcPreview.Title,                                                                   Keys.Alt|Keys.OemQuotes);
                    ShortCut.Add(UcPreview.Open,                                                                    Keys.Alt|Keys.V);
                    // The viewer-list hint has no control, so it is wrapped in a ShortcutKeys
                    // object. Its PreProcess predicate is true only while ChildManager holds no
                    // entries (Count at or below 0).
                    ShortCut.Add(new ShortcutKeys(viewerListHint,                                                   Keys.Control|Keys.V, Keys.Control|Keys.Shift|Keys.O, Keys.Alt|Keys.Shift|Keys.V)
                                 { PreProcess = () => ME.ChildManager.Count <= 0 });
                    ShortCut.Add(UcPreview.First,                                                                   Keys.Alt|Keys.Home);
                    ShortCut.Add(UcPreview.Last,                                                                    Keys.Alt|Keys.End);
                    ShortCut.Add(UcPreview.PreviewOnSight,                                                          Keys.Alt|Keys.D9);
                    ShortCut.Add(UcPreview.PreviewAll,                                                              Keys.Alt|Keys.OemBackslash);
                    // 表示内容
                    ShortCut.Add(PreviewMenuItems.コピー,                            current_eval,                Keys.Modifiers, Keys.Control|Keys.C);
                    ShortCut.Add(PreviewMenuItems.@選択テキストでさらにGrep,        () => ME.UcPreview.WebBrowserEx.Focused, Keys.Control|Keys.N);
                    ShortCut.Add(PreviewMenuItems.すべて選択,                                                       Keys.Modifiers, Keys.Control|Keys.A);
                    ShortCut.Add(PreviewMenuItems.表示内容を検索,                                                   Keys.Modifiers, Keys.Control|Keys.F);
                    // Alt+V is shared with the preview's open button, and Ctrl+V with the
                    // viewer-list hint binding, which carries the ChildManager predicate.
                    ShortCut.Add(PreviewMenuItems.外部ビューアで開く,                                                Keys.Alt|Keys.V);
                    ShortCut.Add(PreviewMenuItems.外部ビューア選択,                                                 Keys.Control|Keys.V);
                    ShortCut.Add(PreviewMenuItems.ズーム拡大,                                                       Keys.Modifiers, Keys.Control|Keys.Oemplus);
                    ShortCut.Add(PreviewMenuItems.ズーム縮小,                                                       Keys.Modifiers, Keys.Control|Keys.OemMinus);
                    ShortCut.Add(PreviewMenuItems.ズーム解除,                                                       Keys.Modifiers, Keys.Control|Keys.D0);
                    // 対象パス系
                    ShortCut.Add(TargetMenuItems.プロジェクト切り替え,                () => { var project = TargetMenuItems.プロジェクト切り替え; return project.OwnerItem == TargetMenuItems.TargetMenu || project.OwnerItem == TargetMenuItems.LeftMenu; }, Keys.Alt|Keys.C);
                    // Ctrl+N has no guard here. The list and preview grep items use the same key,
                    // guarded by focus.
                    ShortCut.Add(TargetMenuItems.新しいウィンドウでGrep,              Keys.Control|Keys.N);
                    // Both Ctrl+W and Ctrl+F4 are accepted, each with or without Shift.
                    ShortCut.Add(TargetMenuItems.終了,                                                              Keys.Control|Keys.W, Keys.Control|Keys.Shift|Keys.W, Keys.Control|Keys.F4, Keys.Control|Keys.Shift|Keys.F4);

                }
            }
        }
    }
}
