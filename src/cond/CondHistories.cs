/*
 * Keeps a list of favorite and recent search conditions for each condition type, plus a few UI
 * flags, and turns them into line-based text and back. Parse rebuilds an instance by feeding each
 * line through Append. Once Cond is set, Append and Remove save after every change. Save writes to
 * the Cond setting, or to the project file when the instance came from Read. Static Update keeps a
 * separate newline-separated list of project file paths in the Projects setting, newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TresGrep.src.common;
using TresGrep.src.repl;

namespace TresGrep.src.cond
{
    /// <summary>
    /// 最近使用した検索条件の管理クラス
    /// </summary>
    class CondHistories : ICond
    {
        /// <summary>
        /// One history per condition type. Values&lt;T&gt; picks the field whose type matches T, so
        /// the type argument alone chooses the list.
        /// </summary>
        internal readonly History<TargetPathCond> TargetPathCond = new History<TargetPathCond>();
        internal readonly History<FileNameCond> FileNameCond = new History<FileNameCond>();
        internal readonly History<TimestampCond> TimestampCond = new History<TimestampCond>();
        internal readonly History<SizeCond> SizeCond = new History<SizeCond>();
        internal readonly History<FilterCond> FilterCond = new History<FilterCond>();
        internal readonly History<KeywordCond> KeywordCond = new History<KeywordCond>();
        internal History<ReplKeywordCond> ReplKeywordCond = new History<ReplKeywordCond>();
        internal const string EXTENSION = ".tgprj";

        /// <summary>
        /// Favorites and Recents both keep the newest entry at index 0. Append and Remove build new
        /// arrays instead of editing the old ones in place.
        /// </summary>
        internal class History<T> where T : class, ICond
        {
            internal T[] Favorites = new T[0];
            internal T[] Recents = new T[0];
        }

        /// <summary>
        /// Set only by Read. When it is null, Save writes to the Cond setting instead of a file.
        /// </summary>
        internal FileInfo FileInfo { get; private set; }
        internal Cond Cond { get; set; }
        internal bool QuickGrep = false;
        internal bool QuickScan = false;
        internal bool PreviewOnSight = false;
        internal bool PreviewAll = false;
        internal string ExtViewer; // 未編集状態でHistorySaveするため、ここに記録しておく

        /// <summary>
        /// 最近使用した検索条件記録の永続化
        /// </summary>
        public void Save()
        {
            // Instances made by Parse alone, Default included, have no FileInfo and go to the
            // setting.
            if (FileInfo == null)
            {
                Properties.Settings.Default.Cond = ToHistoryString();
            }
            else
            {
                File.WriteAllText(FileInfo.FullName, ToHistoryString());
                // Writing a project file also moves its path to the top of the Projects list.
                Append(FileInfo.FullName);
            }
        }

        /// <summary>
        /// 最近使用した条件履歴をファイル保存用の文字列へ変換
        /// </summary>
        public string ToHistoryString()
        {
            // The layout is one Cond line, then per history 固定name: lines for favorites and
            // 履歴name: lines for recents, then the その他: flag line and an optional 外部Viewer: line.
            StringBuilder sb = new StringBuilder();
            if (Cond != null)
            {
                sb.AppendLine(Cond.ToHistoryString());
            }
            // Histories are written in the order path, file, time, size, filter, text, repl. Parse
            // matches on the head of each line, so it does not rely on this order.
            sb.Append(ToHistoryString("path", TargetPathCond));
            sb.Append(ToHistoryString("file", FileNameCond));
            sb.Append(ToHistoryString("time", TimestampCond));
            sb.Append(ToHistoryString("size", SizeCond));
            sb.Append(ToHistoryString("filter", FilterCond));
            sb.Append(ToHistoryString("text", KeywordCond));
            sb.Append(ToHistoryString("repl", ReplKeywordCond));
            sb.Append("その他:");
            if (QuickGrep) sb.Append('検');
            if (QuickScan) sb.Append('探');
            if (PreviewOnSight) sb.Append('即');
            if (PreviewAll) sb.Append('全');
            sb.AppendLine();
            if (ExtViewer != null) sb.AppendLine("外部Viewer:" + ExtViewer);
            return sb.ToString();
        }

        private static string ToHistoryString<T>(string name, History<T> values) where T : class, ICond
        {
            StringBuilder sb = new StringBuilder();
            if ((values != null) && (values.Favorites != null))
            {
                // Each list is written in array order, newest first. Parse walks lines backwards
                // to keep that order.
                foreach (T t in values.Favorites) sb.AppendLine("固定" + name + ":" + t.ToHistoryString());
            }
            if ((values != null) && (values.Recents != null))
            {
                foreach (T t in values.Recents) sb.AppendLine("履歴" + name + ":" + t.ToHistoryString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// 最近使用した検索条件記録の復元
        /// </summary>
        internal static CondHistories Parse(string text)
        {
            CondHistories result = new CondHistories();
            // The whole text, history lines included, is handed to Cond.Parse.
            Cond cond = Cond.Parse(text);
            var lines = LinebreakUtil.Split(text, StringSplitOptions.RemoveEmptyEntries);
            // Lines are walked from last to first because Append inserts at index 0. Replaying
            // 履歴path:A then 履歴path:B backwards appends B and then A, giving Recents [A, B] as
            // written. result.Cond is still null here, so these Append calls never save.
            for (int i = lines.Length - 1; 0 <= i; i--)
            {
                string line = lines[i];
                int p = line.IndexOf(':');
                bool favorite = line.StartsWith("固定");
                // The first two characters (固定, 履歴, 外部) are skipped, so 固定path:x gives head path
                // and 外部Viewer:x gives Viewer. For その他: p is 3, head is 他 and no case matches; the
                // flags are read below instead. Without a colon, p is -1, head is empty and value
                // is the whole line.
                string head = (2 < p) ? line.Substring(2, p - 2) : "";
                string value = line.Substring(p + 1);
                switch (head)
                {
                    // A null from a condition's Parse is dropped by Append without error. So is a
                    // non-favorite value that is already a favorite.
                    case "path": result.Append(TresGrep.src.cond.TargetPathCond.Parse(value), favorite); break;
                    case "file": result.Append(TresGrep.src.cond.FileNameCond.Parse(value), favorite); break;
                    case "time": result.Append(TresGrep.src.cond.TimestampCond.Parse(value), favorite); break;
                    case "size": result.Append(TresGrep.src.cond.SizeCond.Parse(value), favorite); break;
                    // FilterCond has a Maximum of 0, so only 固定filter lines are kept and 履歴filter
                    // lines are dropped.
                    case "filter": result.Append(TresGrep.src.cond.FilterCond.Parse(value), favorite); break;
                    case "text": result.Append(TresGrep.src.cond.KeywordCond.Parse(value), favorite); break;
                    case "repl": result.Append(TresGrep.src.repl.ReplKeywordCond.Parse(value), favorite); break;
                    case "Viewer": result.ExtViewer = value; break;
                }
                if (line.StartsWith("その他:"))
                {
                    result.QuickGrep = value.Contains('検');
                    result.QuickScan = value.Contains('探');
                    result.PreviewOnSight = value.Contains('即');
                    result.PreviewAll = value.Contains('全');
                }
            }
            // Assigned only after the loop, so the replay above does not trigger Save.
            result.Cond = cond;

            // Empty or null text turns on three flags by default; QuickScan stays off.
            if (string.IsNullOrEmpty(text))
            {
                result.QuickGrep = true;
                result.PreviewOnSight = true;
                result.PreviewAll = true;
            }
            return result;
        }

        /// <summary>
        /// Parsed once from the Cond setting when the class is first used. Read returns this same
        /// shared instance for an empty filename.
        /// </summary>
        internal static readonly CondHistories Default
            = Parse(Properties.Settings.Default.Cond);

        internal static CondHistories Read(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return Default;
            try
            {
                FileInfo info = new FileInfo(filename);
                // The ReadJEnc reader works out the file's text encoding, and the decoded Text is
                // then parsed.
                using (var reader = new Hnx8.ReadJEnc.FileReader(info))
                {
                    reader.Read(info);
                    CondHistories result = Parse(reader.Text);
                    result.FileInfo = info;
                    Append(info.FullName);
                    return result;
                }
            }
            catch (Exception)
            {
                // Any failure while reading or parsing yields null, so callers must check for it.
                return null;
            }
        }

        internal static string[] Projects()
        {
            // Each line is one project file path, newest first.
            return LinebreakUtil.Split(((string)Properties.Settings.Default["Projects"])
                , StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// 最近使用したTGプロジェクトの記録更新
        /// </summary>
        private static bool Update(string filename, bool append)
        {
            // The list is rebuilt: filename first when appending, then the old entries without any
            // case-insensitive match of filename. The result is true when appending, or when
            // removing a path that was present.
            bool result = false;
            StringBuilder builder = new StringBuilder();
            int count = 0;
            if (append)
            {
                builder.AppendLine(filename);
                count++;
                result = true;
            }
            foreach (string item in Projects())
            {
                // Caps the list at 256 paths. With append and 300 stored paths, count starts at 1
                // and copying stops after 255 entries, when count passes 255.
                if (255 < count) break;
                if (String.Equals(item, filename, StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
                else
                {
                    builder.AppendLine(item);
                    count++;
                }
            }
            // Only the in-memory setting value changes here.
            Properties.Settings.Default.Projects = builder.ToString();
            return result;
        }

        internal static bool Append(string filename)
        {
            return Update(filename, true);
        }

        internal static bool Remove(string filename)
        {
            return Update(filename, false);
        }

        /// <summary>
        /// 最近使用した検索条件の記録更新 - restore時のみ
        /// </summary>
        internal void Set(Cond cond)
        {
            // Cond is cleared so that the five Append calls below do not each save. Filter and
            // replace keywords are not recorded here. Restoring Cond afterwards lets the single
            // Save write it as the first line.
            Cond = null;
            Append(cond.TargetPathCond, false);
            Append(cond.FileNameCond, false);
            Append(cond.TimestampCond, false);
            Append(cond.SizeCond, false);
            Append(cond.KeywordCond, false);
            Cond = cond;
            Save();
        }

        private static int Maximum<T>(History<T> items) where T : class, ICond
        {
            // Every type uses the CondMaxRecents setting except FilterCond. Its 0 makes Append
            // refuse a non-favorite filter, and adding a filter favorite empties its Recents.
            if (items is History<TargetPathCond>) return Properties.Settings.Default.CondMaxRecents;
            else if (items is History<FileNameCond>) return Properties.Settings.Default.CondMaxRecents;
            else if (items is History<TimestampCond>) return Properties.Settings.Default.CondMaxRecents;
            else if (items is History<SizeCond>) return Properties.Settings.Default.CondMaxRecents;
            else if (items is History<FilterCond>) return 0;
            else if (items is History<KeywordCond>) return Properties.Settings.Default.CondMaxRecents;
            else if (items is History<ReplKeywordCond>) return Properties.Settings.Default.CondMaxRecents;
            else return 0;
        }

        internal History<T> Values<T>() where T : class, ICond
        {
            // Each as-cast yields null unless the field is exactly History<T>. The chain therefore
            // returns the matching field, or null for any other T.
            return ((TargetPathCond as History<T>)
                ?? (FileNameCond as History<T>)
                ?? (TimestampCond as History<T>)
                ?? (SizeCond as History<T>)
                ?? (FilterCond as History<T>)
                ?? (KeywordCond as History<T>)
                ?? (ReplKeywordCond as History<T>))
                as History<T>;
        }

        /// <summary>
        /// 最近使用した検索条件の記録削除
        /// </summary>
        internal bool Remove<T>(T value) where T : class, ICond
        {
            // Drops every entry equal to value from both lists, using T's Equals. For
            // FileNameCond, that means an equal FileName.
            History<T> items = Values<T>();
            if ((value == null) || (items == null)) return false;
            bool result = false;
            List<T> clone = new List<T>();
            foreach (var item in items.Favorites)
            {
                if (value.Equals(item))
                {
                    result = true;
                }
                else
                {
                    clone.Add(item);
                }
            }
            items.Favorites = clone.ToArray();
            clone.Clear();
            foreach (var item in items.Recents)
            {
                if (value.Equals(item))
                {
                    result = true;
                }
                else
                {
                    clone.Add(item);
                }
            }
            items.Recents = clone.ToArray();
            // Saves only when something was removed and Cond is set.
            if (result && (Cond != null)) Save();
            return result;
        }

        /// <summary>
        /// 最近使用した検索条件の記録更新
        /// </summary>
        internal bool Append<T>(T value, bool favorites) where T : class, ICond
        {
            History<T> items = Values<T>();
            // Null values, types without a history and values whose ToString is empty are not
            // recorded.
            if ((value == null) || (items == null) || string.IsNullOrEmpty(value.ToString()))
            {
                return false;
            }
            int max = Maximum(items);
            List<T> clone = new List<T>();
            // A favorite goes to index 0 and any equal older favorite is dropped, so adding it
            // again moves it to the front.
            if (favorites) clone.Add(value);
            foreach (var item in items.Favorites)
            {
                if (value.Equals(item))
                {
                    // A recent equal to an existing favorite leaves both lists untouched and
                    // nothing is saved.
                    if (!favorites) return false; // 末尾に追加しない
                }
                else
                {
                    clone.Add(item);
                }
            }
            items.Favorites = clone.ToArray();
            clone.Clear();
            if (!favorites)
            {
                // A recent goes to the front of Recents; with max 0 it is refused.
                if (0 < max) clone.Add(value); else return false;
            }
            foreach (var item in items.Recents)
            {
                // Recents is capped at max entries. With max 3 and [A, B, C], appending D gives
                // [D, A, B] and appending B gives [B, A, C]. Adding a favorite also removes its
                // equal from Recents.
                if (max <= clone.Count) break;
                if (!value.Equals(item))
                {
                    clone.Add(item);
                }
            }
            items.Recents = clone.ToArray();
            if (Cond != null) Save();
            return true;
        }

    }

}
