/*
 * Defines a named filter made of regular expression lines for files and for folders. It is kept as
 * name:, desc:, def:, f: and d: text, which is Base64-encoded in the histories. Read parses that
 * text, while Parse and TryParse also check that each line compiles. CreateFileChecker joins the
 * lines into one case-insensitive Regex per kind and tests full paths against it. The nested
 * GitIgnore filter instead runs git check-ignore once per folder and caches the names it reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TresGrep.Properties;
using TresGrep.src.common;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Concurrent;

namespace TresGrep.src.cond
{
    class FilterCond : ICond
    {
        /// <summary>
        /// Instances come only from Read, TryParse or GitIgnore.
        /// </summary>
        private FilterCond() { }

        internal string FilterName = "";
        internal string Description = "";
        internal bool Unmatch = false;
        internal string[] Files = new string[0];
        internal string[] Directories = new string[0];

        public override int GetHashCode()
        {
            // ToString(false) leaves out the description, so filters that differ only in
            // Description are equal.
            return ToString(false).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            FilterCond other = obj as FilterCond;
            return (other != null) && ToString(false).Equals(other.ToString(false));
        }

        public override string ToString()
        {
            return FilterName;
        }

        /// <summary>
        /// Unmatch true is written as def: include. Read maps include back to true and any other
        /// value to false.
        /// </summary>
        protected virtual string ToString(bool all)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("name: " + FilterName);
            if (all) sb.AppendLine("desc: " + Description);
            sb.AppendLine("def: " + (Unmatch ? "include" : "exclude"));
            foreach (string file in Files)
            {
                sb.AppendLine("f: " + file);
            }
            foreach (string dir in Directories)
            {
                sb.AppendLine("d: " + dir);
            }
            return sb.ToString();
        }

        public string ToHistoryString()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(ToString(true)));
        }

        internal static FilterCond Parse(string text)
        {
            try
            {
                // Returns null for an empty name, a line that does not compile, or text that is
                // not Base64.
                FilterCond result = Read(Encoding.UTF8.GetString(Convert.FromBase64String(text)));
                if (string.IsNullOrEmpty(result.FilterName)) return null;
                if (Validate(result.Files) != null) return null;
                if (Validate(result.Directories) != null) return null;
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Entries that fail to parse are skipped without notice.
        /// </summary>
        internal static FilterCond[] Parse(IEnumerable<string> texts)
        {
            List<FilterCond> result = new List<FilterCond>();
            foreach (var text in texts)
            {
                FilterCond item = Parse(text);
                if (item != null) result.Add(item);
            }
            return result.ToArray();
        }

        internal static FilterCond Read(string text)
        {
            // The built-in filter is recognised by its exact name. Its history text is just that
            // name, so it round-trips through ToHistoryString and Parse.
            if (text == GitIgnore.Name) return GitIgnore.Init();

            FilterCond result = new FilterCond();
            List<string> files = new List<string>();
            List<string> dirs = new List<string>();
            // Lines without a known key are ignored. f: and d: may repeat; the other keys keep
            // their last value.
            foreach (var line in LinebreakUtil.Split(text, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith("name:")) result.FilterName = GetValue(line);
                if (line.StartsWith("desc:")) result.Description = GetValue(line);
                if (line.StartsWith("def:")) result.Unmatch = GetValue(line).ToLower() == "include";
                if (line.StartsWith("f:")) files.Add(GetValue(line));
                if (line.StartsWith("d:")) dirs.Add(GetValue(line));
            }
            result.Files = files.ToArray();
            result.Directories = dirs.ToArray();
            return result;
        }

        private static string GetValue(string text)
        {
            // Takes everything after the first colon, cut at the first ## and trimmed. For
            // example, f: a.txt ## note gives a.txt.
            string result = text.Substring(text.IndexOf(':') + 1);
            if (result.Contains("##")) result = result.Substring(0, result.IndexOf("##"));
            return result.Trim();
        }

        /// <summary>
        /// Returns the first line that fails to compile, as its 1-based number plus the Regex
        /// message with the part up to ' - ' removed. Returns null when all lines compile.
        /// </summary>
        private static string Validate(string[] lines)
        {
            int n = 0;
            foreach (string line in lines)
            {
                n++;
                try
                {
                    new Regex(line);
                }
                catch (Exception e)
                {
                    string msg = e.Message;
                    int p = msg.IndexOf(" - ");
                    if (0 < p) msg = msg.Substring(p + 3);
                    return XFormat.Format(n) + "行目：" + msg;
                }
            }
            return null;
        }

        /// <summary>
        /// Marks which input fields TryParse found wrong; several can be set at once.
        /// </summary>
        [Flags]
        internal enum Fields
        {
            FilterName = 0x01,
            Files = 0x20,
            Directories = 0x40,
        }

        internal static FilterCond TryParse(bool Unmatch, string FilterName, string Description, string Files, string Directories
            , out string message, out Fields error)
        {
            // All checks below run, so every bad field is flagged. message keeps only the first
            // problem, in the order name, files, folders, no lines at all. Any flag makes the
            // result null.
            error = 0;
            message = null;

            FilterCond cond = new FilterCond
            {
                FilterName = FilterName,
                Description = Description,
                Unmatch = Unmatch,
                Files = LinebreakUtil.Split(Files, StringSplitOptions.RemoveEmptyEntries),
                Directories = LinebreakUtil.Split(Directories, StringSplitOptions.RemoveEmptyEntries),
            };
            bool filterNameBlnk = (string.IsNullOrEmpty(cond.FilterName));
            string filterFilesErr = Validate(cond.Files);
            string filterDirsErr = Validate(cond.Directories);
            if (filterNameBlnk)
            {
                error |= Fields.FilterName;
                message = message ?? "フィルタ名が未定義です。";
            }
            if (filterFilesErr != null)
            {
                error |= Fields.Files;
                message = message ?? "ファイルフィルタ" + filterFilesErr;
            }
            if (filterDirsErr != null)
            {
                error |= Fields.Directories;
                message = message ?? "フォルダフィルタ" + filterDirsErr;
            }
            if (cond.Files.Length == 0 && cond.Directories.Length == 0)
            {
                // With no lines in either box, both fields are flagged.
                error |= Fields.Files | Fields.Directories;
                message = message ?? "フィルタ条件が未定義です。";
            }
            return (error == 0) ? cond : null;
        }

        internal virtual Func<FileSystemInfo, bool> CreateFileChecker()
        {
            // Files are tested only against the f: lines and every other entry against the d:
            // lines. For lines a and b the pattern is (a)|(b).
            Regex file = Regex(Files);
            Regex dir = Regex(Directories);
            return new Func<FileSystemInfo, bool>(fsi =>
            {
                Regex regex = (fsi is FileInfo) ? file : dir;
                // No lines of that kind, or a joined pattern that fails to compile, lets the entry
                // pass.
                if (regex == null) return true;
                // The full path is matched, and Unmatch inverts the result.
                return regex.IsMatch(fsi.FullName) ^ Unmatch;
            });
        }

        private Regex Regex(string[] cond)
        {
            if (cond.Length == 0) return null;
            try
            {
                return new Regex("(" + String.Join(")|(", cond) + ")", RegexOptions.IgnoreCase);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// gitignore対象除外フィルタ（組込み）
        /// </summary>
        internal class GitIgnore : FilterCond
        {
            /// <summary>
            /// Starts with an empty cache. Init supplies the git path from the GitExe_Path setting.
            /// </summary>
            private GitIgnore(string exePath)
            {
                FilterName = Name;
                Description = "";
                GitExe_Path = exePath;
                ClearCache();
            }
            internal const string Name = "gitignore対象をSkip";
            internal static GitIgnore Init() { return new GitIgnore(Settings.Default.GitExe_Path); }

            /// <summary>
            /// gitの所在パス
            /// </summary>
            internal string GitExe_Path { get; private set; }

            /// <summary>
            /// The name alone serves as history text and for equality, so all GitIgnore instances
            /// are equal and Read recreates one from the name.
            /// </summary>
            protected override string ToString(bool all)
            {
                return Name;
            }

            internal bool FileDialog()
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    string path = Settings.Default.GitExe_Path;
                    if (string.IsNullOrEmpty(path))
                    {
                        // With no saved path, "where git" ("which git" where '/' is the separator)
                        // is run and its first output line becomes the suggested path when it
                        // exits with 0.
                        ProcessStartInfo psig = new ProcessStartInfo(Path.DirectorySeparatorChar == '/' ? "which" : "where", "git");
                        psig.CreateNoWindow = true;
                        psig.UseShellExecute = false;
                        psig.RedirectStandardOutput = true;
                        using (Process pr = Process.Start(psig))
                        {
                            string pathInfo = pr.StandardOutput.ReadLine();
                            pr.WaitForExit();
                            if (pr.ExitCode == 0) path = pathInfo;
                        }
                    }

                    dlg.Title = "git.exe 所在パス指定";
                    dlg.Filter = "git.exe|git.exe";
                    // When the suggested path is not an existing file, the dialog opens in a fixed
                    // folder under Program Files.
                    if (File.Exists(path))
                    {
                        dlg.InitialDirectory = Path.GetDirectoryName(path);
                        dlg.FileName = Path.GetFileName(path);
                    }
                    else
                    {
                        dlg.InitialDirectory = @"C:\Program Files\Git\cmd";
                        dlg.FileName = "git.exe";
                    }
                    dlg.RestoreDirectory = true;
                    // Only an OK choice changes GitExe_Path and the setting; the cache is left as
                    // it is.
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        GitExe_Path = dlg.FileName;

                        Settings.Default.GitExe_Path = GitExe_Path;
                        return true;
                    }
                }
                return false;
            }

            internal override Func<FileSystemInfo, bool> CreateFileChecker()
            {
                // Entries git reports as ignored are rejected. Everything else passes, including
                // when git could not be run.
                return new Func<FileSystemInfo, bool>(fsi => !IsGitignored(fsi));
            }

            internal void ClearCache()
            {
                // Replaces the per-folder cache, so the next lookups run git again.
                CacheMap = new ConcurrentDictionary<string, Dictionary<string, bool>>();
            }

            public bool IsGitignored(FileSystemInfo fsi)
            {
                // Lookups are grouped by parent folder. An entry with no parent, such as a drive
                // root, is never ignored.
                var parentFullName = Path.GetDirectoryName(fsi.FullName);
                if (parentFullName == null) return false;

                Dictionary<string, bool> gitignoreMap;
                // The key is the lower-cased folder path. git runs again when the folder is new,
                // or when its cached map lacks this name, such as a file created after the
                // listing. A null map, from a missing git or a git error, stays cached and is not
                // retried until ClearCache.
                if (!CacheMap.TryGetValue(parentFullName.ToLower(), out gitignoreMap)
                    || (gitignoreMap != null) && !gitignoreMap.ContainsKey(fsi.Name))
                {
                    gitignoreMap = CreateGitignoreMap(parentFullName);
                    CacheMap[parentFullName.ToLower()] = gitignoreMap;
                }
                bool result;
                // Ignored only when the map holds the name with true.
                return (gitignoreMap != null) && gitignoreMap.TryGetValue(fsi.Name, out result) && result;
            }

            private ConcurrentDictionary<string, Dictionary<string, bool>> CacheMap;

            private Dictionary<string, bool> CreateGitignoreMap(string dirName)
            {
                // No file at GitExe_Path gives null, which IsGitignored treats as not ignored.
                if (!File.Exists(GitExe_Path))
                {
                    return null;
                }

                var names = new List<string>();
                // Every name in the folder is checked in one run, so later lookups in the same
                // folder hit the cache.
                foreach (var fsi in Directory.GetFileSystemEntries(dirName))
                {
                    names.Add(Path.GetFileName(fsi));
                }
                // Names go both ways in UTF-8, and quotepath off makes git print non-ASCII names as
                // they are instead of quoted octal escapes, so they match the names written.
                ProcessStartInfo psi = new ProcessStartInfo(GitExe_Path, "-c core.quotepath=false check-ignore --stdin");
                psi.CreateNoWindow = true; // コンソール・ウィンドウを開かない
                psi.UseShellExecute = false;
                psi.RedirectStandardInput = true;
                psi.RedirectStandardOutput = true;
                psi.StandardOutputEncoding = Encoding.UTF8;
                psi.WorkingDirectory = dirName;
                using (Process proc = Process.Start(psi))
                {

                    List<string> ignoredNames = new List<string>();

                    // Output lines are collected asynchronously; each one is a name git matched.
                    proc.OutputDataReceived += delegate (object sender, DataReceivedEventArgs e)
                    {
                        if (!string.IsNullOrEmpty(e.Data))
                        {
                            ignoredNames.Add(e.Data);
                        }
                    };

                    proc.BeginOutputReadLine();

                    // Names go one per line with no byte order mark, which would otherwise end up
                    // in the first name. Disposing the writer closes stdin so git can finish.
                    using (var sw = new StreamWriter(proc.StandardInput.BaseStream, new UTF8Encoding(false)))
                    {
                        foreach (var name in names)
                        {
                            sw.Write(name + "\n");
                        }
                    }
                    // git gets 10 seconds and is killed after that.
                    if (!proc.WaitForExit(10000))
                    {
                        proc.Kill();
                    }
                    // The timed wait returns before the last output lines reach the handler above;
                    // this wait lets them arrive.
                    proc.WaitForExit();
                    proc.CancelOutputRead();

                    var exit_code = proc.ExitCode;
                    // check-ignore exits with 0 when some name is ignored and 1 when none is.
                    // Anything higher is an error, such as a folder outside a repository, and
                    // gives null.
                    if (exit_code > 1)
                    {
                        return null;
                    }
                    else
                    {
                        Dictionary<string, bool> result = new Dictionary<string, bool>();
                        foreach (var name in names)
                        {
                            // The .git entry counts as ignored even when git does not report it.
                            result[name] = ignoredNames.Contains(name) || name == ".git"; ;
                        }
                        return result;
                    }
                }
            }

        }
    }
}
