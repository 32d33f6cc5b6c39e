using System;
using Hnx8.ReadJEnc;

namespace TresGrep.src.result {
	/// <summary>
	/// Folder rows of the file list (folder search modes) carry this code instead of a detected
	/// one.
	/// </summary>
	static class GrepFolder {
		internal class FileType : CharCode {
			internal FileType(string name) : base(name, 0, null) {
			}
		}

		internal static readonly FileType CharCode = new FileType("フォルダ");
	}
}
