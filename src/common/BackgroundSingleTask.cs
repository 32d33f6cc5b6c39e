/*
 * Runs one replaceable action at a time on a single background thread created on first use. Start
 * stores the action in Current and starts the thread. Later calls to Start swap in the new action,
 * cancel the running action's token and pulse the thread. When an action ends, Run clears Current
 * unless it was replaced, then waits on the Thread monitor. Dispose sets the flag, clears Current,
 * cancels and pulses, so the loop ends.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace TresGrep.src.common {
  internal class BackgroundSingleTask : IDisposable, IComponent {
    public ISite Site { get; set; }

    public event EventHandler Disposed;

    // スレッド
    private Thread Thread;
    /// <summary>
    /// Run reads this each pass without the lock; volatile makes sure it sees the write from
    /// Dispose.
    /// </summary>
    private volatile bool IsDisposed;
    private Action<CancellationToken> Current;
    private CancellationTokenSource CancellationTokenSource;

    public void Dispose() {
      IsDisposed = true;
      if (Thread != null) {
        lock (Thread) {
          Interlocked.Exchange(ref Current, null);
          if (CancellationTokenSource != null) {
            CancellationTokenSource.Cancel();
          }
          Monitor.PulseAll(Thread);
        }
      }
      if (Disposed != null) {
        Disposed(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// A null action stops the running one if the thread exists, and does nothing before that.
    /// </summary>
    public void Start(Action<CancellationToken> Current) {
      if (IsDisposed) {
        throw new ObjectDisposedException(GetType().FullName);
      }
      if (Thread == null) {
        if (Current != null) {
          Thread = new Thread(Run);
          Thread.Name = GetType().Name;
          Thread.Priority = ThreadPriority.BelowNormal;
          Thread.IsBackground = true;
          Interlocked.Exchange(ref this.Current, Current);
          Thread.Start();
        }
      } else {
        // Run checks Current and waits while it holds the same lock, so this pulse cannot fall
        // between its check and its Wait.
        lock (Thread) {
          Interlocked.Exchange(ref this.Current, Current);
          if (CancellationTokenSource != null) {
            CancellationTokenSource.Cancel();
          }
          Monitor.PulseAll(Thread);
        }
      }
    }

    public bool IsRunning {
      get {
        return Interlocked.CompareExchange(ref Current, null, null) != null;
      }
    }

    private void Run() {
      while (!IsDisposed) {
        var target = Interlocked.CompareExchange(ref Current, null, null);
        if (target != null) {
          try {
            // Each run gets a new source, so an earlier cancel does not reach the next action.
            CancellationTokenSource = new CancellationTokenSource();
            target(CancellationTokenSource.Token);
          } catch (OperationCanceledException) {
            // operation cancel
          }
        }
        lock (Thread) {
          // Current is cleared only if it is still this action. If Start replaced it meanwhile,
          // the loop runs the new action without waiting; once disposed, it leaves at once.
          var before = Interlocked.CompareExchange(ref Current, null, target);
          if (!IsDisposed && (before == target || before == null)) {
            Monitor.Wait(Thread);
          }
        }
      }
    }
  }
}
