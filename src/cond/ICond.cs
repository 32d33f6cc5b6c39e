using System;

namespace TresGrep.src.cond {
	// 検索条件＋検索オプション
	interface ICond {
		// 履歴保存用文字列に変換する
		String ToHistoryString();
	}
}
