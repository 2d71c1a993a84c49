/*
 * Declares a tagger that accepts a tag container, opens disposable batches and is notified of the
 * text snapshot range whose tags changed.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using System;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  public interface IRangeableTagger<TTag> where TTag : ITag
  {
    IDisposable CreateBatch();
    void NotifyTagsChanged(TextSnapshotRange textRange);

    void AttachContainer(IRangeableActiproTagContainer<TTag> tagContainer);
  }
}
