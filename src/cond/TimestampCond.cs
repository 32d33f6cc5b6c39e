/*
 * Represents a date filter on creation, last-write or last-access time, given either as an
 * absolute range or as a span counted back from now. Parse reads the text form that ToString
 * writes, and TryParse builds a condition from separate inputs, reporting bad fields as flags.
 * CreateFileChecker converts either form into a from/to range and returns a predicate over the
 * chosen timestamp. A relative span becomes absolute dates only inside CreateFileChecker, which
 * overwrites DatetimeFrom and DatetimeTo.
 */
using System;
using System.Linq;
using System.IO;
using TresGrep.src.common;

namespace TresGrep.src.cond {
    /// <summary>
    /// 日付条件（タイムスタンプによるファイル絞り込み）
    /// </summary>
    internal class TimestampCond : ICond {
        internal TimestampTypeEnum TimestampType;
        internal DateTime? DatetimeFrom, DatetimeTo;
        internal int? TimespanValue;
        internal UnitEnum Unit = UnitEnum.日;
        internal OperatorEnum Operator = OperatorEnum.以内;

		private TimestampCond() {}

        public override int GetHashCode() {
            return this.ToString().GetHashCode();
        }

        public override bool Equals(object obj) {
            return obj is TimestampCond &&
                this.ToString().Equals(obj.ToString());
        }

        /// <summary>
        /// A relative span takes precedence and gives text such as "最終更新：3日以内". Otherwise the text
        /// is "type：from～to", and a missing upper date leaves nothing after the "～".
        /// </summary>
        public override string ToString() {
            if (this.TimespanValue != null) {
                return this.TimestampType.ToString() + "："
                    + this.TimespanValue.Format()
                    + this.Unit.ToString() 
                    + this.Operator.ToString();

            } else if (this.DatetimeFrom != null) {
                return this.TimestampType.ToString() + "："
                    + this.DatetimeFrom.Format()
                    + "～"
                    + this.DatetimeTo.Format();
            } else if (this.DatetimeTo != null) {
                return this.TimestampType.ToString() + "：～"
                    + this.DatetimeTo.Format();
            } else {
                throw new CondException("検索条件が設定されていません。", "日付指定条件");
            }
        }

        public string ToHistoryString() {
            return this.ToString();
        }

		internal static TimestampCond Parse(string text) {
			if (text == null) {
				return null;
			}
			var pos = text.IndexOf("：");
			// A position of 0 means no type name comes before the colon, so the text is rejected.
			if (pos <= 0) {
				return null;
			}
			if (!Enum<TimestampTypeEnum>.TryParse(text.Substring(0, pos), out TimestampTypeEnum typ)) {
				return null;
			}
			var cond = new TimestampCond();
			cond.TimestampType = typ;

			// A "以" after the colon marks the relative form. The number follows the colon, the
			// unit text runs from the end of the number to "以", and the operator text starts at
			// "以". So "最終更新：3日以内" gives 3, 日 and 以内 when the number reader stops after "3".
			var p = text.IndexOf("以", pos);
			if (p >= 0) {
				var q = pos + 1;
				cond.TimespanValue = NumberUtil.TryParse(text, ref q, true);
				cond.Unit = Enum<UnitEnum>.TryParse(text.Substring(q, p - q));
				cond.Operator = Enum<OperatorEnum>.TryParse(text.Substring(p));

				if (cond.TimespanValue != null) {
					return cond;
				}
			} else if ((p = text.IndexOf("～", pos)) >= 0) {
				DateTime dt;
				// Either date may fail to parse; the condition survives as long as one side is
				// set.
				if (DateTime.TryParse(text.Substring(pos + 1, p - pos -1), out dt)) {
					cond.DatetimeFrom = dt;
				}
				if (DateTime.TryParse(text.Substring(p + 1), out dt)) {
					cond.DatetimeTo = dt;
				}
				if (cond.DatetimeFrom != null || cond.DatetimeTo != null) {
					return cond;
				}
			}
			return null;
		}

		/// <summary>
		/// 各X日付の絞り込み条件で入力されたデータから判定基準データを組み立てる
		/// </summary>
		internal static TimestampCond TryParse(bool TimeSpan, string DatetimeFrom, string DatetimeTo, string TimespanValue, UnitEnum Unit, OperatorEnum Operator, out Fields error) {
			error = 0;
			var cond = new TimestampCond() { Unit = Unit, Operator = Operator };

			if (TimeSpan) {
				cond.TimespanValue = NumberUtil.TryParse(TimespanValue, false);
				if (cond.TimespanValue == null) {
					error |= Fields.TimespanValue;
					return null;
				}
				// Called only for its side effect of filling DatetimeFrom and DatetimeTo from the
				// current time; the returned predicate is discarded.
				cond.CreateFileChecker();

			} else {
				cond.DatetimeFrom = DateTime.TryParse(DatetimeFrom, out DateTime dt) ? (DateTime?)dt : null;
				cond.DatetimeTo = DateTime.TryParse(DatetimeTo, out dt) ? (DateTime?)dt : null;

				if (cond.DatetimeFrom == null && !string.IsNullOrEmpty(DatetimeFrom)) {
					error |= Fields.DatetimeFrom;
				}
				if (cond.DatetimeTo == null && !string.IsNullOrEmpty(DatetimeTo)) {
					error |= Fields.DatetimeTo;
				}
				if (cond.DatetimeFrom == null && cond.DatetimeTo == null) {
					error |= Fields.DatetimeFrom | Fields.DatetimeTo;
				}
                if(error != 0) {
                    return null;
                }

				if (cond.DatetimeFrom > cond.DatetimeTo) {
					dt = cond.DatetimeFrom.Value;
					cond.DatetimeFrom = cond.DatetimeTo;
					cond.DatetimeTo = dt;
                }
			}
			return cond;
		}

		[Flags]
		internal enum Fields {
			DatetimeFrom  = 1 << 4,
			DatetimeTo    = 1 << 5,
			TimespanValue = 1 << 8,
		}
        internal enum TimestampTypeEnum {
            作成日時 = -1,
            最終更新 = 0,
            最終アクセス = 1
        }
        /// <summary>
        /// The fixed units hold their length in seconds for AddSeconds. か月 and 年 are negative
        /// markers, handled with AddMonths and AddYears instead.
        /// </summary>
        internal enum UnitEnum {
            分 = 60,
            時間 = 3600,
            日 = 86400,
            週 = 604800,
            か月 = -2,
            年 = -1
        }
        /// <summary>
        /// 以内 makes the computed cutoff the lower bound, and 以上前 makes it the upper bound.
        /// </summary>
        internal enum OperatorEnum {
            以内 = -1,
            以上前 = 1,
        }

        internal Func<FileSystemInfo, bool> CreateFileChecker() {
            if(this.TimespanValue != null) {
                // The cutoff is fixed when the checker is created, not for each file; for 3 and 日
                // it is now minus 259,200 seconds.
                var dt = DateTime.Now;
                try {
                    dt = this.Unit == UnitEnum.年 ? dt.AddYears(-this.TimespanValue.Value) :
                        this.Unit == UnitEnum.か月 ? dt.AddMonths(-this.TimespanValue.Value) :
                        dt.AddSeconds(-(double)this.TimespanValue.Value * (int)this.Unit);
                } catch(ArgumentOutOfRangeException) {
                    // When the subtraction leaves DateTime's range, a positive span clamps the
                    // cutoff to MinValue and any other span clamps it to MaxValue.
                    dt = this.TimespanValue > 0 ? DateTime.MinValue : DateTime.MaxValue;
                }
                this.DatetimeFrom = (this.Operator == OperatorEnum.以内 ? dt : (DateTime?)null);
                this.DatetimeTo = (this.Operator == OperatorEnum.以上前 ? dt : (DateTime?)null);
            }
            // A missing bound becomes the matching DateTime extreme, so both comparisons below
            // stay inclusive and one-sided ranges work.
            var from = this.DatetimeFrom != null ? this.DatetimeFrom.Value : DateTime.MinValue;
            var to = this.DatetimeTo != null ? this.DatetimeTo.Value : DateTime.MaxValue;
            // The lambda reads TimestampType on each call but uses the from and to captured here;
            // an unknown type accepts every entry.
            return (FileSystemInfo fsi) => {
                switch(this.TimestampType) {
                    case TimestampTypeEnum.最終アクセス:
                        return from <= fsi.LastAccessTime && fsi.LastAccessTime <= to;
                    case TimestampTypeEnum.最終更新:
                        return from <= fsi.LastWriteTime && fsi.LastWriteTime <= to;
                    case TimestampTypeEnum.作成日時:
                        return from <= fsi.CreationTime && fsi.CreationTime <= to;
                    default:
                        return true;
                }
            };
        }
    }
}
