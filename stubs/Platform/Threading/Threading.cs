// Stand-in for the host platform's threading: everything runs synchronously on the calling thread; violations are only logged.
using System;
using System.Threading;
using JetBrains.Util.Logging;

namespace JetBrains.Threading
{
  public interface IThreading
  {
    JetDispatcher Dispatcher { get; }
    ReentrancyGuard ReentrancyGuard { get; }
  }

  // The thread that created it counts as the UI thread.
  public class JetDispatcher
  {
    private readonly Thread myThread = Thread.CurrentThread;

    public bool CheckAccess() { return Thread.CurrentThread == myThread; }

    public void AssertAccess()
    {
      if (!CheckAccess()) Logger.LogError("Access from thread {0}; expected the UI thread.", Thread.CurrentThread.ManagedThreadId);
    }

    // Nothing is ever posted for later here.
    public bool IsAsyncBehaviorProhibited { get { return true; } }
  }

  // "Guarded" means running inside Execute.
  public class ReentrancyGuard
  {
    private readonly JetDispatcher myDispatcher;
    [ThreadStatic] private static int ourDepth;

    public ReentrancyGuard(JetDispatcher dispatcher) { myDispatcher = dispatcher; }

    public JetDispatcher Dispatcher { get { return myDispatcher; } }
    public bool IsExecuting { get { return ourDepth > 0; } }

    public void Execute(string name, Action action)
    {
      ourDepth++;
      try { action(); }
      finally { ourDepth--; }
    }

    public void AssertGuarded()
    {
      if (!IsExecuting) Logger.LogError("Not inside a guarded execution.");
    }
  }
}
