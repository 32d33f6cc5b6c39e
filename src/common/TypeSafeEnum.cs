/*
 * Supports class-based enumerations whose members are identified by a Name string. TypeSafeEnum
 * stores the name, and the generic subclass adds a Value whose ToString supplies the name unless
 * one is given. The XTypeSafeEnum extensions find a member in any sequence of them by its name.
 */
using System.Collections.Generic;

namespace TresGrep.src.common {
    internal static class XTypeSafeEnum {
		/// <summary>
		/// Compares names with case-sensitive string equality and returns the first match; a null
		/// name or a null sequence gives false and default.
		/// </summary>
		public static bool TryParse<T>(this IEnumerable<T> values, string name, out T value) where T:ITypeSafeEnum {
            value = default(T);
            if(name != null && values != null) {
                foreach(T v in values) {
                    if(name == v.Name) {
                        value = v;
                        return true;
                    }
                }
            } 
            return false;
		}
		public static T TryParse<T>(this IEnumerable<T> values, string value, T defaultValue) where T : ITypeSafeEnum
			=> TryParse(values, value, out T v) ? v : defaultValue;
        /// <summary>
        /// When no name matches, falls back to the first element of the collection; an empty
        /// collection yields default.
        /// </summary>
        public static T TryParse<T>(this ICollection<T> values, string value) where T : ITypeSafeEnum {
            if (!TryParse(values, value, out T v)) {
                foreach (T first in values) {  //初回の要素を返す
                    return first;
                }
            }
            return v;
        }

    }
    internal abstract class TypeSafeEnum : ITypeSafeEnum {
        private readonly string name;
        public string Name { get { return name; } }

        protected TypeSafeEnum(string name) {
            this.name = name;
        }

        public override string ToString() {
            return this.name;
        }
    }
    internal class TypeSafeEnum<T> : TypeSafeEnum {
        internal readonly T Value;

        internal TypeSafeEnum(T value)
            : base(value.ToString()) {
            this.Value = value;
        }
        internal TypeSafeEnum(string name, T value)
            : base(name) {
            this.Value = value;
        }
    }
}
