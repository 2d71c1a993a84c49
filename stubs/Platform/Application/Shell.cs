// Stand-in for the host platform's shell basics: the component marker, shell locks (synchronous), host services and zones.
using System;
using JetBrains.DataFlow;
using JetBrains.Threading;
using JetBrains.Util.Logging;

namespace JetBrains.Application
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ShellComponentAttribute : Attribute { }

  public interface IShellLocks : IThreading
  {
    IDisposable UsingReadLock();
    void ExecuteOrQueue(Lifetime lifetime, string name, Action action);
    void ExecuteOrQueueReadLock(string name, Action action);
    void LogAssertGuarded();
  }

  // Nothing is queued: every request runs at once inside the reentrancy guard.
  [ShellComponent]
  public class ShellLocks : IShellLocks
  {
    private readonly JetDispatcher myDispatcher = new JetDispatcher();
    private readonly ReentrancyGuard myGuard;

    public ShellLocks() { myGuard = new ReentrancyGuard(myDispatcher); }

    public JetDispatcher Dispatcher { get { return myDispatcher; } }
    public ReentrancyGuard ReentrancyGuard { get { return myGuard; } }

    /// <summary>
    /// No lock is taken here: the returned object's Dispose does nothing. The platform's
    /// UsingReadLock holds the shell read lock until it is disposed.
    /// </summary>
    public IDisposable UsingReadLock() { return new Nothing(); }

    public void ExecuteOrQueue(Lifetime lifetime, string name, Action action)
    {
      if (!lifetime.IsTerminated) myGuard.Execute(name, action);
    }

    public void ExecuteOrQueueReadLock(string name, Action action) { myGuard.Execute(name, action); }

    public void LogAssertGuarded()
    {
      if (!myGuard.IsExecuting) Logger.LogMessage(LoggingLevel.WARN, "Called outside a guarded execution.");
    }

    private class Nothing : IDisposable { public void Dispose() { } }
  }

  public interface IApplicationHost { }

  [ShellComponent]
  public class ApplicationHost : IApplicationHost { }
}

namespace JetBrains.Application.Interop.NativeHook
{
  public interface IWindowsHookManager { }

  [ShellComponent]
  public class WindowsHookManager : IWindowsHookManager { }
}

namespace JetBrains.Application.CommandProcessing
{
  public interface ICommandProcessor { }

  [ShellComponent]
  public class CommandProcessor : ICommandProcessor { }
}

namespace JetBrains.Application.BuildScript.Application.Zones
{
  [AttributeUsage(AttributeTargets.Class)]
  public class ZoneMarkerAttribute : Attribute { }

  // The marked namespace needs zone T.
  public interface IRequire<T> { }

  public interface IStandaloneUIZone { }
}
