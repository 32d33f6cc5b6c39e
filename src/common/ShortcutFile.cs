using System;
using System.IO;
using System.Text;

namespace TresGrep.src.common {
	/// <summary>
	/// Windows shortcut (.lnk) files. The target and arguments are read from the file itself
	/// (the Shell Link binary format); shortcuts cannot be created here.
	/// </summary>
	internal static class ShortcutFile {
		internal static bool IsShortcutFile(string path) {
			return path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The path of the shortcut named name in dir. The Start menu flag does not change it: the
		/// shortcut is looked for only under its fixed name in dir.
		/// </summary>
		internal static string GetFullPath(string dir, string name, bool startMenu) {
			return Path.Combine(dir, name + ".lnk");
		}

		/// <summary>
		/// Returns an error message, or null on success. No shortcut can be made on this host, so
		/// this always returns the message.
		/// </summary>
		internal static string Create(string dir, string name, string target, int iconIndex, string description) {
			return "ショートカットを作成できません：" + GetFullPath(dir, name, false);
		}

		/// <summary>
		/// Returns an error message, or null on success.
		/// </summary>
		internal static string Delete(string path) {
			try {
				File.Delete(path);
				return null;
			} catch (Exception e) {
				return e.Message;
			}
		}

		/// <summary>
		/// The local target path of the shortcut, or "" when the file is missing, unreadable or
		/// points elsewhere than a local path. Never throws.
		/// </summary>
		internal static string ToRealPath(string path) {
			return Read(path, false);
		}

		/// <summary>
		/// The command line arguments stored in the shortcut, or "".
		/// </summary>
		internal static string GetArguments(string path) {
			return Read(path, true);
		}

		static string Read(string path, bool arguments) {
			try {
				byte[] b = File.ReadAllBytes(path);
				// ShellLinkHeader: HeaderSize 0x4C, LinkFlags at 0x14.
				if (BitConverter.ToInt32(b, 0) != 0x4C) {
					return "";
				}
				int flags = BitConverter.ToInt32(b, 0x14);
				int pos = 0x4C;
				if ((flags & 0x01) != 0) {		// HasLinkTargetIDList
					pos += 2 + BitConverter.ToUInt16(b, pos);
				}
				string target = "";
				if ((flags & 0x02) != 0) {		// HasLinkInfo
					// VolumeIDAndLocalBasePath: LocalBasePath followed by CommonPathSuffix,
					// with Unicode offsets when the LinkInfo header has them.
					if ((BitConverter.ToInt32(b, pos + 8) & 0x01) != 0) {
						target = BitConverter.ToInt32(b, pos + 4) >= 0x24
								? ReadString(b, pos + BitConverter.ToInt32(b, pos + 28), true) + ReadString(b, pos + BitConverter.ToInt32(b, pos + 32), true)
								: ReadString(b, pos + BitConverter.ToInt32(b, pos + 16), false) + ReadString(b, pos + BitConverter.ToInt32(b, pos + 24), false);
					}
					pos += BitConverter.ToInt32(b, pos);
				}
				if (!arguments) {
					return target;
				}
				// StringData: NAME, RELATIVE_PATH, WORKING_DIR, then COMMAND_LINE_ARGUMENTS, each
				// present only when its flag is set.
				bool unicode = (flags & 0x80) != 0;
				for (int flag = 0x04; flag <= 0x20; flag <<= 1) {
					if ((flags & flag) != 0) {
						int length = BitConverter.ToUInt16(b, pos) * (unicode ? 2 : 1);
						pos += 2;
						if (flag == 0x20) {
							return (unicode ? Encoding.Unicode : Encoding.Default).GetString(b, pos, length);
						}
						pos += length;
					}
				}
				return "";
			} catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// A NUL-terminated string at pos, UTF-16 or in the system code page.
		/// </summary>
		static string ReadString(byte[] b, int pos, bool unicode) {
			int end = pos;
			if (unicode) {
				while (b[end] != 0 || b[end + 1] != 0) { end += 2; }
				return Encoding.Unicode.GetString(b, pos, end - pos);
			}
			while (b[end] != 0) { end++; }
			return Encoding.Default.GetString(b, pos, end - pos);
		}
	}
}
