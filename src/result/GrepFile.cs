using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Hnx8.ReadJEnc;
using TresGrep.src.common;

namespace TresGrep.src.result {
	/// <summary>
	/// One row of the file list: a file (or a folder, in the folder search modes) with its read
	/// state, matches and inspection result. Exists, ReadOnly and Detect hold the state as of the
	/// search or the last Refresh.
	/// </summary>
	public class GrepFile : IResultLine<GrepFile> {
		internal GrepResult Root { get; private set; }
		internal FileSystemInfo FileInfo { get; private set; }
		/// <summary>
		/// null when the search did not read the file, until Refresh detects it.
		/// </summary>
		internal CharCode CharCode { get; private set; }
		/// <summary>
		/// null until the text is scanned.
		/// </summary>
		internal GrepLines Lines { get; set; }
		/// <summary>
		/// null when the file has no text or was not searched; empty when nothing matched.
		/// </summary>
		internal GrepMatch[] GrepMatch { get; private set; }
		internal string Result { get; set; }
		internal string Remarks { get; set; }
		internal bool Exists { get; private set; }
		/// <summary>
		/// The file was changed after the search (or after its last rewrite here).
		/// </summary>
		internal bool Detect { get; private set; }
		/// <summary>
		/// The match positions no longer fit the file's text.
		/// </summary>
		internal bool Damaged { get; private set; }
		/// <summary>
		/// The file was rewritten by a conversion or replacement.
		/// </summary>
		internal bool Replaced { get; private set; }
		/// <summary>
		/// A copy of this row as it was before the first rewrite, with the search-time matches;
		/// null until then.
		/// </summary>
		public GrepFile Default { get; private set; }

		// Last write time and size Detect compares against.
		private DateTime lastWriteTime;
		private long length;
		private bool readOnly;

		internal GrepFile(GrepResult root, FileSystemInfo fileInfo, CharCode charCode) {
			Root = root;
			FileInfo = fileInfo;
			CharCode = charCode;
			SetStamp();
			Stat();
		}

		internal void Set(GrepMatch[] matches) {
			GrepMatch = matches;
		}

		/// <summary>
		/// Read-only attribute as of the last Refresh; setting it changes the attribute on disk.
		/// </summary>
		internal bool ReadOnly {
			get { return readOnly; }
			set {
				FileInfo.Attributes = value ? FileInfo.Attributes | FileAttributes.ReadOnly : FileInfo.Attributes & ~FileAttributes.ReadOnly;
				FileInfo.Refresh();
				readOnly = value;
			}
		}

		/// <summary>
		/// Reads the file's state from disk again. With read, it also returns the current text in
		/// the file's encoding, or null when the file is gone, unreadable or not text. For a file
		/// changed since the search, the text is checked against the stored match lines, and the
		/// file becomes Damaged when they no longer fit.
		/// </summary>
		internal string Refresh(bool read) {
			Stat();
			// A file the search only listed gets its code detected here, as the search would.
			if (CharCode == null && Exists && FileInfo is FileInfo) {
				using (var reader = new Xdoc2txtUtil.FileReader(null, Root.Cond.Xdoc2txt)) {
					reader.ReadJEnc = Root.Cond.ReadJEnc.Value;
					CharCode = reader.Read(FileInfo as FileInfo);
				}
			}
			if (!read || !Exists) {
				return null;
			}
			string text = ReadText();
			if (text != null && Detect && GrepMatch != null) {
				foreach (var m in GrepMatch) {
					int start = m.CharPos - m.Column;
					if (start < 0 || start + m.LineText.Length > text.Length || string.CompareOrdinal(text, start, m.LineText, 0, m.LineText.Length) != 0) {
						Damaged = true;
						break;
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Writes text in charCode, with the BOM that code has, and records the rewrite. Characters
		/// charCode cannot encode throw EncoderFallbackException before anything is written. The
		/// existing match rows are updated in place with matches, so they stay the same objects.
		/// With text null nothing is written and only the state is marked.
		/// </summary>
		internal void Refresh(string text, GrepMatch.Match[] matches, string message, bool damaged, CharCode charCode) {
			if (text != null) {
				Encoding encoding = (Encoding)charCode.GetEncoding().Clone();
				encoding.EncoderFallback = EncoderFallback.ExceptionFallback;
				// Mono's I18N encoders report the wrong character (Shift_JIS) or write '?' without
				// throwing (EUC-JP, JIS), so each distinct non-ASCII character is tried alone first,
				// and the first that does not encode is thrown as the encoder throws it on Windows.
				var tried = new HashSet<string>();
				for (int i = 0; i < text.Length; i++) {
					if (text[i] < 0x80) continue;
					string c = text.Substring(i, char.IsSurrogatePair(text, i) ? 2 : 1);
					if (tried.Add(c) && !CanEncode(encoding, c)) {
						EncoderFallbackBuffer buffer = EncoderFallback.ExceptionFallback.CreateFallbackBuffer();
						if (c.Length == 2) buffer.Fallback(c[0], c[1], i);
						buffer.Fallback(c[0], i);
					}
					i += c.Length - 1;
				}
				byte[] bytes = encoding.GetBytes(text);
				byte[] bom = encoding.GetPreamble();
				using (var stream = new FileStream(FileInfo.FullName, FileMode.Truncate, FileAccess.Write, FileShare.Read)) {
					stream.Write(bom, 0, bom.Length);
					stream.Write(bytes, 0, bytes.Length);
				}
			}
			if (Default == null && text != null) {
				// The copy keeps the current FileInfo object, so it still shows the old size and
				// times; this row gets a new one.
				Default = (GrepFile)MemberwiseClone();
				if (GrepMatch != null) {
					var defaultMatches = new GrepMatch[GrepMatch.Length];
					for (int i = 0; i < defaultMatches.Length; i++) {
						defaultMatches[i] = new GrepMatch(Default, GrepMatch[i].Index, GrepMatch[i].Instance);
					}
					Default.GrepMatch = defaultMatches;
				}
				FileInfo = FileInfo is FileInfo ? new FileInfo(FileInfo.FullName) : (FileSystemInfo)new DirectoryInfo(FileInfo.FullName);
			}
			if (matches != null) {
				for (int i = 0; i < matches.Length; i++) {
					GrepMatch[i].Instance = matches[i];
					GrepMatch[i].Default = Default.GrepMatch[i];
				}
			}
			Remarks = message;
			Damaged |= damaged;
			if (text != null) {
				Replaced = true;
				CharCode = charCode;
				using (var g = new grep.Grep()) {
					Lines = g.Scan(text);
				}
			}
			Stat();
			SetStamp();
			Detect = false;
		}

		// c (one character or a surrogate pair, never '?') encodes and decodes back without '?'.
		private static bool CanEncode(Encoding encoding, string c) {
			try {
				return encoding.GetString(encoding.GetBytes(c)).IndexOf('?') < 0;
			} catch (ArgumentException) {
				return false;
			}
		}

		private void SetStamp() {
			lastWriteTime = FileInfo.LastWriteTimeUtc;
			length = FileInfo is FileInfo && FileInfo.Exists ? (FileInfo as FileInfo).Length : 0;
		}

		/// <summary>
		/// A file that is gone keeps its last known size and times, which the list still shows.
		/// </summary>
		private void Stat() {
			Exists = FileInfo is FileInfo ? File.Exists(FileInfo.FullName) : Directory.Exists(FileInfo.FullName);
			if (Exists) {
				FileInfo.Refresh();
			}
			readOnly = Exists && (FileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
			Detect = Exists && (FileInfo.LastWriteTimeUtc != lastWriteTime || FileInfo is FileInfo && (FileInfo as FileInfo).Length != length);
		}

		private string ReadText() {
			try {
				if (CharCode is CharCode.Text) {
					byte[] bytes = File.ReadAllBytes(FileInfo.FullName);
					Encoding encoding = CharCode.GetEncoding();
					byte[] bom = encoding.GetPreamble();
					int start = bom.Length > 0 && bytes.Take(bom.Length).SequenceEqual(bom) ? bom.Length : 0;
					return encoding.GetString(bytes, start, bytes.Length - start);
				}
				if (CharCode is Xdoc2txtUtil.OfficeFile) {
					var xdoc2txt = new Xdoc2txtUtil.Xdoc2txt();
					return xdoc2txt.Path == null ? null : xdoc2txt.Read(FileInfo.FullName, CharCode as Xdoc2txtUtil.OfficeFile);
				}
			} catch (Exception) {
			}
			return null;
		}
	}
}
