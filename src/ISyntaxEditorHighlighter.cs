/*
 * Declares a disposable highlighter with a layer number, one classification tag snapshot range and
 * one adornment tag snapshot range.
 */
using ActiproSoftware.Text.Tagging;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;
using System;

namespace JetBrains.Standalone.TextControl.TextControl
{
  public interface ISyntaxEditorHighlighter : IDisposable
  {
    int Layer { get; }
    TagSnapshotRange<IClassificationTag> ClassificationTagSnapshotRange { get; }
    TagSnapshotRange<ICustomAdornmentTag> AdornmentTagSnapshotRange { get; }
  }
}
