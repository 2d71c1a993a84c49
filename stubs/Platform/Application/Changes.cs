// Stand-in for the host platform's change manager: providers announce changes, dependent providers react in turn.
using System.Collections.Generic;
using System.Linq;
using JetBrains.DataFlow;

namespace JetBrains.Application.changes
{
  public interface IChangeProvider
  {
    // Returns this provider's own change derived from the map, or null.
    object Execute(IChangeMap changeMap);
  }

  public interface IChangeMap
  {
    T GetChange<T>(IChangeProvider provider) where T : class;
  }

  [ShellComponent]
  public class ChangeManager
  {
    private readonly IShellLocks myLocks;
    private readonly HashSet<IChangeProvider> myProviders = new HashSet<IChangeProvider>();
    // source -> providers that depend on it
    private readonly List<KeyValuePair<IChangeProvider, IChangeProvider>> myDependencies = new List<KeyValuePair<IChangeProvider, IChangeProvider>>();

    public ChangeManager(IShellLocks locks) { myLocks = locks; }

    internal IEnumerable<IChangeProvider> Providers { get { return myProviders; } }

    public void RegisterChangeProvider(Lifetime lifetime, IChangeProvider provider)
    {
      myProviders.Add(provider);
      lifetime.AddAction(() => myProviders.Remove(provider));
    }

    public void AddDependency(Lifetime lifetime, IChangeProvider dependent, IChangeProvider source)
    {
      var pair = new KeyValuePair<IChangeProvider, IChangeProvider>(source, dependent);
      myDependencies.Add(pair);
      lifetime.AddAction(() => myDependencies.Remove(pair));
    }

    // Runs (inside the guard) every registered provider that depends, directly or through other changes, on the origin; each runs once.
    public void OnProviderChanged(IChangeProvider origin, object change)
    {
      if (change == null) return;
      var map = new ChangeMap();
      map.Changes[origin] = change;
      myLocks.ReentrancyGuard.Execute("ChangeManager.OnProviderChanged", () =>
      {
        var queue = new Queue<IChangeProvider>();
        queue.Enqueue(origin);
        while (queue.Count > 0)
        {
          var source = queue.Dequeue();
          foreach (var pair in myDependencies.Where(d => d.Key == source).ToArray())
          {
            var dependent = pair.Value;
            if (map.Changes.ContainsKey(dependent) || !myProviders.Contains(dependent)) continue;
            var result = dependent.Execute(map);
            map.Changes[dependent] = result;
            if (result != null) queue.Enqueue(dependent);
          }
        }
      });
    }

    private class ChangeMap : IChangeMap
    {
      public readonly Dictionary<IChangeProvider, object> Changes = new Dictionary<IChangeProvider, object>();

      public T GetChange<T>(IChangeProvider provider) where T : class
      {
        object change;
        return Changes.TryGetValue(provider, out change) ? change as T : null;
      }
    }
  }
}
