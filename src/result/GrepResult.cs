/*
 * Holds the outcome and counters of one search run and formats them into a one-line status summary
 * through Text. GrepStatus is a fixed set of named states, where each running state carries the
 * state it moves to on success and on abort.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TresGrep.src.cond;
using TresGrep.src.common;

namespace TresGrep.src.result
{
    internal class GrepResult
    {
        #region フィールド
        /// <summary>
        /// volatile, so a write from one thread is seen by readers on other threads.
        /// </summary>
        internal volatile GrepStatus GrepStatus;
        internal bool? Completed;
        internal readonly DateTime StartDateTime = DateTime.Now;
        internal DateTime EndDateTime;

        internal readonly Cond Cond;
        internal readonly string PathRoot;

        internal int TotalFolderCount;          // 検索したフォルダ数
        internal int MatchFolderCount;          // ヒットしたフォルダ数（検索対象数）
        internal bool HasSkippedFolder;         // 対象外のフォルダがあった場合

        internal IList<GrepFile> Files;         // 検索対象（非対象・マッチしなかったものを除外したもの）
        internal int TotalFileCount;            // 検索したファイル数
        internal int MatchFileCount;            // ヒット検索対象（検索マッチ成功数）
        internal long TotalBytes;               // 検索対象となったバイト数
        internal List<GrepMatch> Matches;       // ヒット条件
        internal string Message { get; set; }
        #endregion

        internal GrepResult(Cond Cond, string PathRoot, IList<GrepFile> Files, List<GrepMatch> Matches, GrepStatus GrepStatus)
        {
            this.Cond = Cond;
            this.PathRoot = PathRoot;
            this.Files = Files;
            this.Matches = Matches;
            this.GrepStatus = GrepStatus;
        }

        /// <summary>
        /// Builds the summary from the counters, showing "shown/total" only when the two differ:
        /// e.g. Files.Count 3 with TotalFileCount 10 gives 3/10 before ファイル, while equal counts
        /// show one number.
        /// </summary>
        internal string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder(GrepStatus.Name);
                if (Message != null) sb.Append('(').Append(Message).Append(')');

                // The match count appears when there are matches or the display mode is not None.
                if ((Matches.Count > 0) || (Cond.GrepMode.DisplayMode != DisplayMode.None))
                {
                    sb.Append('　');
                    sb.Append(Cond.GrepMode.DisplayMode.Name);
                    sb.Append(':');
                    sb.Append(XFormat.Format(Matches.Count));
                    sb.Append("件");
                }
                if (MatchFileCount > 0)
                {
                    sb.Append("(");
                    sb.Append(XFormat.Format(MatchFileCount));
                    sb.Append("ファイル)");
                }

                sb.Append('　');
                int inCount = Files.Count;              // 対象ファイル数
                int allCount = TotalFileCount;          // 総検索ファイル数
                if (allCount > 0)
                {
                    sb.Append(XFormat.Format(inCount));
                    if (allCount != inCount)
                    {
                        sb.Append("/");
                        sb.Append(XFormat.Format(allCount));
                    }
                    sb.Append("ファイル");

                    // When folders are also targets the total includes them, so 等 is appended.
                    if (Cond.GrepMode.FindTarget != GrepMode.FindTargetEnum.ファイル)
                    {
                        // 総数＝すべてのファイル＋すべてのフォルダ
                        sb.Append("等");
                    }
                    sb.Append("　");
                }
                if (TotalFolderCount > 0)
                {
                    sb.Append(XFormat.Format(MatchFolderCount));
                    if (TotalFolderCount != MatchFolderCount)
                    {
                        sb.Append("/");
                        sb.Append(XFormat.Format(TotalFolderCount));
                    }
                    // Marks that some folders were skipped.
                    if (HasSkippedFolder) sb.Append("(?)");
                    sb.Append("フォルダ　");
                }

                if (TotalBytes > 0)
                {
                    sb.Append(XFormat.Format(TotalBytes));
                    sb.Append("Byte ");
                }
                return sb.ToString();
            }
        }
    }

    internal class GrepStatus : TypeSafeEnum
    {
        /// <summary>
        /// Null for the end states, which have no successor.
        /// </summary>
        internal readonly GrepStatus Success, Abort;
        private GrepStatus(string name, GrepStatus Success, GrepStatus Abort)
            : base(name)
        {
            this.Success = Success;
            this.Abort = Abort;
        }
        private GrepStatus(string name)
            : base(name) { }

        /// <summary>
        /// The end states are declared first because static fields initialise in textual order, so
        /// the running states below receive non-null successors.
        /// </summary>
        internal static readonly GrepStatus GREP_COMPLETE = new GrepStatus("検索終了");
        internal static readonly GrepStatus GREP_ABORTED = new GrepStatus("検索中断");
        internal static readonly GrepStatus GREPPING = new GrepStatus("検索中", GrepStatus.GREP_COMPLETE, GrepStatus.GREP_ABORTED);

        internal static readonly GrepStatus QUICKGREP_COMPLETE = new GrepStatus("即時検索終了");
        internal static readonly GrepStatus QUICKGREP_ABORTED = new GrepStatus("即時検索中断");
        internal static readonly GrepStatus QUICKGREPPING = new GrepStatus("即時検索中", GrepStatus.QUICKGREP_COMPLETE, GrepStatus.QUICKGREP_ABORTED);

        internal static readonly GrepStatus SCAN_COMPLETE = new GrepStatus("対象ファイル探索終了");
        internal static readonly GrepStatus SCAN_ABORTED = new GrepStatus("対象ファイル探索中断");
        internal static readonly GrepStatus SCANNING = new GrepStatus("対象ファイル探索中", GrepStatus.SCAN_COMPLETE, GrepStatus.SCAN_ABORTED);

        internal static readonly GrepStatus GREP_ERROR = new GrepStatus("検索エラー");

    }
}
