using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TresGrep.Properties;
using TresGrep.src.common;
using TresGrep.src.cond;

namespace TresGrep.src.result {
	/// <summary>
	/// Turns a result, or some of its files or matches, into text for the clipboard, a file or the
	/// console. Execute(GrepResult) gives every file row and then every match row.
	/// </summary>
	internal abstract class ExportMode {

		internal string Execute(GrepResult r) {
			var sb = new StringBuilder();
			if (r.Files.Count > 0) {
				Append(sb, r.Files);
			}
			if (r.Matches.Count > 0) {
				// A blank line parts the file rows from the match rows.
				if (sb.Length > 0) {
					sb.AppendLine();
				}
				Append(sb, r.Matches);
			}
			return sb.ToString();
		}
		internal string Execute(List<GrepFile> files) {
			var sb = new StringBuilder();
			Append(sb, files);
			return sb.ToString();
		}
		internal string Execute(List<GrepMatch> matches) {
			var sb = new StringBuilder();
			Append(sb, matches);
			return sb.ToString();
		}

		protected abstract void Append(StringBuilder sb, IList<GrepFile> files);
		protected abstract void Append(StringBuilder sb, IList<GrepMatch> matches);

		// Tags that make Excel take pasted text as HTML: <html>, <head>, <script>, <body>, <table>
		// and every <!...>.
		private static readonly Regex HtmlTag = new Regex(@"<(?=!|(?:html|head|script|body|table)\b)", RegexOptions.IgnoreCase);

		/// <summary>
		/// With the Substitute setting on, the '<' of those tags becomes '≪'; applied to the text
		/// copied to the clipboard, not to saved files or the console output.
		/// </summary>
		internal static string Substitute(string text) {
			return Settings.Default.Substitute ? HtmlTag.Replace(text, "≪") : text;
		}

		/// <summary>
		/// The search conditions and the result summary, as label and value.
		/// </summary>
		internal static IEnumerable<KeyValuePair<string, string>> Description(GrepResult r) {
			Cond c = r.Cond;
			yield return new KeyValuePair<string, string>("検索結果", r.Text);
			yield return new KeyValuePair<string, string>("検索開始", XFormat.Format(r.StartDateTime));
			yield return new KeyValuePair<string, string>("検索終了", XFormat.Format(r.EndDateTime));
			yield return new KeyValuePair<string, string>("検索モード", c.GrepMode.Name);
			if (c.GrepMode.RequiresKeyword) {
				var options = c.KeywordCond.OptionString();
				yield return new KeyValuePair<string, string>("キーワード", c.KeywordCond.ToString() + (options.Length > 0 ? "　[" + options + "]" : ""));
			}
			yield return new KeyValuePair<string, string>("検索対象", c.TargetPathCond.ToString());
			yield return new KeyValuePair<string, string>("サブフォルダ", c.SubFolderCond.ToString());
			if (c.FileMask) {
				var options = c.FileNameCond.OptionString();
				yield return new KeyValuePair<string, string>("ファイル名絞込", c.FileNameCond.ToString() + (options.Length > 0 ? "　[" + options + "]" : ""));
			}
			yield return new KeyValuePair<string, string>("日時条件", c.TimestampCond == null ? Cond.NODEF : c.TimestampCond.ToString());
			yield return new KeyValuePair<string, string>("サイズ", c.SizeCond == null ? Cond.NODEF : c.SizeCond.ToString());
			yield return new KeyValuePair<string, string>("フィルタ", c.Filters.Length == 0 ? Cond.NODEF : string.Join(", ", c.Filters.Select(f => f.ToString())));
			if (c.HiddenCond != Cond.HiddenCondEnum.None) {
				yield return new KeyValuePair<string, string>("隠し", c.HiddenCond.ToString());
			}
			if (c.Binary) {
				yield return new KeyValuePair<string, string>("Bin", c.Binary1ByteCharCode.Name + (c.BinaryCond != Cond.BinaryCondEnum.None ? ", " + c.BinaryCond.ToString() : ""));
			}
			if (c.Xdoc2txt) {
				yield return new KeyValuePair<string, string>("xdoc", "xdoc2txtで解読");
			}
		}

		/// <summary>
		/// Tab-separated rows of the columns the list shows for the mode, with the column names as
		/// a header row when asked. A cell holding a tab, a line break or '"' is quoted with '"'
		/// ('"' doubled), as Excel reads it.
		/// </summary>
		internal class TSV : ExportMode {
			private readonly DisplayMode mode;
			private readonly bool header;

			internal TSV(GrepResult r, bool header)
				: this(r, r.Cond.GrepMode.DisplayMode, header) {
			}
			internal TSV(GrepResult r, DisplayMode mode, bool header) {
				this.mode = mode;
				this.header = header;
			}

			protected override void Append(StringBuilder sb, IList<GrepFile> files) {
				Append(sb, mode.DisplayColumns<GrepFile>(), files);
			}
			protected override void Append(StringBuilder sb, IList<GrepMatch> matches) {
				Append(sb, mode.DisplayColumns<GrepMatch>(), matches);
			}

			private void Append<T>(StringBuilder sb, IList<DisplayItem<T>> columns, IList<T> rows) {
				if (header) {
					sb.AppendLine(string.Join("\t", columns.Select(c => Cell(c.Name))));
				}
				foreach (T row in rows) {
					sb.AppendLine(string.Join("\t", columns.Select(c => Cell(c.Text(row)))));
				}
			}

			private static string Cell(string s) {
				if (s != null && s.IndexOfAny(new char[] { '\t', '\r', '\n', '"' }) >= 0) {
					return "\"" + s.Replace("\"", "\"\"") + "\"";
				}
				return s;
			}
		}

		/// <summary>
		/// UnixGrep style: "path(line,column):line text" for each match, and the path alone for
		/// each file.
		/// </summary>
		internal class Text : ExportMode {
			internal Text() {
			}

			protected override void Append(StringBuilder sb, IList<GrepFile> files) {
				foreach (GrepFile f in files) {
					sb.AppendLine(f.FileInfo.FullName);
				}
			}
			protected override void Append(StringBuilder sb, IList<GrepMatch> matches) {
				foreach (GrepMatch m in matches) {
					sb.Append(m.File.FileInfo.FullName).Append('(').Append(m.Line).Append(',').Append(m.Column + 1).Append("):").AppendLine(m.LineText);
				}
			}
		}

		/// <summary>
		/// One file per line, the full path or only the name; matches give their files, each once.
		/// </summary>
		internal class File : ExportMode {
			private readonly bool fullPath;

			internal File(bool fullPath) {
				this.fullPath = fullPath;
			}

			protected override void Append(StringBuilder sb, IList<GrepFile> files) {
				foreach (GrepFile f in files) {
					sb.AppendLine(fullPath ? f.FileInfo.FullName : f.FileInfo.Name);
				}
			}
			protected override void Append(StringBuilder sb, IList<GrepMatch> matches) {
				Append(sb, GrepMatch.Distinct(matches));
			}
		}
	}
}
