/*
 * Runs one batch text conversion over a list of GrepFile objects on background tasks, reporting
 * progress to a callback and asking the user through message boxes shown on the form's thread. The
 * constructor starts a validation pass straight away that refreshes each file and sets
 * Result.ReadOnly or Result.Detect to true when any file is read-only or was changed. ExecuteAsync
 * awaits that pass, asks whether to clear read-only attributes and whether to include changed
 * files, then runs the main pass: read, subclass Modify, then Save. Every pass goes through
 * ForEachAsync and shares the one Result and CancellationTokenSource. Cancellation, Abort answers
 * and errors all end in Cancel, which marks Result as not completed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Hnx8.ReadJEnc;
using TresGrep.src.result;
using TresGrep.src.common;

namespace TresGrep.src.repl
{
    /// <summary>
    /// T needs a public parameterless constructor because the base creates Result with new T().
    /// </summary>
    public abstract class ConverterBase<T> : IDisposable where T : ConvertResult, new()
    {
        private readonly Form form;
        private readonly IList<GrepFile> files;
        internal readonly T Result;
        internal readonly CancellationTokenSource CancellationTokenSource;
        private readonly Task<bool> validateFileTask;
        /// <summary>
        /// Set only by ExecuteAsync, so Progress calls made by the validation pass before that
        /// point report nothing.
        /// </summary>
        private Action<T> Callback;
        /// <summary>
        /// Minimum gap between callbacks that are not forced.
        /// </summary>
        private const int Interval = 200;      // ミリ秒

        protected abstract string Name { get; }
        /// <summary>
        /// Returns the new text; ExecuteAsync compares it with the input to skip unchanged files,
        /// and damaged is passed through to Save.
        /// </summary>
        protected abstract string Modify(GrepFile f, string text, out string message, out bool damaged, out GrepMatch.Match[] matches);

        internal ConverterBase(Form form, IList<GrepFile> files)
        {
            this.form = form;
            this.files = files;
            Result = new T() { TotalFileCount = files.Count };
            CancellationTokenSource = new CancellationTokenSource();
            // Starts on the thread pool during construction; ReadOnly and Detect stay null unless
            // some file sets them to true, and ExecuteAsync reads non-null as "ask the user".
            validateFileTask = ForEachAsync("対象ファイル確認", f =>
            {
                f.Refresh(false);
                if (f.ReadOnly) Result.ReadOnly = true;
                if (f.Detect) Result.Detect = true;
            });
        }
        /// <summary>
        /// Only requests cancellation; each ForEachAsync loop checks the token before the next
        /// file.
        /// </summary>
        public void Dispose()
        {
            CancellationTokenSource.Cancel();
        }

        internal async Task<bool> ExecuteAsync(Action<T> callback)
        {
            Callback = callback;
            // A failed validation pass has already recorded its state through Cancel.
            if (!await validateFileTask) return false;

            #region 読み取り専用ファイル確認
            if (Result.ReadOnly != null)
            {
                DialogResult dr = MessageBox(
                    "読み取り専用のファイルがあります。"
                    + Environment.NewLine + Name + "しますか？"
                    + Environment.NewLine
                    + Environment.NewLine + "　はい：読み取り専用属性を解除して" + Name + "します。"
                    + Environment.NewLine + "　いいえ：読み取り専用ファイルは処理対象外とします。"
                    , MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (dr == DialogResult.Cancel) { Cancel(Name + "取り止め(読取専用ファイル)"); return false; }
                // Yes gives true and No gives false; false leaves read-only files for the main
                // pass to skip.
                Result.ReadOnly = (dr == DialogResult.Yes);

                if (Result.ReadOnly == true)
                {
                    if (!await ForEachAsync("読み取り専用解除", f =>
                      {
                          // Retry goes round again; Ignore breaks out with the file still
                          // read-only, so the main pass later skips it.
                          while (f.ReadOnly)
                          {
                              try
                              {
                                  f.ReadOnly = false;
                              }
                              catch (Exception ex)
                              {
                                  dr = MessageBox(
                                      "読み取り専用ファイル属性が解除できません。" + Environment.NewLine
                                      + "（" + ex.Message + "）" + Environment.NewLine
                                      + f.FileInfo.FullName + Environment.NewLine
                                      + "　中止：" + Name + "を中止します。" + Environment.NewLine
                                      + "　再試行：もう一度このファイルの属性変更を試みます。" + Environment.NewLine
                                      + "　無視：このファイルは処理対象外としてスキップします。"
                                      , MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
                                  // Thrown without a token, so ForEachAsync shows this message as
                                  // the state.
                                  if (dr == DialogResult.Abort) throw new OperationCanceledException(Name + "中止(読取専用解除失敗)");
                                  else if (dr == DialogResult.Ignore) break;
                              }
                          }
                      })) return false;
                }
            }
            #endregion

            #region 内容更新ファイル確認
            if (Result.Detect != null)
            {
                var dr = ComfirmDetectedFile();
                if (dr == DialogResult.Cancel) { Cancel(Name + "取り止め(内容更新ファイル)"); return false; }
                // If no changed file was seen during validation, Detect stays null and the
                // per-file prompt in the main pass handles files changed later.
                Result.Detect = (dr == DialogResult.Yes);
            }
            #endregion

            bool completed = await ForEachAsync(Name + "実行", f =>
            {
                #region 読み取る
                // A null return means the content could not be read; the loop below handles it.
                string text = f.Refresh(true);

                // Still read-only here only if the user chose No or chose Ignore while clearing
                // the attribute.
                if (f.ReadOnly)
                {
                    // 読み取り専用解除失敗した場合（この時点ではファイルチェック済で読み取り専用になっている……つまり１回はループを回った）
                    f.Remarks = Name + "対象外（読み取り専用）";
                    Result.SkippedFileCount++;
                    return;
                }
                if (f.Detect && Result.Detect == false)
                {
                    // 検索後に内容が変更されたファイルは除外
                    f.Remarks = Name + "対象外（内容更新検知）";
                    Result.SkippedFileCount++;
                    return;
                }
                // Retry reads again; Ignore counts the file as failed and moves on.
                while (text == null)
                {
                    DialogResult dr = MessageBox(
                        (f.Exists ? "ファイル内容が読み出せません。" : "ファイルは移動または削除されました。") + Environment.NewLine
                        + f.FileInfo.FullName + Environment.NewLine
                        + Environment.NewLine + "　中止：" + Name + "を中止します。" + Environment.NewLine
                        + "　再試行：もう一度このファイルの読み出しを試みます。" + Environment.NewLine
                        + "　無視：このファイルは処理対象外とします。（次のファイルへ）"
                        , MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
                    if (dr == DialogResult.Abort) throw new OperationCanceledException(Name + "中止(ファイル読出失敗)");
                    else if (dr == DialogResult.Ignore) { f.Remarks = Name + "失敗（読み出し不能）"; Result.FailedFileCount++; return; }
                    text = f.Refresh(true);
                }

                // Detect is still null only when validation found no changed file; the first one
                // found now prompts once, and the stored answer applies to every later file.
                if (f.Detect && Result.Detect == null)
                {
                    // 検索後に内容が変更されたファイルの依存
                    var dr = ComfirmDetectedFile(f.FileInfo.FullName);
                    Result.Detect = (dr == DialogResult.Yes);
                    // Detect has already been set, but on Cancel the exception ends the pass
                    // anyway.
                    if (dr == DialogResult.Cancel) throw new OperationCanceledException(Name + "中止(内容更新ファイル)");
                    if (!Result.Detect.Value)
                    {
                        // 検索後に内容が変更されたファイルは除外
                        f.Remarks = Name + "対象外（内容更新検知）";
                        Result.SkippedFileCount++;
                        return;
                    }
                }
                #endregion

                #region 置換
                GrepMatch.Match[] matches;
                string message;
                bool damaged; // = true: 変更あり(保存対象）
                string buf = Modify(f, text, out message, out damaged, out matches);
                // EncodingConverter's Modify returns the text unchanged, so this skip would drop
                // every file; its work happens in Save.
                if (!(this is EncodingConverter) && text.Equals(buf))
                {
                    //変更なし
                    f.Remarks = Name + "対象外（内容変更なし）";
                    Result.SkippedFileCount++;
                    return;
                }
                #endregion

                #region 登録
                // Save returns false on Ignore and throws on Abort.
                var saved = Save(f, buf, message, damaged, matches);
                if (saved) Result.SuccessFileCount++;
                else Result.FailedFileCount++;
                #endregion
            });

            // 終了処理
            if (completed) Result.State = Name + "完了";
            // On failure Cancel has already set State, so only Completed and the end time are
            // written here.
            Result.Completed = completed;
            Result.EndDateTime = DateTime.Now;
            // Forced so the final counts always reach the callback.
            Progress(true);
            return completed;
        }

        /// <summary>
        /// Resets ProcessedFileCount, State and StartDateTime for each pass. Exceptions from the
        /// action become a false result rather than escaping.
        /// </summary>
        private Task<bool> ForEachAsync(string state, Action<GrepFile> action)
        {
            Result.ProcessedFileCount = 0;
            Result.State = state + "中";
            Result.StartDateTime = DateTime.Now;
            return Task.Run(() =>
            {
                try
                {
                    CancellationToken token = CancellationTokenSource.Token;
                    foreach (GrepFile f in files)
                    {
                        // Checked between files only, so a file already being processed finishes
                        // first.
                        token.ThrowIfCancellationRequested();
                        action(f);

                        Result.ProcessedFileCount++;
                        Progress(false);
                    }
                    Result.State = state + "終了";
                    return true;
                }
                catch (OperationCanceledException oce)
                {
                    // A token-driven cancellation shows "state中断"; an OperationCanceledException
                    // thrown from a dialog has no cancelled token, so its message becomes the
                    // state.
                    string text = oce.CancellationToken.IsCancellationRequested ? state + "中断" : oce.Message;
                    Cancel(text);
                    return false;
                }
                catch (Exception ex)
                {
                    Program.Log(ex);
                    Cancel(state + "エラー(" + ex.Message + ")");
                    return false;
                }
            }, CancellationTokenSource.Token);
        }

        protected void Cancel(string state)
        {
            // Null or empty keeps the current State.
            if (!string.IsNullOrEmpty(state)) Result.State = state;
            Result.Completed = false;
            Result.EndDateTime = DateTime.Now;
            Progress(true);
        }

        protected virtual DialogResult ComfirmDetectedFile(string filename = null)
        {
            // Without a filename the wording covers the whole batch before the pass; with one it
            // names the single file found during the pass.
            string ss = filename == null ? "検索実行後に更新されているファイルがあります。" : "検索実行後にファイルが更新されています。" + Environment.NewLine + filename;
            return MessageBox(
                ss + Environment.NewLine
                + "このようなファイルも可能な限り" + Name + "しますか？"
                + Environment.NewLine
                + Environment.NewLine + "　はい：テキストファイルはすべて" + Name + "します。"
                + Environment.NewLine + "　いいえ：そのようなファイルは処理対象外とします。"
                , MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Loops until the write succeeds or the user answers Ignore or Abort. An encoding failure
        /// followed by Retry switches to UTF-8 and notes this in the message; any other failure
        /// followed by Retry tries the same write again.
        /// </summary>
        protected virtual bool Save(GrepFile f, string text, string message, bool damaged,  GrepMatch.Match[] matches)
        {
            // Local copy, so the UTF-8 fallback affects only this file.
            var charCode = f.CharCode;
            for (; ; )
            {
                try
                {
                    f.Refresh(text, matches, message, damaged, charCode);
                    return true;
                }
                catch (System.Text.EncoderFallbackException efex)
                {
                    // A surrogate pair is shown as both halves.
                    string ss = (efex.IsUnknownSurrogate()) ? ("『" + efex.CharUnknownHigh + efex.CharUnknownLow + "』") : ("「" + efex.CharUnknown.ToString() + "」");
                    DialogResult dr = MessageBox(
                        (efex.Index + 1).ToString() + "文字目" + ss + "などの文字は、" + Environment.NewLine
                        + "文字エンコード" + charCode.Name + "ではテキスト保存できません。" + Environment.NewLine
                        + f.FileInfo.FullName + Environment.NewLine
                        + Environment.NewLine + "　中止：" + Name + "を中止します。" + Environment.NewLine
                        + "　再試行：UTF-8でこのファイルの保存を試みます。" + Environment.NewLine
                        + "　無視：このファイルは処理対象外とします。（次のファイルへ）"
                        , MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
                    if (dr == DialogResult.Abort) throw new OperationCanceledException(Name + "中止(文字エンコード)");
                    else if (dr == DialogResult.Ignore) { f.Remarks = Name + "失敗（" + charCode.Name + "不可文字）"; return false; }
                    charCode = CharCode.UTF8;
                    message = message + "（" + charCode.Name + "へ変換）";
                    // 繰り返しループしてリトライ
                }
                catch (Exception ex)
                {
                    DialogResult dr = MessageBox(
                        "ファイルを上書きできません。" + Environment.NewLine
                        + "（" + ex.Message + "）" + Environment.NewLine
                        + f.FileInfo.FullName + Environment.NewLine
                        + Environment.NewLine + "　中止：" + Name + "を中止します。" + Environment.NewLine
                        + "　再試行：もう一度このファイルの書き込みを試みます。" + Environment.NewLine
                        + "　無視：このファイルは処理対象外とします。（次のファイルへ）"
                        , MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Exclamation);
                    if (dr == DialogResult.Abort) throw new OperationCanceledException(Name + "中止(上書き不能)");
                    else if (dr == DialogResult.Ignore) { f.Remarks = Name + "失敗（上書き不能）"; return false; }
                    continue;
                }
            }
        }

        internal DialogResult MessageBox(string message, MessageBoxButtons button, MessageBoxIcon icon)
        {
            // Forces a progress report first so the UI shows current counts while the dialog is
            // open.
            Progress(true);
            if ((form != null) && !form.IsDisposed)
            {
                return (DialogResult)ThreadUtil.Invoke(form, new Func<DialogResult>(() => System.Windows.Forms.MessageBox.Show(form, message, Name + " - " + Program.FileDescription, button, icon)));
            }
            // With no live form there is nothing to show, and Cancel is returned as the answer.
            return DialogResult.Cancel;
        }

        protected void Progress(bool force)
        {
            // Throttles reports to the 200 ms grid: with PrevTick 1000 and TickCount 1450 the
            // callback runs and PrevTick steps to 1400. A forced call under 200 ms leaves PrevTick
            // unchanged.
            if ((Callback != null) && (force || (Environment.TickCount - PrevTick > Interval)))
            {
                Callback(Result);
                while (Environment.TickCount - PrevTick > Interval)
                    PrevTick += Interval;
            }
        }
        private int PrevTick = Environment.TickCount;
    }

    /// <summary>
    /// Shared progress and result record passed to the callback; ReadOnly and Detect are null (no
    /// such file seen or not yet decided), true, or false.
    /// </summary>
    public class ConvertResult
    {
        public ConvertResult() { }
        internal bool? Completed;
        internal DateTime StartDateTime, EndDateTime;
        internal bool? ReadOnly, Detect;
        internal int TotalFileCount, ProcessedFileCount, SuccessFileCount, SkippedFileCount, FailedFileCount;
        internal string State = "開始前";
    }
}
