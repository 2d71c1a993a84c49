using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  /// <summary>
  /// Tags every collapsed outlining region of a document, both as a collapsed region and as the
  /// spacer that shows its placeholder text, measured in the font of the given editor.
  /// </summary>
  public class ActiproCollapsedRegionTagger : TaggerBase<ICollapsedRegionTag>, ITagger<IIntraTextSpacerTag>
  {
    [NotNull] private readonly ICodeDocument myDocument;
    [NotNull] private readonly ISyntaxEditorTextSizeBuilder myTextSizeBuilder;

    public ActiproCollapsedRegionTagger([NotNull] ICodeDocument document, [CanBeNull] SyntaxEditor editor)
      : base("CollapsedRegion", null, document, true)
    {
      if (document == null) throw new ArgumentNullException("document");

      myDocument = document;
      // Without an editor the builder measures with the last known font.
      myTextSizeBuilder = new SyntaxEditorTextSizeBuilder(editor);
    }

    public override IEnumerable<TagSnapshotRange<ICollapsedRegionTag>> GetTags(TextSnapshotRange snapshotRange)
    {
      return GetCollapsedRegions(snapshotRange).Select(region => region.Key.ToCollapsedRegionTagRange(region.Value));
    }

    IEnumerable<TagSnapshotRange<IIntraTextSpacerTag>> ITagger<IIntraTextSpacerTag>.GetTags(TextSnapshotRange snapshotRange)
    {
      return GetCollapsedRegions(snapshotRange).Select(region => region.Key.ToIntraTextSpacerTagRange(region.Value));
    }

    /// <summary>
    /// Regions that touch the requested range count, so a region ending where the range starts is
    /// still tagged. A document that is not an editor document has no outlining.
    /// </summary>
    private IEnumerable<KeyValuePair<ActiproCollapsedRegionTag, TextSnapshotRange>> GetCollapsedRegions(TextSnapshotRange snapshotRange)
    {
      var editorDocument = myDocument as IEditorDocument;
      if (editorDocument == null)
        yield break;

      foreach (var node in editorDocument.OutliningManager.GetCollapsedNodes())
      {
        var range = node.TextRange;
        if (range.EndOffset < snapshotRange.StartOffset || range.StartOffset > snapshotRange.EndOffset)
          continue;

        var tag = new ActiproCollapsedRegionTag(null, node.CollapsedText, myTextSizeBuilder);
        yield return new KeyValuePair<ActiproCollapsedRegionTag, TextSnapshotRange>(tag, new TextSnapshotRange(snapshotRange.Snapshot, range));
      }
    }
  }
}
