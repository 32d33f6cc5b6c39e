/*
 * Extension methods for keyboard shortcuts: one formats a Keys value as display text, one maps a
 * printable ASCII character to its Keys code, and one decides whether a key combination counts as
 * an editing key. The three methods are independent and share no state.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace TresGrep.src.ctl
{
    internal static class XShortcutKeys
    {
        /// <summary>
        /// The prefix always follows the order Alt, Ctrl, Shift, whatever order the flags were
        /// combined in. Only the KeyCode bits are used for the key part, so Control|D5 gives
        /// "Ctrl+5".
        /// </summary>
        public static string ShortcutKeyDisplayString(this Keys value) {
            Keys key_data = value & Keys.KeyCode;
            string result
                = (((value & Keys.Alt) == Keys.Alt) ? @"Alt+" : "")
                + (((value & Keys.Control) == Keys.Control) ? @"Ctrl+" : "")
                + (((value & Keys.Shift) == Keys.Shift) ? @"Shift+" : "");
            // With modifiers only, for example Control alone, the trailing '+' is trimmed, giving
            // "Ctrl".
            if (key_data == Keys.None) {
                return result.TrimEnd('+');
            } else {
                // Digit keys show as the bare digit, number-pad digits as a fixed prefix plus the
                // digit, the listed OEM keys as the character shown, and every other key uses the
                // Keys type converter's name.
                return result + (((key_data >= Keys.D0) && (key_data <= Keys.D9)) ? (((int)key_data) - (int)Keys.D0).ToString()
                    : ((key_data >= Keys.NumPad0) && (key_data <= Keys.NumPad9)) ? "ﾃﾝｷ-" + (((int)key_data) - (int)Keys.NumPad0).ToString()
                    : ((key_data == Keys.OemBackslash)) ? @"'_'"
                    : ((key_data == Keys.OemQuotes)) ? @"'^'"
                    : ((key_data == Keys.OemCloseBrackets)) ? @"']'"
                    : ((key_data == Keys.OemPipe)) ? @"'|'"
                    : ((key_data == Keys.OemOpenBrackets)) ? @"'['"
                    : ((key_data == Keys.Oemtilde)) ? @"`"
                    : ((key_data == Keys.OemQuestion)) ? @"'?'"
                    : ((key_data == Keys.OemPeriod)) ? @"'.'"
                    : ((key_data == Keys.OemMinus)) ? @"'-'"
                    : ((key_data == Keys.Oemcomma)) ? @"','"
                    : ((key_data == Keys.Oemplus)) ? @"'+'"
                    : ((key_data == Keys.OemSemicolon)) ? @"':'"
                    : TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString(key_data)
                    );
            }
        }

        public static Keys ShortcutKeys(this char ch) {
            // Control characters, DEL and anything above it return None.
            if ((ch < ' ') || (ch >= (char)0x7f)) return Keys.None;
            // Characters from 0x21 to 0x2F move up by 0x10, so '!' becomes '1' (Keys.D1) and '+'
            // becomes ';' (Keys.Oemplus).
            if ((ch > ' ') && (ch < (char)0x30)) {
                ch += (char)0x10;
            }
            // Lowercase and 0x60–0x7E move down by 0x20, so 'a' becomes 'A', and '`' becomes '@'
            // and returns Oemtilde.
            if ((ch >= (char)0x60) && (ch < (char)0x7f)) {
                ch -= (char)0x20;
            }
            if ((((ch >= (char)0x30)) && ((ch <= (char)0x39))) || (((ch >= (char)0x41)) && ((ch <= (char)0x5a))))
                return (Keys)ch;

            // A space is not handled by any step above, so it falls to the default and returns
            // None.
            switch (ch) {
                case ':': return Keys.OemSemicolon;
                case ';': return Keys.Oemplus;
                case '<': return Keys.Oemcomma;
                case '=': return Keys.OemMinus;
                case '>': return Keys.OemPeriod;
                case '?': return Keys.OemQuestion;
                case '@': return Keys.Oemtilde;
                case '[': return Keys.OemOpenBrackets;
                case '\\': return Keys.OemPipe;
                case ']': return Keys.OemCloseBrackets;
                case '^': return Keys.OemQuotes;
                case '_': return Keys.OemBackslash;
                default: return Keys.None;
            }
        }

        public static bool IsEditKey(this Keys value) {
            // End..Left covers End, Home and Left, and Right is added separately, so Up and Down
            // are excluded. Any modifier except Alt is accepted, so Ctrl+Home returns true.
            if (!(value.HasFlag(Keys.Alt))) {
                Keys c = value & Keys.KeyCode;
                if (((c >= Keys.End) && (c <= Keys.Left)) || (c == Keys.Right)) {
                    return true;
                }
            }
            if (value.HasFlag(Keys.Control)) {
                Keys c = value & Keys.KeyCode;
                switch (c) {
                    case Keys.C:
                    case Keys.Insert:
                    case Keys.Delete:
                    case Keys.X:
                    case Keys.V:
                    case Keys.Z:
                        return true;
                }
            } else {
                // Without Control, only these exact combinations match, so extra modifier flags
                // make the check fail.
                switch (value) {
                    case Keys.Shift | Keys.Insert:
                    case Keys.Shift | Keys.Delete:
                    case Keys.Alt | Keys.Back:
                        return true;
                }
            }
            return false;
        }

    }
}
