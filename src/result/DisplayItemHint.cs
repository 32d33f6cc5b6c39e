/*
 * Parses the column-help text resource into a dictionary keyed by column name. A line starting
 * with ■ opens an entry, named by the text up to the first tab or space. A line with a single
 * leading tab appends to the description, joined by newlines, and a line with two leading tabs
 * only sets HasDetails. Any other non-empty line closes the entry, and later lines are ignored
 * until the next ■.
 */
using System;
using System.Collections.Generic;
using TresGrep.Properties;
using TresGrep.src.common;

namespace TresGrep.src.result {

    internal class DisplayItemHint {

        internal string Name {
            get;
            private set;
        }
        internal string Description {
            get;
            private set;
        }
        internal bool HasDetails {
            get;
            private set;
        }
        internal static Dictionary<string, DisplayItemHint> GetItems() {
            Dictionary<string, DisplayItemHint> items = new Dictionary<string, DisplayItemHint>();
            string s = Resources.TresGrep_一覧表示列;
            DisplayItemHint v = null;
            foreach (string line in LinebreakUtil.Split(s, StringSplitOptions.None)) {
                if (line.StartsWith("■")) {
                    string name = line.Substring(1).Split(new char[] { '\t', ' ' })[0];
                    v = new DisplayItemHint() {
                        Name = name
                    };
                    // A repeated name replaces the earlier entry.
                    items[v.Name] = v;
                } else if (v != null) {
                    if (line.StartsWith("\t\t")) {
                        v.HasDetails = true;
                    } else if (line.StartsWith("\t")) {
                        // The first tab is stripped; the first description line is stored without
                        // a leading newline.
                        v.Description = (v.Description == null ? "" : v.Description + Environment.NewLine) + line.Substring(1);
                    } else if (!String.IsNullOrEmpty(line)) {
                        // Ends the current entry so stray lines are not attached to it.
                        v = null;
                    }
                }
            }
            return items;
        }
    }
}
