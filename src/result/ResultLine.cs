using System;
using System.Security.Cryptography;

namespace TresGrep.src.result {
	// ResultLineとそのサブクラス群が実装するインタフェース
	interface IResultLine<T> {
		// デフォルトの引数の値を得る
		T Default { get; }
	}

	// 改行コード＆インデント種別
	[FlagsAttribute]
	enum EolIndentEnum {
		// 改行種別
		CR					= 0x0001,				// CR
		/// <summary>
		/// Each kind of line ending found sets its own bit, so a file with mixed endings reports
		/// several bits at once.
		/// </summary>
		LF					= 0x0002,				// LF
		CRLF				= 0x0004,				// CR LF
		NUL					= 0x0008,				// \x00
		/// <summary>
		/// RARE stands for uncommon pairings, counted apart from the plain CR and LF bits.
		/// </summary>
		RARE				= 0x0010,				// CRCR|CRLF|LF|LFCR
		/// <summary>
		/// Final-line state sits in its own byte, between the line-ending bits and the indent bits.
		/// </summary>
		EofNotEOL			= 0x0100,				// 改行コードなしで終わるファイルを含む
		// インデント種別
		SpaceIndent			= 0x1000,
		/// <summary>
		/// Indent kinds start at 0x1000 so they can be masked apart from line endings.
		/// </summary>
		TabIndent			= 0x2000,				// タブによるインデント
		/// <summary>
		/// This is a separate bit rather than SpaceIndent|TabIndent, so mixing within one line can
		/// be told apart from files that simply use both kinds.
		/// </summary>
		MixedIndent			= 0x4000,				// タブとスペースが混在している
	}
}
