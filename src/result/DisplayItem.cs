/*
 * Describes one list-view column over items of type T: its name, default width, visibility,
 * alignment and three functions for display text, plain text and sort key. The public constructor
 * uses a single function for all three. The nested Number class derives all three from a nullable
 * long and aligns right. ColumnHeader builds a WinForms ColumnHeader, taking its width from lines
 * of the form "listView:column=width" in Settings.ColumnWidth when such a line exists. The static
 * overload writes the current widths of a ListView back into that same setting.
 */
using System;
using System.Windows.Forms;
using TresGrep.Properties;
using TresGrep.src.common;

namespace TresGrep.src.result {
    internal class DisplayItem<T> : TypeSafeEnum {

        public Func<T, string> DisplayText {
            get;
            protected set;
        }
        public Func<T, string> Text {
            get;
            protected set;
        }
        public Func<T, string> ToSortKey {
            get;
            protected set;
        }
        public HorizontalAlignment TextAlign {
            get;
            protected set;
        }

        /// <summary>
        /// Default width, used when no saved width is found for the column.
        /// </summary>
        internal readonly int Width;
        internal readonly bool Visible;

        internal DisplayItem(string text, int w, bool visible, Func<T, string> c)
            : this(text, w, visible) {
            DisplayText = c;
            Text = c;
            ToSortKey = c;
        }

        protected DisplayItem(string text, int w, bool visible)
            : base(text) {
            Width = w;
            TextAlign = HorizontalAlignment.Left;
            Visible = visible;
        }

        internal class Number : DisplayItem<T> {

            public readonly Converter<T, long?> Value;
            /// <summary>
            /// Returned by all three functions when Value yields null; being empty by default, null
            /// rows get an empty sort key.
            /// </summary>
            public string NullText = "";

            internal Number(string text, int w, bool visible, Converter<T, long?> c)
                : base(text, w, visible) {
                TextAlign = HorizontalAlignment.Right;
                Value = c;
                // Inside Number the names DisplayText, Text and ToSortKey resolve to the private
                // methods below, so base. is needed to reach the inherited properties being
                // assigned.
                base.DisplayText = DisplayText;
                base.Text = Text;
                base.ToSortKey = ToSortKey;
            }

            private string DisplayText(T value) {
                long? ln = Value(value);
                if (ln != null) {
                    return ln.Value.Format();
                }
                return NullText;
            }
            private string Text(T value) {
                long? ln = Value(value);
                if (ln != null) {
                    return ln.Value.ToString();
                }
                return NullText;
            }
            /// <summary>
            /// Sort key as 16 uppercase hex digits, so ordinal string order follows numeric order
            /// for non-negative values: 255 gives 00000000000000FF and 4096 gives 0000000000001000.
            /// </summary>
            private string ToSortKey(T value) {
                long? ln = Value(value);
                if (ln != null) {
                    return ln.Value.ToString("X16");
                }
                return NullText;
            }
        }
        /// <summary>
        /// The first saved line starting with "listViewName:Name=" wins, e.g. "Result:Size=120"
        /// gives width 120; an unparsable number or an empty listViewName leaves the default Width.
        /// </summary>
        internal ColumnHeader ColumnHeader(string listViewName, SortOrder o = SortOrder.None) {
            int width = Width;
            if (!String.IsNullOrEmpty(listViewName)) {
                foreach (string v in LinebreakUtil.Split(Settings.Default.ColumnWidth, StringSplitOptions.RemoveEmptyEntries)) {
                    if (v.StartsWith(listViewName + ":" + Name + "=")) {
                        int? w = (v.Substring(v.IndexOf("=") + 1)).TryParse();
                        width = (w.HasValue) ? w.Value : width;
                        break;
                    }
                }
            }
            return new ColumnHeader() {
                Name = Name, Text = this.ColumnHeader(o), Width = width, TextAlign = TextAlign
            };
        }
        /// <summary>
        /// Prefixes ▲ or ▼ for the current sort direction; SortOrder.None returns the bare name.
        /// </summary>
        internal string ColumnHeader(SortOrder o) {
            switch (o) {
                case SortOrder.Ascending:
                    return "▲" + Name;
                case SortOrder.Descending:
                    return "▼" + Name;
            }
            return Name;
        }
        /// <summary>
        /// For each column, an existing "listViewName:name=" line is replaced in place, and columns
        /// without one are prepended as new lines. Lines for other list views are kept, while empty
        /// lines are dropped by the split.
        /// </summary>
        internal static void ColumnHeader(string listViewName, ListView lv) {
            string[] s = LinebreakUtil.Split(Settings.Default.ColumnWidth, StringSplitOptions.RemoveEmptyEntries);
            string n = "";
            foreach (ColumnHeader h in lv.Columns) {
                string k = listViewName + ":" + h.Name + "=";
                string v = k + h.Width.ToString();
                for (int i = 0; i < s.Length; i++) {
                    if (s[i].StartsWith(k)) {
                        s[i] = v;
                        // Marks this column as already written so it is not prepended again.
                        v = null;
                        break;
                    }
                }
                if (v != null) {
                    n = n + v + Environment.NewLine;
                }
            }
            Settings.Default.ColumnWidth = n + String.Join(Environment.NewLine, s);
        }
    }
}
