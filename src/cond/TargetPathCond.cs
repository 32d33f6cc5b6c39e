/*
 * Parses target path text into a case-insensitive sorted map from sort key to FileSystemInfo.
 * Entries that cannot be resolved are stored with a null value, and Error keeps the first problem
 * found. Each token is split into a root and segments. A segment may list several names or
 * wildcard patterns, and these are expanded level by level through GetFileSystemInfos; shortcut
 * files in the last segment are replaced by their targets. ToString packs the map back into text,
 * CreateCond wraps that text in a TargetPathCond, and its CreateList parses it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TresGrep.src.common;

namespace TresGrep.src.cond
{
	//--------------------------------

	class TargetPathCond : ICond
	{
		internal string TargetPath = null;

		//--------------------------------

		private TargetPathCond() { }

		//--------------------------------

		public override int GetHashCode() { return ToString().GetHashCode(); }
		public override bool Equals(object obj) { return obj is TargetPathCond && ToString().Equals(obj.ToString()); }
		public override string ToString() { return TargetPath; }

		/// <summary>
		/// Multi-line path text is flattened to one line by joining the lines with ';'.
		/// </summary>
		public string ToHistoryString() { return LinebreakUtil.Replace(TargetPath, ";"); }

		internal static TargetPathCond Parse(string text) {
			return new TargetPathCond() { TargetPath = text };
		}

		/// <summary>
		/// Succeeds if at least one entry resolved; an empty or all-null result throws.
		/// </summary>
		internal TargetPathList CreateList() {
			TargetPathList parsed = TargetPathList.Parse(TargetPath);
			foreach (FileSystemInfo inf in parsed.Values) {
				if (inf != null) { return parsed; }
			}
			throw new CondException("有効なフォルダ・ファイルが指定されていません。", "対象パス");
		}
	}

	class TargetPathList : SortedList<string, FileSystemInfo>
	{
		private TargetPathList() : base(StringComparer.OrdinalIgnoreCase) {
		}

		//--------------------------------

		internal bool Finished { get; private set; }
		internal string Error { get; private set; }

		//--------------------------------

		internal string PathRoot {
			// Finds a common ancestor of the first and last resolved entries in sort order. The
			// first entry is replaced by its folder when it is an existing file. The loop climbs
			// from whichever path compares greater until both paths match; this uses
			// string.CompareTo, which is culture-sensitive rather than ordinal.
			get {
				if (Count == 0) { return null; }
				IList<FileSystemInfo> files = this.Values;
				string parentHead = null;
				for (int i = 0; i < files.Count; i++) {
					if (files[i] != null) {
						parentHead = files[i].FullName;
						if (!File.Exists(parentHead)) { break; }
						parentHead = PathUtil.GetDirectoryName(parentHead);
						break;
					}
				}
				if (parentHead == null) { return null; }
				string parentTail = null;
				for (int i = files.Count - 1; i >= 0; i--) {
					if (files[i] != null) { parentTail = files[i].FullName; break; }
				}
				// Any exception while climbing is swallowed, and whatever parentHead has reached
				// is returned.
				try {
					while (parentHead != parentTail) {
						if (parentHead.CompareTo(parentTail) > 0) {
							parentHead = PathUtil.GetDirectoryName(parentHead);
						} else {
							parentTail = PathUtil.GetDirectoryName(parentTail);
						}
					}
				} catch (Exception) { }
				return PathUtil.CorrectDirectoryName(parentHead);
			}
		}
		internal bool HasDirectory { get; private set; }

		//--------------------------------

		internal TargetPathCond CreateCond() {
			return TargetPathCond.Parse(ToString());
		}

		public override string ToString() {
			return ToString(true);
		}

		/// <summary>
		/// Consecutive files with the same parent are written as one group: C:\d\a.txt and
		/// C:\d\b.txt give "C:\d\a.txt|b.txt". Groups are joined with ';'. Unresolved keys are
		/// written only when includeErrorPath is true.
		/// </summary>
		internal string ToString(bool includeErrorPath) {
			StringBuilder sb = new StringBuilder();
			string reference = null;
			for (int i = 0; i < this.Count; i++) {
				FileSystemInfo finfo = this.Values[i];
				if (finfo == null) {
					if (includeErrorPath) {
						// Clearing reference makes the next file start a new group instead of
						// joining with '|' across the unresolved entry.
						reference = null;
						if (sb.Length > 0) { sb.Append(";"); }
						sb.Append(this.Keys[i]);
					}
				} else if (finfo.FullName.EndsWith(Path.DirectorySeparatorChar.ToString())) {
					if (sb.Length > 0) { sb.Append(";"); }
					sb.Append(finfo.FullName);
				} else {
					string parentPath = PathUtil.GetDirectoryName(finfo.FullName);
					if (reference != parentPath) {
						reference = parentPath;
						if (sb.Length > 0) { sb.Append(";"); }
						sb.Append(parentPath.TrimEnd(new char[] { Path.DirectorySeparatorChar }) + Path.DirectorySeparatorChar);
					} else { sb.Append("|"); }
					sb.Append(finfo.Name);
					// Folder entries are given a trailing separator so they read as folders.
					if (finfo is DirectoryInfo) { sb.Append(Path.DirectorySeparatorChar); }
				}
			}
			return sb.ToString();
		}

		public static TargetPathList Parse(string text) {
			return Parse(text, int.MaxValue);
		}

		/// <summary>
		/// Reads every ';'-separated token, unless timeoutMSec is finite. In that case it returns
		/// after the first token that produces an error or after the time runs out, with Finished
		/// left false. The unchecked subtraction keeps the elapsed time right when
		/// Environment.TickCount wraps around.
		/// </summary>
		public static TargetPathList Parse(string text, int timeoutMSec) {
			TargetPathList parsed = new TargetPathList();
			int baseTime = Environment.TickCount;
			DriveInfo.GetDrives();
			// Root folders are cached even when missing (as null), so a repeated bad root is
			// checked only once. Folder listings are cached per parent and name pattern.
			Dictionary<string, DirectoryInfo> DrivePathCache = new Dictionary<string, DirectoryInfo>();
			Dictionary<string, FileSystemInfo[]> PathCacheMap = new Dictionary<string, FileSystemInfo[]>();

			foreach (string path in Split(text)) {
				// A separator placed directly before '|' is dropped, so "dir\a.txt\|b.txt" splits
				// like "dir\a.txt|b.txt".
				string[] splitedPath = path
						.Replace(@"\|", "|").Replace("/|", "|")
						.Split(PathUtil.DIRECTORY_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
				string rootPath = null;
				int pathPos = 0;
				// "C:" starts a drive root; otherwise "\\server\share" takes the first two parts
				// as the root, and where '/' is the separator a single leading "/" is the root.
				if (splitedPath.Length >= 1 && splitedPath[0].EndsWith(":")) {
					// Drive roots are upper-cased and UNC roots lower-cased, so the same root
					// written differently shares one cache entry.
					rootPath = PathUtil.CorrectDirectoryName(splitedPath[0].ToUpper());
					pathPos = 1;
				} else if (splitedPath.Length >= 2) {
					if (path.StartsWith(@"\\") || path.StartsWith("//")) {
						rootPath = PathUtil.CorrectDirectoryName(@"\\" + splitedPath[0].ToLower() + @"\" + splitedPath[1].ToLower());
						pathPos = 2;
					}
				}
				if (rootPath == null && Path.DirectorySeparatorChar == '/' && path.StartsWith("/") && !path.StartsWith("//")) {
					rootPath = "/";
				}

				DirectoryInfo dinf = null;
				if (rootPath != null) {
					if (!DrivePathCache.TryGetValue(rootPath, out dinf)) {
						try { dinf = new DirectoryInfo(rootPath); }
						catch (Exception) { }
						if (dinf != null && !dinf.Exists) {
							dinf = null;
						}
						DrivePathCache.Add(rootPath, dinf);
					}
				}

				if (dinf != null) {
					if (splitedPath.Length > pathPos) {
						foreach (object fin in Parse(dinf, splitedPath, pathPos, PathCacheMap)) {
							FileSystemInfo finfo = fin as FileSystemInfo;
							if (finfo != null) {
								parsed[PathUtil.ToSortKey(finfo)] = finfo;
								if (finfo is DirectoryInfo) { parsed.HasDirectory = true; }
							} else if (fin != null) {
								// A string result is an unresolved path. Text before a tab is the
								// part that was found and is used in the error message; the key
								// drops the tab and keeps the full path.
								string cond = fin.ToString();
								string error = cond;
								if (cond.Contains("\t")) {
									cond = cond.Replace("\t", ""); // 衝突回避
									error = error.Substring(0, error.IndexOf('\t'));
								}
								parsed[cond] = null;
								// ?? keeps only the first error seen.
								parsed.Error = parsed.Error ?? "不明なパス：" + error;
							}
						}
					} else {
						// A token that is only a root adds the root folder itself.
						parsed[PathUtil.ToSortKey(dinf)] = dinf;
						parsed.HasDirectory = true;
					}
				} else if (rootPath != null) {
					parsed[rootPath] = null;
					parsed.Error = parsed.Error ?? "ルート不存在：" + rootPath;
				} else {
					parsed[path] = null;
					parsed.Error = parsed.Error ?? "パス指定誤り：" + path;
				}
				if (timeoutMSec != int.MaxValue) {
					if (parsed.Error != null || unchecked(Environment.TickCount - baseTime) > timeoutMSec) {
						return parsed;
					}
				}
			}
			parsed.Finished = true;
			return parsed;
		}

		private static IEnumerable<string> Split(string text) {
			foreach (string token in text.Split(PathUtil.PATH_SEPARATOR)) {
				// Surrounding spaces and double quotes are removed, and empty tokens are skipped.
				string path = token.Trim().Trim('"');
				if (!string.IsNullOrEmpty(path)) {
					yield return path;
				}
			}
		}

		/// <summary>
		/// Yields a FileSystemInfo for each resolved entry, or a string path for each unresolved
		/// one. Each name or pattern in the current segment is expanded. When more segments follow,
		/// the method recurses into each matching folder, and a matching file becomes an unresolved
		/// path because the code cannot descend into it.
		/// </summary>
		private static IEnumerable<Object> Parse(DirectoryInfo parent, string[] splitedPath, int nestDepth
				, Dictionary<string, FileSystemInfo[]> pathCacheMap) {
			string[] fileNames = splitedPath[nestDepth]
					.Split(PathUtil.FILEENTRY_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
			foreach (string name in fileNames) {
				string key = PathUtil.ToSortKey(parent) + @"\" + name.ToLower();
				FileSystemInfo[] Children_FSInfo = null;
				if (!pathCacheMap.TryGetValue(key, out Children_FSInfo)) {
					// Access denied yields an uncached placeholder DirectoryInfo for the name.
					// Other failures leave the listing null and uncached, so the name is reported
					// as unresolved.
					try {
						Children_FSInfo = parent.GetFileSystemInfos(name);
						pathCacheMap.Add(key, Children_FSInfo);
					} catch (UnauthorizedAccessException) {
						Children_FSInfo = new FileSystemInfo[] { new DirectoryInfo(parent.FullName + Path.DirectorySeparatorChar + name) };
					} catch (Exception) { }
				}

				bool processed = false;
				if (Children_FSInfo != null && Children_FSInfo.Length != 0) {
					if (nestDepth + 1 < splitedPath.Length) {
						foreach (FileSystemInfo childFSInfo in Children_FSInfo) {
							if (childFSInfo is DirectoryInfo) {
								foreach (object parsed in Parse((DirectoryInfo)childFSInfo, splitedPath, nestDepth + 1, pathCacheMap)) {
									yield return parsed;
									processed = true;
								}
							} else {
								string rest = string.Join(@"\", splitedPath, nestDepth + 1, splitedPath.Length - nestDepth - 1);
								yield return childFSInfo.FullName + @"\" + rest;
								processed = true;
							}
						}
					} else {
						foreach (FileSystemInfo childFSInfo in Children_FSInfo) {
							FileSystemInfo fsInfo = childFSInfo;
							// A shortcut is replaced by its target folder or file; if the target
							// exists as neither, the entry becomes null and is reported by its
							// shortcut path.
							if (fsInfo is FileInfo && ShortcutFile.IsShortcutFile(fsInfo.Name)) {
								string realPath = ShortcutFile.ToRealPath(fsInfo.FullName);
								if (Directory.Exists(realPath)) {
									fsInfo = new DirectoryInfo(realPath);
								} else if (File.Exists(realPath)) {
									fsInfo = new FileInfo(realPath);
								} else {
									fsInfo = null;
								}
							}
							if (fsInfo != null && fsInfo.Exists) {
								// Entries that exist but whose creation year is 1601 or earlier
								// are yielded as path strings, so Parse stores them as unresolved.
								if (fsInfo.CreationTime.Year > 1601) {
									yield return fsInfo;
									processed = true;
									continue;
								}
							}
							yield return fsInfo != null ? fsInfo.FullName : childFSInfo.FullName;
							processed = true;
						}
					}
				}
				if (!processed) {
					// When later segments remain, a tab marks where the searched part ends, so the
					// caller can report only the part that failed.
					string rest = nestDepth + 1 < splitedPath.Length
							? "\t" + @"\" + string.Join(@"\", splitedPath, nestDepth + 1, splitedPath.Length - nestDepth - 1) : "";
					yield return PathUtil.CorrectDirectoryName(parent.FullName) + name + rest;
				}
			}
		}
	}
}
