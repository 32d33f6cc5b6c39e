/*
 * Holds one search condition and converts it to and from a line-based history text.
 * ToHistoryString writes each setting as a "key:value" line, and Parse reads those lines back into
 * a new Cond. Parse hands each value to the matching sub-condition's own Parse. Option switches
 * are packed into single letters on the "option:" line. The filled instance then answers file and
 * folder attribute checks and builds the Binary reader settings. Read wraps Parse for a saved
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Hnx8.ReadJEnc;

using TresGrep.src.common;
using static TresGrep.src.common.Xdoc2txtUtil;

namespace TresGrep.src.cond
{
    internal class Cond : ICond
    {
        internal TargetPathCond TargetPathCond;
        
        /// <summary>
        /// Written in place of a null timestamp or size condition; Parse hands that text back to
        /// the sub-parsers unchanged.
        /// </summary>
        internal const string NODEF = "指定なし";
        internal bool FileMask;
        internal FileNameCond FileNameCond;

        internal TimestampCond TimestampCond;
        internal SizeCond SizeCond;

        /// <summary>
        /// Each member is one independent switch; ToHistoryString stores each as a letter on the
        /// "option:" line and Parse rebuilds the set from those letters.
        /// </summary>
        [Flags]
        internal enum HiddenCondEnum : long
        {
            隠しファイルも検索 = 2,
            システムファイルも検索 = 4,
            None = 0,
            隠しフォルダも検索 = 1 << 17,
            システムフォルダも検索 = 1 << 18,
            ジャンクションフォルダも検索 = 1 << 26,
        }
        internal HiddenCondEnum HiddenCond;
        /// <summary>
        /// Parse falls back to this same member when the "subdir:" value is missing or unknown.
        /// </summary>
        internal SubFolderEnum SubFolderCond = SubFolderEnum.すべて対象;

        internal FilterCond[] Filters;

        /// <summary>
        /// Only takes effect when Binary is true, because CreateBinary ignores these flags
        /// otherwise.
        /// </summary>
        [Flags]
        internal enum BinaryCondEnum : int
        {
            None = 0,
            UTF16LEの２バイトデータを解読 = 1 << 1,
            画像ファイル内も解読 = 1 << 0,
        }
        internal bool Binary;
        internal BinaryCondEnum BinaryCond;
        internal CharCode.Text Binary1ByteCharCode;

        internal Xdoc2txtUtil.ReadJEnc ReadJEnc;
        internal bool Xdoc2txt;

        internal GrepMode GrepMode;
        internal KeywordCond KeywordCond;

        internal const string EXTENSION = ".tgcond";

        #region save to history

        /// <summary>
        /// Letters are case-sensitive and must stay in step with Parse: 'H'/'S' are the file flags
        /// and 'h'/'s' the folder flags, so changing one letter here breaks reading older history.
        /// The two leading "#" lines are ignored by Parse because they match no key.
        /// </summary>
        public string ToHistoryString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("#").AppendLine(Program.FileDescription);
            sb.Append("#").AppendLine(XFormat.Format(DateTime.Now));

            sb.Append("option:");
            if (this.FileMask) sb.Append('名');
            if (this.HiddenCond.HasFlag(HiddenCondEnum.隠しファイルも検索)) sb.Append('H');
            if (this.HiddenCond.HasFlag(HiddenCondEnum.システムファイルも検索)) sb.Append('S');
            if (this.HiddenCond.HasFlag(HiddenCondEnum.隠しフォルダも検索)) sb.Append('h');
            if (this.HiddenCond.HasFlag(HiddenCondEnum.システムフォルダも検索)) sb.Append('s');
            if (this.HiddenCond.HasFlag(HiddenCondEnum.ジャンクションフォルダも検索)) sb.Append('l');
            if (this.Binary) sb.Append('B');
            if (this.BinaryCond.HasFlag(BinaryCondEnum.UTF16LEの２バイトデータを解読)) sb.Append('２');
            if (this.BinaryCond.HasFlag(BinaryCondEnum.画像ファイル内も解読)) sb.Append('画');
            if (this.Xdoc2txt) sb.Append('X');
            sb.AppendLine();

            sb.AppendLine("path:" + this.TargetPathCond.ToHistoryString());
            sb.AppendLine("file:" + this.FileNameCond.ToHistoryString());

            sb.AppendLine("time:" + (this.TimestampCond == null ? NODEF : this.TimestampCond.ToHistoryString()));
            sb.AppendLine("size:" + (this.SizeCond == null ? NODEF : this.SizeCond.ToHistoryString()));

            sb.AppendLine("subdir:" + this.SubFolderCond.ToString());

            // One "filter:" line per filter, so several filters give repeated keys that Parse
            // collects into a list.
            foreach (FilterCond fl in this.Filters) sb.AppendLine("filter:" + fl.ToHistoryString());

            sb.AppendLine("bchar:" + this.Binary1ByteCharCode.ToString());
            sb.AppendLine("lang:" + this.ReadJEnc.ToString());

            sb.AppendLine("mode:" + this.GrepMode.ToString());
            sb.AppendLine("text:" + this.KeywordCond.ToHistoryString());

            return sb.ToString();
        }

        /// <summary>
        /// Missing keys leave their value as an empty string, which is still passed to the
        /// sub-parsers, so a partial text yields a Cond with defaults rather than failing here.
        /// </summary>
        internal static Cond Parse(string text)
        {
            Program.Log("Cond.Parse() - 開始");

            Cond c = new Cond();
            string option = "", path = "", file = "", time = "", size = "", subdir = "";

            List<string> filter = new List<string>();
            string bchar = "", lang = "", mode = "", keyword = "";

            foreach (string t in LinebreakUtil.Split(text, StringSplitOptions.RemoveEmptyEntries))
            {
                // Only the first colon splits key from value, so "path:C:\work" yields "C:\work".
                // A line with no colon keeps its whole text, but then matches no key below.
                string s = t.Substring(t.IndexOf(':') + 1);
                // Keys are checked independently; a repeated key overwrites the earlier value,
                // except "filter:", which accumulates.
                if (t.StartsWith("option:")) option = s;
                if (t.StartsWith("path:")) path = s;
                if (t.StartsWith("file:")) file = s;
                if (t.StartsWith("time:")) time = s;
                if (t.StartsWith("size:")) size = s;
                if (t.StartsWith("subdir:")) subdir = s;
                if (t.StartsWith("filter:")) filter.Add(s);
                if (t.StartsWith("bchar:")) bchar = s;
                if (t.StartsWith("lang:")) lang = s;
                if (t.StartsWith("mode:")) mode = s;
                if (t.StartsWith("text:")) keyword = s;
            }

            // string.Contains is ordinal here, so 'h' and 'H' are told apart; an option of "Hh"
            // sets the hidden-file and hidden-folder flags only.
            c.FileMask = option.Contains("名");
            c.HiddenCond = (option.Contains("H") ? HiddenCondEnum.隠しファイルも検索 : 0) | (option.Contains("S") ? HiddenCondEnum.システムファイルも検索 : 0)
                | (option.Contains("h") ? HiddenCondEnum.隠しフォルダも検索 : 0) | (option.Contains("s") ? HiddenCondEnum.システムフォルダも検索 : 0)
                | (option.Contains("l") ? HiddenCondEnum.ジャンクションフォルダも検索 : 0);

            c.Binary = option.Contains("B");
            c.BinaryCond = (option.Contains("２") ? BinaryCondEnum.UTF16LEの２バイトデータを解読 : 0) | (option.Contains("画") ? BinaryCondEnum.画像ファイル内も解読 : 0);

            c.Xdoc2txt = option.Contains("X");

            Program.Log("Cond.Parse() - 従属部");

            c.TargetPathCond = TargetPathCond.Parse(path);

            c.FileNameCond = FileNameCond.Parse(file);

            c.TimestampCond = TimestampCond.Parse(time);
            c.SizeCond = SizeCond.Parse(size);

            // Uses the member name written by ToString, so renaming an enum member breaks reading
            // saved history.
            c.SubFolderCond = Enum<SubFolderEnum>.TryParse(subdir, SubFolderEnum.すべて対象);

            c.Filters = FilterCond.Parse(filter);

            c.Binary1ByteCharCode = Xdoc2txtUtil.ParseCharCode(bchar);
            c.ReadJEnc = XTypeSafeEnum.TryParse(Xdoc2txtUtil.ReadJEnc.All, lang);

            c.KeywordCond = KeywordCond.Parse(keyword);

            c.GrepMode = XTypeSafeEnum.TryParse(GrepMode.Values, mode);

            Program.Log("Cond.Parse() - 終了");
            return c;
        }

        /// <summary>
        /// Any failure, whether opening, decoding or parsing, is swallowed and reported as null, so
        /// callers must check for null.
        /// </summary>
        internal static Cond Read(string filename)
        {
            try
            {
                FileInfo fi = new FileInfo(filename);
                // The ReadJEnc file reader picks the text encoding before Text is handed to Parse.
                using (Hnx8.ReadJEnc.FileReader fr = new Hnx8.ReadJEnc.FileReader(fi))
                {
                    fr.Read(fi);
                    return Cond.Parse(fr.Text);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Returns null when binary search is off, so callers must treat null as plain-text mode.
        /// </summary>
        internal Binary CreateBinary()
        {
            if (this.Binary)
                return new Binary(this.Binary1ByteCharCode, this.BinaryCond.HasFlag(BinaryCondEnum.UTF16LEの２バイトデータを解読), this.BinaryCond.HasFlag(BinaryCondEnum.画像ファイル内も解読));
            return null;
        }

        /// <summary>
        /// An entry passes unless it carries an attribute whose flag is unset. For example, a file
        /// marked Hidden and System with only the 'H' flag set fails on the System test. Folders
        /// are also checked for ReparsePoint. Any other FileSystemInfo kind returns false.
        /// </summary>
        internal bool CheckFileAttributes(FileSystemInfo fsi)
        {
            if (fsi is FileInfo)
            {
                return (this.HiddenCond.HasFlag(HiddenCondEnum.隠しファイルも検索) || !fsi.Attributes.HasFlag(FileAttributes.Hidden))
                    && (this.HiddenCond.HasFlag(HiddenCondEnum.システムファイルも検索) || !fsi.Attributes.HasFlag(FileAttributes.System));
            }
            else if (fsi is DirectoryInfo)
            {
                return (this.HiddenCond.HasFlag(HiddenCondEnum.隠しフォルダも検索) || !fsi.Attributes.HasFlag(FileAttributes.Hidden))
                    && (this.HiddenCond.HasFlag(HiddenCondEnum.システムフォルダも検索) || !fsi.Attributes.HasFlag(FileAttributes.System))
                    && (this.HiddenCond.HasFlag(HiddenCondEnum.ジャンクションフォルダも検索) || !fsi.Attributes.HasFlag(FileAttributes.ReparsePoint));
            }
            else return false;
        }

        /// <summary>
        /// The values are 0 to 9 plus 99; history stores the name, not the number.
        /// </summary>
        internal enum SubFolderEnum
        {
            対象外 = 0,
            配下１階層 = 1,
            配下２階層 = 2,
            配下３階層 = 3,
            配下４階層 = 4,
            配下５階層 = 5,
            配下６階層 = 6,
            配下７階層 = 7,
            配下８階層 = 8,
            配下９階層 = 9,
            すべて対象 = 99,
        }
    }

    [Serializable()]
    class CondException : Exception
    {
        /// <summary>
        /// Overrides the exception's Source with the given text instead of the default.
        /// </summary>
        internal CondException(string message, string source) : base(message) { this.Source = source; }
        internal CondException(string message, string source, Exception innerException) : base(message, innerException) { this.Source = source; }
    }
}
