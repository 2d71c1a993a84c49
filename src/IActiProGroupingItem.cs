/*
 * Declares a disposable item that exposes a classification tagger and an adornment tagger, each
 * paired with a tag snapshot range of its tag type.
 */
using System;
using ActiproSoftware.Text.Tagging;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;

namespace JetBrains.Standalone.TextControl.TextControl
{
  public interface IActiProGroupingItem : IDisposable
  {
    IRangeableTagger<IClassificationTag> ClassificationTagger { get; }
    IRangeableTagger<ICustomAdornmentTag> AdornmentTagger { get; }
    TagSnapshotRange<IClassificationTag> ClassificationTagRange { get; }
    TagSnapshotRange<ICustomAdornmentTag> AdornmentTagRange { get; }
  }
}
