/*
 * Keeps a registry of external viewer programs and launches them on grep results. Viewers come
 * from a tab-separated settings string and from Send To shortcuts, and Init loads them on a
 * thread-pool worker the first time any lookup runs. The shared static array All is never changed
 * in place: it is replaced with a new array on each change, and Add and Remove write it back to
 * settings through Save. Get picks a viewer from a file's detected type and falls back through
 * cached defaults (empty path for file associations, explorer.exe, notepad.exe). Open turns files
 * or matches into command-line arguments, filling in row and column placeholders, and starts the
 * viewer either once with every argument when Multi is set or once per argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Hnx8.ReadJEnc;
using TresGrep.src.common;
using static TresGrep.src.common.Xdoc2txtUtil;
using TresGrep.src.result;
using BOOL = System.Boolean;
using DWORD = System.UInt32;
using LPARAM = System.IntPtr;
using LRESULT = System.IntPtr;
using WPARAM = System.IntPtr;

namespace TresGrep.src.viewer
{
	#region 外部ビューワー

	// 外部ビューワー
	internal class ExtViewer : IDisposable
	{
		#region Win32API

		private class Win32API
		{
			/// <summary>
			/// Sequential layout with inline fixed-size strings lets Marshal.SizeOf give the buffer
			/// size that ExtractAssociatedIcon passes to SHGetFileInfo.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
			public struct SHFILEINFO
			{
				public IntPtr hIcon;
				public IntPtr iIcon;
				public DWORD dwAttributes;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
			}
			[DllImport("shell32.dll")]
			public static extern IntPtr SHGetFileInfo
				(string pszPath, DWORD dwFileAttributes, ref SHFILEINFO psfi, DWORD cbSizeFileInfo, DWORD uFlags);
			[DllImport("user32.dll", CharSet = CharSet.Auto)]
			public static extern bool DestroyIcon(IntPtr handle);
		}

		#endregion

		#region 静的型

		// 複数種のビューワーを登録すると使い分ける
		#region TypeEnum

		internal enum TypeEnum
		{
			/// <summary>
			/// Get also maps an unknown encoding (null CharCode) to this type.
			/// </summary>
			テキスト,
			バイナリ,
			画像,
			/// <summary>
			/// 圧縮 and その他 viewers report Directories as true, so Open passes folders to them as
			/// well as files.
			/// </summary>
			圧縮,
			/// <summary>
			/// The exe constructor leaves unrecognised executables at this type, and Get(TypeEnum)
			/// returns null for it.
			/// </summary>
			その他,
			非表示,
		}

		#endregion

		// 登録してるビューワー
		private static volatile ExtViewer[] All;

		// テキスト用の既定値取得ためのキャッシュ
		private static volatile ExtViewer Text;

		// 未知の拡張子の時の既定値取得ためのキャッシュ
		private static volatile ExtViewer Default;

		// officeファイル用の既定値取得ためのキャッシュ
		private static volatile ExtViewer OfficeFile;

		// Folder用の既定値取得ためのキャッシュ
		private static volatile ExtViewer Folder;

		#endregion

		#region フィールド・プロパティ

		/// <summary>
		/// May be empty, meaning each file is opened by its associated application. It may also be
		/// a bare name such as "explorer.exe", because Open only checks existence when the path
		/// contains a separator.
		/// </summary>
		internal readonly string FullPath; // ビューワーの「Exeファイル or ショートカットのパス」:
		internal string Option;  // コマンドラインのオプション書式（未指定はnull）
		internal bool Multi;	 // 複数ファイルを一度に渡せるか
		/// <summary>
		/// Placeholders: &lt;Y&gt; is the line, &lt;X&gt; is the column plus one, &lt;K…&gt; is the
		/// tab-expanded column, and %1 is the quoted file path.
		/// </summary>
		internal string RowColOption;  // 指定行を開くオプション書式（未指定はnull）
		internal string ViewerName;	// 表示名
		/// <summary>
		/// Filled lazily by Image and released by Dispose.
		/// </summary>
		private System.Drawing.Image Icon; // メニューに表示するアイコン
		/// <summary>
		/// Set by Init when a Send To entry resolves to this viewer's executable.
		/// </summary>
		internal string LnkPath;	// 元がショートカットの場合はショートカットのパス

		internal bool Directories { get { return Type == TypeEnum.その他 || Type == TypeEnum.圧縮; } } // フォルダも開けるか

		// 特殊
		internal TypeEnum Type = TypeEnum.その他;

		#endregion

		#region Get / Find / Items

		// コードを見て、適切なビューワーを選ぶ
		//  c: プログラムが判定するエンコーディング（Unknownならnull）
		//  prior: 検出エンコーディングを違えたときにビューワーを決め打ちするもの
		internal static ExtViewer Get(CharCode c, string prior)
		{
			// Office documents share one cached viewer with an empty path, so the file goes to its
			// associated application. Its icon comes from the xdoc2txt executable when that is an
			// existing exe.
			if (c is TresGrep.src.common.Xdoc2txtUtil.OfficeFile)
			{
				if (ExtViewer.OfficeFile == null)
				{
					Xdoc2txt xdoc2txt = new Xdoc2txt();
					ExtViewer.OfficeFile = new ExtViewer("", TypeEnum.その他) {
						Icon = ExtractAssociatedIcon(xdoc2txt.Path) ?? Properties.Resources.File
					};
				}
				return ExtViewer.OfficeFile;
			}
			// Folders share one cached explorer.exe viewer.
			if (c is GrepFolder.FileType)
			{
				if (Folder == null)
				{
					ExtViewer.Folder = new ExtViewer("explorer.exe", TypeEnum.その他) {
						Icon = Properties.Resources.Folder
					};
				}
				return ExtViewer.Folder;
			}
			// Example: a ZipBinary code maps to 圧縮. A CharCode matching none of these maps to その他,
			// for which Get(TypeEnum) returns null.
			var type =
				c is CharCode.Text ? TypeEnum.テキスト :
				c is FileType.Image ? TypeEnum.画像 :
				c is FileType.ZipBinary ? TypeEnum.圧縮 :
				c is FileType.Bin ? TypeEnum.バイナリ :
				c == null ? TypeEnum.テキスト :
				TypeEnum.その他;
			// テキストの場合は指定のビューワーを優先する
			if (type == TypeEnum.テキスト && prior != null)
			{
				var found = Find(prior);
				if (found != null)
				{
					return found;
				}
			}
			return Get(type);
		}

		// TypeEnumからビューワーを取る
		private static ExtViewer Get(TypeEnum t)
		{
			// Callers must handle null here.
			if (t == TypeEnum.その他) { return null; }
			// The first viewer of this type in All wins. Add puts new or re-added viewers first.
			foreach (var e in Items(t))
			{
				return e;
			}
			// An empty path makes Open launch each file through its association.
			if (ExtViewer.Default == null)
			{
				ExtViewer.Default = new ExtViewer("", TypeEnum.その他) {
					Icon = Properties.Resources.File
				};
			}
			if (t == TypeEnum.画像) { return ExtViewer.Default; }
			// Archives try the first binary viewer and then the association.
			if (t == TypeEnum.圧縮)
			{
				foreach (var e in Items(TypeEnum.バイナリ))
				{
					return e;
				}
				return ExtViewer.Default;
			}
			// Binary files try the first text viewer and then fall through to notepad, which is
			// also the last resort for text.
			if (t == TypeEnum.バイナリ)
			{
				foreach (var e in Items(TypeEnum.テキスト))
				{
					return e;
				}
			}
			if (ExtViewer.Text == null)
			{
				ExtViewer.Text = new ExtViewer("notepad.exe", TypeEnum.テキスト) {
					Icon = Properties.Resources.File
				};
			}
			return ExtViewer.Text;
		}

		internal static ExtViewer Find(string exePath)
		{
			// All is filled in the background, so early calls may see a partial or empty list and
			// return null.
			Init();
			if (string.IsNullOrEmpty(exePath)) { return null; }
			foreach (var e in All)
			{
				if (string.Equals(e.FullPath, exePath, StringComparison.OrdinalIgnoreCase))
				{
					return e;
				}
			}
			return null;
		}

		// 指定の種類のビューワーを返す
		internal static IEnumerable<ExtViewer> Items(TypeEnum type)
		{
			// The loop reads whichever All snapshot is current when enumeration starts.
			Init();
			foreach (var e in All)
			{
				if (e.Type == type)
				{
					yield return e;
				}
			}
		}

		#endregion

		// コンストラクタ
		private ExtViewer(string exePath, TypeEnum type)
		{
			this.FullPath = exePath;
			this.Type = type;
		}

		#region 登録

		// 登録済みのビューワーを読み込む
		private static void Init()
		{
			// Setting an empty array at once stops later calls from queuing a second load before
			// the worker finishes.
			if (All != null) { return; }
			All = new ExtViewer[] { };
			ThreadPool.QueueUserWorkItem(_ =>
			{
				List<ExtViewer> list = new List<ExtViewer>();
				foreach (var s in LinebreakUtil.Split(Properties.Settings.Default.ExtViewer, StringSplitOptions.RemoveEmptyEntries))
				{
					var ev = Parse(s);
					// A stored viewer is kept only if its icon loads, which requires an existing
					// .exe file. All is republished after each addition, so readers see a growing
					// snapshot.
					if (ev != null && ev.Image != null)
					{
						list.Add(ev);
						All = list.ToArray();
					}
				}

				// sendto
				string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				string pfx86 = Environment.GetEnvironmentVariable("ProgramFiles");
				// ProgramFiles and GetFolderPath name the same folder: the x86 one in a 32-bit process,
				// where ProgramW6432 supplies the 64-bit folder, and the 64-bit one in a 64-bit
				// process, where ProgramFiles(x86) supplies the x86 folder; the pair is then used to
				// retry a shortcut target in the other Program Files folder.
				if (pf == pfx86) { pfx86 = Environment.GetEnvironmentVariable(Environment.Is64BitProcess ? "ProgramFiles(x86)" : "ProgramW6432"); } // 32bit以外で調整
				// Mono has no Send To folder (""): then there is nothing to import.
				var sendTo = Environment.GetFolderPath(Environment.SpecialFolder.SendTo);
				foreach (var fileinfo in Directory.Exists(sendTo) ? new DirectoryInfo(sendTo).EnumerateFiles() : new FileInfo[0])
				{
					string exepath = fileinfo.FullName;
					string args = "";
					// If a shortcut's target is missing, the path is retried with the Program
					// Files prefix swapped each way, and the entry is skipped if neither exists.
					// Other files keep their own path and no arguments.
					if (TresGrep.src.common.ShortcutFile.IsShortcutFile(fileinfo.FullName))
					{
						exepath = TresGrep.src.common.ShortcutFile.ToRealPath(fileinfo.FullName);
						if (!File.Exists(exepath))
						{
							if (!File.Exists(exepath = exepath.Replace(pf + "\\", pfx86 + "\\")))
							{
								if (!File.Exists(exepath = exepath.Replace(pfx86 + "\\", pf + "\\"))) { continue; }
							}
						}
						args = TresGrep.src.common.ShortcutFile.GetArguments(fileinfo.FullName);
					}

					// A Send To entry for an already registered executable only records its
					// shortcut path, so no duplicate is added.
					bool found = false;
					foreach (var e in list)
					{
						if (string.Equals(e.FullPath, exepath, StringComparison.OrdinalIgnoreCase))
						{
							e.LnkPath = fileinfo.FullName;
							found = true;
						}
					}
					// A shortcut to this program itself is never added.
					if (!found && Path.GetFileNameWithoutExtension(exepath).ToLower() != "tresgrep")
					{
						var e = new ExtViewer(exepath) { ViewerName = fileinfo.Name, LnkPath = fileinfo.FullName };
						int p;
						// Example: "Foo - ショートカット.lnk" becomes "Foo", and "Foo.lnk" becomes "Foo".
						if ((p = e.ViewerName.IndexOf(" - ショートカット")) > 0) { e.ViewerName = e.ViewerName.Substring(0, p); }
						if ((p = e.ViewerName.IndexOf(".lnk")) > 0) { e.ViewerName = e.ViewerName.Substring(0, p); }
						// Shortcut arguments are used only when the known-exe table set no option.
						if (string.IsNullOrEmpty(e.Option) && !string.IsNullOrEmpty(args)) { e.Option = args; }
						// Non-exe targets have no icon and are skipped.
						if (e.Image != null)
						{
							list.Add(e);
							All = list.ToArray();
						}
					}
				}
			});
		}

		// 追加またはキーの更新
		internal static bool Add(ExtViewer viewer)
		{
			// The viewer goes first so Get's first-match picks it, and a viewer already present by
			// reference is moved rather than duplicated. Returns true only when it was not already
			// present.
			var newlist = new List<ExtViewer>();
			newlist.Add(viewer);
			bool newest = true;
			foreach (var v in All)
			{
				if (!object.ReferenceEquals(v, viewer))
				{
					newlist.Add(v);
				}
				else
				{
					newest = false;
				}
			}
			All = newlist.ToArray();
			Save();
			return newest;
		}

		// オブジェクトの削除
		internal static bool Remove(ExtViewer viewer)
		{
			// Matches by reference. Returns false when the viewer was not in the list, but
			// settings are still rewritten.
			var newlist = new List<ExtViewer>();
			bool removed = false;
			foreach (var v in All)
			{
				if (!object.ReferenceEquals(v, viewer))
				{
					newlist.Add(v);
				}
				else
				{
					removed = true;
				}
			}
			All = newlist.ToArray();
			Save();
			return removed;
		}

		/// <summary>
		/// Writes one ToHistoryString line per viewer, in a format that Parse reads back.
		/// </summary>
		private static void Save()
		{
			var sb = new StringBuilder();
			foreach (var v in All)
			{
				sb.AppendLine(v.ToHistoryString());
			}
			Properties.Settings.Default.ExtViewer = sb.ToString();
		}

		#endregion

		#region パス操作

		/// <summary>
		/// The extension check ignores case. Example: "C:\a\b.EXE" passes if the file exists.
		/// </summary>
		internal static bool IsExe(string exePath)
		{
			return exePath != null && File.Exists(exePath) && exePath.Substring(exePath.LastIndexOf('.') + 1).ToLower() == "exe";
		}

		#endregion

		#region 実行

		[DllImport("User32.dll")]
		internal static extern int SetForegroundWindow(int hwnd);

		// ビューワーを起動する
		private static bool Execute(string exePath, string args)
		{
			// 実行
			using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exePath, args)))
			{
				if (p != null)
				{
					try
					{
						SetForegroundWindow(p.MainWindowHandle.ToInt32());
					}
					catch (Exception)
					{
					}
				}
			}
			return true;
		}

		#endregion

		#region Serialize / Deserialize

		// コンストラクタ
		internal ExtViewer(string exePath)
		{
			this.FullPath = exePath;
			if (IsExe(exePath))
			{
				// Example: "C:\Tools\Sakura.exe" gives ViewerName "Sakura" and matches the
				// "sakura" case.
				string exeName = Path.GetFileNameWithoutExtension(exePath.Substring(exePath.LastIndexOf('\\') + 1));
				this.ViewerName = exeName;
				this.Option = "";
				this.RowColOption = "";
				switch (exeName.ToLower())
				{
					case "terapad":
						Type = TypeEnum.テキスト;
						Option = "/r"; // オプション
						RowColOption = "/jl=<Y>"; // 行指定
						break;
					case "sakura": // http://sakura-editor.github.io/
						Type = TypeEnum.テキスト;
						Option = "-R"; // オプション
						RowColOption = "-Y=<Y> -X=<X>"; // 行指定
						break;
					case "hidemaru":
						Type = TypeEnum.テキスト;
						Option = "/r"; // オプション
						RowColOption = "/j<Y>,<K1>"; // 行指定
						break;
					case "miw":
						Type = TypeEnum.テキスト;
						Option = "/R"; // オプション
						RowColOption = "/+<Y>@<K#>"; // 行指定
						break;
					case "xyzzy": // http://xyzzy-022.github.io/
						Type = TypeEnum.テキスト;
						Option = "-ro"; // 読込専用モード(read only mode)で起動する
						RowColOption = "-g <Y> -c <X>"; // 行指定
						break;
					case "mery":
						Type = TypeEnum.テキスト;
						Option = "/r"; // 読込専用モード(read only mode)で起動する
						RowColOption = "/l <Y> /cl <X>"; // 行指定
						Multi = true; // 複数起動できる
						break;
					case "gpad":
						Type = TypeEnum.テキスト;
						Option = ""; // オプション
						RowColOption = "-Y=<Y>"; // 行指定
						break;
					case "emeditor":
						Type = TypeEnum.テキスト;
						Option = "/r"; // 読込専用モード(read only mode)で起動する
						RowColOption = "/l <Y> /cl <X>"; // 行指定
						break;
					case "notepad++": // http://notepad-plus-plus.org/
						Type = TypeEnum.テキスト;
						Option = "-ro"; // 読込専用モード(read only mode)で起動する
						RowColOption = "-n<Y> -c<X>"; // 行指定
						break;
					case "sublime_text": // https://www.sublimetext.com/
						Type = TypeEnum.テキスト;
						// No Option is set here, so it stays empty and only the row option with %1
						// is passed.
						RowColOption = "%1:<Y>:<X>"; // 行指定
						Multi = true; // 複数起動できる
						break;
					case "code": // https://code.visualstudio.com/
						Type = TypeEnum.テキスト;
						Option = "-g";
						RowColOption = "%1:<Y>:<X>"; // 行指定
						Multi = true; // 複数起動できる
						break;
					case "noeditor":
					case "uneditor":
					case "ouieditor":
					case "deuxeditor":
						Type = TypeEnum.テキスト;
						// %1 appears twice, so the quoted path is inserted at both places.
						RowColOption = "/I=%1=<Y> %1"; // 行指定
						break;
					case "xedit":
						Type = TypeEnum.バイナリ;
						Option = "-read"; // 読込専用
						break;
					case "bz":
					case "bz64":
						Type = TypeEnum.バイナリ;
						break;
					case "stirling":
						Type = TypeEnum.バイナリ;
						Multi = true; // 複数起動できる
						break;
					case "favbinedit":
						Type = TypeEnum.バイナリ;
						break;
					case "lhaforge": // https://osdn.jp/projects/lhaforge/
						Type = TypeEnum.圧縮;
						Option = "/l";
						Multi = true; // 複数起動できる
						break;
					case "explzh":
						Type = TypeEnum.圧縮;
						Multi = true; // 複数起動できる
						break;
					case "winrar":
						Type = TypeEnum.圧縮;
						break;
					case "7zfm":
						Type = TypeEnum.圧縮;
						break;
					case "mspaint":
						Type = TypeEnum.画像;
						break;
					case "firefox":
						Type = TypeEnum.画像;
						Multi = true; // 複数起動できる
						break;
					case "iexplorer":
						Type = TypeEnum.画像;
						Multi = true; // 同時に起動可能
						break;
					case "pixia": // http://pixia.en.softonic.com/
						Type = TypeEnum.画像;
						Multi = true; // 複数起動できる
						break;
					default:
						break;
				}
			}
		}

		internal static ExtViewer Parse(string text)
		{
			// Expects path, name, option, the "Multi" flag, row option and type name. Fewer than
			// six fields gives null, and extra fields are ignored. Stored values override the
			// constructor's defaults.
			var ss = text.Split('\t');
			if (ss.Length < 6) { return null; }
			return new ExtViewer(ss[0]) {
				ViewerName = ss[1],
				Option = ss[2],
				Multi = (ss[3] == "Multi"),
				RowColOption = ss[4],
				Type = Enum<TypeEnum>.TryParse(ss[5]),
			};
		}

		// ToString()
		public override string ToString()
		{
			return this.ViewerName;
		}

		public string ToHistoryString()
		{
			// A null Option or RowColOption is written as an empty field, so it comes back from
			// Parse as an empty string.
			return this.FullPath + "\t" +
				this.ViewerName + "\t" +
				this.Option + "\t" +
				(Multi ? "Multi" : "") + "\t" +
				this.RowColOption + "\t" +
				this.Type.ToString();
		}

		#endregion

		#region Icon

		// 実行ファイルのアイコン
		internal System.Drawing.Image Image
		{
			get
			{
				// A null result is not cached, so extraction is retried on each access.
				if (Icon == null)
				{
					Icon = ExtractAssociatedIcon(FullPath);
				}
				return Icon;
			}
		}
		internal static System.Drawing.Image ExtractAssociatedIcon(string path)
		{
			// Non-exe paths return null without calling the shell.
			if (!IsExe(path)) { return null; }
			try
			{
				Win32API.SHFILEINFO shinfo = new Win32API.SHFILEINFO();
				// Asks for the small icon. The returned handle is destroyed after being copied to
				// a bitmap, and any exception on the way gives null.
				IntPtr hSuccess = Win32API.SHGetFileInfo(path, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo),
					0x0100 | // SHGFI_ICON
					0x0001); // SHGFI_SMALLICON
				using (var icon = System.Drawing.Icon.FromHandle(shinfo.hIcon))
				{
					var img = icon.ToBitmap();
					Win32API.DestroyIcon(icon.Handle);
					return img;
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		#endregion

		#region Open

		// xdoc2txt変換された一時ファイルを指定する
		private string FileName(int count, GrepFile file)
		{
			// Only a single-file open of an Office document in a text viewer writes the extracted
			// text to a fixed file name and returns that path. A later conversion overwrites it,
			// and a write failure falls back to the original file.
			if (count == 1 && file.CharCode is TresGrep.src.common.Xdoc2txtUtil.OfficeFile && Type == TypeEnum.テキスト)
			{
				using (Hnx8.ReadJEnc.FileReader reader = new TresGrep.src.common.Xdoc2txtUtil.FileReader(null, true))
				{
					reader.Read(file.FileInfo as FileInfo);
					string text = reader.Text;
					if (text != null)
					{
						var tmp = Program.GetFullPath("xdoc2txt変換結果.txt");
						try
						{
							using (var writer = new StreamWriter(tmp))
							{
								writer.Write(text);
							}
							return tmp;
						}
						catch (IOException)
						{
							// 書き込めないときは元のファイルを開く
						}
					}
				}
			}
			return file.FileInfo.FullName;
		}

		// ファイルをビューワーで開く
		internal bool Open(params GrepFile[] f)
		{
			List<string> args = new List<string>();
			for (int i = 0; i < f.Length; i++)
			{
				// Missing paths are silently dropped, and folders are accepted only when
				// Directories is true.
				var path = FileName(f.Length, f[i]);
				if (File.Exists(path) || (Directories && Directory.Exists(path)))
				{
					args.Add("\"" + path + "\"");
				}
			}
			return Open(args.ToArray());
		}

		// 行指定付きオプションが有効なビューワーで指定されたマッチ位置へ移動する
		internal bool Open(params GrepMatch[] m)
		{
			List<string> args = new List<string>();
			for (int i = 0; i < m.Length; i++)
			{
				GrepMatch match = m[i];
				var path = FileName(m.Length, match.File);
				if (File.Exists(path))
				{
					string arg = (Option ?? "");
					if (RowColOption != null)
					{
						if (match.Line != 0 || match.Column != 0)
						{
							// <Kn>: タブ幅nで数えた桁位置（nが無いときは設定のタブ幅）
							int halfWidthColumn = 0;
							// Scans past "<K" up to '>' so that Replace removes exactly that
							// token. A digit from 1 to 9 sets the tab width. Example: "<K4>" uses
							// width 4, and "<K#>" uses the setting.
							string K_CommandName = "<K";
							int K_pos = RowColOption.IndexOf(K_CommandName);
							if (K_pos >= 0)
							{
								int tab_length = Properties.Settings.Default.TabIndent;
								while (K_pos + K_CommandName.Length < RowColOption.Length)
								{
									char c = RowColOption[K_pos + K_CommandName.Length];
									K_CommandName += c;
									if (c == '>') { break; }
									if ('0' < c && c <= '9') { tab_length = c - '0'; }
								}
								// Converts the text before the match to a display width and adds
								// one for a one-based column.
								halfWidthColumn = TextUtil.HalfWidthLength(match.LineText.Substring(0, match.Column), tab_length) + 1;
							}

							if (!string.IsNullOrEmpty(arg)) { arg += " "; }
							arg += RowColOption.Replace("<Y>", match.Line.ToString())
								.Replace("<X>", (match.Column + 1).ToString())
								.Replace(K_CommandName, halfWidthColumn.ToString());
						}
					}
					// Without %1, the quoted path is appended after the options.
					if (arg.Contains("%1"))
					{
						// 例: code -g "a.txt":1:1
						arg = arg.Replace("%1", "\"" + path + "\"");
					}
					else
					{
						if (!string.IsNullOrEmpty(arg)) { arg += " "; }
						arg += "\"" + path + "\"";
					}
					args.Add(arg);
				}
			}
			return Open(args.ToArray());
		}

		// 引数を用いてファイル（フォルダ）を開く
		internal bool Open(params string[] args)
		{
			// With nothing to open, no process is started.
			if (args == null || args.Length == 0) { return false; }

			// パス指定のビューワーが存在しない
			if (!File.Exists(FullPath) && (FullPath.Contains("\\") || FullPath.Contains("/")))
			{
				System.Windows.Forms.MessageBox.Show(FullPath + " を起動できません。", Program.FileDescription,
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				return false;
			}

			// 複数ファイルを一度に渡せるビューワーはまとめて起動する
			if (Multi)
			{
				string paramArg = string.Join(" ", args);
				// When the joined argument string reaches 32699 characters, the viewer is not
				// started.
				if (paramArg.Length >= 32699)
				{
					System.Windows.Forms.MessageBox.Show("ファイル数が多すぎるため、一括で" + ViewerName + "を起動できません。", Program.FileDescription,
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					return false;
				}
				return Execute(FullPath, paramArg);
			}

			// The confirmation applies only to per-file launches above the configured count.
			if (args.Length > Properties.Settings.Default.ExtViewer_MaximumFiles)
			{
				if (System.Windows.Forms.MessageBox.Show(args.Length + "ファイルを一度に開きます。\n本当によろしいですか？", Program.FileDescription,
					System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) != System.Windows.Forms.DialogResult.Yes)
				{
					return false;
				}
			}

			// FullPathが空 = 各ファイルに関連付けされたアプリを開く
			if (string.IsNullOrEmpty(FullPath))
			{
				// With an empty path, the surrounding quotes are trimmed and each file is started
				// directly.
				foreach (string arg in args)
				{
					if (!Execute(arg.Trim('"'), ""))
						return false;
				}
			}
			// 一ファイルずつ起動する
			else
			{
				foreach (var arg in args)
				{
					if (!Execute(FullPath, arg))
						return false;
				}
			}

			return true;
		}

		#endregion

		#region IDisposable

		public void Dispose()
		{
			// After disposal, Image extracts the icon again on its next access.
			if (Icon != null)
			{
				Icon.Dispose();
				Icon = null;
			}
		}

		#endregion
	}

	#endregion
}
