// Stand-in for the host platform's observable collections: a collection and a lifetime-keyed dictionary that signal adds and removes.
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Util.Logging;

namespace JetBrains.DataFlow
{
  public class CollectionEvents<T> : ICollection<T>
  {
    private readonly List<T> myItems = new List<T>();
    private readonly Signal<AddRemoveEventArgs<T>> myAddRemove;

    public CollectionEvents(Lifetime lifetime, string name) { myAddRemove = new Signal<AddRemoveEventArgs<T>>(lifetime, name); }

    public ISignal<AddRemoveEventArgs<T>> AddRemove { get { return myAddRemove; } }
    public int Count { get { return myItems.Count; } }
    public bool IsReadOnly { get { return false; } }

    public void Add(T item)
    {
      myItems.Add(item);
      myAddRemove.Fire(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Added, item));
    }

    public bool Remove(T item)
    {
      if (!myItems.Remove(item)) return false;
      myAddRemove.Fire(new AddRemoveEventArgs<T>(DataFlow.AddRemove.Removed, item));
      return true;
    }

    public void Clear() { foreach (var item in myItems.ToArray()) Remove(item); }
    public bool Contains(T item) { return myItems.Contains(item); }
    public void CopyTo(T[] array, int index) { myItems.CopyTo(array, index); }
    public IEnumerator<T> GetEnumerator() { return new List<T>(myItems).GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  // Each entry lives as long as the lifetime it was added with.
  public class DictionaryEvents<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
  {
    private readonly Dictionary<TKey, TValue> myItems = new Dictionary<TKey, TValue>();
    private readonly Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> myAddRemove;

    public DictionaryEvents(Lifetime lifetime, string name)
    {
      myAddRemove = new Signal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>>(lifetime, name);
    }

    public ISignal<AddRemoveEventArgs<KeyValuePair<TKey, TValue>>> AddRemove { get { return myAddRemove; } }

    public void Add(Lifetime lifetime, KeyValuePair<TKey, TValue> pair)
    {
      myItems.Add(pair.Key, pair.Value);
      myAddRemove.Fire(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(DataFlow.AddRemove.Added, pair));
      lifetime.AddAction(() =>
      {
        if (myItems.Remove(pair.Key))
          myAddRemove.Fire(new AddRemoveEventArgs<KeyValuePair<TKey, TValue>>(DataFlow.AddRemove.Removed, pair));
      });
    }

    // Mirrors current and future entries into the target, converted by the selector.
    public CollectionBridge BridgeInto<T>(Lifetime lifetime, ICollection<T> target, Func<KeyValuePair<TKey, TValue>, T> selector)
    {
      var bridge = new CollectionBridge();
      foreach (var pair in myItems) target.Add(selector(pair));
      myAddRemove.Advise(lifetime, args =>
      {
        var item = selector(args.Value);
        if (args.Action == DataFlow.AddRemove.Added) target.Add(item);
        else if (!target.Remove(item) && !bridge.AllowForeignTargetRemovals)
          Logger.LogError("Bridged item {0} was already removed from the target.", item);
      });
      return bridge;
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { return new List<KeyValuePair<TKey, TValue>>(myItems).GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }

  public class CollectionBridge
  {
    // When true, items that others removed from the target are not reported.
    public bool AllowForeignTargetRemovals { get; set; }
  }
}
