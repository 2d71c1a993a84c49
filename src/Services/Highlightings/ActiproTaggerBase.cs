using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  /// <summary>
  /// Editor tagger of one layer whose tags come from the attached tag container. Changes notified
  /// inside a batch are joined and raised once, when the last open batch ends.
  /// </summary>
  internal abstract class ActiproTaggerBase<TTag> : TaggerBase<TTag>, IRangeableTagger<TTag> where TTag : ITag
  {
    private IRangeableActiproTagContainer<TTag> myTagContainer;
    private int myBatchDepth;
    private bool myHasPendingRange;
    private TextSnapshotRange myPendingRange;

    protected ActiproTaggerBase(string layerName, IEnumerable<Ordering> orderings, ICodeDocument document, bool isForLanguage)
      : base(layerName, orderings, document, isForLanguage)
    {
    }

    /// <summary>
    /// Gives no tags until a container is attached.
    /// </summary>
    public override IEnumerable<TagSnapshotRange<TTag>> GetTags(TextSnapshotRange snapshotRange)
    {
      var tagContainer = myTagContainer;
      return tagContainer == null
        ? Enumerable.Empty<TagSnapshotRange<TTag>>()
        : tagContainer.GetBySnapshotRange(snapshotRange);
    }

    public IDisposable CreateBatch()
    {
      myBatchDepth++;
      return new Batch(this);
    }

    /// <summary>
    /// Outside a batch the change is raised at once; inside one it widens the pending range, e.g.
    /// 10..20 and 30..40 are raised as 10..40.
    /// </summary>
    public void NotifyTagsChanged(TextSnapshotRange textRange)
    {
      if (myBatchDepth == 0)
      {
        OnTagsChanged(new TagsChangedEventArgs(textRange));
        return;
      }

      if (myHasPendingRange)
      {
        var startOffset = Math.Min(myPendingRange.StartOffset, textRange.StartOffset);
        var endOffset = Math.Max(myPendingRange.EndOffset, textRange.EndOffset);
        textRange = new TextSnapshotRange(textRange.Snapshot, new TextRange(startOffset, endOffset));
      }
      myPendingRange = textRange;
      myHasPendingRange = true;
    }

    public void AttachContainer(IRangeableActiproTagContainer<TTag> tagContainer)
    {
      myTagContainer = tagContainer;
    }

    private void EndBatch()
    {
      myBatchDepth--;
      if (myBatchDepth > 0 || !myHasPendingRange)
        return;

      myHasPendingRange = false;
      OnTagsChanged(new TagsChangedEventArgs(myPendingRange));
    }

    private class Batch : IDisposable
    {
      private ActiproTaggerBase<TTag> myTagger;

      public Batch(ActiproTaggerBase<TTag> tagger)
      {
        myTagger = tagger;
      }

      /// <summary>
      /// A second dispose of the same handle does nothing.
      /// </summary>
      public void Dispose()
      {
        if (myTagger == null)
          return;
        myTagger.EndBatch();
        myTagger = null;
      }
    }
  }
}
