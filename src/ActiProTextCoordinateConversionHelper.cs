/*
 * Extension methods that translate positions, ranges and rectangles between the JetBrains text
 * control and document model and the Actipro SyntaxEditor text model. Positions cross over as line
 * and column pairs copied unchanged, so both models must number lines and columns the same way.
 * Offsets are never copied directly. They are resolved through line and column on each side:
 * IDocument on the JetBrains side and the snapshot on the Actipro side.
 */
using JetBrains.DocumentModel;
using JetBrains.TextControl;
using JetBrains.TextControl.Coords;
using JetBrains.TextControl.Graphics;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.Standalone.TextControl.TextControl
{
  public static class ActiProTextCoordinateConversionHelper
  {
    /// <summary>
    /// Each double of the WPF rectangle is narrowed to float, so very large or very fine values
    /// lose precision.
    /// </summary>
    public static Rect ToTextControlRect(this global::System.Windows.Rect wpfRect)
    {
      return new Rect(
        new X((float)wpfRect.X),
        new Y((float)wpfRect.Y),
        new Width((float)wpfRect.Width),
        new Height((float)wpfRect.Height)
       );
    }

    public static ITextControlPos ToTextControlPosition(this ActiproSoftware.Text.TextPosition textPosition, ITextControlCoords textControlCoords)
    {
      // Actipro Line and Character become the document line and column with no adjustment, and the
      // coords service then turns them into a text-control position.
      return textControlCoords.FromDocLineColumn(new DocumentCoords(new Int32<DocLine>(textPosition.Line), new Int32<DocColumn>(textPosition.Character)));
    }
  
    public static ActiproSoftware.Text.TextPosition ToActiproTextPosition(this ITextControlPos pos)
    {
      var coords = pos.ToDocLineColumn();
      return new ActiproSoftware.Text.TextPosition((int)coords.Line, (int)coords.Column);
    }

    public static ActiproSoftware.Text.TextSnapshotRange ToActiproTextSnapshotRange(this TextRange range, IDocument document, ActiproSoftware.Text.ITextSnapshot snapshot)
    {
      var actiproRange = range.ToActiproTextRange(document, snapshot);
      return new ActiproSoftware.Text.TextSnapshotRange(snapshot, actiproRange);
    }

    public static ActiproSoftware.Text.TextRange ToActiproTextRange(this TextRange range, IDocument document, ActiproSoftware.Text.ITextSnapshot snapshot)
    {
      // Both ends go from document offset to line and column first, and only then to a snapshot
      // offset. The document must therefore still hold the text the range refers to.
      var startCoords = document.GetCoordsByOffset(range.StartOffset);
      var endCoords = document.GetCoordsByOffset(range.EndOffset);
      return new ActiproSoftware.Text.TextRange(snapshot.PositionToOffset(new ActiproSoftware.Text.TextPosition((int)startCoords.Line, (int)startCoords.Column)),
                                                snapshot.PositionToOffset(new ActiproSoftware.Text.TextPosition((int)endCoords.Line, (int)endCoords.Column)));
    }

    public static TextRange ToDocumentTextRange(this ActiproSoftware.Text.TextPosition actiproTextPosition, ActiproSoftware.Text.ITextSnapshot actiproSnapshot, IDocument document)
    {
      var coords = new DocumentCoords(new Int32<DocLine>(actiproTextPosition.Line), new Int32<DocColumn>(actiproTextPosition.Character));
      var offset = document.GetOffsetByCoords(coords);
      return new TextRange(offset);
    }

    public static TextRange ToDocumentTextRange(this ActiproSoftware.Text.TextSnapshotRange actiproSnapshotRange, IDocument document)
    {
      var startCoords = new DocumentCoords(new Int32<DocLine>(actiproSnapshotRange.StartPosition.Line), new Int32<DocColumn>(actiproSnapshotRange.StartPosition.Character));
      var endCoords = new DocumentCoords(new Int32<DocLine>(actiproSnapshotRange.EndPosition.Line), new Int32<DocColumn>(actiproSnapshotRange.EndPosition.Character));
      return new TextRange(document.GetOffsetByCoords(startCoords), document.GetOffsetByCoords(endCoords));
    }
  }
}
