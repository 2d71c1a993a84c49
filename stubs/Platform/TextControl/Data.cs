// Stand-in for the host platform's rangeable container: items with document ranges that move with edits, searched by range.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.DocumentModel;
using JetBrains.Util;

namespace JetBrains.TextControl.Data
{
  public interface IRangeable
  {
    TextRange Range { get; }
  }

  public interface IRangeableContainer<T> where T : class, IRangeable
  {
    void Add(T item);
    bool Remove(T item);
    bool Contains(T item);
    // Items whose range intersects or touches the range; for an empty range, the items containing its offset
    // and the empty items at that offset.
    IEnumerable<T> GetAllOverRange(TextRange range);
    void BeforeDocumentChange(DocumentChange change);
    void OnDocumentChange(DocumentChange change);
    // Raised for each item whose whole range an edit deleted; it has left the container by then.
    event Action<T> RemovedOnDocumentChange;
  }

  public interface IRangeableSet<T>
  {
    IDictionary<T, TextRange> Ranges { get; }
  }

  // Keeps each item with its own copy of its range.
  public class DefaultRangeableSet<T> : IRangeableSet<T>
  {
    private readonly Dictionary<T, TextRange> myRanges = new Dictionary<T, TextRange>();
    public IDictionary<T, TextRange> Ranges { get { return myRanges; } }
    public static readonly Func<DefaultRangeableSet<T>> Factory = () => new DefaultRangeableSet<T>();
  }

  public class RangeableContainer<T, TSet> : IRangeableContainer<T> where T : class, IRangeable where TSet : IRangeableSet<T>
  {
    private readonly IDocument myDocument;
    private readonly IDictionary<T, TextRange> myRanges;

    public RangeableContainer(IDocument document, IShellLocks locks, Func<TSet> setFactory)
    {
      myDocument = document;
      myRanges = setFactory().Ranges;
    }

    public event Action<T> RemovedOnDocumentChange;

    // The item's range is taken when it is added and then moved with the edits.
    public void Add(T item) { myRanges.Add(item, item.Range); }
    public bool Remove(T item) { return myRanges.Remove(item); }
    public bool Contains(T item) { return myRanges.ContainsKey(item); }

    public IEnumerable<T> GetAllOverRange(TextRange range)
    {
      return myRanges.Where(pair => Overlaps(pair.Value, range))
        .OrderBy(pair => pair.Value.StartOffset).ThenBy(pair => pair.Value.EndOffset).Select(pair => pair.Key).ToList();
    }

    private static bool Overlaps(TextRange item, TextRange query)
    {
      if (query.IsEmpty)
        return item.IsEmpty ? item.StartOffset == query.StartOffset : item.StartOffset <= query.StartOffset && query.StartOffset < item.EndOffset;
      return item.StartOffset <= query.EndOffset && item.EndOffset >= query.StartOffset;
    }

    // Ranges are moved once the edit is done, in OnDocumentChange.
    public void BeforeDocumentChange(DocumentChange change) { }

    public void OnDocumentChange(DocumentChange change)
    {
      if (change.Document != myDocument) return;
      var removed = new List<T>();
      foreach (var pair in myRanges.ToArray())
      {
        bool deleted;
        var range = RangeShift.Move(pair.Value, change, out deleted);
        if (deleted)
        {
          myRanges.Remove(pair.Key);
          removed.Add(pair.Key);
        }
        else myRanges[pair.Key] = range;
      }
      var handler = RemovedOnDocumentChange;
      if (handler != null) foreach (var item in removed) handler(item);
    }
  }

  internal static class RangeShift
  {
    // Moves a range through an edit. Text inserted at the range start goes before it, at its end after it.
    // "deleted" when the edit removed text and the range lay wholly inside the removed part.
    public static TextRange Move(TextRange range, DocumentChange change, out bool deleted)
    {
      int p = change.StartOffset, q = p + change.OldLength, delta = change.NewLength - change.OldLength;
      int s = range.StartOffset, e = range.EndOffset;
      deleted = change.OldLength > 0 && p <= s && e <= q && s < q && e > p;
      var start = s < p ? s : s >= q ? s + delta : p + change.NewLength;
      var end = e <= p ? e : e >= q ? e + delta : p;
      return new TextRange(start, Math.Max(start, end));
    }
  }
}
