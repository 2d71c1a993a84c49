// Stand-in for the host platform's properties: a value (default(T) until set) with a change signal that replays it to new subscribers.
using System;
using System.Collections.Generic;
using JetBrains.Threading;
using JetBrains.Util.Logging;

namespace JetBrains.DataFlow
{
  public interface IProperty<T>
  {
    T Value { get; set; }
    ISignal<PropertyChangedEventArgs<T>> Change { get; }
    void SetValue(T value, StandardPreconditions.ReadonlyToken token);
  }

  public class PropertyChangedEventArgs<T> : System.EventArgs
  {
    public PropertyChangedEventArgs(bool hasOld, T old, T @new, bool isAcknowledgement)
    {
      HasOld = hasOld;
      Old = old;
      New = @new;
      IsAcknowledgement = isAcknowledgement;
    }

    public bool HasOld { get; private set; }
    public T Old { get; private set; }
    /// <summary>
    /// Always true in this stub. In the platform, a property that has no value yet gives args whose
    /// HasNew is false, and Advise_HasNew filters those out.
    /// </summary>
    public bool HasNew { get { return true; } }
    public T New { get; private set; }
    // True for the replay of the current value to a handler that has just been advised.
    public bool IsAcknowledgement { get; private set; }
    public T GetNewOrNull() { return New; }
  }

  public static class StandardPreconditions
  {
    public class ReadonlyToken
    {
      public ReadonlyToken(string name) { }
    }
  }

  public class Property<T> : IProperty<T>
  {
    private readonly string myName;
    private readonly ChangeSignal myChange;
    private T myValue;
    private StandardPreconditions.ReadonlyToken myReadonlyToken;
    private IThreading myGuard;

    public Property(string name) : this(null, name) { }
    public Property(string name, T value) : this(null, name, value) { }
    public Property(Lifetime lifetime, string name)
    {
      myName = name;
      myChange = new ChangeSignal(this, lifetime, name);
    }
    public Property(Lifetime lifetime, string name, T value) : this(lifetime, name) { myValue = value; }

    public ISignal<PropertyChangedEventArgs<T>> Change { get { return myChange; } }

    public T Value
    {
      get { return myValue; }
      set { SetValue(value, null); }
    }

    // Fires Change only when the value differs from the current one.
    public void SetValue(T value, StandardPreconditions.ReadonlyToken token)
    {
      if (myReadonlyToken != null && token != myReadonlyToken)
        throw new InvalidOperationException("Property " + myName + " is read-only; set it with its token.");
      if (myGuard != null && !myGuard.Dispatcher.CheckAccess())
        Logger.LogMessage(LoggingLevel.WARN, "Property {0} is set off the UI thread.", myName);
      if (EqualityComparer<T>.Default.Equals(myValue, value)) return;
      var old = myValue;
      myValue = value;
      myChange.Fire(new PropertyChangedEventArgs<T>(true, old, value, false));
    }

    internal void MakeReadonly(StandardPreconditions.ReadonlyToken token) { myReadonlyToken = token; }
    internal void MakeGuarded(IThreading threading) { myGuard = threading; }

    private class ChangeSignal : Signal<PropertyChangedEventArgs<T>>
    {
      private readonly Property<T> myOwner;
      public ChangeSignal(Property<T> owner, Lifetime lifetime, string name) : base(lifetime, name) { myOwner = owner; }

      public override void Advise(Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler)
      {
        base.Advise(lifetime, handler);
        // Every new handler gets the current value replayed, which is default(T) if nothing was
        // ever set. The platform acknowledges a new handler only when the property has a value.
        if (!lifetime.IsTerminated)
          handler(new PropertyChangedEventArgs<T>(false, default(T), myOwner.myValue, true));
      }
    }
  }

  public static class PropertyValidatorFluent
  {
    // After this the value can only be set through SetValue with the same token.
    public static IProperty<T> EnsureReadonly<T>(this IProperty<T> property, StandardPreconditions.ReadonlyToken token)
    {
      ((Property<T>) property).MakeReadonly(token);
      return property;
    }

    // Setting the value off the UI thread is logged.
    public static IProperty<T> EnsureGuarded<T>(this IProperty<T> property, IThreading threading)
    {
      ((Property<T>) property).MakeGuarded(threading);
      return property;
    }

    public static IProperty<T> EnsureGuarded<T>(this IProperty<T> property, Lifetime lifetime, IThreading threading)
    {
      return property.EnsureGuarded(threading);
    }
  }

  public static class PropertyEx
  {
    public static void Advise_HasNew<T>(this ISignal<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler)
    {
      change.Advise(lifetime, args => { if (args.HasNew) handler(args); });
    }

    public static void Advise_NewNotNull<T>(this ISignal<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler)
    {
      change.Advise(lifetime, args => { if (args.HasNew && (object) args.New != null) handler(args); });
    }

    public static void Advise_NoAcknowledgement<T>(this ISignal<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action<PropertyChangedEventArgs<T>> handler)
    {
      change.Advise(lifetime, args => { if (!args.IsAcknowledgement) handler(args); });
    }

    public static void Advise_NoAcknowledgement<T>(this ISignal<PropertyChangedEventArgs<T>> change, Lifetime lifetime, Action handler)
    {
      change.Advise_NoAcknowledgement(lifetime, args => handler());
    }

    // Runs when the value becomes true (a rising edge), including a current true value.
    public static void Advise_RaisingFront(this ISignal<PropertyChangedEventArgs<bool>> change, Lifetime lifetime, Action handler)
    {
      change.Advise(lifetime, args => { if (args.New && !(args.HasOld && args.Old)) handler(); });
    }

    // The target follows the source (converted), starting with the current value.
    public static void FlowInto<TSource, TTarget>(this IProperty<TSource> source, Lifetime lifetime, IProperty<TTarget> target, Func<TSource, TTarget> converter)
    {
      source.Change.Advise(lifetime, args => target.Value = converter(args.New));
    }

    public static void FlowIntoReadonly<T>(this IProperty<T> source, Lifetime lifetime, IProperty<T> target, StandardPreconditions.ReadonlyToken token)
    {
      source.Change.Advise(lifetime, args => target.SetValue(args.New, token));
    }

    // Later changes are set on the target inside the guard; the current value is not replayed.
    public static void FlowIntoGuarded_NoReplay<T>(this IProperty<T> source, Lifetime lifetime, IProperty<T> target, ReentrancyGuard guard, StandardPreconditions.ReadonlyToken token)
    {
      source.Change.Advise_NoAcknowledgement(lifetime, args => guard.Execute("FlowIntoGuarded", () => target.SetValue(args.New, token)));
    }

    // Each value gets a lifetime that ends when the value changes or the outer lifetime ends.
    public static void ForEachValue<T>(this IProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler)
    {
      LifetimeDefinition current = null;
      property.Change.Advise(lifetime, args =>
      {
        if (current != null) current.Terminate();
        current = Lifetimes.Define(lifetime, "ForEachValue");
        handler(current.Lifetime, args.New);
      });
    }
  }

  public static class PropertyBinding
  {
    // Keeps target = func(first, second).
    public static void Create2<T1, T2, TResult>(Lifetime lifetime, IProperty<T1> first, IProperty<T2> second, IProperty<TResult> target, Func<T1, T2, TResult> func, StandardPreconditions.ReadonlyToken token)
    {
      Action update = () => target.SetValue(func(first.Value, second.Value), token);
      first.Change.Advise(lifetime, _ => update());
      second.Change.Advise(lifetime, _ => update());
    }
  }
}
