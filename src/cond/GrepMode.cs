/*
 * Defines the fixed set of search modes as a type-safe enum. Each entry pairs a display name with
 * a factory that turns a KeywordCond into a Grep, the kind of entries it looks for, and the
 * DisplayMode for its results. Entries built through the nested Regex subclass always target files
 * and report RequiresKeyword as true. The remaining entries cover scanning, line inspection and
 * hash computation, and the three scanning modes produce a null Grep.
 */
using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using TresGrep.src.grep;
using TresGrep.src.result;

namespace TresGrep.src.cond
{
	//--------------------------------

	class GrepMode : common.TypeSafeEnum
	{
		/// <summary>
		/// Flag values: the combined member is 1 | 2 = 3, so it carries both of the other members'
		/// bits.
		/// </summary>
		internal enum FindTargetEnum
		{
			ファイル = 1,
			発見フォルダ = 2,
			ファイルとフォルダ = 1 | 2,
		};

		/// <summary>
		/// Inside GrepMode the name Regex resolves to the nested subclass, not
		/// System.Text.RegularExpressions.Regex, so each new Regex(...) here creates a keyword
		/// mode; array order is the order exposed by Values.
		/// </summary>
		public static readonly GrepMode[] Values = new GrepMode[] {
			new Regex("通常検索", c => new LineGrep(c, true), DisplayMode.Match),
			new Regex("行集約検索", c => new LineGrep(c, false), DisplayMode.Line),
			new Regex("行またぎ検索", c => new MultiLineGrep(c
					, RegexOptions.Multiline | RegexOptions.Singleline), DisplayMode.Match),
			new Regex("行またぎ厳密検索", c => new MultiLineGrep(c, RegexOptions.Multiline), DisplayMode.Match),

			new Regex("鬼雲検索", c => new OnigLineGrep(c, true), DisplayMode.Match),
			new Regex("鬼雲行集約検索", c => new OnigLineGrep(c, false), DisplayMode.Line),
			new Regex("鬼雲行またぎ検索", c => new OnigMultiLineGrep(c
					, RegexOptions.Multiline | RegexOptions.Singleline), DisplayMode.Match),
			new Regex("鬼雲行跨厳密検索", c => new OnigMultiLineGrep(c, RegexOptions.Multiline), DisplayMode.Match),
			new Regex("鬼雲行またぎ検索R", c => new OnigMultiLineGrep(c
					, RegexOptions.Multiline | RegexOptions.Singleline, true), DisplayMode.Match),
			new Regex("鬼雲行跨厳密検索R", c => new OnigMultiLineGrep(c, RegexOptions.Multiline, true), DisplayMode.Match),

			Scan = new GrepMode("ファイル探索", FindTargetEnum.ファイル, c => null, DisplayMode.None),
			new GrepMode("フォルダも探索", FindTargetEnum.ファイルとフォルダ, c => null, DisplayMode.None),
			new GrepMode("フォルダのみ探索", FindTargetEnum.発見フォルダ, c => null, DisplayMode.None),
			new GrepMode("改行インデント検査", FindTargetEnum.ファイル, c => new LineInspect(), DisplayMode.Indent),

			new GrepMode("MD5ハッシュ算出", FindTargetEnum.ファイル
					, c => new HashInspect(HashAlgorithm.Create("MD5")), DisplayMode.Hash),
			new GrepMode("CRC32算出", FindTargetEnum.ファイル
					, c => new HashInspect(new CRC32()), DisplayMode.Hash),
			new GrepMode("SHA-1算出", FindTargetEnum.ファイル
					, c => new HashInspect(HashAlgorithm.Create("SHA1")), DisplayMode.Hash),
			new GrepMode("SHA-256算出", FindTargetEnum.ファイル
					, c => new HashInspect(HashAlgorithm.Create("SHA256")), DisplayMode.Hash),
			new GrepMode("SHA-384算出", FindTargetEnum.ファイル
					, c => new HashInspect(HashAlgorithm.Create("SHA384")), DisplayMode.Hash),
			new GrepMode("SHA-512算出", FindTargetEnum.ファイル
					, c => new HashInspect(HashAlgorithm.Create("SHA512")), DisplayMode.Hash),
		};
		/// <summary>
		/// This default is never kept, because the only constructor assigns FindTarget.
		/// </summary>
		public readonly FindTargetEnum FindTarget = FindTargetEnum.ファイル;
		/// <summary>
		/// Gets null for the three scanning modes, so a caller of Create gets no Grep for those
		/// entries.
		/// </summary>
		public readonly Func<KeywordCond, Grep> Create;
		/// <summary>
		/// Assigned inside the Values initializer; since this declaration has no initializer of its
		/// own, that assignment stands, and adding one here would overwrite it.
		/// </summary>
		public static readonly GrepMode Scan;
		public readonly DisplayMode DisplayMode;
		/// <summary>
		/// True exactly for the first ten entries of Values, the ones built through the nested
		/// Regex class.
		/// </summary>
		public bool RequiresKeyword { get { return this is Regex; } }

		//--------------------------------

		private GrepMode(string name, FindTargetEnum FindTarget, Func<KeywordCond, Grep> Create, DisplayMode DisplayMode)
				: base(name)
		{
			this.FindTarget = FindTarget;
			this.Create = Create;
			this.DisplayMode = DisplayMode;
		}

		//--------------------------------

		class Regex : GrepMode
		{
			/// <summary>
			/// Fixes FindTarget to files, so keyword modes never search folders.
			/// </summary>
			internal Regex(string name, Func<KeywordCond, Grep> Create, DisplayMode DisplayMode)
					: base(name, FindTargetEnum.ファイル, Create, DisplayMode) {
			}
		}
	}
}
