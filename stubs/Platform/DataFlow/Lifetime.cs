// Stand-in for the host platform's lifetimes: scopes whose termination runs their actions in reverse order.
using System;
using System.Collections.Generic;
using JetBrains.Util.Logging;

namespace JetBrains.DataFlow
{
  public class Lifetime
  {
    private readonly List<Action> myActions = new List<Action>();
    private bool myIsTerminated;

    internal Lifetime(string name) { }

    public bool IsTerminated { get { return myIsTerminated; } }

    // An action added to an already terminated lifetime runs at once.
    public void AddAction([JetBrains.Annotations.NotNull] Action action)
    {
      if (action == null) throw new ArgumentNullException("action");
      lock (myActions)
      {
        if (!myIsTerminated)
        {
          myActions.Add(action);
          return;
        }
      }
      action();
    }

    public void AddBracket(Action opening, Action closing)
    {
      if (myIsTerminated) return;
      opening();
      AddAction(closing);
    }

    public LifetimeDefinition Define(string name) { return new LifetimeDefinition(this, name); }

    internal void Terminate()
    {
      Action[] actions;
      lock (myActions)
      {
        if (myIsTerminated) return;
        myIsTerminated = true;
        actions = myActions.ToArray();
        myActions.Clear();
      }
      for (int i = actions.Length - 1; i >= 0; i--) Logger.Catch(actions[i]);
    }
  }

  public class LifetimeDefinition
  {
    private readonly Lifetime myLifetime;

    internal LifetimeDefinition(Lifetime parent, string name)
    {
      myLifetime = new Lifetime(name);
      if (parent != null) parent.AddAction(Terminate);
    }

    public Lifetime Lifetime { get { return myLifetime; } }
    public void Terminate() { myLifetime.Terminate(); }

    // Diagnostics only in the host; here it returns the same definition.
    public LifetimeDefinition EnsureEverTerminated_FreeThreaded(string name) { return this; }
  }

  public static class Lifetimes
  {
    public static LifetimeDefinition Define(Lifetime parent, string name) { return new LifetimeDefinition(parent, name); }

    // Ends as soon as any of the given lifetimes ends.
    public static LifetimeDefinition CreateIntersection2(Lifetime[] lifetimes)
    {
      var def = new LifetimeDefinition(null, "Intersection");
      foreach (var lifetime in lifetimes) lifetime.AddAction(def.Terminate);
      return def;
    }

    public static void Using(Action<Lifetime> action)
    {
      var def = new LifetimeDefinition(null, "Using");
      try { action(def.Lifetime); }
      finally { def.Terminate(); }
    }
  }

  public static class EternalLifetime
  {
    public static readonly Lifetime Instance = new Lifetime("Eternal");
  }
}
