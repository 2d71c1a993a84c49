// Stand-in for the syntax editor control: a plain WPF control with one view; no editor engine or renderer is rebuilt.
// Nothing is laid out, so the view has no visible lines and raises no layout, selection or mouse events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins.Implementation;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/syntaxeditor", "ActiproSoftware.Windows.Controls.SyntaxEditor")]

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
  public enum WordWrapMode { None, Word }
  public enum TextViewLineVisibility { Invisible, PartiallyVisible, Visible }
  public enum HitTestResultType { None, Code, Content, TextLeadingMargin, TextTrailingMargin, WordWrapGlyph }

  public class SyntaxEditor : Control
  {
    private readonly EditorDocument myDocument = new EditorDocument();
    private readonly ObservableCollection<IEditorViewMarginFactory> myViewMarginFactories = new ObservableCollection<IEditorViewMarginFactory>();
    private readonly EditorCaret myCaret;
    private readonly EditorView myView;

    public SyntaxEditor()
    {
      myCaret = new EditorCaret(myDocument);
      myView = new EditorView(this, myDocument, myViewMarginFactories);
      VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
      HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
    }

    // The editor keeps its single view, so these are never raised.
    public event EventHandler<TextViewEventArgs> ViewOpened;
    public event EventHandler<TextViewEventArgs> ViewClosed;

    public IEditorDocument Document { get { return myDocument; } }
    public IEditorView ActiveView { get { return myView; } }
    public ICaret Caret { get { return myCaret; } }
    public IList<IEditorViewMarginFactory> ViewMarginFactories { get { return myViewMarginFactories; } }
    public bool IsDocumentReadOnly { get { return myDocument.IsReadOnly; } }
    public WordWrapMode WordWrapMode { get; set; }
    public bool AreWordWrapGlyphsVisible { get; set; }
    public bool IsLineNumberMarginVisible { get; set; }
    public bool IsWhitespaceVisible { get; set; }
    public bool IsCurrentLineHighlightingEnabled { get; set; }
    public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
    public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }

    // No text is laid out, so no point is over text.
    public IHitTestResult HitTest(Point point)
    {
      return new HitTestResult(myView);
    }

    /// <summary>
    /// Prints the plain text without the syntax highlighting that the full control puts on the
    /// printed page.
    /// </summary>
    public void ShowPrintDialog()
    {
      var dialog = new PrintDialog();
      if (dialog.ShowDialog() == true)
        dialog.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)CreatePrintDocument()).DocumentPaginator, "Document");
    }

    public void ShowPrintPreviewDialog()
    {
      var viewer = new FlowDocumentPageViewer { Document = CreatePrintDocument() };
      new Window { Title = "Print Preview", Content = viewer, Owner = Window.GetWindow(this) }.ShowDialog();
    }

    // The document's text in the editor's font.
    private System.Windows.Documents.FlowDocument CreatePrintDocument()
    {
      var text = new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(myDocument.CurrentSnapshot.Text));
      return new System.Windows.Documents.FlowDocument(text) { FontFamily = FontFamily, FontSize = FontSize };
    }
  }

  public static class EditorCommands
  {
    public static readonly RoutedCommand
      Backspace = C("Backspace"), CopyToClipboard = C("CopyToClipboard"), CutToClipboard = C("CutToClipboard"),
      Delete = C("Delete"), DeleteToPreviousWord = C("DeleteToPreviousWord"), DeleteToNextWord = C("DeleteToNextWord"),
      InsertLineBreak = C("InsertLineBreak"), InsertTabStopOrIndent = C("InsertTabStopOrIndent"),
      PasteFromClipboard = C("PasteFromClipboard"), Undo = C("Undo"), Redo = C("Redo"), SelectAll = C("SelectAll"),
      MoveLeft = C("MoveLeft"), MoveRight = C("MoveRight"), MoveUp = C("MoveUp"), MoveDown = C("MoveDown"),
      MovePageUp = C("MovePageUp"), MovePageDown = C("MovePageDown"), MoveToLineStart = C("MoveToLineStart"),
      MoveToLineEnd = C("MoveToLineEnd"), MoveToDocumentStart = C("MoveToDocumentStart"),
      MoveToDocumentEnd = C("MoveToDocumentEnd"), MoveToNextWord = C("MoveToNextWord"),
      MoveToPreviousWord = C("MoveToPreviousWord"), SelectLeft = C("SelectLeft"), SelectRight = C("SelectRight"),
      SelectUp = C("SelectUp"), SelectDown = C("SelectDown"), SelectPageUp = C("SelectPageUp"),
      SelectPageDown = C("SelectPageDown"), SelectToLineStart = C("SelectToLineStart"),
      SelectToLineEnd = C("SelectToLineEnd"), SelectToDocumentStart = C("SelectToDocumentStart"),
      SelectToDocumentEnd = C("SelectToDocumentEnd"), SelectToNextWord = C("SelectToNextWord"),
      SelectToPreviousWord = C("SelectToPreviousWord"), StartAutomaticOutlining = C("StartAutomaticOutlining"),
      StopOutlining = C("StopOutlining"), StopHidingCurrent = C("StopHidingCurrent"), ToggleOutliningExpansion = C("ToggleOutliningExpansion"),
      ToggleAllOutliningExpansion = C("ToggleAllOutliningExpansion"), CollapseToDefinitions = C("CollapseToDefinitions");

    private static RoutedCommand C(string name) { return new RoutedCommand(name, typeof(EditorCommands)); }
  }

  public interface ICaret
  {
    TextPosition Position { get; set; }
    int Offset { get; }
  }

  internal sealed class EditorCaret : ICaret
  {
    private readonly EditorDocument myDocument;

    public EditorCaret(EditorDocument document) { myDocument = document; }

    public TextPosition Position { get; set; }
    public int Offset { get { return myDocument.CurrentSnapshot.PositionToOffset(Position); } }
  }

  public interface IEditorViewSelection
  {
    TextPosition StartPosition { get; set; }
    TextPosition EndPosition { get; set; }
  }

  internal sealed class EditorViewSelection : IEditorViewSelection
  {
    public TextPosition StartPosition { get; set; }
    public TextPosition EndPosition { get; set; }
  }

  public struct TextBounds
  {
    private readonly Rect myRect;

    public TextBounds(Rect rect) { myRect = rect; }

    public Rect Rect { get { return myRect; } }
    public double Left { get { return myRect.Left; } }
    public double Top { get { return myRect.Top; } }
    public double Bottom { get { return myRect.Bottom; } }
    public double Width { get { return myRect.Width; } }
  }

  public interface ITextViewLine
  {
    Rect Bounds { get; }
    int StartOffset { get; }
    TextPosition EndPosition { get; }
    TextRange TextRangeIncludingLineTerminator { get; }
    bool IsFirstLine { get; }
    TextViewLineVisibility Visibility { get; }
    TextBounds GetCharacterBounds(TextPosition position);
  }

  public interface IEditorViewLine : ITextViewLine
  {
  }

  // A document line as a view line that is not laid out: invisible, with empty bounds.
  internal sealed class EditorViewLine : IEditorViewLine
  {
    private readonly TextSnapshot mySnapshot;
    private readonly int myLine;

    public EditorViewLine(TextSnapshot snapshot, int line)
    {
      mySnapshot = snapshot;
      myLine = line;
    }

    public Rect Bounds { get { return new Rect(); } }
    public int StartOffset { get { return mySnapshot.GetLineStart(myLine); } }
    public TextPosition EndPosition { get { return new TextPosition(myLine, mySnapshot.GetLineEnd(myLine) - StartOffset); } }
    public TextRange TextRangeIncludingLineTerminator { get { return new TextRange(StartOffset, mySnapshot.GetLineEndIncludingTerminator(myLine)); } }
    public bool IsFirstLine { get { return myLine == 0; } }
    public TextViewLineVisibility Visibility { get { return TextViewLineVisibility.Invisible; } }
    public TextBounds GetCharacterBounds(TextPosition position) { return new TextBounds(new Rect()); }
  }

  public interface ITextViewLineCollection : IReadOnlyList<ITextViewLine>
  {
    TextSnapshotRange SnapshotRange { get; }
    int FullyVisibleCount { get; }
  }

  // No lines are laid out: the collection is empty and spans the start of the snapshot.
  internal sealed class TextViewLineCollection : ReadOnlyCollection<ITextViewLine>, ITextViewLineCollection
  {
    private readonly ITextSnapshot mySnapshot;

    public TextViewLineCollection(ITextSnapshot snapshot) : base(new ITextViewLine[0]) { mySnapshot = snapshot; }

    public TextSnapshotRange SnapshotRange { get { return new TextSnapshotRange(mySnapshot, new TextRange(0, 0)); } }
    public int FullyVisibleCount { get { return 0; } }
  }

  public interface ITextViewPositionFinder
  {
    TextPosition GetPositionForLineDelta(TextPosition position, int lineDelta, bool keepCharacter, bool allowVirtualSpace);
  }

  public interface ITextView
  {
    SyntaxEditor SyntaxEditor { get; }
    PropertyDictionary Properties { get; }
    ITextViewLineCollection VisibleViewLines { get; }
  }

  public interface IEditorView : ITextView
  {
    event EventHandler<EditorViewSelectionEventArgs> SelectionChanged;
    event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;
    event EventHandler MarginsDestroyed;
    FrameworkElement VisualElement { get; }
    ITextSnapshot CurrentSnapshot { get; }
    IEditorViewSelection Selection { get; }
    IEditorViewMarginCollection Margins { get; }
    bool IsActive { get; }
    TextPosition FirstVisiblePosition { get; set; }
    ITextViewPositionFinder PositionFinder { get; }
    void Activate();
    TextPosition OffsetToPosition(int offset);
    IEditorViewLine GetViewLine(TextPosition position);
    Point TransformFromTextArea(Point point);
    Point TransformToTextArea(Point point);
  }

  // The editor's one view. It takes margins from each margin factory added to the editor, and an adornment manager
  // from each adornment manager provider of its document's language.
  internal sealed class EditorView : IEditorView, ITextViewPositionFinder
  {
    private readonly SyntaxEditor myEditor;
    private readonly EditorDocument myDocument;
    private readonly PropertyDictionary myProperties = new PropertyDictionary();
    private readonly EditorViewMarginCollection myMargins = new EditorViewMarginCollection();
    private readonly EditorViewSelection mySelection = new EditorViewSelection();

    public EditorView(SyntaxEditor editor, EditorDocument document, ObservableCollection<IEditorViewMarginFactory> marginFactories)
    {
      myEditor = editor;
      myDocument = document;
      marginFactories.CollectionChanged += (sender, args) =>
      {
        if (args.Action == NotifyCollectionChangedAction.Add)
          foreach (IEditorViewMarginFactory factory in args.NewItems)
            foreach (var margin in factory.CreateMargins(this))
              myMargins.Add(margin);
      };
      document.LanguageServiceAdded += service =>
      {
        var provider = service as IAdornmentManagerProvider;
        if (provider != null)
          provider.GetAdornmentManager(this);
      };
    }

    public event EventHandler<EditorViewSelectionEventArgs> SelectionChanged;
    public event EventHandler<TextViewTextAreaLayoutEventArgs> TextAreaLayout;
    /// <summary>
    /// Never raised here, since margins are only ever added and never torn down.
    /// </summary>
    public event EventHandler MarginsDestroyed;

    public SyntaxEditor SyntaxEditor { get { return myEditor; } }
    public FrameworkElement VisualElement { get { return myEditor; } }
    public PropertyDictionary Properties { get { return myProperties; } }
    public ITextSnapshot CurrentSnapshot { get { return myDocument.CurrentSnapshot; } }
    /// <summary>
    /// Each call gives a new empty collection, where the full control gives the lines laid out in
    /// its viewport.
    /// </summary>
    public ITextViewLineCollection VisibleViewLines { get { return new TextViewLineCollection(CurrentSnapshot); } }
    public IEditorViewSelection Selection { get { return mySelection; } }
    public IEditorViewMarginCollection Margins { get { return myMargins; } }
    /// <summary>
    /// Always true here, as the editor holds only this view; the full control can split into
    /// several views, of which only one is active.
    /// </summary>
    public bool IsActive { get { return myEditor.ActiveView == this; } }
    public TextPosition FirstVisiblePosition { get; set; }
    public ITextViewPositionFinder PositionFinder { get { return this; } }

    public void Activate() { myEditor.Focus(); }
    public TextPosition OffsetToPosition(int offset) { return CurrentSnapshot.OffsetToPosition(offset); }

    // Null for a line the document does not have.
    public IEditorViewLine GetViewLine(TextPosition position)
    {
      var snapshot = myDocument.Snapshot;
      return position.Line < 0 || position.Line >= snapshot.LineCount ? null : new EditorViewLine(snapshot, position.Line);
    }

    // With no margins laid out, the text area starts at the view's origin.
    public Point TransformFromTextArea(Point point) { return point; }
    public Point TransformToTextArea(Point point) { return point; }

    // Moves by document lines (no wrapping or folding here), clamped to the document; the character is kept within
    // the target line unless virtual space is allowed, or reset to the line start.
    public TextPosition GetPositionForLineDelta(TextPosition position, int lineDelta, bool keepCharacter, bool allowVirtualSpace)
    {
      var snapshot = myDocument.Snapshot;
      var line = Math.Max(0, Math.Min(position.Line + lineDelta, snapshot.LineCount - 1));
      var length = snapshot.GetLineEnd(line) - snapshot.GetLineStart(line);
      var character = !keepCharacter ? 0 : allowVirtualSpace ? position.Character : Math.Min(position.Character, length);
      return new TextPosition(line, character);
    }
  }

  public interface IHitTestResult
  {
    HitTestResultType Type { get; }
    IEditorView View { get; }
    int Offset { get; }
    TextPosition Position { get; }
  }

  internal sealed class HitTestResult : IHitTestResult
  {
    private readonly IEditorView myView;

    public HitTestResult(IEditorView view) { myView = view; }

    /// <summary>
    /// Every point gives type None, offset 0 and position (0,0), where the full control reports
    /// what lies under the point.
    /// </summary>
    public HitTestResultType Type { get { return HitTestResultType.None; } }
    public IEditorView View { get { return myView; } }
    public int Offset { get { return 0; } }
    public TextPosition Position { get { return new TextPosition(); } }
  }

  public class TextViewEventArgs : EventArgs
  {
    public ITextView View { get; private set; }
  }

  public class TextViewTextAreaLayoutEventArgs : EventArgs
  {
    public ITextView View { get; private set; }
  }

  public class EditorViewSelectionEventArgs : EventArgs
  {
    public IEditorView View { get; private set; }
    public TextPosition CaretPosition { get; private set; }
  }

  // The stand-in view raises no mouse input, so the sink declares nothing.
  public interface IEditorViewMouseInputEventSink
  {
  }
}
