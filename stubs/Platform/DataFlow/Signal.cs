// Stand-in for the host platform's signals: handlers advised for a lifetime, fired synchronously in order.
using System;
using System.Collections.Generic;
using JetBrains.Util.Logging;

namespace JetBrains.DataFlow
{
  public interface ISignal<T>
  {
    void Advise(Lifetime lifetime, Action<T> handler);
    void Fire(T value);
  }

  public interface ISimpleSignal
  {
    void Advise(Lifetime lifetime, Action handler);
    void Fire();
  }

  public class Signal<T> : ISignal<T>
  {
    private readonly List<Action<T>> myHandlers = new List<Action<T>>();

    public Signal(Lifetime lifetime, string name)
    {
      if (lifetime != null) lifetime.AddAction(() => { lock (myHandlers) myHandlers.Clear(); });
    }

    public virtual void Advise(Lifetime lifetime, Action<T> handler)
    {
      if (handler == null) throw new ArgumentNullException("handler");
      if (lifetime.IsTerminated) return;
      lock (myHandlers) myHandlers.Add(handler);
      lifetime.AddAction(() => { lock (myHandlers) myHandlers.Remove(handler); });
    }

    // Each handler runs even when an earlier one throws; exceptions are logged.
    public void Fire(T value)
    {
      Action<T>[] handlers;
      lock (myHandlers) handlers = myHandlers.ToArray();
      foreach (var handler in handlers) Logger.Catch(() => handler(value));
    }
  }

  public class SimpleSignal : ISimpleSignal
  {
    private readonly Signal<bool> mySignal;
    public SimpleSignal(Lifetime lifetime, string name) { mySignal = new Signal<bool>(lifetime, name); }
    public void Advise(Lifetime lifetime, Action handler) { mySignal.Advise(lifetime, _ => handler()); }
    public void Fire() { mySignal.Fire(true); }
  }

  public class EventArgs<T> : System.EventArgs
  {
    public EventArgs(T value) { Value = value; }
    public T Value { get; private set; }
  }

  public class InOutEventArgs<TIn, TOut> : System.EventArgs
  {
    public InOutEventArgs(TIn @in) { In = @in; }
    public TIn In { get; private set; }
    public TOut Out { get; set; }
  }

  public enum AddRemove { Added, Removed }

  public class AddRemoveEventArgs<T> : System.EventArgs
  {
    public AddRemoveEventArgs(AddRemove action, T value) { Action = action; Value = value; }
    public AddRemove Action { get; private set; }
    public T Value { get; private set; }
  }

  public interface IViewable<T>
  {
    // onAdd runs for every item now and for items added later; onRemove when an item leaves or the lifetime ends.
    void View(Lifetime lifetime, Action<T> onAdd, Action<T> onRemove);
  }

  public static class SignalEx
  {
    public static void FlowInto<T>(this ISignal<T> source, Lifetime lifetime, ISignal<T> target)
    {
      source.Advise(lifetime, target.Fire);
    }

    // Fires the in-value and returns what the handlers put into Out.
    public static TOut FireInOut<TIn, TOut>(this ISignal<InOutEventArgs<TIn, TOut>> signal, TIn value)
    {
      var args = new InOutEventArgs<TIn, TOut>(value);
      signal.Fire(args);
      return args.Out;
    }
  }
}

// The library names this namespace in a using alias it never uses; the namespace exists only for that.
namespace JetBrains.DataFlow.EventArgs
{
  internal static class AliasTarget { }
}
