// Stand-in for the host platform's utility types: text ranges, pairs, multimaps, lists compared by content and small helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JetBrains.Util
{
  // A half-open range [StartOffset, EndOffset) of document offsets.
  public struct TextRange : IEquatable<TextRange>
  {
    private readonly int myStart;
    private readonly int myEnd;

    public TextRange(int offset) : this(offset, offset) { }

    public TextRange(int startOffset, int endOffset)
    {
      if (endOffset < startOffset) throw new ArgumentException(string.Format("Invalid range ({0}, {1})", startOffset, endOffset));
      myStart = startOffset;
      myEnd = endOffset;
    }

    public int StartOffset { get { return myStart; } }
    public int EndOffset { get { return myEnd; } }
    public int Length { get { return myEnd - myStart; } }
    public bool IsEmpty { get { return myStart == myEnd; } }

    public bool Equals(TextRange other) { return myStart == other.myStart && myEnd == other.myEnd; }
    public override bool Equals(object obj) { return obj is TextRange && Equals((TextRange) obj); }
    public override int GetHashCode() { return myStart * 397 ^ myEnd; }
    public static bool operator ==(TextRange a, TextRange b) { return a.Equals(b); }
    public static bool operator !=(TextRange a, TextRange b) { return !a.Equals(b); }
    public override string ToString() { return string.Format("({0}, {1})", myStart, myEnd); }
  }

  public struct Pair<TFirst, TSecond>
  {
    public Pair(TFirst first, TSecond second) { First = first; Second = second; }
    public readonly TFirst First;
    public readonly TSecond Second;
  }

  public class OneToSetMap<TKey, TValue>
  {
    private readonly Dictionary<TKey, HashSet<TValue>> myMap = new Dictionary<TKey, HashSet<TValue>>();

    public void Add(TKey key, TValue value)
    {
      HashSet<TValue> set;
      if (!myMap.TryGetValue(key, out set)) myMap.Add(key, set = new HashSet<TValue>());
      set.Add(value);
    }

    // The key goes when its last value goes.
    public void Remove(TKey key, TValue value)
    {
      HashSet<TValue> set;
      if (myMap.TryGetValue(key, out set) && set.Remove(value) && set.Count == 0) myMap.Remove(key);
    }

    public bool ContainsKey(TKey key) { return myMap.ContainsKey(key); }

    // An empty collection for an unknown key.
    public ICollection<TValue> this[TKey key]
    {
      get
      {
        HashSet<TValue> set;
        return myMap.TryGetValue(key, out set) ? set.ToList() : new List<TValue>();
      }
    }
  }

  public class JetHashSet<T> : HashSet<T> { }

  // Equal when the items are equal in order.
  public class EquatableList<T> : List<T>
  {
    public EquatableList(IEnumerable<T> items) : base(items) { }

    public override bool Equals(object obj)
    {
      var other = obj as EquatableList<T>;
      return other != null && this.SequenceEqual(other);
    }

    public override int GetHashCode() { return this.Aggregate(Count, (h, item) => h * 31 + (item == null ? 0 : item.GetHashCode())); }
  }

  public class UserDataHolder { }

  public enum OnError { Throw, LogException }

  public static class CollectionUtil
  {
    // The value under the key, or the default when missing.
    public static TValue TryGetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
    {
      TValue value;
      return dictionary.TryGetValue(key, out value) ? value : default(TValue);
    }

    public static TValue GetOrCreateValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> create)
    {
      TValue value;
      if (!dictionary.TryGetValue(key, out value)) dictionary.Add(key, value = create());
      return value;
    }

    public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
    {
      foreach (var item in items) action(item);
    }

    public static IEnumerable<T> Reverse<T>(this IList<T> items)
    {
      for (int i = items.Count - 1; i >= 0; i--) yield return items[i];
    }
  }
}
