/*
 * Turns numbers, dates, type-safe enums and file attributes into display strings. The nullable
 * overloads format the value when one is present and return an empty string otherwise, so a
 * missing value leaves nothing behind in a joined string.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace TresGrep.src.common {
    internal static class XFormat {
        /// <summary>
        /// "#,0" groups digits with the current culture's separator, so 1234567 becomes "1,234,567"
        /// under a comma culture, and 0 stays "0".
        /// </summary>
        internal static string Format(this long value) {
            return value.ToString("#,0");
        }
        internal static string Format(this int value) {
            return value.ToString("#,0");
        }
        internal static string Format(this int? value) {
            return value != null ? value.Value.Format() : "";
        }
        /// <summary>
        /// In a custom format the "/" is replaced by the current culture's date separator, and HH
        /// gives a 24-hour clock.
        /// </summary>
        internal static string Format(this DateTime value) {
            return value.ToString("yyyy/MM/dd HH:mm:ss");
        }
        internal static string Format(this DateTime? value) {
            return value != null ? value.Value.Format() : "";
        }
        internal static string Format(this ITypeSafeEnum value) {
            return value.Name;
        }

        //  R ：読み取り専用
        //  H ：隠し
        //  S ：システム 
        //  D ：ディレクトリ 
        //  L ：再解析ポイント 
        //  A ：Archive
        //  C ：圧縮ファイル
        //  E ：暗号化ファイル
        //  I ：索引付けされていない内容
        internal static string Format(this FileAttributes fi) {
            // Appends one letter for each set attribute in a fixed order, so a hidden, read-only,
            // archived file gives "RHA".
            var sb = new StringBuilder();
            // R is left out for directories even when their ReadOnly bit is set.
            if((fi & FileAttributes.Directory) != FileAttributes.Directory && (fi & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                sb.Append('R');
            }
            if((fi & FileAttributes.Hidden) == FileAttributes.Hidden) {
                sb.Append('H');
            }
            if((fi & FileAttributes.System) == FileAttributes.System) {
                sb.Append('S');
            }
            if((fi & FileAttributes.Directory) == FileAttributes.Directory) {
                sb.Append('D');
            }
            if((fi & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint) {
                sb.Append('L');
            }
            if((fi & FileAttributes.Archive) == FileAttributes.Archive) {
                sb.Append('A');
            }
            if((fi & FileAttributes.Compressed) == FileAttributes.Compressed) {
                sb.Append('C');
            }
            if((fi & FileAttributes.Encrypted) == FileAttributes.Encrypted) {
                sb.Append('E');
            }
            if((fi & FileAttributes.NotContentIndexed) == FileAttributes.NotContentIndexed) {
                sb.Append('I');
            }
            return sb.ToString();
        }
    }
}
