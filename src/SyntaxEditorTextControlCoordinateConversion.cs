/*
 * Maps between document coordinates, text-control line/column, canvas rectangles and screen points
 * for a text control hosted in an Actipro SyntaxEditor. Text-control line/column uses the same
 * numbers as document line/column, so offset conversions chain through the base class's document
 * offset and line/column converters. Canvas rectangles come from the character bounds of the
 * Actipro view line. Screen and viewport conversions go through the text control's own
 * control-to-screen mapping, with points converted at 96 DPI.
 */
using ActiproSoftware.Text;
using JetBrains.Annotations;
using JetBrains.Application.UI.CrossFramework;
using JetBrains.DocumentModel;
using JetBrains.TextControl;
using JetBrains.TextControl.Coords;
using JetBrains.TextControl.Graphics;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

namespace JetBrains.Standalone.TextControl.TextControl
{
  internal sealed class SyntaxEditorTextControlCoordinateConversion : TextControlCoordinateConversionCore
  {
    [NotNull] private readonly SyntaxEditorTextControl myTextControl;

    public SyntaxEditorTextControlCoordinateConversion([NotNull] SyntaxEditorTextControl textcontrol)
      : base(textcontrol)
    {
      if (textcontrol == null) throw new System.ArgumentNullException("textcontrol");
      myTextControl = textcontrol;
    }


    /// <summary>
    /// Builds a rectangle one character high that starts at the given character and reaches the
    /// right edge of the end of its view line. When the view has no view line for the position,
    /// Rect.EMPTY is returned.
    /// </summary>
    private Rect VisualToCanvasRect(TextControlLineColumn visualPosition)
    {
      var viewLine = myTextControl.EditorView.GetViewLine(
        new TextPosition((int)visualPosition.Line, (int)visualPosition.Column));
      if (viewLine == null)
        return Rect.EMPTY;
      else
      {
        var startbounds = viewLine.GetCharacterBounds(new TextPosition((int)visualPosition.Line, (int)visualPosition.Column));
        var startrect = startbounds.Rect;
        var endrect = viewLine.GetCharacterBounds(viewLine.EndPosition).Rect;
        // Min and Abs keep the width non-negative. With start Left 40 and end Right 120 the rect
        // is x 40, width 80; with end Right 30 it becomes x 30, width 10.
        var textRenderArea = new System.Windows.Rect (System.Math.Min (startrect.Left, endrect.Right), startrect.Top, System.Math.Abs (endrect.Right - startrect.Left), startrect.Height);
        return textRenderArea.ToTextControlRect();
      }
    }

    public override Rect TextControlLineColumn_To_Canvas(TextControlLineColumn posTxt)
    {
      return VisualToCanvasRect(posTxt);
    }

    public override TextControlLineColumn DocOffset_To_TextControlLineColumn(DocOffsetAndVirtual docoffset)
    {
      return DocLineColumn_To_TextControlLineColumn(DocOffset_To_DocLineColumn(docoffset));
    }

    public override TextControlLineColumn DocLineColumn_To_TextControlLineColumn(DocumentCoords doccoords)
    {
      var line = (int)doccoords.Line;
      var column = (int)doccoords.Column;
      return new TextControlLineColumn(new Int32<TextControlLine>(line), new Int32<TextControlColumn>(column));
    }

    public override DocumentCoords TextControlLineColumn_To_DocLineColumn(TextControlLineColumn posTxt)
    {
      var line = (int)posTxt.Line;
      var column = (int)posTxt.Column;
      return new DocumentCoords(new Int32<DocLine>(line), new Int32<DocColumn>(column));
    }

    public override DocOffsetAndVirtual TextControlLineColumn_To_DocOffset(TextControlLineColumn posTxt)
    {
      return DocLineColumn_To_DocOffset(TextControlLineColumn_To_DocLineColumn(posTxt));
    }

    public override Rectangle TextControlLineColumn_To_Screen(TextControlLineColumn posText)
    {
      // Rounds the canvas rect to integers and maps its top-left and bottom-right corners to the
      // screen separately. Their difference becomes the size, so any scaling between control and
      // screen carries into the width and height.
      var screenRect = Rectangle.Round(VisualToCanvasRect(posText).ToRectangleF());
      var screenPos = screenRect.Location;
      var screenBottomRight = screenRect.Location + screenRect.Size;
      var screenPosCanvas = myTextControl.ControlToScreen(screenPos.ToAvalonPoint96()).ToWinFormsPoint96();
      var screenBottomRightCanvas = myTextControl.ControlToScreen(screenBottomRight.ToAvalonPoint96()).ToWinFormsPoint96();
      return new Rectangle(screenPosCanvas, (System.Drawing.Size) (screenBottomRightCanvas - (System.Drawing.Size) screenPosCanvas));
    }

    public override TextControlLineColumn Screen_To_TextControlLineColumn(Point ptScreen)
    {
      return myTextControl.ComponentPointToVisual(ptScreen.ToAvalonPoint96());
    }

    protected override Point Screen_To_Viewport(Point ptScreen)
    {
      return myTextControl.ScreenToControl(ptScreen.ToAvalonPoint96()).ToWinFormsPoint96();
    }

    protected override Point Viewport_To_Screen(Point ptViewport)
    {
      return myTextControl.ControlToScreen(ptViewport.ToAvalonPoint96()).ToWinFormsPoint96();
    }
  }
}
