using System;
using Hnx8.ReadJEnc;
using TresGrep.src.common;

namespace TresGrep.src.result {
	/// <summary>
	/// File formats for saving a result: the export it uses, the file extension and the encoding
	/// the file is written in.
	/// </summary>
	internal class ExportFileType : TypeSafeEnum {

		internal static readonly ExportFileType[] Values = {
			new ExportFileType("Tab区切り形式", ".tsv", CharCode.UTF8, r => new ExportMode.TSV(r, true)),
			new ExportFileType("UnixGrep風形式", ".txt", CharCode.UTF8, r => new ExportMode.Text()),
		};

		internal readonly string Extension;
		internal readonly CharCode CharCode;
		private readonly Func<GrepResult, ExportMode> exportMode;

		private ExportFileType(string name, string extension, CharCode charCode, Func<GrepResult, ExportMode> exportMode)
			: base(name) {
			Extension = extension;
			CharCode = charCode;
			this.exportMode = exportMode;
		}

		internal ExportMode ExportMode(GrepResult r) {
			return exportMode(r);
		}
	}
}
