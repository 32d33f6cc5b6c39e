using System;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace TresGrep.src.common {
	internal static class FileOperation {
		/// <summary>
		/// Moves the files and folders to the recycle bin, one at a time; the first failure throws
		/// and leaves the rest in place.
		/// </summary>
		internal static void DeleteItems(IntPtr owner, string[] paths) {
			foreach (string path in paths) {
				if (Directory.Exists(path)) {
					FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
				} else {
					FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
				}
			}
		}
	}
}
