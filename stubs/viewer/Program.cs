// Stand-in for an outside viewer or editor .exe (a text editor, binary editor, archiver or
// image viewer) that TresGrep registers and starts with the file path and the optional
// read-only and line/column options (src/viewer/ExtViewer.cs, Open and Execute). It opens
// nothing: it appends one line to a log, its arguments as it received them, separated by
// tabs, and exits with 0. The log is the file named by the environment variable VIEWER_LOG,
// or else viewer.log beside this exe.
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Viewer {
	internal static class Program {
		private static int Main(string[] args) {
			string log = Environment.GetEnvironmentVariable("VIEWER_LOG");
			if (string.IsNullOrEmpty(log)) {
				log = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "viewer.log");
			}
			// One write per line, in append mode, so viewers started at the same time do not mix
			// their lines.
			byte[] line = new UTF8Encoding(false).GetBytes(string.Join("\t", args) + "\n");
			using (var stream = new FileStream(log, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) {
				stream.Write(line, 0, line.Length);
			}
			return 0;
		}
	}
}
