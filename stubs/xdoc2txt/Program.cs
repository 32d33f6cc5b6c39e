// Stand-in for the outside program xdoc2txt.exe, which extracts the text of Office, PDF and
// other documents for TresGrep (src/common/Xdoc2txtUtil.cs, Xdoc2txt.Read). It is called as
// "xdoc2txt [options] file" and writes the text to standard output; exit code 0 with some
// output is success. This stand-in reads only the zip-of-XML kinds in the OfficeFile table
// (.docx .docm .xlsx .xlsm .pptx .pptm .odt .ods .odp .odg .sxw .sxc .sxi .sxd); for any other
// file, or one it cannot open, it exits with 1. Options ("-u -x -g=0", "-i", ...) are
// accepted and ignored: the text goes out in the console encoding, which is also what the
// caller reads it with. Its file version is 2.0, which the caller takes as IFilter support.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Xdoc2txt {
	internal static class Program {
		private static int Main(string[] args) {
			// The file is the last argument that is not an option.
			string path = args.LastOrDefault(a => !a.StartsWith("-"));
			if (path == null) {
				Console.Error.WriteLine("usage: xdoc2txt [options] file");
				return 1;
			}
			try {
				string text = Read(path);
				if (text == null) {
					Console.Error.WriteLine(path + ": not supported");
					return 1;
				}
				Console.Out.Write(text);
				Console.Out.Flush();
				return 0;
			} catch (Exception e) {
				Console.Error.WriteLine(path + ": " + e.Message);
				return 1;
			}
		}

		// The text of the document, or null for a kind this stand-in does not read.
		private static string Read(string path) {
			switch (Path.GetExtension(path).ToLowerInvariant()) {
				case ".docx":
				case ".docm":
					using (var zip = ZipFile.OpenRead(path)) {
						return Text(zip, new[] { "word/document.xml" }, "p", "t", "tab", "br", null);
					}
				case ".pptx":
				case ".pptm":
					using (var zip = ZipFile.OpenRead(path)) {
						return Text(zip, Numbered(zip, "ppt/slides/slide"), "p", "t", null, "br", null);
					}
				case ".xlsx":
				case ".xlsm":
					using (var zip = ZipFile.OpenRead(path)) {
						return Excel(zip);
					}
				case ".odt":
				case ".ods":
				case ".odp":
				case ".odg":
				case ".sxw":
				case ".sxc":
				case ".sxi":
				case ".sxd":
					using (var zip = ZipFile.OpenRead(path)) {
						return Text(zip, new[] { "content.xml" }, "p h", null, "tab", "line-break", "s");
					}
				default:
					return null;
			}
		}

		// Zip entries named prefix + number + ".xml", in number order (slide1, slide2, ..., slide10).
		private static string[] Numbered(ZipArchive zip, string prefix) {
			var re = new Regex("^" + Regex.Escape(prefix) + @"(\d+)\.xml$");
			return zip.Entries.Select(e => re.Match(e.FullName)).Where(m => m.Success)
				.OrderBy(m => int.Parse(m.Groups[1].Value)).Select(m => m.Value).ToArray();
		}

		private static XmlDocument Load(ZipArchive zip, string name) {
			var doc = new XmlDocument();
			using (var s = zip.GetEntry(name).Open()) { doc.Load(s); }
			return doc;
		}

		// Walks the XML entries by local element name: each paragraph ends a line; text is taken
		// from text elements (or from all text when textName is null); tab, break and space
		// elements give a tab, a line break and spaces (attribute c = count, as in ODF's text:s).
		// Tab elements inside a "tabs" element (Word's tab stop list) are settings, not text.
		private static string Text(ZipArchive zip, string[] entries, string paraNames, string textName, string tabName, string breakName, string spaceName) {
			var paras = paraNames.Split(' ');
			var sb = new StringBuilder();
			foreach (var name in entries) {
				var entry = zip.GetEntry(name);
				if (entry == null) { continue; }
				using (var reader = XmlReader.Create(entry.Open())) {
					int inText = 0, inTabs = 0;
					while (reader.Read()) {
						if (reader.NodeType == XmlNodeType.Element) {
							if (reader.LocalName == textName && !reader.IsEmptyElement) { inText++; }
							else if (reader.LocalName == "tabs" && !reader.IsEmptyElement) { inTabs++; }
							else if (reader.LocalName == tabName && inTabs == 0) { sb.Append('\t'); }
							else if (reader.LocalName == breakName) { sb.AppendLine(); }
							else if (reader.LocalName == spaceName) { sb.Append(' ', int.Parse(reader.GetAttribute("c", reader.NamespaceURI) ?? "1")); }
						} else if (reader.NodeType == XmlNodeType.EndElement) {
							if (reader.LocalName == textName) { inText--; }
							else if (reader.LocalName == "tabs") { inTabs--; }
							else if (paras.Contains(reader.LocalName)) { sb.AppendLine(); }
						} else if (textName == null ? (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.SignificantWhitespace)
							: (inText > 0 && reader.HasValue)) {
							sb.Append(reader.Value);
						}
					}
				}
			}
			return sb.ToString();
		}

		// One line per sheet row, cells separated by tabs; shared strings are looked up by index.
		private static string Excel(ZipArchive zip) {
			var shared = new List<string>();
			if (zip.GetEntry("xl/sharedStrings.xml") != null) {
				foreach (XmlNode si in Load(zip, "xl/sharedStrings.xml").DocumentElement.ChildNodes) {
					if (si.LocalName != "si") { continue; }
					// Phonetic runs (rPh) are not part of the cell text.
					shared.Add(string.Concat(si.SelectNodes(".//*[local-name()='t' and not(ancestor::*[local-name()='rPh'])]").Cast<XmlNode>().Select(t => t.InnerText)));
				}
			}
			var sb = new StringBuilder();
			foreach (var name in Numbered(zip, "xl/worksheets/sheet")) {
				foreach (XmlNode row in Load(zip, name).SelectNodes("//*[local-name()='row']")) {
					var cells = new List<string>();
					foreach (XmlNode c in row.SelectNodes("*[local-name()='c']")) {
						var t = c.Attributes["t"]?.Value;
						var v = c.SelectSingleNode("*[local-name()='v']")?.InnerText;
						cells.Add(t == "s" && v != null ? shared[int.Parse(v)] :
							t == "inlineStr" ? c.SelectSingleNode("*[local-name()='is']")?.InnerText :
							v);
					}
					sb.AppendLine(string.Join("\t", cells));
				}
			}
			return sb.ToString();
		}
	}
}
