/*
 * Holds the application's per-user settings as typed properties over ApplicationSettingsBase, all
 * reached through the one shared Default instance. Each property reads and writes the base class's
 * string-keyed indexer, using its own name as the key, and casts the stored object back to its
 * declared type. The key text must therefore match a declared property name, or the indexer finds
 * no such setting. Values start from each DefaultSettingValue string, which is converted to the
 * property's type when first loaded. Calling Save writes the values to the user's store, and on
 * Mono the OnSettingsSaving override first rewrites every value.
 */
namespace TresGrep.Properties {
    using System;
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.3.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Built once, when the class is first used. Synchronized wraps the new instance so its
        /// members run under a lock, and reads and writes from several threads cannot interleave on
        /// the same setting.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                // Every caller gets this same instance. A value set in one place is seen
                // everywhere at once, and one Save call writes all of them together.
                return defaultInstance;
            }
        }

        /// <summary>
        /// Mono writes a setting still at its default as an empty value, which reads back empty
        /// (colours, fonts); set explicitly, every setting is written with its value.
        /// </summary>
        protected override void OnSettingsSaving(object sender, global::System.ComponentModel.CancelEventArgs e) {
            // Type.GetType returns null for a type name it cannot resolve, and the Mono.Runtime
            // type is present only under Mono. On the .NET Framework this test is false and the
            // loop is skipped.
            if (Type.GetType("Mono.Runtime") != null) {
                foreach (global::System.Configuration.SettingsProperty p in Properties) {
                    // Reading through the indexer yields the loaded or default value, and writing
                    // it back leaves that value unchanged. Each assignment also raises the base
                    // class's SettingChanging and PropertyChanged notifications, one pair for
                    // every property on each save under Mono.
                    this[p.Name] = this[p.Name];
                }
            }
            // Called after the loop, so the base class and any SettingsSaving handlers see the
            // rewritten values. The base call raises that event, and its handlers can cancel the
            // save through e.Cancel.
            base.OnSettingsSaving(sender, e);
        }

        /// <summary>
        /// Reads back as an empty string until something assigns it and the settings are saved.
        /// Because it is user-scoped, each user's value is stored apart from the application's own
        /// configuration.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("前回起動時のバージョン番号")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Version {
            get {
                return ((string)(this["Version"]));
            }
            set {
                this["Version"] = value;
            }
        }
        
        /// <summary>
        /// On first load the Size type converter turns the default text 800, 600 into Width 800 and
        /// Height 600. Only the size is kept here; the position and the maximized flag are separate
        /// settings.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("メイン画面前回表示時画面サイズ")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("800, 600")]
        public global::System.Drawing.Size MainForm {
            get {
                return ((global::System.Drawing.Size)(this["MainForm"]));
            }
            set {
                this["MainForm"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to False. It is stored independently of MainForm and StartPosition, so each of
        /// the three can change without touching the others.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("メイン画面前回表示時画面最大化")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Maximized {
            get {
                return ((bool)(this["Maximized"]));
            }
            set {
                this["Maximized"] = value;
            }
        }
        
        /// <summary>
        /// The default 0, 0 is the Point at the top-left corner of the screen. ResumeStartPosition,
        /// further down, defaults to False.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("メイン画面前回表示時画面ウィンドウ位置")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Point StartPosition {
            get {
                return ((global::System.Drawing.Point)(this["StartPosition"]));
            }
            set {
                this["StartPosition"] = value;
            }
        }
        
        /// <summary>
        /// Per its description, one dimension of this Size serves each split direction. A positive
        /// number fixes the list side's size, a negative one fixes the preview pane's size, and 100
        /// or less is taken as a ratio for the list side. The defaults, Width 640 and Height 300,
        /// both exceed 100, so both fix the list side.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("メイン画面プレビュー欄分割表示幅(横方向=Width/縦方向=Height。プラス値=一覧側の固定幅" +
            "。マイナス値=プレビュー欄の固定幅。ただし100以下=一覧側の比率)")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("640, 300")]
        public global::System.Drawing.Size Panel1 {
            get {
                return ((global::System.Drawing.Size)(this["Panel1"]));
            }
            set {
                this["Panel1"] = value;
            }
        }
        
        /// <summary>
        /// Stored as the Windows Forms Orientation enum, by member name. Per the description, the
        /// default Horizontal splits the list and preview top and bottom, and Vertical splits them
        /// left and right.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー欄分割線(Horizontal:上下に分割,Vertical:左右に分割)")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Horizontal")]
        public global::System.Windows.Forms.Orientation Orientation {
            get {
                return ((global::System.Windows.Forms.Orientation)(this["Orientation"]));
            }
            set {
                this["Orientation"] = value;
            }
        }
        
        /// <summary>
        /// Held in a byte, so only values 0 through 255 fit. The default is 1.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("メイン画面選択タブ")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public byte SelectedTab {
            get {
                // The indexer returns object, and unboxing works only to the exact stored type. If
                // this property's declared type changes, its cast has to change with it.
                return ((byte)(this["SelectedTab"]));
            }
            set {
                this["SelectedTab"] = value;
            }
        }

        /// <summary>
        /// A 16-bit flag value. The default 260 is 0x0104 in hex, which sets bit 0x0100 and bit
        /// 0x0004; any combination up to 0xFFFF fits in the ushort.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("キーワード入力欄複数行入力設定")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("260")]
        public ushort InputMode {
            get {
                return ((ushort)(this["InputMode"]));
            }
            set {
                this["InputMode"] = value;
            }
        }
        
        /// <summary>
        /// Declared as int, unlike the ushort heights elsewhere, so the type also admits negative
        /// numbers. The default is 100, and per the description it applies while multi-line input
        /// is in use.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("複数行入力時の検索条件欄の縦幅")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int UcCond_Height {
            get {
                return ((int)(this["UcCond_Height"]));
            }
            set {
                this["UcCond_Height"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("親ウィンドウ非表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool HideParent {
            get {
                return ((bool)(this["HideParent"]));
            }
            set {
                this["HideParent"] = value;
            }
        }

        /// <summary>
        /// The description speaks of the target-path window's size, but only a height is stored, as
        /// a ushort with the default 240.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("対象パス画面前回表示時画面サイズ")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("240")]
        public ushort TargetPathForm_Height {
            get {
                return ((ushort)(this["TargetPathForm_Height"]));
            }
            set {
                this["TargetPathForm_Height"] = value;
            }
        }
        
        /// <summary>
        /// The default text gives a font family and a 9-point size, and the Font type converter
        /// builds the Font object from that string on first load. Font_CondRegex below uses a
        /// different family at the same size.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("検索条件入力")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ＭＳ Ｐゴシック, 9pt")]
        public global::System.Drawing.Font Font_Cond {
            get {
                return ((global::System.Drawing.Font)(this["Font_Cond"]));
            }
            set {
                this["Font_Cond"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("検索条件正規表現")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ＭＳ ゴシック, 9pt")]
        public global::System.Drawing.Font Font_CondRegex {
            get {
                return ((global::System.Drawing.Font)(this["Font_CondRegex"]));
            }
            set {
                this["Font_CondRegex"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("結果一覧表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ＭＳ Ｐゴシック, 9pt")]
        public global::System.Drawing.Font Font_List {
            get {
                return ((global::System.Drawing.Font)(this["Font_List"]));
            }
            set {
                this["Font_List"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ＭＳ ゴシック, 9pt")]
        public global::System.Drawing.Font PreviewFont {
            get {
                return ((global::System.Drawing.Font)(this["PreviewFont"]));
            }
            set {
                this["PreviewFont"] = value;
            }
        }

        /// <summary>
        /// A byte with the default 4, so widths from 0 through 255 fit. The type itself does not
        /// rule out 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("タブインデント幅")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("4")]
        public byte TabIndent {
            get {
                return ((byte)(this["TabIndent"]));
            }
            set {
                this["TabIndent"] = value;
            }
        }
        
        /// <summary>
        /// Each colour default is either a known colour name such as Black, or an R, G, B triplet.
        /// The Color converter reads a triplet such as 96, 96, 96 as an opaque colour: alpha 255
        /// with those three channel values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("通常文字色")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color ForeColor {
            get {
                return ((global::System.Drawing.Color)(this["ForeColor"]));
            }
            set {
                this["ForeColor"] = value;
            }
        }
        
        /// <summary>
        /// Has the same description text as BackColor_Grayout; only the names tell text colour
        /// apart from background colour.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("グレー表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("96, 96, 96")]
        public global::System.Drawing.Color ForeColor_Gray {
            get {
                return ((global::System.Drawing.Color)(this["ForeColor_Gray"]));
            }
            set {
                this["ForeColor_Gray"] = value;
            }
        }
        
        /// <summary>
        /// Has the same description text as PreviewFont; this one is the colour and that one the
        /// font.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color ForeColor_Preview {
            get {
                return ((global::System.Drawing.Color)(this["ForeColor_Preview"]));
            }
            set {
                this["ForeColor_Preview"] = value;
            }
        }
        
        /// <summary>
        /// The default is the named colour Red, which is 255, 0, 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー置換後表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color ForeColor_PreviewRepl {
            get {
                return ((global::System.Drawing.Color)(this["ForeColor_PreviewRepl"]));
            }
            set {
                this["ForeColor_PreviewRepl"] = value;
            }
        }
        
        /// <summary>
        /// The default 224, 0, 0 is a darker red than ForeColor_PreviewRepl's default, because its
        /// red channel is 224 rather than 255.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビューマウス選択時")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("224, 0, 0")]
        public global::System.Drawing.Color ForeColor_Hover {
            get {
                return ((global::System.Drawing.Color)(this["ForeColor_Hover"]));
            }
            set {
                this["ForeColor_Hover"] = value;
            }
        }
        
        /// <summary>
        /// The default 0, 0, 224 is a blue with no red or green.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("固定履歴表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0, 224")]
        public global::System.Drawing.Color ForeColor_Favorite {
            get {
                return ((global::System.Drawing.Color)(this["ForeColor_Favorite"]));
            }
            set {
                this["ForeColor_Favorite"] = value;
            }
        }

        /// <summary>
        /// The default 128, 192, 255 is a light blue, set apart from the black default of
        /// ForeColor_Preview.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("タブ・改行記号")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("128, 192, 255")]
        public global::System.Drawing.Color ForeColor_TabEOL {
            get {
                return ((global::System.Drawing.Color)(this["ForeColor_TabEOL"]));
            }
            set {
                this["ForeColor_TabEOL"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("通常背景色")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color BackColor {
            get {
                return ((global::System.Drawing.Color)(this["BackColor"]));
            }
            set {
                this["BackColor"] = value;
            }
        }
        
        /// <summary>
        /// The default 224, 224, 224 is much lighter than ForeColor_Gray's 96, 96, 96, so grey text
        /// stays readable on a greyed background.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("グレー表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("224, 224, 224")]
        public global::System.Drawing.Color BackColor_Grayout {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_Grayout"]));
            }
            set {
                this["BackColor_Grayout"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー欄")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color BackColor_Preview {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_Preview"]));
            }
            set {
                this["BackColor_Preview"] = value;
            }
        }
        
        /// <summary>
        /// The default 160, 255, 160 is a light green, with green at full and the other two
        /// channels at 160.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビューマッチ箇所")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("160, 255, 160")]
        public global::System.Drawing.Color BackColor_PreviewMatch {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_PreviewMatch"]));
            }
            set {
                this["BackColor_PreviewMatch"] = value;
            }
        }
        
        /// <summary>
        /// The default 255, 255, 64 is yellow: full red and green with a little blue.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー選択箇所")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 255, 64")]
        public global::System.Drawing.Color BackColor_PreviewActive {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_PreviewActive"]));
            }
            set {
                this["BackColor_PreviewActive"] = value;
            }
        }
        
        /// <summary>
        /// The default 255, 240, 240 is a very pale red, just off the White default of
        /// BackColor_Preview.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー選択行全体")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 240, 240")]
        public global::System.Drawing.Color BackColor_PreviewSelectLine {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_PreviewSelectLine"]));
            }
            set {
                this["BackColor_PreviewSelectLine"] = value;
            }
        }

        /// <summary>
        /// The three state backgrounds below keep two channels at high values and differ in which
        /// one is lowered. Error is 255, 208, 208, a pale red; Warn is 255, 255, 208, a pale
        /// yellow; Replaced is 224, 208, 255, a pale violet.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("エラー背景色")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 208, 208")]
        public global::System.Drawing.Color BackColor_Error {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_Error"]));
            }
            set {
                this["BackColor_Error"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("警告背景色")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("255, 255, 208")]
        public global::System.Drawing.Color BackColor_Warn {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_Warn"]));
            }
            set {
                this["BackColor_Warn"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("置換背景色")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("224, 208, 255")]
        public global::System.Drawing.Color BackColor_Replaced {
            get {
                return ((global::System.Drawing.Color)(this["BackColor_Replaced"]));
            }
            set {
                this["BackColor_Replaced"] = value;
            }
        }

        /// <summary>
        /// Stored as text, not bool, so it can carry more than two values. Its default is the word
        /// Checked, a CheckState member name.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー選択マッチ箇所太字表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Checked")]
        public string PreviewMatchBold {
            get {
                return ((string)(this["PreviewMatchBold"]));
            }
            set {
                this["PreviewMatchBold"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to True. Unlike PreviewMatchBold, this is a plain bool.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー選択マッチ行下線表示")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PreviewMatchUnderline {
            get {
                return ((bool)(this["PreviewMatchUnderline"]));
            }
            set {
                this["PreviewMatchUnderline"] = value;
            }
        }

        /// <summary>
        /// Defaults to False. Per the description, it turns on expanding tabs into spaces in the
        /// preview.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー時タブのスペース展開")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PreviewTabExtractSpace {
            get {
                return ((bool)(this["PreviewTabExtractSpace"]));
            }
            set {
                this["PreviewTabExtractSpace"] = value;
            }
        }

        /// <summary>
        /// Measured in kilobytes, while Grep_MaxFilesizeMB is measured in megabytes. The default
        /// 2000 KB is 2000 × 1024 = 2,048,000 bytes.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("全行プレビュー時の最大許容ファイルサイズ")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000")]
        public uint PreviewAll_MaxFilesizeKB {
            get {
                return ((uint)(this["PreviewAll_MaxFilesizeKB"]));
            }
            set {
                this["PreviewAll_MaxFilesizeKB"] = value;
            }
        }
        
        /// <summary>
        /// The default allows 10000 lines when the whole file is previewed. The uint type caps it
        /// at 4,294,967,295.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("全行プレビュー時の最大許容行数")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public uint PreviewAll_MaxLines {
            get {
                return ((uint)(this["PreviewAll_MaxLines"]));
            }
            set {
                this["PreviewAll_MaxLines"] = value;
            }
        }
        
        /// <summary>
        /// The default allows 1000 matches when the whole file is previewed, a tenth of the line
        /// limit above.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("全行プレビュー時の最大許容マッチ箇所数")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1000")]
        public uint PreviewAll_MaxMatches {
            get {
                return ((uint)(this["PreviewAll_MaxMatches"]));
            }
            set {
                this["PreviewAll_MaxMatches"] = value;
            }
        }
        
        /// <summary>
        /// A ushort, so 0 through 65535 fit. The default is 50, and per the description it sets the
        /// scroll margin used when focus moves into the preview.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プレビュー欄フォーカス移動時のスクロールマージン")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public ushort PreviewScrollMargin {
            get {
                return ((ushort)(this["PreviewScrollMargin"]));
            }
            set {
                this["PreviewScrollMargin"] = value;
            }
        }

        /// <summary>
        /// Empty by default, and per the description it holds a full path to an executable. The
        /// three Xdoc2txt settings that follow are also empty strings until the user sets them.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("Xdoc2txt.exeフルパス指定")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Xdoc2txt_Path {
            get {
                return ((string)(this["Xdoc2txt_Path"]));
            }
            set {
                this["Xdoc2txt_Path"] = value;
            }
        }
        
        /// <summary>
        /// Holds the launch options for that executable as one string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("Xdoc2txt.exe起動オプション指定")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Xdoc2txt_Option {
            get {
                return ((string)(this["Xdoc2txt_Option"]));
            }
            set {
                this["Xdoc2txt_Option"] = value;
            }
        }
        
        /// <summary>
        /// Holds the file extensions handed to that executable, as one string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("Xdoc2txt.exe処理対象拡張子")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Xdoc2txt_Extension {
            get {
                return ((string)(this["Xdoc2txt_Extension"]));
            }
            set {
                this["Xdoc2txt_Extension"] = value;
            }
        }
        
        /// <summary>
        /// Holds the extensions it handles through IFilter, as one string.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("Xdoc2txt.exeのIFilter処理対象拡張子")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Xdoc2txt_IFilterExts {
            get {
                return ((string)(this["Xdoc2txt_IFilterExts"]));
            }
            set {
                this["Xdoc2txt_IFilterExts"] = value;
            }
        }

        /// <summary>
        /// Empty by default; per the description it holds the full path of git.exe.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("git.exeフルパス指定")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string GitExe_Path {
            get {
                return ((string)(this["GitExe_Path"]));
            }
            set {
                this["GitExe_Path"] = value;
            }
        }

        /// <summary>
        /// Measured in megabytes. The default 50 is 50 × 1048576 = 52,428,800 bytes, and the ushort
        /// type caps the setting at 65535 MB.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("検索時の最大許容ファイルサイズ")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50")]
        public ushort Grep_MaxFilesizeMB {
            get {
                return ((ushort)(this["Grep_MaxFilesizeMB"]));
            }
            set {
                this["Grep_MaxFilesizeMB"] = value;
            }
        }
        
        /// <summary>
        /// Per the description, the search stops once this many results are reached. The default is
        /// 50000 in a uint.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("検索打ち切り上限件数")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("50000")]
        public uint Grep_Limit {
            get {
                return ((uint)(this["Grep_Limit"]));
            }
            set {
                this["Grep_Limit"] = value;
            }
        }

        /// <summary>
        /// Stored as a single string, empty by default. Any structure it has is defined by the code
        /// that reads and writes it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("ファイル一覧表示対象")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FilesFilter {
            get {
                return ((string)(this["FilesFilter"]));
            }
            set {
                this["FilesFilter"] = value;
            }
        }
        
        /// <summary>
        /// Holds the search-condition history as one string, empty until the first save.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("検索条件の履歴文字列")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Cond {
            get {
                return ((string)(this["Cond"]));
            }
            set {
                this["Cond"] = value;
            }
        }
        
        /// <summary>
        /// Holds the project history list as one string, empty by default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("プロジェクト履歴一覧")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Projects {
            get {
                return ((string)(this["Projects"]));
            }
            set {
                this["Projects"] = value;
            }
        }

        /// <summary>
        /// Per the description, this is how many search-condition history entries are kept. The
        /// default is 10 in a ushort.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("検索条件履歴保持数")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public ushort CondMaxRecents {
            get {
                return ((ushort)(this["CondMaxRecents"]));
            }
            set {
                this["CondMaxRecents"] = value;
            }
        }

        /// <summary>
        /// The description gives the layout as a data type name, a colon, a DisplayMode, an equals
        /// sign, then comma-separated column names.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("一覧表示対象列(データ型名:DisplayMode=Column,Column,...)")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DisplayColumns {
            get {
                return ((string)(this["DisplayColumns"]));
            }
            set {
                this["DisplayColumns"] = value;
            }
        }
        
        /// <summary>
        /// The description gives each entry as a ListView name, an equals sign, then one of +, - or
        /// 0 in front of a column name. An empty string, the default, holds no entries.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("一覧表示ソート復元要否(復元要なら、ListView名=[+-0]Column)")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PreserveSorting {
            get {
                return ((string)(this["PreserveSorting"]));
            }
            set {
                this["PreserveSorting"] = value;
            }
        }
        
        /// <summary>
        /// The description gives each entry as a ListView name, a colon, a column name, an equals
        /// sign and a width.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("一覧表示列幅設定(ListView名:Column=width)")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ColumnWidth {
            get {
                return ((string)(this["ColumnWidth"]));
            }
            set {
                this["ColumnWidth"] = value;
            }
        }

        /// <summary>
        /// Holds the copy format as a string, empty by default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("コピーの形式")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Copy {
            get {
                return ((string)(this["Copy"]));
            }
            set {
                this["Copy"] = value;
            }
        }
        
        /// <summary>
        /// The name says Substitute, but the description says this flag decides whether text copied
        /// from the list is HTML-escaped. The default is False.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("一覧からコピー時のHtmlエスケープ要否")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Substitute {
            get {
                return ((bool)(this["Substitute"]));
            }
            set {
                this["Substitute"] = value;
            }
        }
        
        /// <summary>
        /// Holds the file format for exporting search results, as a string that is empty by
        /// default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("検索結果のファイル出力形式")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExportFileType {
            get {
                return ((string)(this["ExportFileType"]));
            }
            set {
                this["ExportFileType"] = value;
            }
        }

        /// <summary>
        /// Defaults to False. Per the description, it controls whether the window position from
        /// StartPosition is restored at startup.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("アプリ起動時にウィンドウ位置復元")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ResumeStartPosition {
            get {
                return ((bool)(this["ResumeStartPosition"]));
            }
            set {
                this["ResumeStartPosition"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to True. Per the description, it takes a search term from the clipboard when
        /// the application starts.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("アプリ起動時にクリップボードから検索語取込")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FetchKeywordOnStartup {
            get {
                return ((bool)(this["FetchKeywordOnStartup"]));
            }
            set {
                this["FetchKeywordOnStartup"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to True. Per the description, it keeps live search enabled when the window is
        /// first shown.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("ウィンドウ起動時もリアルタイム検索有効")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool QuickGrepOnFormShown {
            get {
                return ((bool)(this["QuickGrepOnFormShown"]));
            }
            set {
                this["QuickGrepOnFormShown"] = value;
            }
        }

        /// <summary>
        /// Holds the external viewer configuration as one string, empty by default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("外部ビューア設定")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExtViewer {
            get {
                return ((string)(this["ExtViewer"]));
            }
            set {
                this["ExtViewer"] = value;
            }
        }
        
        /// <summary>
        /// Per the description, this is the file count at which opening files together in the
        /// external viewer brings up a warning. The default is 20.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("外部ビューア一括起動警告ファイル数")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("20")]
        public ushort ExtViewer_MaximumFiles {
            get {
                return ((ushort)(this["ExtViewer_MaximumFiles"]));
            }
            set {
                this["ExtViewer_MaximumFiles"] = value;
            }
        }
        
        /// <summary>
        /// The default 65535 is 0xFFFF, every bit of the ushort set. Read as ToolHintDisplayStyle
        /// flags, that includes all five defined flags, whose sum is 0x1F.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.SettingsDescriptionAttribute("ツールヒント表示設定")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("65535")]
        public ushort ToolHintDisplayStyle {
            get {
                return ((ushort)(this["ToolHintDisplayStyle"]));
            }
            set {
                this["ToolHintDisplayStyle"] = value;
            }
        }
    }
}
