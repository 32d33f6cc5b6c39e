/*
 * Tests flags on boxed enum values: both arguments must be the same enum type, and every bit of
 * flag must be set in self, so a zero flag always matches.
 */
using System;

namespace TresGrep.src.common {
    internal static class XEnum {
        /// <summary>
        /// 引数で与えた列挙型が、引数で与えた列挙定数を含んでいるかを返します。
        /// </summary>
        public static bool HasFlag(this Enum self, Enum flag) {
            if(self.GetType() != flag.GetType()) {
                throw new ArgumentException($"flag の型({flag.GetType()})が、現在のインスタンスの型({self.GetType()})と異なっています。");
            }
            ulong sv = Convert.ToUInt64(self);
            ulong fv = Convert.ToUInt64(flag);
            return (sv & fv) == fv;
        }
    }
}
