using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// Supplies the tags of one kind for the highlighters over a requested range, read from the grouping
  /// item of each highlighter.
  /// </summary>
  internal class RangeableActiproTagContainer<T> : IRangeableActiproTagContainer<T> where T : ITag
  {
    [NotNull] private readonly IShellLocks myLocks;
    [NotNull] private readonly IDocument myDocument;
    [NotNull] private readonly IRangeableContainer<IHighlighter> myHighlighterContainer;
    [NotNull] private readonly IDictionary<IHighlighter, IActiProGroupingItem> myTagRangeMap;
    [NotNull] private readonly Func<IActiProGroupingItem, TagSnapshotRange<T>> myTagRangeSelector;

    public RangeableActiproTagContainer([NotNull] IShellLocks locks, [NotNull] IDocument document,
      [NotNull] IRangeableContainer<IHighlighter> highlighterContainer,
      [NotNull] IDictionary<IHighlighter, IActiProGroupingItem> tagRangeMap,
      [NotNull] Func<IActiProGroupingItem, TagSnapshotRange<T>> tagRangeSelector)
    {
      if (locks == null) throw new ArgumentNullException("locks");
      if (document == null) throw new ArgumentNullException("document");
      if (highlighterContainer == null) throw new ArgumentNullException("highlighterContainer");
      if (tagRangeMap == null) throw new ArgumentNullException("tagRangeMap");
      if (tagRangeSelector == null) throw new ArgumentNullException("tagRangeSelector");

      myLocks = locks;
      myDocument = document;
      myHighlighterContainer = highlighterContainer;
      myTagRangeMap = tagRangeMap;
      myTagRangeSelector = tagRangeSelector;
    }

    /// <summary>
    /// The result is collected under the read lock, so the editor can enumerate it later without
    /// holding the lock. Items without a tag range of this kind are skipped.
    /// </summary>
    public IEnumerable<TagSnapshotRange<T>> GetBySnapshotRange(TextSnapshotRange requestedSnapshotRange)
    {
      var result = new List<TagSnapshotRange<T>>();
      using (myLocks.UsingReadLock())
      {
        var range = requestedSnapshotRange.ToDocumentTextRange(myDocument);
        foreach (var highlighter in myHighlighterContainer.GetAllOverRange(range))
        {
          IActiProGroupingItem groupItem;
          if (!myTagRangeMap.TryGetValue(highlighter, out groupItem))
            continue;

          var tagRange = myTagRangeSelector(groupItem);
          if (tagRange != null)
            result.Add(tagRange);
        }
      }
      return result;
    }
  }
}
