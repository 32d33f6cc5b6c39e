/*
 * Defines the fixed set of result-list view modes and, for each mode, the columns shown for file
 * rows and for match rows. Each mode's constructor builds two ordered column lists from the shared
 * definitions in the nested Files and Matches classes. It picks extra columns by the mode's text
 * and its mode-specific file column. Matches wraps most file columns so that a match row shows and
 * sorts by the values of its owning file. Callers pick a list by row type through Items<T>.
 * DisplayColumns, SaveDisplayColumns and PreserveSorting keep the user's column choice and sort
 * state as text lines in application settings, keyed by row type and mode Name or by a name the
 * caller gives.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TresGrep.src.common;
using TresGrep.Properties;
using System.Collections;
using static TresGrep.src.common.TextUtil;

namespace TresGrep.src.result {
    /// <summary>
    /// Type-safe enumeration of view modes; each instance owns its own pair of column collections,
    /// built once when the static fields below are initialized.
    /// </summary>
    class DisplayMode : TypeSafeEnum {
        /// <summary>
        /// Text of the replace mode. The constructor compares its text argument with this value, so
        /// any mode created with it gets the Result column first and no Remarks column in both
        /// lists.
        /// </summary>
        const string 一括置換 = "一括置換";

        /// <summary>
        /// A null mode column leaves only path, time, attribute and size columns, with none of the
        /// text-statistics columns.
        /// </summary>
        internal
        static readonly DisplayMode None = new DisplayMode("", null);
        internal
        static readonly DisplayMode Line = new DisplayMode("マッチ行", Files.MatchLine);
        internal
        static readonly DisplayMode Match = new DisplayMode("マッチ", Files.MatchCount);
        /// <summary>
        /// Passing Files.Hash also makes the constructor add the upper-case hash column right after
        /// it.
        /// </summary>
        internal
        static readonly DisplayMode Hash = new DisplayMode("算出エラー", Files.Hash);
        /// <summary>
        /// Files.Indent is not placed among the statistics columns; the constructor puts it after
        /// the detection count column near the end.
        /// </summary>
        internal
        static readonly DisplayMode Indent = new DisplayMode("検出箇所", Files.Indent);
        /// <summary>
        /// Shares the match-count column with Match; it differs only through its text.
        /// </summary>
        internal
        static readonly DisplayMode ReplForm = new DisplayMode(一括置換, Files.MatchCount);

        /////////////////////////////////////////////////////////////////////////////

        internal class Columns<T> : ReadOnlyCollection<DisplayItem<T>> where T : IResultLine<T> {
            /// <summary>
            /// Per-row color and existence functions kept together with the columns; they come from
            /// Files or Matches depending on T.
            /// </summary>
            internal readonly Func<T, Color> ForeColor;
            internal readonly Func<T, Color> BackColor;
            internal readonly Func<T, bool> Exists;

            /// <summary>
            /// ReadOnlyCollection wraps the given list rather than copying it, so later changes to
            /// that list would show through.
            /// </summary>
            public
            Columns(IList<DisplayItem<T>> list, Func<T, Color> ForeColor, Func<T, Color> BackColor, Func<T, bool> Exists) : base(list) {
                this.ForeColor = ForeColor;
                this.BackColor = BackColor;
                this.Exists = Exists;
            }
        }
        internal
        readonly Columns<GrepFile> GrepFile;
        internal
        readonly Columns<GrepMatch> GrepMatch;

        /// <summary>
        /// Picks the collection whose element type is T by trying each field through an object
        /// cast: for T = GrepFile the first cast succeeds; for T = GrepMatch the first yields null
        /// and the second is returned; any other T gives null.
        /// </summary>
        internal
        Columns<T> Items<T>() where T : IResultLine<T> {
            return (object)this.GrepFile as Columns<T> ?? (object)this.GrepMatch as Columns<T>;
        }

        string SettingKey<T>() where T : IResultLine<T> {
            // Gives e.g. "GrepMatch:" plus this mode's Name when T is GrepMatch; the reader and
            // the writer below must both use this key so a saved line is found again.
            return ((object)this.Items<T>() is Columns<GrepFile> ? "GrepFile" : "GrepMatch") + ":" + this.Name;
        }

        /// <summary>
        /// Reads the saved column order for this mode and row type from the DisplayColumns setting,
        /// one line per key in the form key=name,name. Names are matched against Items&lt;T&gt;()
        /// in saved order; unknown names are dropped and a name listed twice is added twice. If
        /// nothing matches, including a missing line or an empty list, the mode's default visible
        /// columns are returned.
        /// </summary>
        internal
        IList<DisplayItem<T>> DisplayColumns<T>() where T : IResultLine<T> {

            var Header = this.SettingKey<T>();
            // This local hides the static DisplayMode.Line inside this method.
            var Line = new List<DisplayItem<T>>();

            foreach (var Row in LinebreakUtil.Split(Settings.Default.DisplayColumns, StringSplitOptions.RemoveEmptyEntries)) {
                if (Row.StartsWith(Header + "=")) {
                    foreach (var Col in Row.Substring(Row.IndexOf("=") + 1).Split(',')) {

                        var Col2 = Col;
                        // Maps alternate spellings to the Name of the column they stand for, e.g.
                        // "Seq" becomes the MatchSeq name; other names pass through unchanged.
                        // Wrapped match columns share their Files name, so mapping to a Files name
                        // also works for a match key.
                        switch (Col) {
                            case "実質行": Col2 = Files.Real.Name; break;
                            case "空白行": Col2 = Files.Empty.Name; break;
                            case "文字ｺｰﾄﾞ": Col2 = Files.CharCode.Name; break;
                            case "ハッシュ": Col2 = Files.Hash.Name; break;

                            case "Seq": Col2 = Matches.MatchSeq.Name; break;
                            case "最終ｱｸｾｽ日時": Col2 = Matches.LastAccessTime.Name; break;
                        }
                        foreach (var Cell in this.Items<T>()) {
                            if (Cell.Name == Col2) {
                                Line.Add(Cell);
                                break;
                            }
                        }
                    }
                    // Stops after the first line with this key, so later lines with the same key
                    // are ignored.
                    break;
                }
            }
            return Line.Count > 0 ? Line : this.DefaultDisplayColumns<T>();
        }

        /// <summary>
        /// Fallback order: every column whose Visible flag is set, in constructor order.
        /// </summary>
        internal List<DisplayItem<T>> DefaultDisplayColumns<T>() where T : IResultLine<T> {
            var Line = new List<DisplayItem<T>>();
            foreach (var Cell in this.Items<T>()) {
                if (Cell.Visible) {
                    Line.Add(Cell);
                }
            }
            return Line;
        }

        /// <summary>
        /// Writes the given columns' names as this mode's line, then copies every other existing
        /// line and drops all lines with the same key. The rewritten line therefore moves to the
        /// top of the setting. Saving an empty list writes "key=", which splits into one empty
        /// name, matches nothing, and so makes DisplayColumns fall back to defaults.
        /// </summary>
        internal
        void SaveDisplayColumns<T>(IList<DisplayItem<T>> values) where T : IResultLine<T> {

            var Header = this.SettingKey<T>();
            var Line = new StringBuilder();
            Line.Append(Header);
            Line.Append('=');
            var first = true;
            foreach (var Cell in values) {
                if (first) {
                    first = false;
                } else {
                    Line.Append(',');
                }
                Line.Append(Cell.Name);
            }
            Line.AppendLine();

            foreach (var Row in LinebreakUtil.Split(Settings.Default.DisplayColumns, StringSplitOptions.RemoveEmptyEntries)) {
                if (Row.StartsWith(Header + "=")) {
                } else {
                    Line.AppendLine(Row);
                }
            }
            Settings.Default.DisplayColumns = Line.ToString();
        }

        /// <summary>
        /// Looks up the saved sort state stored as name=, a sign character, then a column name;
        /// e.g. name=-サイズ gives Descending and the サイズ column. A '+' gives Ascending; any other
        /// sign, including the '0' the writer uses, gives None. Returns true as soon as a line for
        /// name exists, even when the refs were left unchanged.
        /// </summary>
        internal
        bool PreserveSorting<T>(string name, ref DisplayItem<T> Sorting, ref SortOrder SortOrder) where T : IResultLine<T> {

            var prefix = name + "=";
            foreach (var line in LinebreakUtil.Split(Settings.Default.PreserveSorting, StringSplitOptions.RemoveEmptyEntries)) {
                if (line.StartsWith(prefix)) {
                    // At least one character must follow the sign, otherwise neither ref is
                    // touched. An unknown column name leaves Sorting as it was, although SortOrder
                    // has already been set.
                    if (line.Length > prefix.Length + 1) {
                        var sep = line[prefix.Length];
                        SortOrder = sep == '+' ? SortOrder.Ascending : sep == '-' ? SortOrder.Descending : SortOrder.None;

                        var colName = line.Substring(prefix.Length + 1);
                        foreach (var Cell in this.Items<T>()) {
                            if (Cell.Name == colName) {
                                Sorting = Cell;
                                break;
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// When value is true, writes name= plus '+', '-' or '0' and the column name at the top of
        /// the setting; when false, only removes the entry for name. Every other line is kept. With
        /// a null Sorting the line holds the sign alone, which the reader reports as present but
        /// applies nothing from.
        /// </summary>
        internal
        void PreserveSorting<T>(string name, bool value, DisplayItem<T> Sorting, SortOrder SortOrder) where T : IResultLine<T> {

            var prefix = name + "=";
            var line = new StringBuilder();
            if (value) {
                line.Append(prefix);
                line.Append(SortOrder == SortOrder.Ascending ? '+' : SortOrder == SortOrder.Descending ? '-' : '0');
                if (Sorting != null) {
                    line.Append(Sorting.Name);
                }
                line.AppendLine();
            }

            foreach (var row in LinebreakUtil.Split(Settings.Default.PreserveSorting, StringSplitOptions.RemoveEmptyEntries)) {
                if (row.StartsWith(prefix)) {
                } else {
                    line.AppendLine(row);
                }
            }
            Settings.Default.PreserveSorting = line.ToString();
        }

        /////////////////////////////////////////////////////////////////////////////

        protected
        DisplayMode(string text, DisplayItem<GrepFile> matchItem) : base(text) {

            // File list in display order. The replace mode puts Result first; a null matchItem
            // leaves out all statistics columns; any other matchItem except Indent goes between
            // CharLength and Total. For example, Hash mode ends with Length, CharLength, Hash,
            // HashL, Total, CharCode, Eol, Eof, Real, Empty, Remarks.
            var GrepFileList = new List<DisplayItem<GrepFile>>();
            if (text == DisplayMode.一括置換) {
                GrepFileList.Add(Files.Result);
            }
            GrepFileList.Add(Files.FullName);
            GrepFileList.Add(Files.Directory);
            GrepFileList.Add(Files.Place);
            GrepFileList.Add(Files.FileName);
            GrepFileList.Add(Files.Extension);
            GrepFileList.Add(Files.CreationTime);
            GrepFileList.Add(Files.LastWriteTime);
            GrepFileList.Add(Files.LastAccessTime);
            GrepFileList.Add(Files.Attributes);
            GrepFileList.Add(Files.Length);
            if (matchItem != null) {
                GrepFileList.Add(Files.CharLength);
                if (matchItem != Files.Indent) {
                    GrepFileList.Add(matchItem);
                    if (matchItem == Files.Hash) {
                        GrepFileList.Add(Files.HashL);
                    }
                }
                GrepFileList.Add(Files.Total);
                GrepFileList.Add(Files.CharCode);
            }
            if (matchItem != null) {
                GrepFileList.Add(Files.Eol);
                GrepFileList.Add(Files.Eof);
                GrepFileList.Add(Files.Real);
                GrepFileList.Add(Files.Empty);
            }
            // Indent mode: DetectionCount and the indent column come after Empty instead of after
            // CharLength.
            if (matchItem == Files.Indent) {
                GrepFileList.Add(Files.DetectionCount);
                GrepFileList.Add(matchItem);
            }
            // Left out in the replace mode, whose Result column at the front shows the same
            // Remarks value.
            if (text != DisplayMode.一括置換) {
                GrepFileList.Add(Files.Remarks);
            }
            this.GrepFile = new Columns<GrepFile>(GrepFileList, Files.ForeColor, Files.BackColor, Files.Exists);

            // Match list: file columns are wrapped through Matches so they read from the match's
            // file. Extension comes after CharCode here, and matchItem itself is never added, so
            // this list varies only with the statistics columns and the replace-mode changes.
            var GrepMatchList = new List<DisplayItem<GrepMatch>>();
            if (text == DisplayMode.一括置換) {
                GrepMatchList.Add(Matches.Result);
            }
            GrepMatchList.Add(Matches.FullName);
            GrepMatchList.Add(Matches.Directory);
            GrepMatchList.Add(Matches.Place);
            GrepMatchList.Add(Matches.FileName);
            GrepMatchList.Add(Matches.CreationTime);
            GrepMatchList.Add(Matches.LastWriteTime);
            GrepMatchList.Add(Matches.LastAccessTime);
            GrepMatchList.Add(Matches.Attributes);
            GrepMatchList.Add(Matches.Length);
            if (matchItem != null) {
                GrepMatchList.Add(Matches.CharLength);
                GrepMatchList.Add(Matches.Total);
                GrepMatchList.Add(Matches.CharCode);
            }
            GrepMatchList.Add(Matches.Extension);
            if (matchItem != null) {
                GrepMatchList.Add(Matches.Eol);
                GrepMatchList.Add(Matches.Eof);
                GrepMatchList.Add(Matches.Real);
                GrepMatchList.Add(Matches.Empty);
            }
            // Per-match columns always follow the file columns.
            GrepMatchList.Add(Matches.MatchSeq);
            GrepMatchList.Add(Matches.CharPos);
            GrepMatchList.Add(Matches.SelectionLength);
            GrepMatchList.Add(Matches.Line);
            GrepMatchList.Add(Matches.Column);
            GrepMatchList.Add(Matches.Location);
            GrepMatchList.Add(Matches.MatchText);
            GrepMatchList.Add(Matches.LineText);
            if (text != DisplayMode.一括置換) {
                GrepMatchList.Add(Matches.Remarks);
            }
            this.GrepMatch = new Columns<GrepMatch>(GrepMatchList, Matches.ForeColor, Matches.BackColor, Matches.Exists);
        }

        /// <summary>
        /// Shared column definitions for file rows: a header, a width, the visibility flag used by
        /// DefaultDisplayColumns, and a function that produces the cell value from a GrepFile.
        /// Number columns return a nullable number instead of text.
        /// </summary>
        class Files {

            internal
            static DisplayItem<GrepFile> FullName = new DisplayItem<GrepFile>("フルパス", 200, false, delegate (GrepFile f) {
                // Directories get a trailing separator so they can be told apart from files of the
                // same name.
                return f.FileInfo.FullName + (f.FileInfo is DirectoryInfo ? Path.DirectorySeparatorChar.ToString() : "");
            });
            internal
            static DisplayItem<GrepFile> Directory = new DisplayItem<GrepFile>("フォルダ", 150, false, delegate (GrepFile f) {
                var fullName = f.FileInfo.FullName;
                // The trailing separator is kept. A path with no separator yields an empty string.
                return fullName.Substring(0, fullName.LastIndexOfAny(PathUtil.DIRECTORY_SEPARATOR) + 1);
            });
            internal
            static DisplayItem<GrepFile> Place = new DisplayItem<GrepFile>("場所", 150, true, delegate (GrepFile f) {
                // Cuts the first Root.PathRoot.Length characters off the full name, which requires
                // the full name to start with that root path, then takes the directory part of the
                // rest through PathUtil.
                return PathUtil.GetDirectoryName(f.FileInfo.FullName.Substring(f.Root.PathRoot.Length));
            });
            internal
            static DisplayItem<GrepFile> FileName = new DisplayItem<GrepFile>("ファイル名", 150, true, delegate (GrepFile f) {
                // Directories get the same trailing separator as in FullName.
                return f.FileInfo.Name + (f.FileInfo is DirectoryInfo ? Path.DirectorySeparatorChar.ToString() : "");
            });
            internal
            static DisplayItem<GrepFile> Extension = new DisplayItem<GrepFile>("拡張子", 50, true, delegate (GrepFile f) {
                return f.FileInfo.Extension;
            });
            internal
            static DisplayItem<GrepFile> CreationTime = new DisplayItem<GrepFile>("作成日時", 130, false, delegate (GrepFile f) {
                return XFormat.Format(f.FileInfo.CreationTime);
            });
            internal
            static DisplayItem<GrepFile> LastWriteTime = new DisplayItem<GrepFile>("最終更新日時", 130, true, delegate (GrepFile f) {
                return XFormat.Format(f.FileInfo.LastWriteTime);
            });
            internal
            static DisplayItem<GrepFile> LastAccessTime = new DisplayItem<GrepFile>("アクセス日時", 130, false, delegate (GrepFile f) {
                return XFormat.Format(f.FileInfo.LastAccessTime);
            });
            internal
            static DisplayItem<GrepFile> Attributes = new DisplayItem<GrepFile>("属性", 50, false, delegate (GrepFile f) {
                return XFormat.Format(f.FileInfo.Attributes);
            });
            internal
            static DisplayItem<GrepFile> Length = new DisplayItem<GrepFile>.Number("サイズ", 60, true, delegate (GrepFile f) {
                // Directories have no length, so null is returned and shown as <DIR> through
                // NullText.
                return f.FileInfo is FileInfo ? (f.FileInfo as FileInfo).Length : (long?)null;
            }) { NullText = "<DIR>" };
            internal
            static DisplayItem<GrepFile> CharLength = new DisplayItem<GrepFile>.Number("総字数", 60, false, delegate (GrepFile f) {
                // Columns that read Lines give null or an empty string when the file's Lines is
                // null.
                return f.Lines != null ? f.Lines.CharLength : (int?)null;
            });
            internal
            static DisplayItem<GrepFile> CharCode = new DisplayItem<GrepFile>("文字コード", 70, true, delegate (GrepFile f) {
                return f.CharCode != null ? f.CharCode.Name : "";
            });
            internal
            static DisplayItem<GrepFile> Eol = new DisplayItem<GrepFile>("改行", 45, true, delegate (GrepFile f) {
                return f.Lines != null ? GrepLines.Eol(f.Lines.EolIndent) : "";
            });
            internal
            static DisplayItem<GrepFile> Eof = new DisplayItem<GrepFile>("文末", 50, true, delegate (GrepFile f) {
                // Tests the EofNotEOL flag in EolIndent: a set flag gives the first label, a clear
                // flag the second, and a null Lines an empty string.
                return f.Lines != null ? (f.Lines.EolIndent & EolIndentEnum.EofNotEOL) == EolIndentEnum.EofNotEOL ? "非改行" : "改行" : "";
            });
            internal
            static DisplayItem<GrepFile> Total = new DisplayItem<GrepFile>.Number("総行数", 50, true, delegate (GrepFile f) {
                return f.Lines != null ? f.Lines.Total : (int?)null;
            });
            internal
            static DisplayItem<GrepFile> Real = new DisplayItem<GrepFile>.Number("実行数", 50, true, delegate (GrepFile f) {
                // Counts lines that are neither empty nor indent-only; e.g. Total 10, Empty 2,
                // Indent 1 gives 7, and the Empty column shows the other 3, so the two columns add
                // up to Total.
                return f.Lines != null ? f.Lines.Total - f.Lines.Empty - f.Lines.Indent : (int?)null;
            });
            internal
            static DisplayItem<GrepFile> Empty = new DisplayItem<GrepFile>.Number("空行数", 50, true, delegate (GrepFile f) {
                return f.Lines != null ? f.Lines.Empty + f.Lines.Indent : (int?)null;
            });
            internal
            static DisplayItem<GrepFile> MatchCount = new DisplayItem<GrepFile>.Number("マッチ", 50, true, delegate (GrepFile f) {
                // MatchCount, MatchLine and DetectionCount all show the length of GrepMatch and
                // differ only in header and width; each is null when GrepMatch is null.
                return f.GrepMatch != null ? f.GrepMatch.Length : (int?)null;
            });
            internal
            static DisplayItem<GrepFile> MatchLine = new DisplayItem<GrepFile>.Number("マッチ行", 60, true, delegate (GrepFile f) {
                return f.GrepMatch != null ? f.GrepMatch.Length : (int?)null;
            });
            internal
            static DisplayItem<GrepFile> Hash = new DisplayItem<GrepFile>("ハッシュ小文字", 220, true, delegate (GrepFile f) {
                // Both hash columns read the file's Result text, lower-cased here and upper-cased
                // in HashL; a null Result stays null.
                return f.Result == null ? null : f.Result.ToLower();
            });
            internal
            static DisplayItem<GrepFile> HashL = new DisplayItem<GrepFile>("ハッシュ大文字", 240, true, delegate (GrepFile f) {
                return f.Result == null ? null : f.Result.ToUpper();
            });
            internal
            static DisplayItem<GrepFile> Indent = new DisplayItem<GrepFile>("インデント", 200, true, delegate (GrepFile f) {
                return f.Result;
            });
            internal
            static DisplayItem<GrepFile> DetectionCount = new DisplayItem<GrepFile>.Number("検出箇所", 60, true, delegate (GrepFile f) {
                return f.GrepMatch != null ? f.GrepMatch.Length : (int?)null;
            });
            internal
            static DisplayItem<GrepFile> Remarks = new DisplayItem<GrepFile>("備考", 250, true, delegate (GrepFile f) {
                return f.Remarks;
            });
            /// <summary>
            /// Replace-mode column with the same Remarks value as the Remarks column, under a
            /// different header and width.
            /// </summary>
            internal
            static DisplayItem<GrepFile> Result = new DisplayItem<GrepFile>("置換結果・備考", 120, true, delegate (GrepFile f) {
                return f.Remarks;
            });

            internal
            static Color ForeColor(GrepFile f) {
                // Gray text when the file has no match array or an empty one.
                return f.GrepMatch == null || f.GrepMatch.Length == 0 ? Settings.Default.ForeColor_Gray : Settings.Default.ForeColor;
            }
            internal
            static Color BackColor(GrepFile f) {
                // Priority order: directory, then Detect, then Replaced, then the normal
                // background; a detected file that was also replaced shows the warning color.
                return f.FileInfo is DirectoryInfo ? Settings.Default.BackColor_Grayout : f.Detect ? Settings.Default.BackColor_Warn : f.Replaced ? Settings.Default.BackColor_Replaced : Settings.Default.BackColor;
            }
            internal
            static bool Exists(GrepFile f) {
                return f.Exists;
            }
        }

        /// <summary>
        /// Match-row columns. The first constructor turns a file column into a match column by
        /// routing DisplayText, Text and ToSortKey through m.File, keeping the file column's name
        /// and width but taking its own visibility. The color and existence functions also forward
        /// to the match's file.
        /// </summary>
        class Matches : DisplayItem<GrepMatch> {

            private
            Matches(DisplayItem<GrepFile> c, bool visible) : base(c.Name, c.Width, visible) {

                this.DisplayText = delegate (GrepMatch m) {
                    return c.DisplayText(m.File);
                };
                this.Text = delegate (GrepMatch m) {
                    return c.Text(m.File);
                };
                this.ToSortKey = delegate (GrepMatch m) {
                    return c.ToSortKey(m.File);
                };
            }
            private
            Matches(string text, ushort w, bool visible, Func<GrepMatch, string> c) : base(text, w, visible, c) {
            }

            internal
            static Color ForeColor(GrepMatch m) {
                return Files.ForeColor(m.File);
            }
            internal
            static Color BackColor(GrepMatch m) {
                return Files.BackColor(m.File);
            }
            internal
            static bool Exists(GrepMatch m) {
                return Files.Exists(m.File);
            }

            internal
            static DisplayItem<GrepMatch> FullName = new Matches(Files.FullName, false);
            internal
            static DisplayItem<GrepMatch> Directory = new Matches(Files.Directory, false);
            internal
            static DisplayItem<GrepMatch> Place = new Matches(Files.Place, true);
            internal
            static DisplayItem<GrepMatch> FileName = new Matches(Files.FileName, true);
            /// <summary>
            /// Visibility is set separately for match rows; e.g. Extension is visible for file rows
            /// but hidden here.
            /// </summary>
            internal
            static DisplayItem<GrepMatch> Extension = new Matches(Files.Extension, false);
            internal
            static DisplayItem<GrepMatch> CreationTime = new Matches(Files.CreationTime, false);
            internal
            static DisplayItem<GrepMatch> LastWriteTime = new Matches(Files.LastWriteTime, true);
            internal
            static DisplayItem<GrepMatch> LastAccessTime = new Matches(Files.LastAccessTime, false);
            internal
            static DisplayItem<GrepMatch> Attributes = new Matches(Files.Attributes, false);
            internal
            static DisplayItem<GrepMatch> Length = new Matches(Files.Length, false);
            internal
            static DisplayItem<GrepMatch> CharLength = new Matches(Files.CharLength, false);
            internal
            static DisplayItem<GrepMatch> CharCode = new Matches(Files.CharCode, false);
            internal
            static DisplayItem<GrepMatch> Eol = new Matches(Files.Eol, false);
            internal
            static DisplayItem<GrepMatch> Eof = new Matches(Files.Eof, false);
            internal
            static DisplayItem<GrepMatch> Total = new Matches(Files.Total, false);
            internal
            static DisplayItem<GrepMatch> Real = new Matches(Files.Real, false);
            internal
            static DisplayItem<GrepMatch> Empty = new Matches(Files.Empty, false);
            internal
            static DisplayItem<GrepMatch> MatchSeq = new DisplayItem<GrepMatch>.Number("File内連番", 45, false, delegate (GrepMatch m) {
                // Index is zero-based, so the first match in a file shows 1.
                return m.Index + 1;
            });
            internal
            static DisplayItem<GrepMatch> CharPos = new DisplayItem<GrepMatch>.Number("文字位置", 60, false, delegate (GrepMatch m) {
                return m.CharPos;
            });
            internal
            static DisplayItem<GrepMatch> SelectionLength = new DisplayItem<GrepMatch>.Number("長さ", 45, false, delegate (GrepMatch m) {
                return m.Length;
            });
            internal
            static DisplayItem<GrepMatch> Line = new DisplayItem<GrepMatch>.Number("行", 50, true, delegate (GrepMatch m) {
                return m.Line;
            });
            internal
            static DisplayItem<GrepMatch> Column = new DisplayItem<GrepMatch>.Number("列", 40, true, delegate (GrepMatch m) {
                // Column is shown one-based by adding one, while Line is shown as stored.
                return m.Column + 1;
            });
            internal
            static DisplayItem<GrepMatch> Location = new DisplayItem<GrepMatch>("位置", 80, true, delegate (GrepMatch m) {
                return m.Location;
            });
            /// <summary>
            /// The display text is cut to 200 by Compress. Text uses a 32000 limit and, if Compress
            /// returns 32000 characters or more, returns a message with the full length of m.Text
            /// instead.
            /// </summary>
            internal
            static DisplayItem<GrepMatch> MatchText = new Matches("検索文字列", 150, true, delegate (GrepMatch m) {
                return Compress(m.Text, 200);
            }) {
                Text = delegate (GrepMatch m) {
                    var all = m.Text;
                    var shorten = Compress(all, 32000);
                    return shorten.Length >= 32000 ? "※検索した文字列が長すぎます：" + all.Length.ToString() + "文字" : shorten;
                }
            };
            /// <summary>
            /// The display text is compressed to 200, while Text returns the whole line unchanged.
            /// </summary>
            internal
            static DisplayItem<GrepMatch> LineText = new Matches("行テキスト", 300, true, delegate (GrepMatch m) {
                return Compress(m.LineText, 200);
            }) {
                Text = delegate (GrepMatch m) {
                    return m.LineText;
                }
            };
            internal
            static DisplayItem<GrepMatch> Remarks = new DisplayItem<GrepMatch>("備考", 250, true, delegate (GrepMatch m) {
                return m.Remarks;
            });
            internal
            static DisplayItem<GrepMatch> Result = new DisplayItem<GrepMatch>("置換結果・備考", 120, true, delegate (GrepMatch m) {
                // Replace-mode column with the same Remarks value as the match Remarks column.
                return m.Remarks;
            });
        }
    }
}
