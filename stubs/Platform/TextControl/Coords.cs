// Stand-in for the host platform's text control coordinates: positions convertible between document and view coordinates.
using System;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Graphics;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace JetBrains.TextControl.Coords
{
  // A document offset plus a number of virtual columns past the end of its line.
  public struct DocOffsetAndVirtual
  {
    public DocOffsetAndVirtual(int offset, int virtualOffset = 0) { Offset = offset; Virtual = virtualOffset; }
    public readonly int Offset;
    public readonly int Virtual;

    private static int Compare(DocOffsetAndVirtual a, DocOffsetAndVirtual b) { return a.Offset != b.Offset ? a.Offset.CompareTo(b.Offset) : a.Virtual.CompareTo(b.Virtual); }
    public static DocOffsetAndVirtual Min(DocOffsetAndVirtual a, DocOffsetAndVirtual b) { return Compare(a, b) <= 0 ? a : b; }
    public static DocOffsetAndVirtual Max(DocOffsetAndVirtual a, DocOffsetAndVirtual b) { return Compare(a, b) >= 0 ? a : b; }
  }

  public sealed class TextControlLine { private TextControlLine() { } }
  public sealed class TextControlColumn { private TextControlColumn() { } }

  // A visual line and column in the text control.
  public struct TextControlLineColumn
  {
    public TextControlLineColumn(Int32<TextControlLine> line, Int32<TextControlColumn> column) { Line = line; Column = column; }
    public readonly Int32<TextControlLine> Line;
    public readonly Int32<TextControlColumn> Column;
  }

  public interface ITextControlPos
  {
    DocumentCoords ToDocLineColumn();
    DocOffsetAndVirtual ToDocOffsetAndVirtual();
    TextControlLineColumn ToTextControlLineColumn();
  }

  public struct TextControlPosRange : IEquatable<TextControlPosRange>
  {
    public TextControlPosRange(ITextControlPos start, ITextControlPos end) { Start = start; End = end; }
    public readonly ITextControlPos Start;
    public readonly ITextControlPos End;

    // The whole document of the text control.
    public static TextControlPosRange FromDocRange(ITextControl textControl)
    {
      var range = textControl.Document.DocumentRange;
      return new TextControlPosRange(textControl.Coords.FromDocOffsetAndVirtual(new DocOffsetAndVirtual(range.StartOffset)),
        textControl.Coords.FromDocOffsetAndVirtual(new DocOffsetAndVirtual(range.EndOffset)));
    }

    public bool Equals(TextControlPosRange other) { return Equals(Start, other.Start) && Equals(End, other.End); }
  }

  public interface ITextControlCoords
  {
    ITextControlPos FromDocLineColumn(DocumentCoords coords);
    ITextControlPos FromDocOffsetAndVirtual(DocOffsetAndVirtual offset);
    ITextControlPos FromScreen(Point screenPoint);
  }

  // Positions hold document line/column and convert through the conversion core when asked.
  public class TextControlCoords : ITextControlCoords
  {
    private readonly TextControlCoordinateConversionCore myCore;

    public TextControlCoords(TextControlCoordinateConversionCore core) { myCore = core; }

    public ITextControlPos FromDocLineColumn(DocumentCoords coords) { return new Pos(myCore, coords); }
    public ITextControlPos FromDocOffsetAndVirtual(DocOffsetAndVirtual offset) { return new Pos(myCore, myCore.DocOffset_To_DocLineColumn(offset)); }
    public ITextControlPos FromScreen(Point screenPoint)
    {
      return new Pos(myCore, myCore.TextControlLineColumn_To_DocLineColumn(myCore.Screen_To_TextControlLineColumn(screenPoint)));
    }

    private sealed class Pos : ITextControlPos
    {
      private readonly TextControlCoordinateConversionCore myCore;
      private readonly DocumentCoords myCoords;

      public Pos(TextControlCoordinateConversionCore core, DocumentCoords coords) { myCore = core; myCoords = coords; }

      public DocumentCoords ToDocLineColumn() { return myCoords; }
      public DocOffsetAndVirtual ToDocOffsetAndVirtual() { return myCore.DocLineColumn_To_DocOffset(myCoords); }
      public TextControlLineColumn ToTextControlLineColumn() { return myCore.DocLineColumn_To_TextControlLineColumn(myCoords); }

      public override bool Equals(object obj)
      {
        var other = obj as Pos;
        return other != null && other.myCore == myCore && other.myCoords.Equals(myCoords);
      }

      public override int GetHashCode() { return myCoords.GetHashCode(); }
    }
  }

  // Document offsets and line/columns are converted here through the document; the view-dependent conversions are the subclass's.
  public abstract class TextControlCoordinateConversionCore
  {
    private readonly ITextControl myTextControl;

    protected TextControlCoordinateConversionCore(ITextControl textControl) { myTextControl = textControl; }

    // Virtual columns become columns past the end of the line.
    public DocumentCoords DocOffset_To_DocLineColumn(DocOffsetAndVirtual offset)
    {
      var coords = myTextControl.Document.GetCoordsByOffset(offset.Offset);
      return new DocumentCoords(coords.Line, new Int32<DocColumn>((int) coords.Column + offset.Virtual));
    }

    // Columns past the end of the line become virtual columns at the line end.
    public DocOffsetAndVirtual DocLineColumn_To_DocOffset(DocumentCoords coords)
    {
      var document = myTextControl.Document;
      var lineStart = document.GetOffsetByCoords(new DocumentCoords(coords.Line, Int32<DocColumn>.O));
      var lineEnd = document.GetLineEndOffset(coords.Line);
      var column = (int) coords.Column;
      return column <= lineEnd - lineStart
        ? new DocOffsetAndVirtual(lineStart + column)
        : new DocOffsetAndVirtual(lineEnd, column - (lineEnd - lineStart));
    }

    public abstract Rect TextControlLineColumn_To_Canvas(TextControlLineColumn position);
    public abstract TextControlLineColumn DocOffset_To_TextControlLineColumn(DocOffsetAndVirtual offset);
    public abstract TextControlLineColumn DocLineColumn_To_TextControlLineColumn(DocumentCoords coords);
    public abstract DocumentCoords TextControlLineColumn_To_DocLineColumn(TextControlLineColumn position);
    public abstract DocOffsetAndVirtual TextControlLineColumn_To_DocOffset(TextControlLineColumn position);
    public abstract Rectangle TextControlLineColumn_To_Screen(TextControlLineColumn position);
    public abstract TextControlLineColumn Screen_To_TextControlLineColumn(Point screenPoint);
    protected abstract Point Screen_To_Viewport(Point screenPoint);
    protected abstract Point Viewport_To_Screen(Point viewportPoint);
  }
}

namespace JetBrains.TextControl.Graphics
{
  public struct X { public X(float value) { Value = value; } public readonly float Value; }
  public struct Y { public Y(float value) { Value = value; } public readonly float Value; }
  public struct Width { public Width(float value) { Value = value; } public readonly float Value; }
  public struct Height { public Height(float value) { Value = value; } public readonly float Value; }

  public struct PointEx
  {
    public PointEx(X x, Y y) { X = x; Y = y; }
    public readonly X X;
    public readonly Y Y;
  }

  public struct Size
  {
    public Size(Width width, Height height) { Width = width; Height = height; }
    public readonly Width Width;
    public readonly Height Height;
  }

  public struct Rect
  {
    public Rect(X x, Y y, Width width, Height height) { Location = new PointEx(x, y); Size = new Size(width, height); }
    public Rect(PointEx location, Size size) { Location = location; Size = size; }
    public readonly PointEx Location;
    public readonly Size Size;

    public static readonly Rect EMPTY = new Rect();

    public System.Drawing.RectangleF ToRectangleF()
    {
      return new System.Drawing.RectangleF(Location.X.Value, Location.Y.Value, Size.Width.Value, Size.Height.Value);
    }
  }
}
