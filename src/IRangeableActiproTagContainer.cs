/*
 * Declares a container that returns tag snapshot ranges of type T for a requested text snapshot
 * range.
 */
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;

namespace JetBrains.Standalone.TextControl.TextControl
{
  public interface IRangeableActiproTagContainer<T> where T : ITag
  {
    IEnumerable<TagSnapshotRange<T>> GetBySnapshotRange(TextSnapshotRange requestedSnapshotRange);
  }
}
