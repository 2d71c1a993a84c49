/*
 * Builds hover hints for an Actipro editor from the document's highlighters. An Actipro position
 * is converted to a document range, and every highlighter over that range that has a tooltip
 * contributes its text on its own line. The hint range is narrowed to the overlap of those
 * highlighters' ranges and then converted back to Actipro coordinates. GetHint does this work
 * under the shell read lock, inside the shell reentrancy guard.
 */
using System;
using System.Text;
using ActiproSoftware.Text;
using JetBrains.Application;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Threading;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo;
using JetBrains.Annotations;
using TextRange = JetBrains.Util.TextRange;

namespace JetBrains.Standalone.TextControl.TextControl
{
  public class SyntaxEditorHintContainer : ISyntaxEditorHintContainer
  {
    [NotNull] private readonly IShellLocks myLocks;
    [NotNull] private readonly IDocument myDocument;
    [NotNull] private readonly IRangeableContainer<IHighlighter> myHighlighterContainer;

    public SyntaxEditorHintContainer([NotNull] IShellLocks locks, [NotNull] IDocument document,
      [NotNull] IRangeableContainer<IHighlighter> highlighterContainer)
    {
      if (locks == null) throw new ArgumentNullException("locks");
      if (document == null) throw new ArgumentNullException("document");
      if (highlighterContainer == null) throw new ArgumentNullException("highlighterContainer");

      myLocks = locks;
      myDocument = document;
      myHighlighterContainer = highlighterContainer;
    }

    public SyntaxEditorHint GetHint(TextPosition actiproTextPosition, ITextSnapshot actiproSnapshot)
    {
      // When the caller is already on the dispatcher inside a guarded execution, the work runs
      // directly; otherwise it is handed to ReentrancyGuard.Execute, and the result comes back
      // through the captured variable.
      if (myLocks.ReentrancyGuard.Dispatcher.CheckAccess() && myLocks.ReentrancyGuard.IsExecuting)
      {
        using (myLocks.UsingReadLock())
        {
          return GetHintUnguarded(actiproTextPosition, actiproSnapshot);
        }
      }

      SyntaxEditorHint hint = null;
      myLocks.ReentrancyGuard.Execute("SyntaxEditorHintContainer.GetHint", () =>
      {
        using (myLocks.UsingReadLock())
        {
          hint = GetHintUnguarded(actiproTextPosition, actiproSnapshot);
        }
      });

      return hint;
    }

    private SyntaxEditorHint GetHintUnguarded(TextPosition actiProTextPosition, ITextSnapshot actiproSnapshot)
    {
      var range = ActiProTextCoordinateConversionHelper.ToDocumentTextRange(actiProTextPosition, actiproSnapshot, myDocument);

      var foundHighlighters =
        myHighlighterContainer.GetAllOverRange(range);

      // Tracks whether any highlighter with a tooltip has been seen yet; it also serves as the
      // no-hint signal after the loop.
      var firstItem = true;

      StringBuilder hintBuilder = null;

      foreach (var highlighter in foundHighlighters)
      {
        if (highlighter.HasToolTip)
        {
          if (firstItem)
          {
            // The lookup range is replaced, not intersected, by the range of the first highlighter
            // that has a tooltip.
            range = highlighter.Range;
            hintBuilder = new StringBuilder(highlighter.ToolTip);
            firstItem = false;
          }
          else
          {
            // Example: ranges 10–20 and 15–30 narrow to 15–20, the span that every listed tooltip
            // covers.
            range = GetIntersectionRange(range, highlighter.Range);
            hintBuilder.AppendLine();
            hintBuilder.Append(highlighter.ToolTip);
          }
        }
      }

      if (firstItem)
        return null;

      return new SyntaxEditorHint(
        ActiProTextCoordinateConversionHelper.ToActiproTextRange(range, myDocument, actiproSnapshot),
        hintBuilder.ToString());
    }
    
    /// <summary>
    /// Takes the larger of the two starts and the smaller of the two ends; for 3–9 and 5–12 this
    /// gives 5–9.
    /// </summary>
    private TextRange GetIntersectionRange(TextRange firstRange, TextRange secondRange)
    {
      var startOffset = firstRange.StartOffset > secondRange.StartOffset
        ? firstRange.StartOffset
        : secondRange.StartOffset;
      var endOffset = firstRange.EndOffset < secondRange.EndOffset
        ? firstRange.EndOffset
        : secondRange.EndOffset;

      return new TextRange(startOffset, endOffset);
    }
  }
}
