// Stand-in for the host platform's document model: a text buffer with lines, coordinates and edits that announce a DocumentChange.
using System;
using System.Collections.Generic;
using JetBrains.Application;
using JetBrains.Application.changes;
using JetBrains.DataFlow;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.DocumentModel
{
  public sealed class DocLine { private DocLine() { } }
  public sealed class DocColumn { private DocColumn() { } }

  public interface IDocumentModelZone { }

  // Zero-based line and column.
  public struct DocumentCoords : IEquatable<DocumentCoords>
  {
    public DocumentCoords(Int32<DocLine> line, Int32<DocColumn> column) { Line = line; Column = column; }
    public readonly Int32<DocLine> Line;
    public readonly Int32<DocColumn> Column;
    public bool Equals(DocumentCoords other) { return (int) Line == (int) other.Line && (int) Column == (int) other.Column; }
  }

  public class DocumentChange
  {
    public DocumentChange(IDocument document, int startOffset, string oldText, string newText)
    {
      Document = document;
      StartOffset = startOffset;
      OldText = oldText;
      NewText = newText;
    }

    public IDocument Document { get; private set; }
    public int StartOffset { get; private set; }
    public string OldText { get; private set; }
    public string NewText { get; private set; }
    public int OldLength { get { return OldText.Length; } }
    public int NewLength { get { return NewText.Length; } }
    // The replaced range in the text before the change.
    public TextRange OldExtent { get { return new TextRange(StartOffset, StartOffset + OldLength); } }
  }

  public interface IDocument
  {
    string Moniker { get; }
    string GetText();
    TextRange DocumentRange { get; }
    // Lines are separated by \r\n, \n or \r; an empty document has one line.
    Int32<DocLine> GetLineCount();
    DocumentCoords GetCoordsByOffset(int offset);
    int GetOffsetByCoords(DocumentCoords coords);
    // The offset where the line's text ends, before its line break.
    int GetLineEndOffset(Int32<DocLine> line);
    // Raised before the text changes; DocumentChanged after.
    event EventHandler<EventArgs<DocumentChange>> BeforeDocumentChanged;
    event EventHandler<EventArgs<DocumentChange>> DocumentChanged;
  }

  // Carries each document change to the change manager, so providers depending on it see the DocumentChange.
  [ShellComponent]
  public class DocumentChangeManager : IChangeProvider
  {
    private readonly ChangeManager myChangeManager;

    public DocumentChangeManager(Lifetime lifetime, ChangeManager changeManager)
    {
      myChangeManager = changeManager;
      changeManager.RegisterChangeProvider(lifetime, this);
    }

    public void OnDocumentChanged(DocumentChange change) { myChangeManager.OnProviderChanged(this, change); }

    object IChangeProvider.Execute(IChangeMap changeMap) { return null; }
  }
}

namespace JetBrains.DocumentModel.Impl
{
  // A document over a string. Edits raise BeforeDocumentChanged, change the text, raise DocumentChanged and then
  // pass the change to the DocumentChangeManager when one is given.
  public class Document : IDocument
  {
    private readonly string myMoniker;
    private readonly DocumentChangeManager myChangeManager;
    private string myText;
    private List<int> myLineStarts;

    public Document(string text, string moniker, DocumentChangeManager changeManager)
    {
      if (text == null) throw new ArgumentNullException("text");
      myMoniker = moniker;
      myChangeManager = changeManager;
      SetTextCore(text);
    }

    public string Moniker { get { return myMoniker; } }
    public string GetText() { return myText; }
    public TextRange DocumentRange { get { return new TextRange(0, myText.Length); } }
    public Int32<DocLine> GetLineCount() { return new Int32<DocLine>(myLineStarts.Count); }

    public event EventHandler<EventArgs<DocumentChange>> BeforeDocumentChanged;
    public event EventHandler<EventArgs<DocumentChange>> DocumentChanged;

    public DocumentCoords GetCoordsByOffset(int offset)
    {
      if (offset < 0 || offset > myText.Length) throw new ArgumentOutOfRangeException("offset", offset, "Outside the document");
      var line = myLineStarts.BinarySearch(offset);
      if (line < 0) line = ~line - 1;
      return new DocumentCoords(new Int32<DocLine>(line), new Int32<DocColumn>(offset - myLineStarts[line]));
    }

    // The column may not go past the end of its line.
    public int GetOffsetByCoords(DocumentCoords coords)
    {
      var line = (int) coords.Line;
      var column = (int) coords.Column;
      if (line < 0 || line >= myLineStarts.Count) throw new ArgumentOutOfRangeException("coords", coords, "No such line");
      if (column < 0 || column > GetLineEndOffset(coords.Line) - myLineStarts[line]) throw new ArgumentOutOfRangeException("coords", coords, "No such column");
      return myLineStarts[line] + column;
    }

    public int GetLineEndOffset(Int32<DocLine> docLine)
    {
      var line = (int) docLine;
      if (line < 0 || line >= myLineStarts.Count) throw new ArgumentOutOfRangeException("docLine", docLine, "No such line");
      if (line + 1 >= myLineStarts.Count) return myText.Length;
      var end = myLineStarts[line + 1] - 1;
      return end > myLineStarts[line] && myText[end] == '\n' && myText[end - 1] == '\r' ? end - 1 : end;
    }

    public void ReplaceText(TextRange range, string text)
    {
      if (range.EndOffset > myText.Length) throw new ArgumentOutOfRangeException("range", range, "Outside the document");
      var change = new DocumentChange(this, range.StartOffset, myText.Substring(range.StartOffset, range.Length), text ?? "");
      var before = BeforeDocumentChanged;
      if (before != null) before(this, new EventArgs<DocumentChange>(change));
      SetTextCore(myText.Substring(0, range.StartOffset) + change.NewText + myText.Substring(range.EndOffset));
      var after = DocumentChanged;
      if (after != null) after(this, new EventArgs<DocumentChange>(change));
      if (myChangeManager != null) myChangeManager.OnDocumentChanged(change);
    }


    private void SetTextCore(string text)
    {
      myText = text;
      myLineStarts = new List<int> { 0 };
      for (int i = 0; i < text.Length; i++)
      {
        if (text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
        if (text[i] == '\r' || text[i] == '\n') myLineStarts.Add(i + 1);
      }
    }
  }
}
