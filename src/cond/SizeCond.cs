/*
 * Represents a file-size filter with optional lower and upper bounds that share one unit. Parse
 * builds a condition from its saved text form and TryParse builds one from separate input fields.
 * ToString produces the text form and also drives equality and hashing. CreateFileChecker turns
 * the bounds into a predicate over files.
 */
using System;
using System.IO;
using TresGrep.src.common;

namespace TresGrep.src.cond {
    /// <summary>
    /// ファイルサイズ条件
    /// </summary>
    internal class SizeCond : ICond {
        internal int? SizeFrom, SizeTo;
        internal UnitEnum Unit = UnitEnum.KB;

		private SizeCond() { }

        public override int GetHashCode() {
            return this.ToString().GetHashCode();
        }

        /// <summary>
        /// Two conditions are equal when their text forms match; like GetHashCode, this throws
        /// CondException when both bounds are null.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is SizeCond &&
                this.ToString().Equals(obj.ToString());
        }

        /// <summary>
        /// Gives "1,000～2,000KB" with both bounds, "～2,000KB" with only the upper bound, and
        /// "1,000KB～" with only the lower bound.
        /// </summary>
        public override string ToString() {
            if (this.SizeTo != null) {
                return this.SizeFrom.Format() + "～" + this.SizeTo.Format() + this.Unit.ToString();
            } else if (this.SizeFrom != null) {
                return this.SizeFrom.Format() + this.Unit.ToString() + "～";
            } else {
                throw new CondException("検索条件が設定されていません。", "サイズ指定条件");
            }
        }

        public string ToHistoryString() {
            return this.ToString();
        }

		internal static SizeCond Parse(string text) {
			if (text == null) {
				return null;
			}

			var pos = text.IndexOf("～");
			if (pos < 0){ 
				return null;
			}

			var cond = new SizeCond();
			int p = 0;
			// p acts as a cursor. The text between it and the "～", left after the lower number is
			// read, is parsed as the unit, and text after the upper number overrides that unit.
			// Unit text that cannot be parsed falls back to the first UnitEnum value.
			cond.SizeFrom = NumberUtil.TryParse(text, ref p, false);
			if (p < pos) {
				cond.Unit = Enum<UnitEnum>.TryParse(text.Substring(p, pos - p));
			}
			p = pos + 1;
			cond.SizeTo = NumberUtil.TryParse(text, ref p, false);
			if(p < text.Length) {
				cond.Unit = Enum<UnitEnum>.TryParse(text.Substring(p, text.Length - p));
			}
			return (cond.SizeFrom == null && cond.SizeTo == null)? null : cond;
		}

		internal static SizeCond TryParse(string SizeFrom, string SizeTo, UnitEnum Unit, out Fields error) {
			error = 0;
			var cond = new SizeCond() { Unit = Unit };

			cond.SizeFrom = NumberUtil.TryParse(SizeFrom, false);
			cond.SizeTo = NumberUtil.TryParse(SizeTo, false);

			if (cond.SizeFrom == null && !string.IsNullOrEmpty(SizeFrom)) {
                error |= Fields.SizeFrom;
            }
 			if (cond.SizeTo == null && !string.IsNullOrEmpty(SizeTo)) {
                error |= Fields.SizeTo;
            }
			if (cond.SizeFrom == null && cond.SizeTo == null) {
                error |= Fields.SizeFrom | Fields.SizeTo;
			}
            if(error != 0) {
                return null;
            }

            // A lifted comparison is false when either bound is null, so only a complete reversed
            // range is swapped: 500 and 100 become 100 to 500.
            if (cond.SizeFrom > cond.SizeTo) {
				int val = cond.SizeFrom.Value;
				cond.SizeFrom = cond.SizeTo;
				cond.SizeTo = val;
            }
            return cond;
        }

		[Flags]
		internal enum Fields {
			SizeFrom = 1 << 0,
			SizeTo   = 1 << 1,
		}

        internal enum UnitEnum {
            Byte = 1,
            KB = 1000,
            MB = 1000000
        }

        /// <summary>
        /// Only FileInfo entries are checked, so directories always pass. Bounds are inclusive and
        /// scaled to bytes: SizeTo 3 with MB allows up to 3,000,000 bytes.
        /// </summary>
        internal Func<FileSystemInfo, bool> CreateFileChecker() {
            return (FileSystemInfo fsi) => {
                if(fsi is FileInfo) {
                    var size = (fsi as FileInfo).Length;
                    var unit = (long)this.Unit;

                    if(SizeFrom != null && size < SizeFrom * unit) {
                        return false;
                    } else if(SizeTo != null && SizeTo * unit < size) {
                        return false;
                    }
                }
                return true;
            };
        }
    }
}
