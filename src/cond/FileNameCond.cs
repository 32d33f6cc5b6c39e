/*
 * Holds one file name condition, written as wildcards or as a regular expression, and turns it
 * into a case-insensitive Regex and then a predicate over file system entries. Its history text is
 * the option letters, '=', and the Base64 of the UTF-8 name, which Parse reads back. Escape turns
 * wildcards into a pattern, and Unescape turns such a pattern back into wildcards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TresGrep.src.common;

namespace TresGrep.src.cond
{
    /// <summary>
    /// ファイル名条件。
    /// </summary>
    class FileNameCond : ICond
    {
        internal string FileName;
        internal bool FileNameIgnoreZenhan;
        internal bool FileNameRegex;
        internal bool FileNameUnmatch;
        internal bool FileNamePartialMatch;
        internal bool DirectoryTree;

        /// <summary>
        /// Equality and hash use FileName only, so conditions with the same name but different
        /// flags count as equal in the histories.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is FileNameCond) && ToString().Equals(obj.ToString());
        }

        public override string ToString()
        {
            return FileName;
        }

        /// <summary>
        /// 履歴記録用の文字列へ変換する
        /// </summary>
        public string ToHistoryString()
        {
            // For example, with FileNameUnmatch and FileNameRegex set the text is 外正= followed by
            // the Base64 part.
            return OptionString()
                + "="
                + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(FileName));
        }

        public string OptionString()
        {
            StringBuilder opt = new StringBuilder();
            if (FileNameUnmatch) opt.Append('外');
            if (FileNamePartialMatch) opt.Append('部');
            if (DirectoryTree) opt.Append('階');
            if (FileNameIgnoreZenhan) opt.Append('全');
            if (FileNameRegex) opt.Append('正');
            return opt.ToString();
        }

        // 復元
        internal static FileNameCond Parse(string text)
        {
            // Option letters never contain '=', so the first '=' is the separator even when the
            // Base64 part ends in padding. Without '=', p is -1 and the whole text is decoded.
            // Text that is not valid Base64 gives an empty FileName.
            int p = text.IndexOf('=');
            string h = (0 < p) ? text.Substring(0, p) : string.Empty;
            string v;
            try
            {
                v = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(text.Substring(p + 1)));
            }
            catch (Exception)
            {
                v = string.Empty;
            }
            return new FileNameCond
            {
                FileName = v,
                FileNameUnmatch = 0 <= h.IndexOf('外'),
                FileNamePartialMatch = 0 <= h.IndexOf('部'),
                DirectoryTree = 0 <= h.IndexOf('階'),
                FileNameIgnoreZenhan = 0 <= h.IndexOf('全'),
                FileNameRegex = 0 <= h.IndexOf('正'),
            };
        }

        internal Func<FileSystemInfo, bool> CreateFileChecker()
        {
            // The Regex is built once, when the checker is created, so an empty or bad pattern
            // throws CondException here rather than for each entry.
            Regex file = CreateRegex();
            return new Func<FileSystemInfo, bool>(fsi =>
            {
                bool result = false;
                // With DirectoryTree the full path is tested, with separators turned into
                // backslashes to fit the pattern from CreateRegex; otherwise only the name is
                // tested.
                string name = DirectoryTree ? fsi.FullName.Replace(Path.DirectorySeparatorChar, '\\') : fsi.Name;
                if (FileNameIgnoreZenhan) name = ZenkakuUtil.ToHankaku(name, false);
                foreach (Match m in file.Matches(name))
                {
                    // Empty matches do not count. FileNameUnmatch flips the outcome.
                    if (m.Success && (0 < m.Length)) result = true;
                }
                return result ^ FileNameUnmatch;
            });
        }

        internal Regex CreateRegex()
        {
            if (String.IsNullOrEmpty(FileName)) throw new CondException("条件が指定されていません。", "ファイル名");

            string regex = FileNameRegex ? (FileName) : Escape();
            if (FileNameIgnoreZenhan) regex = ZenkakuUtil.ToHankaku(regex, true);
            // A '/' becomes an escaped backslash, so it matches a folder separator.
            regex = regex.Replace("/", @"\\");
            if (!FileNamePartialMatch)
            {
                // Unless a partial match is set, the match must reach the end. In tree mode it
                // must also start at the beginning, after a backslash, or right before one.
                regex = DirectoryTree ? @"(^|\\|(?=\\))(" + regex + ")$" : @"^(" + regex + ")$";
            }
            try
            {
                return new Regex(regex, RegexOptions.IgnoreCase);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // Only the part of the Regex error message after ' - ' is kept for the user.
                int p = msg.IndexOf(" - ");
                if (0 < p) msg = msg.Substring(p + 3);
                throw new CondException(msg, "ファイル名正規表現", ex);
            }
        }

        internal string Escape()
        {
            string wildcard = DirectoryTree ? @"[^\\]" : ".";
            string x = Regex.Escape(FileName);
            if (DirectoryTree && FileName.Contains("|")) // d|e|f -> ((d)|(e)|(f))
            {
                // With '|' present, each folder segment and each ';' alternative gets its own
                // group. So a|b/c becomes ((a|b)/(c)), and the alternation stays inside its
                // segment.
                x = "((" + x.Replace("/", ")/(").Replace(@"\\", @")\\(").Replace(";", "))|((") + "))";
            }
            else
            {
                x = x.Replace(";", "|");
            }
            x = Regex.Replace(x, @"(\\\*){2,}", ".*")
                .Replace(@"\*", wildcard + "*")
                .Replace(@"\?", wildcard)
                .Replace(@"\|", "|");
            return x;
        }

        internal string Unescape()
        {
            // Backslash pairs and \. are parked in control characters so the single-dot rules
            // leave them alone. For example, [^\\]*\.cs becomes \*\.cs, which Regex.Unescape turns
            // into *.cs.
            string asterisk = DirectoryTree ? @"\*\*" : @"\*";
            string x = FileName.Replace(@"[^\\]*?", @"\*") // 厳密には[^\\]*?を.*とは言えない
                .Replace(@"[^\\]*", @"\*")
                .Replace(@"[^\\]", @"\?")
                .Replace(@"\\", "\0")
                .Replace(@"\.", "\x01")
                .Replace(".*?", asterisk)
                .Replace(".*", asterisk)
                .Replace(".", @"\?")
                .Replace("\0", @"\\")
                .Replace("\x01", @"\.")
                .Replace("|", @"\|");
            return Regex.Unescape(x);
        }
    }
}
