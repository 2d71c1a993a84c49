/*
 * Checks that ranges and positions convert both ways between a Document's offsets and an Actipro
 * editor snapshot holding the same text, using a text that mixes all three kinds of line break.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.DocumentModel.Impl;
using JetBrains.Standalone.TextControl.TextControl;
using Xunit;
using DocumentRange = JetBrains.Util.TextRange;

namespace StandaloneTextControl.Tests
{
  public class ActiProTextCoordinateConversionHelperTests
  {
    private const string Text = "ab\r\ncdef\nghi\rjk";

    /// <summary>
    /// The editor document gets the document's text, as a new control's does.
    /// </summary>
    private static ITextSnapshot Snapshot(Document document)
    {
      var editor = new EditorDocument();
      editor.SetText(document.GetText());
      return editor.CurrentSnapshot;
    }

    [Fact]
    public void RangesConvertAcrossLinesBothWays()
    {
      var document = new Document(Text, "test.txt", null);
      var snapshot = Snapshot(document);

      // From line 1 column 1 ("def") to line 3 column 1 ("k").
      var editorRange = new DocumentRange(5, 14).ToActiproTextSnapshotRange(document, snapshot);
      Assert.Same(snapshot, editorRange.Snapshot);
      Assert.Equal(5, editorRange.StartOffset);
      Assert.Equal(14, editorRange.EndOffset);

      var documentRange = new TextSnapshotRange(snapshot, new TextRange(1, 10)).ToDocumentTextRange(document);
      Assert.Equal(new DocumentRange(1, 10), documentRange);
    }

    [Fact]
    public void EditorPositionGivesAnEmptyDocumentRangeAtItsLineAndColumn()
    {
      var document = new Document(Text, "test.txt", null);

      Assert.Equal(new DocumentRange(10), new TextPosition(2, 1).ToDocumentTextRange(Snapshot(document), document));
      Assert.Equal(new DocumentRange(8), new TextPosition(1, 4).ToDocumentTextRange(Snapshot(document), document));
    }
  }
}
