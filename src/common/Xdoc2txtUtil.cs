/*
 * Extracts searchable text from files for the grep: it locates and runs the external converter
 * xdoc2txt for configured office-document extensions, and otherwise decodes binary or image files
 * with a fixed encoding. Xdoc2txt reads its executable path, options and extension map from
 * Settings, and FileReader keeps an instance only when a usable executable was found. OfficeFile
 * and ReadJEnc are fixed lists pairing labels with values; OfficeFile entries double as the
 * CharCode returned for converted files. Binary holds cloned encodings whose decoder turns
 * undecodable bytes into newlines.
 */
using Hnx8.ReadJEnc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using TresGrep.Properties;
namespace TresGrep.src.common
{
	internal class Xdoc2txtUtil
	{
		internal const string Url = "http://ebstudio.info/home/xdoc2txt.html";

		internal const string XDOC2TXT_FILENAME = "xdoc2txt.exe";

		internal static string Default {
			get {
				// Appends the file name directly to whatever PathUtil.GetDirectoryName returns for
				// the entry assembly's location.
				return PathUtil.GetDirectoryName(Assembly.GetEntryAssembly().Location) + XDOC2TXT_FILENAME;
			}
		}

		/// <summary>
		/// Finds the public static CharCode.Text field whose Name equals name exactly
		/// (case-sensitive); when none matches, UTF8N is returned instead of null.
		/// </summary>
		internal static CharCode.Text ParseCharCode(string name)
		{
			FieldInfo[] fields = typeof(CharCode).GetFields(BindingFlags.Static | BindingFlags.Public);
			for (int i = 0; i < fields.Length; i++)
			{
				FieldInfo fieldInfo = fields[i];
				if (fieldInfo.FieldType == typeof(CharCode.Text))
				{
					CharCode.Text charCode = fieldInfo.GetValue(null) as CharCode.Text;
					if (charCode.Name == name)
					{
						return charCode;
					}
				}
			}
			return CharCode.UTF8N;
		}

		internal class Xdoc2txt
		{
			/// <summary>
			/// Stays null when the executable is missing, misnamed or its version can't be read;
			/// FileReader treats a null Path as meaning no converter is available.
			/// </summary>
			internal readonly string Path;

			internal readonly string Option;

			internal readonly bool IFilter;

			internal readonly Dictionary<string, OfficeFile> Extension;

			internal const int WaitForExit = 20000;

			internal Xdoc2txt() : this(Properties.Settings.Default.Xdoc2txt_Path)
			{
			}

			/// <summary>
			/// An empty path falls back to the copy next to the entry assembly. The extension map
			/// is built even when the executable is rejected.
			/// </summary>
			internal Xdoc2txt(string path)
			{
				if (string.IsNullOrEmpty(path))
				{
					path = Xdoc2txtUtil.Default;
				}
				// Only the last segment after the directory separator is compared, in lower case,
				// so "C:\tools\XDOC2TXT.EXE" is accepted but a renamed copy is not.
				if (path != null && File.Exists(path) && path.Substring(path.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1).ToLower() == XDOC2TXT_FILENAME)
				{
					try
					{
						// Major version 2 or later turns on IFilter support, which adds "-u" to
						// the default options and allows the IFilter extension list below.
						bool ifilter = FileVersionInfo.GetVersionInfo(path).FileMajorPart >= 2;
						this.Path = path;
						this.Option = (string.IsNullOrEmpty(Settings.Default.Xdoc2txt_Option) ? (ifilter ? "-u -x -g=0" : "-x -g=0") : Settings.Default.Xdoc2txt_Option);
						this.IFilter = ifilter;
					}
					catch (Exception) {}
				}
				this.Extension = new Dictionary<string, OfficeFile>();
				// Each configured extension is matched case-insensitively against OfficeFile.All
				// and stored under the list's own lower-case spelling; unknown extensions are
				// ignored.
				string[] extensions = Settings.Default.Xdoc2txt_Extension.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < extensions.Length; i++)
				{
					string extension = extensions[i];
					OfficeFile[] all = OfficeFile.All;
					for (int j = 0; j < all.Length; j++)
					{
						OfficeFile officeFile = all[j];
						if (string.Equals(extension, officeFile.Extension, StringComparison.OrdinalIgnoreCase))
						{
							this.Extension[officeFile.Extension] = officeFile;
							break;
						}
					}
				}
				if (this.IFilter)
				{
					extensions = Settings.Default.Xdoc2txt_IFilterExts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < extensions.Length; i++)
					{
						string extension = extensions[i];
						// Entries without a leading dot are skipped; accepted ones are lower-cased
						// and override any earlier mapping for the same extension.
						if (extension.StartsWith("."))
						{
							this.Extension[extension.ToLower()] = OfficeFile.IFilter;
						}
					}
				}
				// If nothing was mapped, the entries of All built with IsDefault true (the .pdf to
				// .odg rows) are used.
				if (this.Extension.Count == 0)
				{
					OfficeFile[] all = OfficeFile.All;
					for (int j = 0; j < all.Length; j++)
					{
						OfficeFile officeFile = all[j];
						if (officeFile.IsDefault)
						{
							this.Extension[officeFile.Extension] = officeFile;
						}
					}
				}
			}

			/// <summary>
			/// Returns the converter's standard output, or null on timeout, a nonzero exit code or
			/// empty output.
			/// </summary>
			internal string Read(string path, OfficeFile code)
			{
				ProcessStartInfo procStartInfo = new ProcessStartInfo(this.Path);
				// The IFilter entry is detected by reference identity. With IFilter support and
				// default options this yields: -u -x -g=0 -i "C:\docs\a.txt".
				procStartInfo.Arguments = this.Option + (((object)code == (object)OfficeFile.IFilter) ? " -i " : "") + " \"" + path + "\"";
				procStartInfo.CreateNoWindow = true;
				procStartInfo.UseShellExecute = false;
				procStartInfo.RedirectStandardOutput = true;
				string result;
				using (Process process = Process.Start(procStartInfo))
				{
					// Standard output is read to the end before waiting; waiting first could block
					// if the converter fills the pipe and stalls. The read is capped at WaitForExit
					// ms (20000 = 20 s); a converter that stalls longer is killed and fails.
					var output = process.StandardOutput.ReadToEndAsync();
					if (!output.Wait(Xdoc2txtUtil.Xdoc2txt.WaitForExit))
					{
						process.Kill();
						return null;
					}
					result = output.Result;
					// The wait is capped the same way; ExitCode is still read afterwards, and on a
					// process that has not exited that call throws.
					process.WaitForExit(Xdoc2txtUtil.Xdoc2txt.WaitForExit);
					if (process.ExitCode == 0 && result.Length > 0)
					{
						return result;
					}
				}
				return null;
			}
		}

		internal class OfficeFile : CharCode, ITypeSafeEnum
		{
			/// <summary>
			/// The second argument is the CharCode name; ToString strips its "!" for display.
			/// Entries without the fourth argument have IsDefault false.
			/// </summary>
			internal static readonly OfficeFile[] All = new OfficeFile[] {
				new OfficeFile(".pdf", "!PDF", "!PDFドキュメント", true),
				new OfficeFile(".doc", "!Word", "!MS-Word", true),
				new OfficeFile(".docx", "!Word", "!MS-Word2007", true),
				new OfficeFile(".docm", "!Word", "!MS-Word2007", true),
				new OfficeFile(".xls", "!Excel", "!MS-Excel", true),
				new OfficeFile(".xlsx", "!Excel", "!MS-Excel2007", true),
				new OfficeFile(".xlsm", "!Excel", "!MS-Excel2007", true),
				new OfficeFile(".ppt", "!PPT", "!MS-PowerPoint", true),
				new OfficeFile(".pptx", "!PPT", "!MS-PowerPoint2007", true),
				new OfficeFile(".pptm", "!PPT", "!MS-PowerPoint2007", true),
				new OfficeFile(".rtf", "!RichTxt", "!リッチテキスト", true),
				new OfficeFile(".eml", "!EMAIL", "!EMAIL", true),
				new OfficeFile(".html", "!HTML", "!HTML", true),
				new OfficeFile(".mht", "!HTML", "!HTML", true),
				new OfficeFile(".sxw", "!OOoFile", "!OpenOffice-Writer", true),
				new OfficeFile(".sxc", "!OOoFile", "!OpenOffice-Calc", true),
				new OfficeFile(".sxi", "!OOoFile", "!OpenOffice-Impress", true),
				new OfficeFile(".sxd", "!OOoFile", "!OpenOffice-Draw", true),
				new OfficeFile(".odt", "!OpenDoc", "!ODF-Text", true),
				new OfficeFile(".ods", "!OpenDoc", "!ODF-Spreadsheet", true),
				new OfficeFile(".odp", "!OpenDoc", "!ODF-Presentation", true),
				new OfficeFile(".odg", "!OpenDoc", "!ODF-Graphics", true),
				new OfficeFile(".jaw", "!JS1Taro", "!JS一太郎ver5"),
				new OfficeFile(".jtw", "!JS1Taro", "!JS一太郎ver5"),
				new OfficeFile(".jbw", "!JS1Taro", "!JS一太郎ver6"),
				new OfficeFile(".juw", "!JS1Taro", "!JS一太郎ver6"),
				new OfficeFile(".jfw", "!JS1Taro", "!JS一太郎ver7"),
				new OfficeFile(".jvw", "!JS1Taro", "!JS一太郎ver7"),
				new OfficeFile(".jtd", "!JS1Taro", "!JS一太郎"),
				new OfficeFile(".jtt", "!JS1Taro", "!JS一太郎"),
				new OfficeFile(".oas", "!Oasys", "!富士通Oasys"),
				new OfficeFile(".oa2", "!Oasys", "!富士通Oasys"),
				new OfficeFile(".oa3", "!Oasys", "!富士通Oasys"),
				new OfficeFile(".bun", "!Matsu", "!K3-松"),
				new OfficeFile(".wj2", "!Lotus", "!Lotus123"),
				new OfficeFile(".wj3", "!Lotus", "!Lotus123"),
				new OfficeFile(".wk3", "!Lotus", "!Lotus123"),
				new OfficeFile(".wk4", "!Lotus", "!Lotus123"),
				new OfficeFile(".123", "!Lotus", "!Lotus123"),
				new OfficeFile(".wri", "!WinWrit", "!Windows3.1Write")
			};

			/// <summary>
			/// Its Extension is a label rather than a real extension; it is mapped only as a value
			/// for IFilter extensions and recognised by reference in Xdoc2txt.Read.
			/// </summary>
			internal static readonly OfficeFile IFilter = new OfficeFile("その他", "!IFilter", "!iFilter抽出ファイル");

			internal readonly string Extension;

			internal readonly bool IsDefault;

			public string Name {
				get {
					return Extension;
				}
			}

			public override string ToString()
			{
				// Example: ".docx" with name "!Word" shows as ".docx - Word".
				return Extension + " - " + base.Name.Trim(new char[] { '!' });
			}

			private OfficeFile(string Extension, string name, string text) : base(name, 0, null)
			{
				this.Extension = Extension;
			}

			private OfficeFile(string Extension, string name, string text, bool IsDefault) : base(name, 0, null)
			{
				this.Extension = Extension;
				this.IsDefault = IsDefault;
			}
		}

		internal class Binary
		{
			internal readonly Encoding Encoding;

			internal readonly Encoding UTF16;

			internal readonly bool Image;

			/// <summary>
			/// Candidate single-byte and multibyte character codes, yielded lazily in the order
			/// listed.
			/// </summary>
			internal static IEnumerable<CharCode.Text> Binary1ByteCharCode()
			{
				yield return CharCode.UTF8N;
				yield return CharCode.ANSI;
				yield return CharCode.SJIS;
				yield return CharCode.EUC;
				yield return CharCode.EUCH;
				yield return CharCode.JIS;
				yield return CharCode.JIS50222;
				yield return CharCode.JISH;
				yield return CharCode.ISOKR;
				yield return CharCode.BIG5TW;
				yield return CharCode.EUCTW;
				yield return CharCode.GB18030;
				yield return CharCode.UHCKR;
				yield return CharCode.CP1250;
				yield return CharCode.CP1251;
				yield return CharCode.CP1253;
				yield return CharCode.CP1254;
				yield return CharCode.CP1255;
				yield return CharCode.CP1256;
				yield return CharCode.CP1257;
				yield return CharCode.CP1258;
				yield return CharCode.TIS620;
				yield break;
			}

			internal Binary(CharCode.Text c, bool UTF16, bool Image)
			{
				// The encoding is cloned before its DecoderFallback is changed, because encodings
				// returned by the framework are often read-only and the shared instance would be
				// altered for every user.
				this.Encoding = c.GetEncoding().Clone() as Encoding;
				// Bytes that can't be decoded become "\n", so binary garbage splits the text into
				// lines instead of throwing.
				this.Encoding.DecoderFallback = new DecoderReplacementFallback("\n");
				FileType.JAVABIN.GetEncoding().DecoderFallback = this.Encoding.DecoderFallback;
				// UTF16 is left null unless requested, and uses the same newline fallback.
				if (UTF16)
				{
					this.UTF16 = (CharCode.UTF16.GetEncoding().Clone() as Encoding);
					this.UTF16.DecoderFallback = this.Encoding.DecoderFallback;
				}
				this.Image = Image;
			}
		}

		internal class FileReader : Hnx8.ReadJEnc.FileReader
		{
			protected Xdoc2txtUtil.Binary Binary;

			protected Xdoc2txtUtil.Xdoc2txt Xdoc2txt;

			protected FileInfo file;

			/// <summary>
			/// The size limit is MB × 1,000,000 computed in long, then clamped: 3000 MB gives
			/// 3,000,000,000, which becomes int.MaxValue (2,147,483,647).
			/// </summary>
			internal FileReader(Xdoc2txtUtil.Binary Binary, bool Xdoc2txt) : base((int)Math.Min((long)Settings.Default.Grep_MaxFilesizeMB * 1000 * 1000, int.MaxValue))
			{
				this.Binary = Binary;
				if (Xdoc2txt)
				{
					Xdoc2txtUtil.Xdoc2txt xdoc2txt = new Xdoc2txtUtil.Xdoc2txt();
					this.Xdoc2txt = ((xdoc2txt.Path == null) ? null : xdoc2txt);
				}
			}

			public override CharCode Read(FileInfo file)
			{
				// Stored before base.Read so that GetPreamble, which reads this field, sees the
				// current file.
				this.file = file;
				CharCode charCode = base.Read(file);
				// Binary files, and images when Binary.Image is set, are decoded into text with
				// the detected encoding, or Binary's fallback encoding when there is none.
				if (this.Binary != null && (charCode is FileType.Bin || (charCode is FileType.Image && this.Binary.Image)))
				{
					try
					{
						Encoding encoding = charCode.GetEncoding() ?? this.Binary.Encoding;
						this.text = encoding.GetString(this.Bytes, 0, base.Length);
					}
					catch (DecoderFallbackException)
					{
						// A decoding failure reports the file as a read error rather than
						// returning partial text.
						return FileType.READERROR;
					}
				}
				return charCode;
			}

			protected override CharCode GetPreamble(long Length)
			{
				if (this.Xdoc2txt != null)
				{
					// When a mapped extension converts to non-null text, the OfficeFile itself is
					// returned as the file's code and the bytes are not examined.
					string extension = file.Extension.ToLower();
					if (this.Xdoc2txt.Extension.ContainsKey(extension))
					{
						Xdoc2txtUtil.OfficeFile officeFile = this.Xdoc2txt.Extension[extension];
						this.text = this.Xdoc2txt.Read(file.FullName, officeFile);
						if (this.text != null)
						{
							return officeFile;
						}
					}
				}
				CharCode preamble = base.GetPreamble(Length);
				// Returns null instead of a binary or image type only when Binary is configured to
				// decode that kind of file; otherwise the base result passes through.
				if (this.Binary == null || (!(preamble is FileType.Bin) && (!(preamble is FileType.Image) || !this.Binary.Image)))
				{
					return preamble;
				}
				return null;
			}

			protected string GetString(Encoding Encoding, int startPos)
			{
				try
				{
					// A startPos past the end yields null; startPos equal to Length yields an
					// empty string.
					if (base.Length < startPos)
					{
						return null;
					}
					return Encoding.GetString(this.Bytes, startPos, base.Length - startPos);
				}
				catch (DecoderFallbackException)
				{
					return null;
				}
			}
		}

		internal class ReadJEnc : TypeSafeEnum<Hnx8.ReadJEnc.ReadJEnc>
		{
			/// <summary>
			/// Pairs each display label with a Hnx8.ReadJEnc detector instance; the list order is
			/// the order of the entries.
			/// </summary>
			internal static readonly ReadJEnc[] All = new ReadJEnc[] {
				new ReadJEnc("日本語", Hnx8.ReadJEnc.ReadJEnc.JP),
				new ReadJEnc("欧文（西欧）", Hnx8.ReadJEnc.ReadJEnc.ANSI),
				new ReadJEnc("繁体字中国語", Hnx8.ReadJEnc.ReadJEnc.TW),
				new ReadJEnc("簡体字中国語", Hnx8.ReadJEnc.ReadJEnc.CN),
				new ReadJEnc("ハングル", Hnx8.ReadJEnc.ReadJEnc.KR),
				new ReadJEnc("中欧東欧言語", Hnx8.ReadJEnc.ReadJEnc.CP1250),
				new ReadJEnc("キリル言語", Hnx8.ReadJEnc.ReadJEnc.CP1251),
				new ReadJEnc("ギリシャ語", Hnx8.ReadJEnc.ReadJEnc.CP1253),
				new ReadJEnc("トルコ語", Hnx8.ReadJEnc.ReadJEnc.CP1254),
				new ReadJEnc("ヘブライ語", Hnx8.ReadJEnc.ReadJEnc.CP1255),
				new ReadJEnc("アラビア語", Hnx8.ReadJEnc.ReadJEnc.CP1256),
				new ReadJEnc("バルト言語", Hnx8.ReadJEnc.ReadJEnc.CP1257),
				new ReadJEnc("ベトナム語", Hnx8.ReadJEnc.ReadJEnc.CP1258),
				new ReadJEnc("タイ語", Hnx8.ReadJEnc.ReadJEnc.TIS620)
			};

			private ReadJEnc(string name, Hnx8.ReadJEnc.ReadJEnc value) : base(name, value) {}
		}
	}
}
