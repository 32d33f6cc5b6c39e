/*
 * Computes the file's hash over its bytes as lowercase hex into file.Result, after filling
 * file.Lines from the text. The file is opened read-only with ReadWrite sharing; if opening or
 * hashing fails, a single match built from the exception message is yielded and its Location and
 * LineText are copied to Result and Remarks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using TresGrep.src.result;

namespace TresGrep.src.grep {
	class HashInspect : Grep {
		HashAlgorithm hash;
		internal HashInspect(HashAlgorithm hash) {
			this.hash = hash;
		}

		internal override IEnumerable<GrepMatch.Match> Execute(GrepFile file, string text) {
			file.Lines = this.Scan(text);
			FileInfo fileInfo = file.FileInfo as FileInfo;
			GrepMatch.Match match = null;
			try {
				byte[] digest;
				using (FileStream stream = fileInfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					digest = hash.ComputeHash(stream);
				}
				StringBuilder sb = new StringBuilder();
				foreach(byte b in digest) {
					sb.Append(b.ToString("x2"));
				}
				file.Result = sb.ToString();
			} catch (Exception e) {
				match = new GrepMatch.Match((int)fileInfo.Length, 0, 0, e.Message.Length, e.Message) {
					Location = "ハッシュ算出エラー",
				};
				file.Result = match.Location;
				file.Remarks = match.LineText;
			}
			if (match != null) {
				yield return match;
			}
		}
	}
}
