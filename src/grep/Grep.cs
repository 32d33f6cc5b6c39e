/*
 * Walks the target files and folders of a search condition, applies file and folder filters, reads
 * each accepted file and runs a matcher on it on a background task, collecting matches, counts and
 * status in one GrepResult. The base Grep type splits text into lines with Detect, recording
 * indent style, line-break kinds and counts of empty and indent-only lines in GrepLines;
 * subclasses override Execute to yield matches. Executor owns the walk and hands each file to
 * Action on a Task, waiting for the previous file's task first, so only one file is matched at a
 * time. Action moves the matcher's results into the shared match list, stops at a configured limit
 * and gives each file its own slice of matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TresGrep.src.cond;
using TresGrep.src.common;
using TresGrep.src.result;

namespace TresGrep.src.grep {
	class Grep : System.IDisposable {
		protected const char SPACE = ' ';
		protected const char TAB = '\t';

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Subclasses override this to release what they hold; the base holds nothing.
		/// </summary>
		virtual protected void Dispose(bool disposing) {
		}

		virtual public string Text {
			get {
				return string.Empty;
			}
		}

		/// <summary>
		/// The base yields no matches; for a file detected as text it only fills file.Lines from
		/// Scan, so files can be listed without any keyword match. A null text yields nothing and
		/// leaves Lines as it was.
		/// </summary>
		internal virtual IEnumerable<GrepMatch.Match> Execute(GrepFile file, string text) {
			if (text == null) {
				yield break;
			}
			if (file != null && file.CharCode is Hnx8.ReadJEnc.CharCode.Text) {
				file.Lines = Scan(text);
			}
			yield break;
		}

		/// <summary>
		/// Each Detect call consumes one whole line, break included, and always moves pos forward,
		/// so the loop ends. Null text gives null; empty text gives a GrepLines with no lines
		/// counted.
		/// </summary>
		internal GrepLines Scan(string text) {
			if (text == null) {
				return null;
			}
			GrepLines Lines = new GrepLines(text.Length);
			int len = text.Length;
			int pos = 0;
			while (pos < len) {
				Detect(text, ref pos, Lines);
			}
			return Lines;
		}

		/// <summary>
		/// Start is the first character of the line, IndentEnd the first character after leading
		/// indentation, End the line-break character or text end, and pos is left after the break.
		/// Example: "\t  x\r\n" from 0 gives Start 0, IndentEnd 3, End 4, leaves pos at 6 and sets
		/// TabIndent and CRLF.
		/// </summary>
		protected LinePos Detect(string text, ref int pos, GrepLines Lines) {
			LinePos linePos;
			linePos.Start = pos;

			int len = text.Length;
			char ch = text[pos];
			// Indentation is tabs then spaces; a tab found after those spaces sets MixedIndent and
			// every further space or tab is taken into the indent.
			if (ch == SPACE || ch == TAB) {
				if (ch == TAB) {
					Lines.EolIndent |= EolIndentEnum.TabIndent;
					++pos;
					while (pos < len && text[pos] == TAB) {
						++pos;
					}
				} else {
					Lines.EolIndent |= EolIndentEnum.SpaceIndent;
					++pos;
				}
				while (pos < len && (ch = text[pos]) == SPACE) {
					++pos;
				}
				// ch holds the character that stopped the space loop, so this tests for a tab
				// following spaces.
				if (pos < len && ch == TAB) {
					Lines.EolIndent |= EolIndentEnum.MixedIndent;
					while (pos < len) {
						ch = text[pos];
						if (!(ch == SPACE || ch == TAB)) {
							break;
						}
						++pos;
					}
				}
			}
			linePos.IndentEnd = pos;
			while (pos < len) {
				ch = text[pos];
				if (Array.IndexOf(LinebreakUtil.Chars, ch) >= 0) {
					break;
				}
				++pos;
			}
			linePos.End = pos;
			// A last line without a break sets EofNotEOL. CR directly followed by LF is consumed
			// as one CRLF break; any other break is one character, classed as CR, LF, NUL or RARE.
			if (pos >= len) {
				Lines.EolIndent |= EolIndentEnum.EofNotEOL;
			} else {
				if (ch == '\r') {
					if (pos + 1 < len && text[pos + 1] == '\n') {
						++pos;
						Lines.EolIndent |= EolIndentEnum.CRLF;
					} else {
						Lines.EolIndent |= EolIndentEnum.CR;
					}
				} else if (ch == '\n') {
					Lines.EolIndent |= EolIndentEnum.LF;
				} else if (ch == '\0') {
					Lines.EolIndent |= EolIndentEnum.NUL;
				} else {
					Lines.EolIndent |= EolIndentEnum.RARE;
				}
				++pos;
			}

			// A line with no characters counts as Empty, and one holding only indentation counts
			// as Indent.
			++Lines.Total;
			if (linePos.Start == linePos.End) {
				++Lines.Empty;
			} else if (linePos.IndentEnd == linePos.End) {
				++Lines.Indent;
			}
			return linePos;
		}

		/// <summary>
		/// Returns the GrepResult at once while the search runs on the task; the callback reports
		/// progress and the final state.
		/// </summary>
		public static GrepResult Start(Cond cond, BackgroundSingleTask t, Action<GrepResult> callback, GrepStatus status) {
			Executor grepExecutor = new Executor(cond, status, callback);
			t.Start(grepExecutor.Start);
			return grepExecutor.GrepResult;
		}

		/// <summary>
		/// Runs the whole search on the calling thread and returns the finished result.
		/// </summary>
		public static GrepResult Execute(Cond cond, GrepStatus status) {
			Executor grepExecutor = new Executor(cond, status);
			return grepExecutor.Execute();
		}

		protected struct LinePos {
			public int Start;
			public int IndentEnd;
			public int End;
			static readonly char[] Chars = new char[] {
				'[', TAB, ']',
			};
			/// <summary>
			/// True when the line, from its first character, is "[...]" with no tab or other
			/// bracket inside, e.g. "[Section]"; an indented line never qualifies because its first
			/// character is a space or tab.
			/// </summary>
			public bool Location(string text) {
				return Start < End && text[Start] == '[' && text[End - 1] == ']' && text.IndexOfAny(Chars, Start + 1, End - 2 - Start) == -1;
			}
			public string LineText(string text) {
				return text.Substring(Start, End - Start);
			}
		};

		class Executor : Xdoc2txtUtil.FileReader {
			/// <summary>
			/// Keyed by PathUtil.ToSortKey, so a folder reached twice makes Add throw
			/// ArgumentException and is walked only once; FileList does the same for files.
			/// </summary>
			class DirectoryList : KeyedCollection<string, DirectoryInfo> {
				protected override string GetKeyForItem(DirectoryInfo item) {
					return PathUtil.ToSortKey(item);
				}
			}
			class FileList : KeyedCollection<string, GrepFile> {
				protected override string GetKeyForItem(GrepFile item) {
					return PathUtil.ToSortKey(item.FileInfo);
				}
			}

			readonly DirectoryList Directories;
			internal readonly GrepResult GrepResult;
			readonly IList<FileSystemInfo> TargetPathList;
			readonly List<Func<FileSystemInfo, bool>> FileChecker;
			readonly List<Func<FileSystemInfo, bool>> FolderChecker;
			readonly Grep.Action Action;
			/// <summary>
			/// The matcher task of the most recently started file; the next file and the end of the
			/// walk wait on it and rethrow the cancellation it returns.
			/// </summary>
			Task<OperationCanceledException> Task;

			readonly Action<GrepResult> Callback;

			public Executor(Cond cond, GrepStatus status, Action<GrepResult> callback)
				: this(cond, status) {
				this.Callback = callback;
			}

			/// <summary>
			/// Milliseconds between progress callbacks, compared against Environment.TickCount.
			/// </summary>
			private const int Interval = 1000;
			private int PrevTick = Environment.TickCount;

			/// <summary>
			/// Checkers are built only when some target is a directory, so files named directly are
			/// never filtered. Filters and the attribute check apply to files and folders alike,
			/// while the name mask, timestamp and size apply to files only.
			/// </summary>
			public Executor(Cond cond, GrepStatus status)
				: base(cond.GrepMode.RequiresKeyword ? cond.CreateBinary() : null, cond.GrepMode.RequiresKeyword && cond.Xdoc2txt) {
				TargetPathList list = cond.TargetPathCond.CreateList();
				this.Directories = new DirectoryList();
				FileList targets = new FileList();
				List<GrepMatch> matches = new List<GrepMatch>();
				this.GrepResult = new GrepResult(cond, list.PathRoot, targets, matches, status);
				this.TargetPathList = list.Values;
				this.FileChecker = new List<Func<FileSystemInfo, bool>>();
				this.FolderChecker = new List<Func<FileSystemInfo, bool>>();
				if (list.HasDirectory) {
					if (cond.FileMask) {
						FileChecker.Add(cond.FileNameCond.CreateFileChecker());
					}
					if (cond.TimestampCond != null) {
						FileChecker.Add(cond.TimestampCond.CreateFileChecker());
					}
					if (cond.SizeCond != null) {
						FileChecker.Add(cond.SizeCond.CreateFileChecker());
					}
					foreach (FilterCond filter in cond.Filters) {
						Func<FileSystemInfo, bool> filterChecker = filter.CreateFileChecker();
						FileChecker.Add(filterChecker);
						FolderChecker.Add(filterChecker);
					}
					FileChecker.Add(cond.CheckFileAttributes);
					FolderChecker.Add(cond.CheckFileAttributes);
				}

				this.ReadJEnc = cond.ReadJEnc.Value;
				// Null when the mode creates no Grep; files are then listed without being read.
				this.Action = Grep.Action.Create(this.GrepResult);
			}

			/// <summary>
			/// The callback runs before and after the walk, so the caller first sees the empty
			/// result and last the final one.
			/// </summary>
			internal void Start(CancellationToken c) {
				this.CancellationToken = c;
				if (this.Action != null) {
					this.Action.CancellationToken = c;
				}
				if (Callback != null) {
					Callback(this.GrepResult);
				}
				this.Execute();
				if (Callback != null) {
					Callback(this.GrepResult);
				}
			}

			CancellationToken CancellationToken;
			/// <summary>
			/// Cancellation sets Abort and keeps the message only when the token was not cancelled,
			/// as with the match-limit exception, whose token is none. Any other exception sets
			/// GREP_ERROR. Completed ends true only when every target and the last task finish.
			/// </summary>
			internal GrepResult Execute() {
				try {
					foreach (FileSystemInfo path in this.TargetPathList) {
						this.CancellationToken.ThrowIfCancellationRequested();
						if (path is DirectoryInfo) {
							this.Execute(path as DirectoryInfo, (int)GrepResult.Cond.SubFolderCond);
						} else if (path is FileInfo) {
							this.Execute(path as FileInfo);
						}
					}
					if (this.Task != null) {
						this.Task.Wait(this.CancellationToken);
						if (this.Task.Result != null) {
							throw this.Task.Result;
						}
					}
					if (GrepResult.GrepStatus != null) {
						GrepResult.GrepStatus = GrepResult.GrepStatus.Success;
					}
					this.GrepResult.Completed = true;
				} catch (OperationCanceledException e) {
					if (GrepResult.GrepStatus != null) {
						GrepResult.GrepStatus = GrepResult.GrepStatus.Abort;
					}
					if (! e.CancellationToken.IsCancellationRequested) {
						GrepResult.Message = e.Message;
					}
				} catch (Exception e) {
					GrepResult.GrepStatus = GrepStatus.GREP_ERROR;
					GrepResult.Message = e.Message;
					Program.Log(e);
				} finally {
					GrepResult.EndDateTime = DateTime.Now;
					if (! GrepResult.Completed.HasValue) {
						GrepResult.Completed = false;
					}
					if (this.Action != null) {
						// After a cancel the last file's task may still be running, so the Grep is
						// disposed once that task has ended.
						if (this.Task != null) {
							this.Task.ContinueWith(t => this.Action.Dispose());
						} else {
							this.Action.Dispose();
						}
					}
				}
				return GrepResult;
			}

			/// <summary>
			/// leftDepth is how many more folder levels may be entered; at 0 only files are
			/// enumerated. Example: depth 1 lists the root's files and folders, enters each
			/// accepted subfolder with 0, and there reads only files.
			/// </summary>
			void Execute(DirectoryInfo dir, int leftDepth) {
				this.CancellationToken.ThrowIfCancellationRequested();
				try {
					this.Directories.Add(dir);
				} catch (ArgumentException) {
					return;
				}
				++GrepResult.TotalFolderCount;
				// A walked folder counts in both totals; a folder rejected by FolderChecker counts
				// only in TotalFolderCount.
				++GrepResult.MatchFolderCount;

				IEnumerable<FileSystemInfo> list;
				List<DirectoryInfo> folders = null;
				try {
					// An enumeration failure skips the folder and marks HasSkippedFolder.
					list = (leftDepth <= 0 ? (dir.EnumerateFiles() as IEnumerable<FileSystemInfo>) : dir.EnumerateFileSystemInfos());
				} catch (Exception) {
					GrepResult.HasSkippedFolder = true;
					return;
				}
				this.CancellationToken.ThrowIfCancellationRequested();
				foreach (FileSystemInfo path in list) {
					FileInfo file = path as FileInfo;
					if (file != null) {
						// With &= every checker runs even after one has failed.
						bool match = true;
						foreach (Func<FileSystemInfo, bool> checker in this.FileChecker) {
							match &= checker(file);
						}
						if (match) {
							this.Execute(file);
							continue;
						}
						// Files rejected by the checkers still count in TotalFileCount.
						++GrepResult.TotalFileCount;
					} else {
						// Subfolders are collected and walked only after all files of this folder.
						if (folders == null) {
							folders = new List<DirectoryInfo>();
						}
						folders.Add(path as DirectoryInfo);
						// With no Action and a FindTarget other than ファイル, subfolders passing the
						// file checkers are themselves listed as result entries.
						if (this.Action == null && GrepResult.Cond.GrepMode.FindTarget != GrepMode.FindTargetEnum.ファイル) {
							bool match = true;
							foreach (Func<FileSystemInfo, bool> checker in this.FileChecker) {
								match &= checker(path);
							}
							if (match) {
								GrepFile grepFile = new GrepFile(GrepResult, path, GrepFolder.CharCode);
								GrepResult.Files.Add(grepFile);
								++GrepResult.TotalFileCount;
							}
						}
					}
				}
				if (folders != null) {
					foreach (DirectoryInfo folder in folders) {
						bool match = true;
						foreach (Func<FileSystemInfo, bool> checker in this.FolderChecker) {
							match &= checker(folder);
						}
						if (match) {
							this.Execute(folder, leftDepth - 1);
						} else {
							++GrepResult.TotalFolderCount;
							GrepResult.HasSkippedFolder = true;
						}
					}
				}
				Progress();
			}

			/// <summary>
			/// The file is read on the walk thread before waiting on the previous task; Text and
			/// TextB0/TextB1 are copied to Action only after that wait, because Action's fields are
			/// shared with the running task.
			/// </summary>
			void Execute(FileInfo file) {
				this.CancellationToken.ThrowIfCancellationRequested();
				if (GrepResult.Cond.GrepMode.FindTarget == GrepMode.FindTargetEnum.発見フォルダ) {
					return;
				}
				Hnx8.ReadJEnc.CharCode charCode = this.Action != null ? this.Read(file) : null;
				GrepFile grepFile = new GrepFile(GrepResult, file, charCode);
				try {
					// A file already listed is skipped and not counted again.
					GrepResult.Files.Add(grepFile);
				} catch (ArgumentException) {
					return;
				}
				++GrepResult.TotalFileCount;
				GrepResult.TotalBytes += file.Length;

				if (this.Action != null) {
					if (this.Task != null) {
						this.Task.Wait(this.CancellationToken);
						if (this.Task.Result != null) {
							throw this.Task.Result;
						}
					}
					this.Action.Text = this.Text;
					// For a binary file, or an image when Binary.Image is set, TextB0 and TextB1
					// get strings made by GetString from Binary.UTF16 at offsets 0 and 1, which
					// Action searches after the normal text.
					if (Binary != null && Binary.UTF16 != null) {
						if (grepFile.CharCode is Hnx8.ReadJEnc.FileType.Bin || (grepFile.CharCode is Hnx8.ReadJEnc.FileType.Image && Binary.Image)) {
							if (GrepResult.Cond.GrepMode.RequiresKeyword) {
								this.Action.TextB0 = GetString(Binary.UTF16, 0);
								this.Action.TextB1 = GetString(Binary.UTF16, 1);
							}
						}
					}
					// The file is passed as task state; the exception the task returns is checked
					// by the next file or at the end of the walk.
					this.Task = Task<OperationCanceledException>.Factory.StartNew(this.Action.Execute, grepFile, this.CancellationToken);
					this.CancellationToken.ThrowIfCancellationRequested();
					Progress();
				}
			}

			/// <summary>
			/// PrevTick advances in whole Interval steps. Example: PrevTick 0 and TickCount 2500
			/// fire the callback and leave PrevTick at 2000.
			/// </summary>
			void Progress() {
				if (Callback != null && Environment.TickCount - PrevTick > Interval) {
					Callback(GrepResult);
					while (Environment.TickCount - PrevTick > Interval) {
						PrevTick += Interval;
					}
				}
			}
		}

		class Action : System.IDisposable {
			GrepResult GrepResult;
			Grep Grep;
			internal string Text;
			internal string TextB0;
			internal string TextB1;
			internal CancellationToken CancellationToken;
			internal static Action Create(GrepResult r) {
				Grep grep = r.Cond.GrepMode.Create(r.Cond.KeywordCond);
				if (grep != null) {
					return new Action() {
						GrepResult = r,
						Grep = grep
					};
				}
				return null;
			}
			public void Dispose() {
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}
			virtual protected void Dispose(bool disposing) {
				if (this.Grep != null) {
					this.Grep.Dispose();
					this.Grep = null;
				}
			}
			~Action() {
				this.Dispose(false);
			}

			/// <summary>
			/// Maximum number of matches over the whole search, read from the application settings.
			/// </summary>
			private readonly uint Grep_Limit = Properties.Settings.Default.Grep_Limit;

			readonly GrepMatch[] Empty = new GrepMatch[0];

			/// <summary>
			/// Runs on the task. Matches go straight into the shared GrepResult.Matches with a
			/// per-file index; reaching Grep_Limit throws, and any cancellation is returned rather
			/// than thrown so the walk thread can rethrow it.
			/// </summary>
			internal OperationCanceledException Execute(object value) {
				GrepFile grepFile = value as GrepFile;
				int totalMatchCount = 0;
				try {
					foreach (GrepMatch.Match match in this.Grep.Execute(grepFile, this.Text)) {
						this.CancellationToken.ThrowIfCancellationRequested();
						this.GrepResult.Matches.Add(new GrepMatch(grepFile, totalMatchCount, match));
						++totalMatchCount;
						if (this.GrepResult.Matches.Count >= this.Grep_Limit) {
							throw new OperationCanceledException("上限件数超過");
						}
					}
					// A hit at character c of TextB0 stands for byte 2c and in TextB1 for byte
					// 2c+1, written to Location as eight hex digits. Example: c 5 in TextB1 gives
					// "0x0000000B".
					if (TextB0 != null) {
						int fileInfoLen = (int)(grepFile.FileInfo as FileInfo).Length;
						List<GrepMatch.Match> matches = null;
						foreach (GrepMatch.Match match in this.Grep.Execute(grepFile, this.TextB0)) {
							this.CancellationToken.ThrowIfCancellationRequested();
							match.Location = "0x" + ((match.CharPos * 2)).ToString("X8");
							match.CharPos = fileInfoLen + match.CharPos;
							if (matches == null) {
								matches = new List<GrepMatch.Match>();
							}
							matches.Add(match);
							// Pending binary matches count toward the limit before they are added.
							if (this.GrepResult.Matches.Count + matches.Count >= this.Grep_Limit) {
								throw new OperationCanceledException("上限件数超過");
							}
						}
						// Cleared after use so a later non-binary file does not search stale
						// strings.
						TextB0 = null;
						foreach (GrepMatch.Match match in this.Grep.Execute(grepFile, this.TextB1)) {
							this.CancellationToken.ThrowIfCancellationRequested();
							match.Location = "0x" + ((match.CharPos * 2) + 1).ToString("X8");
							match.CharPos = fileInfoLen + match.CharPos;
							if (matches == null) {
								matches = new List<GrepMatch.Match>();
							}
							matches.Add(match);
							if (this.GrepResult.Matches.Count + matches.Count >= this.Grep_Limit) {
								throw new OperationCanceledException("上限件数超過");
							}
						}
						TextB1 = null;
						if (matches != null) {
							// Both passes are merged and ordered by their equal-width hex
							// Location, which puts them in byte order.
							foreach (GrepMatch.Match match in matches.OrderBy(m => m.Location)) {
								this.GrepResult.Matches.Add(new GrepMatch(grepFile, totalMatchCount, match));
								++totalMatchCount;
							}
						}
					}
					return null;
				} catch (OperationCanceledException e) {
					grepFile.Lines = null;
					return e;
				} finally {
					// With one file's task at a time, this file's matches are the last
					// totalMatchCount entries of the shared list and are copied into it. With
					// none, a file with text gets the shared empty array and one without text gets
					// null.
					if (totalMatchCount > 0) {
						++GrepResult.MatchFileCount;
						int start = this.GrepResult.Matches.Count - totalMatchCount;
						grepFile.Set(new GrepMatch[totalMatchCount]);
						for (int i = 0; i < totalMatchCount; ++i) {
							grepFile.GrepMatch[i] = this.GrepResult.Matches[start + i];
						}
					} else {
						grepFile.Set(Text == null ? null : Empty);
					}
				}
			}
		}
	}
}
