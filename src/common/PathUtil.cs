using System;
using System.IO;

namespace TresGrep.src.common {
	/// <summary>
	/// Path helpers that take both '\' and '/' as folder separators.
	/// </summary>
	internal static class PathUtil {
		/// <summary>
		/// Separators between folder names within one path.
		/// </summary>
		internal static readonly char[] DIRECTORY_SEPARATOR = { '\\', '/' };
		/// <summary>
		/// Separators between paths in a target path list; the history text joins them with ';'.
		/// </summary>
		internal static readonly char[] PATH_SEPARATOR = { ';', '\r', '\n' };
		/// <summary>
		/// Separator between names in one folder, as in "folder\a|b".
		/// </summary>
		internal static readonly char[] FILEENTRY_SEPARATOR = { '|' };

		/// <summary>
		/// The parent folder with its trailing separator, for example "C:\a\b.txt" and "C:\a\b\"
		/// both give "C:\a\". A name with no folder, and a root, give "".
		/// </summary>
		internal static string GetDirectoryName(string path) {
			if (path == null) {
				return null;
			}
			string trimmed = path.TrimEnd(DIRECTORY_SEPARATOR);
			return trimmed.Substring(0, trimmed.LastIndexOfAny(DIRECTORY_SEPARATOR) + 1);
		}

		/// <summary>
		/// Appends a separator unless the folder name already ends with one, for example "C:" gives
		/// "C:\". Null and "" are returned as they are.
		/// </summary>
		internal static string CorrectDirectoryName(string dir) {
			if (string.IsNullOrEmpty(dir) || dir.IndexOfAny(DIRECTORY_SEPARATOR, dir.Length - 1) >= 0) {
				return dir;
			}
			return dir + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// The full name in lower case without a trailing separator, so keys compare without
		/// regard to case.
		/// </summary>
		internal static string ToSortKey(FileSystemInfo fsi) {
			return fsi.FullName.TrimEnd(DIRECTORY_SEPARATOR).ToLower();
		}
	}
}
