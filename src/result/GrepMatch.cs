using System;
using System.Collections.Generic;

namespace TresGrep.src.result {
	/// <summary>
	/// One row of the match list. It wraps a Match; a replacement swaps the Match in place, so the
	/// row object (and any selection holding it) stays the same.
	/// </summary>
	public class GrepMatch : IResultLine<GrepMatch> {
		/// <summary>
		/// One hit: CharPos is the offset in the file text, Line is 1-based, Column is the 0-based
		/// offset of the hit within LineText, which holds every line the hit touches.
		/// </summary>
		public class Match {
			internal int CharPos { get; set; }
			internal int Length { get; set; }
			internal int Line { get; private set; }
			internal int Column { get; private set; }
			internal string LineText { get; private set; }
			internal string Location { get; set; }
			internal string Remarks { get; set; }

			internal Match(int charPos, int line, int column, int length, string lineText) {
				CharPos = charPos;
				Line = line;
				Column = column;
				Length = length;
				LineText = lineText;
			}
		}

		internal GrepFile File { get; private set; }
		/// <summary>
		/// 0-based sequence of the match within its file.
		/// </summary>
		internal int Index { get; private set; }
		internal Match Instance { get; set; }
		/// <summary>
		/// The search-time version of this row; null until the match is replaced.
		/// </summary>
		public GrepMatch Default { get; internal set; }

		internal GrepMatch(GrepFile file, int index, Match match) {
			File = file;
			Index = index;
			Instance = match;
		}

		internal int CharPos { get { return Instance.CharPos; } }
		internal int Length { get { return Instance.Length; } }
		internal int Line { get { return Instance.Line; } }
		internal int Column { get { return Instance.Column; } }
		internal string Location { get { return Instance.Location; } }
		internal string Remarks { get { return Instance.Remarks; } }
		internal string LineText { get { return Instance.LineText; } }

		/// <summary>
		/// The matched text itself.
		/// </summary>
		internal string Text { get { return LineText.Substring(Column, Length); } }

		/// <summary>
		/// The files of the matches, each once, in first-seen order.
		/// </summary>
		internal static List<GrepFile> Distinct(IEnumerable<GrepMatch> matches) {
			return Distinct<GrepFile>(matches);
		}

		/// <summary>
		/// T = GrepFile gives the files of the matches, T = GrepMatch the matches themselves; either
		/// way each item once, in first-seen order.
		/// </summary>
		internal static List<T> Distinct<T>(IEnumerable<GrepMatch> matches) {
			var list = new List<T>();
			var seen = new HashSet<T>();
			foreach (GrepMatch m in matches) {
				T item = (T)(typeof(T) == typeof(GrepFile) ? (object)m.File : m);
				if (seen.Add(item)) {
					list.Add(item);
				}
			}
			return list;
		}
	}
}
