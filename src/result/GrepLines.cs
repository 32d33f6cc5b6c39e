using System;

namespace TresGrep.src.result {
	/// <summary>
	/// Line statistics of one file's text, filled in line by line by the scanner.
	/// </summary>
	class GrepLines {
		internal readonly int CharLength;		// 総字数
		internal EolIndentEnum EolIndent;		// 改行コード＆インデント種別
		internal int Total;						// 総行数
		internal int Empty;						// 空行数
		internal int Indent;					// インデントのみの行数

		internal GrepLines(int charLength) {
			CharLength = charLength;
		}

		/// <summary>
		/// Short name of the line breaks found: the kind itself when there is one, "混在" when there
		/// are several, and "" when the text has none.
		/// </summary>
		internal static string Eol(EolIndentEnum e) {
			string name = "";
			int count = 0;
			if ((e & EolIndentEnum.CRLF) != 0) { name = "CRLF"; count++; }
			if ((e & EolIndentEnum.LF) != 0) { name = "LF"; count++; }
			if ((e & EolIndentEnum.CR) != 0) { name = "CR"; count++; }
			if ((e & EolIndentEnum.NUL) != 0) { name = "NUL"; count++; }
			if ((e & EolIndentEnum.RARE) != 0) { name = "特殊"; count++; }
			return count > 1 ? "混在" : name;
		}
	}
}
