/*
 * Bit flags for keyword input options, combined with OR into one value; for example, 0x0001 |
 * 0x0100 = 0x0101.
 */
using System;

namespace TresGrep.src.main {
	[FlagsAttribute]
	public enum InputModeEnum {	// ユーザの設定情報を保存しているのでオプション値の変更はしないこと
		None				= 0,	// 指定無しは行頭の「つ」表示モード
		複数行入力			= 0x0001,	// コンボボックスを複数行入力可としたか

		// 入力欄バリエーション
		横スクロールバー表示	= 0x0002,
		入力欄右クリックで正規表現挿入	= 0x0100,
		プルダウン履歴でワイルドカード等も復元	= 0x0200,
	}
}
