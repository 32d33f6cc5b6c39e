/*
 * Lets enum-like types report the name of their current member as a string.
 */
using System;

namespace TresGrep.src.common {
	interface ITypeSafeEnum {
		String Name { get; }		// メンバー名を返す
	}
}
