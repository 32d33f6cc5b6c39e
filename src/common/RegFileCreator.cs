using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TresGrep.src.common {
	/// <summary>
	/// Builds a registry file (*.reg, "Windows Registry Editor Version 5.00") for reg.exe import.
	/// </summary>
	internal class RegFileCreator {
		/// <summary>
		/// Key paths in the order first given. A null value list marks a key to delete with all its
		/// subkeys.
		/// </summary>
		private readonly List<string> Keys = new List<string>();
		private readonly Dictionary<string, List<KeyValuePair<string, object>>> Values = new Dictionary<string, List<KeyValuePair<string, object>>>();

		/// <summary>
		/// Adds a value under the key. A null name sets the key's default value ("@"). Values are
		/// written as strings (REG_SZ).
		/// </summary>
		internal void Add(string keyPath, KeyValuePair<string, object> nameValue) {
			List<KeyValuePair<string, object>> values;
			if (!Values.TryGetValue(keyPath, out values)) {
				Keys.Add(keyPath);
			}
			if (values == null) {
				values = new List<KeyValuePair<string, object>>();
				Values[keyPath] = values;
			}
			values.Add(nameValue);
		}

		/// <summary>
		/// Marks the key for deletion, written as "[-key]".
		/// </summary>
		internal void Remove(string keyPath) {
			if (!Values.ContainsKey(keyPath)) {
				Keys.Add(keyPath);
			}
			Values[keyPath] = null;
		}

		/// <summary>
		/// Writes the file in UTF-16LE with a BOM and CRLF line ends, as regedit writes version 5.00
		/// files.
		/// </summary>
		internal void Save(string regFilePath) {
			var sb = new StringBuilder();
			sb.Append("Windows Registry Editor Version 5.00\r\n");
			foreach (string key in Keys) {
				sb.Append("\r\n");
				var values = Values[key];
				if (values == null) {
					sb.Append("[-" + key + "]\r\n");
					continue;
				}
				sb.Append("[" + key + "]\r\n");
				foreach (var value in values) {
					sb.Append(value.Key == null ? "@" : Quote(value.Key));
					sb.Append("=");
					sb.Append(Quote(Convert.ToString(value.Value)));
					sb.Append("\r\n");
				}
			}
			File.WriteAllText(regFilePath, sb.ToString(), Encoding.Unicode);
		}

		// "C:\a" → "\"C:\\a\"": backslashes and quotes are escaped inside the quotes.
		private static string Quote(string s) {
			return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}
	}
}
