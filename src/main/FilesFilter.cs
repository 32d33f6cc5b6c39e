/*
 * Named filters that choose which files of a grep result are listed, offered through Values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using TresGrep.src.common;
using TresGrep.src.result;

namespace TresGrep.src.main {
	internal class FilesFilter:TypeSafeEnum {
		private readonly Func<GrepFile,bool> Filter;
		internal static bool Available(GrepResult r) {
			return(r!=null&&r.Matches.Count>0&&r.Completed!=null);
		}
		private FilesFilter(string name,Func<GrepFile,bool> f):base(name) {
			this.Filter=f;
		}
		internal IList<GrepFile> Files(GrepResult r) {
			if(r==null) {
				return new GrepFile[] {};
			}
			// The predicate applies only to a completed result with matches; otherwise, or for the
			// entry with a null filter, every file is returned unchanged.
			return Available(r) && this.Filter!=null ? r.Files.Where(this.Filter).ToList() : r.Files;
		}
		internal static readonly FilesFilter[] Values=new FilesFilter[] {
			new FilesFilter("全ファイル表示",null),
			new FilesFilter("検索したファイルのみ表示",f => (f.GrepMatch!=null)),
			new FilesFilter("結果ありファイルのみ表示",f => (f.GrepMatch!=null && f.GrepMatch.Length>0)),
		};
	}
}
