/*
 * Starts the grep tool either as a Windows Forms GUI or as a console run that writes its results
 * to a file or to the parent console. Main registers exception handlers, splits the command line
 * with Arguments, then resets, migrates or keeps the user settings, and only after that calls
 * Parse to build the condition histories. In the GUI path a shared ApplicationContext holds the
 * main form, and FormClosed hands it to another open form so the message loop outlives the first
 * window. The last close saves the settings. Log writes timestamped lines into daily files in the
 * per-user settings folder, and trace lines are written only once the /trace switch has been read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TresGrep.src.cond;
using TresGrep.src.common;
using System.Diagnostics;
using System.Configuration;
using TresGrep.src.grep;
using TresGrep.src.result;
using TresGrep.src.main;
using TresGrep.Properties;

namespace TresGrep
{
    static class Program
    {
        internal static readonly string ProductName = Application.ProductName;
        internal static string ProductVersion
        {
            get { var v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return v.Major.ToString() + "." + v.Minor.ToString("00") + "." + v.Build.ToString("0000") + "." + v.Revision.ToString("0000"); }
        }
        /// <summary>
        /// This is computed once at type initialization and heads every dialog title and every log
        /// line.
        /// </summary>
        internal static readonly string FileDescription = ProductName + " Ver " + ProductVersion;
        internal static readonly DateTime Start = System.DateTime.Now;
        internal const string Url = "http://author.example/TresGrep/";

        /// <summary>
        /// This is false by default and only the /trace switch in the Arguments constructor sets
        /// it, so Log(string) drops everything before that point.
        /// </summary>
        private static bool Trace = false;
        /// <summary>
        /// GetDirectoryName caches its result here, and null means it has not been computed yet.
        /// </summary>
        private static string LocalUserAppDataPath = null;

        [STAThread]
        static int Main(string[] args)
        {
            // Trace is still false here, because only the Arguments constructor below can turn it
            // on.
            Log("Program.Main() start======================================================");

            // for Application(not StartupUri) Exception Handlingを有効にする。
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(ThreadException);
            // UI-thread exceptions and exceptions raised elsewhere both end in Log(Exception),
            // which offers the user a choice to continue or exit.
            System.Threading.Thread.GetDomain().UnhandledException += new UnhandledExceptionEventHandler(UnhandledException);

            // The constructor only sorts switches from plain values; building conditions waits for
            // Parse, which reads Settings.Default and so must run after the reset or migration
            // below.
            var analyzedArgs = new Arguments(args);
            try
            {
                if (analyzedArgs.Reset)
                {
                    // Mono resets only the values already loaded, and reading one loads them all.
                    var version = Settings.Default.Version;
                    // Version is stamped right after the reset, so the next start neither sees an
                    // empty Version nor tries to migrate old settings.
                    Settings.Default.Reset();
                    Settings.Default.Version = Application.ProductVersion;
                    Settings.Default.Save();
                }
                else if (string.IsNullOrEmpty(Settings.Default.Version))
                {
                    try
                    {
                        // An empty Version means this version has never saved. If an earlier
                        // version stored one, its values are copied over.
                        if (!string.IsNullOrEmpty(Settings.Default.GetPreviousVersion(nameof(Settings.Default.Version)) as string))
                        // upgraded settings
                        {
                            foreach(SettingsProperty property in Settings.Default.Properties)
                            {
                                var name = property.Name;
                                var propertyValue = Settings.Default.GetPreviousVersion(name);
                                // Only writable properties whose stored value fits the declared
                                // type are copied; null or mismatched values keep their defaults.
                                if (propertyValue != null && !property.IsReadOnly && property.PropertyType.IsAssignableFrom(propertyValue.GetType()))
                                {
                                    Settings.Default[name] = propertyValue;
                                }
                            }
                            // Stamping Version here keeps the migration from running again on the
                            // next start.
                            Settings.Default.Version = Application.ProductVersion;
                            Settings.Default.Save();
                        }
                    }
                    catch(ConfigurationException)
                    {
                    }
                    catch(NotImplementedException)
                    {
                        // Mono has no previous-version lookup: like a broken old config, nothing is migrated.
                    }
                }
            }
            catch(ConfigurationException ex)
            {
                // This walks inner ConfigurationExceptions to the first one that names a file. If
                // none does, ex ends null and the dialog shows the unknown-file text.
                while (ex != null && ex.Filename == null)
                {
                    ex = ex.InnerException as ConfigurationException;
                }
                MessageBox.Show("設定ファイルが破損しています。"
                    + Environment.NewLine + Environment.NewLine
                    + ((ex != null) ? ex.Filename : "(ファイル不明)")
                    + Environment.NewLine + Environment.NewLine
                    + "上記のファイルを修正ないし削除のうえ、再起動してください。"
                    + Environment.NewLine
                    , FileDescription + " 起動エラー"
                    , MessageBoxButtons.OK
                    , MessageBoxIcon.Error);
                // Exit code 2 is also what a failed console run returns.
                return 2;
            }

            Log("analyzedArgs.Parse()");
            // cc.Cond is the current condition that both the GUI and console paths search with.
            var cc = analyzedArgs.Parse();

            // Console stays null unless /console was given. A bare "/console" yields "", which
            // still takes the console path and writes to the parent console.
            if (analyzedArgs.Console == null)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                if(Environment.OSVersion.Version >= new System.Version(10, 0, 15063))
                {
                    // Ver1.23～ Windows10 Ver1703以降でのDPI倍率を推定
                    var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop\WindowMetrics");
                    // -1 marks the key or AppliedDPI as absent or not a DWORD (read back as an int),
                    // so it can never equal basicDpi and the awareness call is skipped.
                    var appliedDpi = (key?.GetValue("AppliedDPI") is int dpi) ? dpi : -1;
                    // This estimates the system DPI from the small icon size: 16 px gives 96 and
                    // 24 px gives 144.
                    var basicDpi = SystemInformation.SmallIconSize.Width * 96 / 16;
                    // The awareness call is made only when the registry DPI matches that estimate.
                    if (appliedDpi == basicDpi)
                    {
                        SetThreadDpiAwarenessContext(0x22);
                    }
                }

                Log("new ApplicationContext()");
                // It is kept in a static field so that MainForm and FormClosed can move it to
                // another form later.
                ApplicationContext = new ApplicationContext();

                Log("new MainForm()");
                var tgForm = new MainForm(cc.Cond, cc, analyzedArgs.Start);
                // The saved position is used only when the form is not maximized and the point
                // lies on a current screen; otherwise the form keeps its default start position.
                if (Settings.Default.ResumeStartPosition && !Settings.Default.Maximized)
                {
                    Point startLocation = Settings.Default.StartPosition;
                    if (Screen.AllScreens.Any(s => s.Bounds.Contains(startLocation)))
                    {
                        tgForm.StartPosition = FormStartPosition.Manual;
                        tgForm.Location = startLocation;
                    }
                }
                Log("MainForm(MainForm())");
                MainForm(tgForm);

                Log("Application.Run()");
                // The loop keeps running as long as FormClosed can give ApplicationContext another
                // MainForm before the closing one goes away.
                Application.Run(ApplicationContext);
            }
            else
            {
                // uint.MaxValue is the parent-process value for AttachConsole; when there is no
                // parent console, output stays null and errors go to a message box instead.
                // Mono's Encoding.Default is UTF-8 with a BOM; like the ANSI code page on Windows,
                // the console output starts without one.
                var output = AttachConsole(uint.MaxValue) ? new StreamWriter(Console.OpenStandardOutput(), Encoding.Default is UTF8Encoding ? new UTF8Encoding(false) : Encoding.Default) : null;
                try
                {
                    // The search runs synchronously on this thread and returns the whole result
                    // before anything is exported.
                    var result = Grep.Execute(cc.Cond, GrepStatus.GREPPING);
                    // A target ending in ".tsv", in any letter case, selects TSV. Any other name,
                    // or the empty value, selects plain text.
                    ExportMode exportMode = analyzedArgs.Console.ToLower().EndsWith(".tsv") ? (ExportMode)new ExportMode.TSV(result, true) : new ExportMode.Text();
                    // With /exportall the whole result is exported; otherwise only result.Matches
                    // is.
                    var exportedContent = analyzedArgs.ExportAll ? exportMode.Execute(result) : exportMode.Execute(result.Matches);
                    if (!string.IsNullOrEmpty(analyzedArgs.Console))
                    {
                        try
                        {
                            File.WriteAllText(analyzedArgs.Console, exportedContent);
                        }
                        catch (Exception e)
                        {
                            // A write failure is rewrapped as a CondException, labelled with the
                            // output file, so it is reported by the same catch as condition
                            // errors.
                            throw new CondException(e.Message, "出力ファイル(" + analyzedArgs.Console + ")");
                        }
                    }
                    else if (output != null)
                    {
                        // Output is flushed before the console is detached, so the text reaches
                        // the parent console first.
                        output.Write(exportedContent);
                        output.Flush();
                        output = null;
                        FreeConsole();
                    }
                    return 0;
                }
                catch (CondException e)
                {
                    // Messages take the form "Source:Message", where Source names the argument or
                    // file that failed.
                    var errmsg = e.Source + ":" + e.Message;
                    if (output != null)
                    {
                        output.Write(errmsg);
                        output.Flush();
                        FreeConsole();
                    }
                    else
                    {
                        MessageBox.Show(errmsg
                            , FileDescription + " コンソール実行エラー"
                            , MessageBoxButtons.OK
                            , MessageBoxIcon.Error);
                    }
                    return 2;
                }
                finally
                {
                    // This disposes the console writer if it is still set.
                    output?.Dispose();
                }
            }
            return 0;
        }

        static private ApplicationContext ApplicationContext;
        /// <summary>
        /// This is called for the first form and again for each form promoted by FormClosed. The
        /// handler is attached to each one so that the chain continues.
        /// </summary>
        private static void MainForm(Form form)
        {
            ApplicationContext.MainForm = form;
            form.FormClosed += FormClosed;
        }

        //GCではなく、たまたま最後のFormが閉じたらの話。
        //数ずつ、GC対象になるが、ifがtrueになっている。
        //明示的にdisposeしないと、500MB近くまでメモリ使用量が減らない。
        private static void FormClosed(object sender, FormClosedEventArgs e)
        {
            // next records whether another open, undisposed form took over as main form.
            var next = false;
            foreach (Form form in Application.OpenForms)
            {
                //大丈夫、問題ない。なぜならOpenFormsが、このFormが完全に消えた後で更新されるから。
                if (sender != form && !form.IsDisposed)
                {
                    MainForm(form);
                    next = true;
                    break;
                }
            }
            // Closed forms are disposed explicitly; the comment above notes that memory is not
            // released otherwise.
            if (sender is Form && !(sender as Form).IsDisposed)
            {
                (sender as Form).Dispose();
            }

            // Version is saved only when no form took over, which means on the last close.
            if (!next)
            {
                Settings.Default.Version = Application.ProductVersion;
                Settings.Default.Save();
            }
        }
        private static void ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // log
            Log(e.Exception);
        }
        private static void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // log
            Log(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Log(Exception) builds one stack-trace text from the nested exceptions. The innermost
        /// trace comes first, each outer trace follows a "----Type(message)----" separator, and ex
        /// ends as the innermost exception, whose message is shown.
        /// </summary>
        internal static void Log(Exception ex)
        {
            string st = ex.StackTrace;
            while (ex.InnerException != null)
            {
                st = "   ----" + ex.GetType().Name + "(" + ex.Message + ")----" + System.Environment.NewLine + st;
                ex = ex.InnerException;
                st = ex.StackTrace + System.Environment.NewLine + st;
            }
            string pos = "不明";
            string opos = "";
            try
            {
                // pos becomes the first stack line in this program's namespace, and opos tries to
                // add the line before it. If no such frame exists, i is -1 and IndexOf throws;
                // that, like any other index failure, is swallowed and leaves "不明" with no opos.
                var i = st.IndexOf(typeof(Program).Namespace + ".");
                var j = st.IndexOf(System.Environment.NewLine, i);
                if (j == -1) j = st.Length;
                pos = st.Substring(i, j - i);
                j = st.LastIndexOf(System.Environment.NewLine, j);
                i = st.LastIndexOf(System.Environment.NewLine, j);
                if (i == -1) i = 0;
                opos = " →" + st.Substring(i, j - i).Trim('\n', '\r', ' ');
            }
            catch (Exception)
            {
            }
            if (ex != null)
                Log("error", ex.GetType().FullName + "\t" + ex.Message + "\t" + ex.Source
                    + System.Environment.NewLine + st + System.Environment.NewLine);
            // Choosing No exits the process with code 1, and choosing Yes returns so the program
            // keeps running.
            if (MessageBox.Show("内部エラーが発生しました。" + System.Environment.NewLine
                    + " （ご迷惑をおかけします。よろしければバグ報告をお寄せください）" + System.Environment.NewLine
                    + "エラー内容：" + ((ex == null) ? "（不明）" : ex.Message) + System.Environment.NewLine
                    + "エラー箇所：" + pos + opos + System.Environment.NewLine
                    + FileDescription + " を続行しますか？"
                , FileDescription + " エラー", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.No)
            {
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Each type gets its own daily file named from the type, "log" and the date as yyyyMMdd.
        /// Lines are appended with a tab-separated head of timestamp, product and type, and only
        /// IOException is swallowed.
        /// </summary>
        internal static void Log(string type, string message)
        {
            string head = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + "\t[" + FileDescription + "]\t" + type + "\t";
            try
            {
                // GetFullPath joins by plain concatenation, so the directory string must already
                // end with a separator for the file to land inside that directory.
                using (var sw = new StreamWriter(Program.GetFullPath(type + "log" + System.DateTime.Now.ToString("yyyyMMdd") + ".txt"), append: true))
                {
                    sw.WriteLine(head + message);
                }
            }
            catch (IOException)
            {
            }
        }
        /// <summary>
        /// This writes a trace entry only after /trace has switched Trace on.
        /// </summary>
        internal static void Log(string message)
        {
            if (Program.Trace)
            {
                Log("trace", message);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern bool AttachConsole(uint dwProcessId);

        [DllImport("kernel32.dll")]
        private static extern bool FreeConsole();

        [DllImport("user32.dll", SetLastError=true)]
        internal static extern bool SetThreadDpiAwarenessContext(int dpiFlag);

        /// <summary>
        /// ログ出力先のディレクトリ（ユーザー設定ファイルの上位フォルダ。取得できなければ一時フォルダ）。
        /// </summary>
        internal static string GetDirectoryName()
        {
            // This is computed once. The temp path is set first as the fallback, then replaced by
            // the folder two levels above the per-user config file, created if it is missing; any
            // failure keeps the temp path.
            if (LocalUserAppDataPath == null)
            {
                LocalUserAppDataPath = Path.GetTempPath();
                try
                {
                    var dirname = PathUtil.GetDirectoryName(PathUtil.GetDirectoryName(
                                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal)
                                    .FilePath));
                    if (!Directory.Exists(dirname)) Directory.CreateDirectory(dirname);
                    LocalUserAppDataPath = dirname;
                }
                catch (Exception)
                {
                }
            }
            return LocalUserAppDataPath;
        }
        internal static string GetFullPath(string filename)
        {
            return GetDirectoryName() + filename;
        }

        /// <summary>
        /// Arguments works in two phases: the constructor records switches and loose values, and
        /// Parse later merges them into CondHistories along with settings, project or condition
        /// files and the clipboard.
        /// </summary>
        private class Arguments
        {
            internal bool Reset;
            internal String Console;
            internal bool ExportAll;
            internal bool Start;
            private string Projects;
            private string Cond;
            private List<string> Path = new List<string>();
            private List<string> Keyword = new List<string>();
            private bool IgnoreCase;
            private Boolean? Regex;
            private List<String> Values = new List<string>();

            internal Arguments(string[] args)
            {
                for (var i = 0; i < args.Length; ++i)
                {
                    if (IsSwitch(args[i]))
                    {
                        // Only the name is lowercased, so switches ignore letter case while values
                        // keep their case.
                        string name = args[i].ToLower(), value;
                        var j = name.IndexOf(':');
                        var skip = 0;
                        // "/name:value" takes the value from the same argument. Otherwise the next
                        // argument is borrowed when it is not a switch, and skip marks it. Only
                        // /prj, /d and /c actually consume it, so "/i foo" leaves foo as a plain
                        // value.
                        if (j > 0)
                        {
                            name = name.Substring(0, j);
                            value = args[i].Substring(j + 1);
                        }
                        else if (i + 1 < args.Length && !IsSwitch(args[i + 1]))
                        {
                            value = args[i + 1];
                            skip = 1;
                        }
                        else
                        {
                            value = "";
                        }
                        if (name == "/console") // /console filename
                        {
                            // Only "/console:file" sets a file name. In "/console out.txt",
                            // Console becomes "" and out.txt stays a plain value.
                            Console = (skip == 0) ? value : "";
                        }
                        if (name == "/prj" || name == "/tgprj") // /prj filename
                        {
                            Projects = value;
                            i += skip;
                        }
                        if (name == "/cond" || name == "/tgcond") // /cond filename
                        {
                            // As with /console, only the colon form names a file, and a bare /cond
                            // gives "".
                            Cond = (skip == 0) ? value : "";
                        }
                        if (name == "/d" || name == "/path")
                        {
                            try
                            {
                                // The path is resolved against the current directory. An invalid
                                // path is dropped silently, but the borrowed argument is still
                                // consumed.
                                Path.Add(System.IO.Path.GetFullPath(value));
                            }
                            catch(Exception)
                            {
                            }
                            i += skip;
                        }
                        if (name == "/c" || name == "/keyword")
                        {
                            Keyword.Add(value);
                            i += skip;
                        }
                        if (name == "/i")
                        {
                            // 前回状態の復元だけだとCondの値を手で変更できないので、そこだけなんとかならないかと思い足した。
                            IgnoreCase = true;
                        }
                        if (name == "/r")
                        {
                            // If /r and /l are both given, the last one wins; if neither is given,
                            // Regex stays null and the stored setting is kept.
                            Regex = true;
                        }
                        if (name == "/l")
                        {
                            Regex = false;
                        }
                        if (name == "/start")
                        {
                            Start = true;
                        }
                        if (name == "/exportall")
                        {
                            ExportAll = true;
                        }
                        if (name == "/reset")
                        {
                            Reset = true;
                        }
                        if (name == "/trace")
                        {
                            // Tracing starts here, so these two lines are the first trace entries
                            // that can be written.
                            Program.Trace = true;
                            Program.Log("======================================================");
                            Program.Log("Program.Arguments() : Trace ON");
                        }
                    }
                    else
                    {
                        Values.Add(args[i]);
                    }
                }
            }

            /// <summary>
            /// A switch is "/name" or "/name:value"; a path rooted at "/" (Linux) has another '/' in
            /// its name part and is a value.
            /// </summary>
            private static bool IsSwitch(string arg)
            {
                // Only the text before the first ':' is checked. "/d:C:/x" and "/path:/tmp" are
                // switches, while "/home/user" has a second '/' in that part and counts as a
                // value.
                return arg.StartsWith("/") && arg.Split(':')[0].IndexOf('/', 1) < 0;
            }

            internal CondHistories Parse()
            {
                // Parse starts from the stored default histories. A CondMaxRecents of 0 blanks
                // their path, file name and keyword.
                var condhs = CondHistories.Default;
                if (TresGrep.Properties.Settings.Default.CondMaxRecents == 0) // "No Record"
                {
                    condhs.Cond.TargetPathCond.TargetPath = string.Empty;
                    condhs.Cond.FileNameCond.FileName = string.Empty;
                    condhs.Cond.KeywordCond.Keyword = string.Empty;
                }
                var values = new List<string>(Values);
                // The clipboard is read when the setting allows it or when Ctrl is held at
                // startup. A project or condition file turns this off.
                var fetchKeywordOnStartup = TresGrep.Properties.Settings.Default.FetchKeywordOnStartup || Control.ModifierKeys.HasFlag(Keys.Control);

                // A single ".tgprj" value with no other switches is treated as /prj.
                if (string.IsNullOrEmpty(Projects) && Cond == null && Path.Count == 0 && Keyword.Count == 0 && Values.Count == 1 && Values[0].EndsWith(".tgprj"))
                {
                    Projects = Values[0];
                    values.Clear();
                }
                if (!string.IsNullOrEmpty(Projects))
                {
                    // If the file cannot be read, Read returning null keeps the current histories.
                    condhs = CondHistories.Read(Projects) ?? condhs;
                    fetchKeywordOnStartup = false;
                }
                if (string.IsNullOrEmpty(Cond) && Path.Count == 0 && Keyword.Count == 0 && Values.Count == 1 && Values[0].EndsWith(".tgcond"))
                {
                    Cond = Values[0];
                    values.Clear();
                }
                if (Cond != null)
                {
                    // A bare /cond gives a fresh condition from Parse(""). A named file replaces
                    // the condition, or keeps it when Read returns null.
                    condhs.Cond = (Cond != "") ? (TresGrep.src.cond.Cond.Read(Cond) ?? condhs.Cond) : TresGrep.src.cond.Cond.Parse("");
                    fetchKeywordOnStartup = false;
                }
                var paths = new List<string>(Path);
                var keywords = new List<string>(Keyword);
                foreach (var val in values)
                {
                    // Without /d, a value that exists as a file or folder becomes a path and any
                    // other value becomes a keyword; with /c, every value becomes a path. With /d
                    // and no /c, values become keywords, and with both, values are ignored. For
                    // "foo src", where src is a folder, foo is the keyword and src the path.
                    if (Path.Count == 0 && (File.Exists(val) || Directory.Exists(val) || Keyword.Count != 0)) paths.Add(val);
                    else if (Keyword.Count == 0) keywords.Add(val); // default action
                }
                // A console run given paths and keywords, with no project or condition file,
                // starts from a blank condition, so stored filters from the last session do not
                // apply.
                if (Console != null && Projects == null && Cond == null && paths.Count > 0 && keywords.Count > 0)
                {
                    condhs.Cond = TresGrep.src.cond.Cond.Parse("");
                    fetchKeywordOnStartup = false;
                }
                if (paths.Count > 0)
                {
                    // Several paths are joined with ";" into one target path condition.
                    condhs.Cond.TargetPathCond = TargetPathCond.Parse(string.Join(";", paths));
                }
                if (keywords.Count > 0)
                {
                    // Several keywords are joined one per line; only when none were given is
                    // clipboard text under 4096 characters used, and a clipboard failure is
                    // ignored.
                    condhs.Cond.KeywordCond.Keyword = string.Join("\r\n", keywords);
                }
                else if (fetchKeywordOnStartup && Clipboard.ContainsText())
                {
                    try
                    {
                        var text = Clipboard.GetText();
                        if (text != null && text.Length < 4096)
                        {
                            condhs.Cond.KeywordCond.Keyword = text;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (Regex != null)
                {
                    condhs.Cond.KeywordCond.KeywordRegex = (Boolean)Regex;
                }
                if (IgnoreCase)
                {
                    // IgnoreCase and Regex override the loaded condition only when their switches
                    // were given.
                    condhs.Cond.KeywordCond.IgnoreCase = IgnoreCase;
                }

                return condhs;
            }
        }
    }
}
