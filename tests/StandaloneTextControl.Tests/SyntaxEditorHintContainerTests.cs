/*
 * Tests the hint container, which reads the tooltips of a document's highlighters at a text
 * position. The hint joins the tooltips of the highlighters covering that position, and its range
 * is narrowed to their overlap. There is no hint when no covering highlighter has a tooltip. A
 * hint provider takes only one container. Positions are given as line and column and are turned
 * into offsets in the fixed text.
 */
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Application;
using JetBrains.DocumentModel.Impl;
using JetBrains.Standalone.TextControl.TextControl;
using JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using Xunit;

namespace StandaloneTextControl.Tests
{
  public class SyntaxEditorHintContainerTests
  {
    private const string Text = "first line\nsecond line";

    /// <summary>
    /// As a control's document listener joins them: the document's highlighters in a rangeable container, read by
    /// the hint container attached to the editor document's hint provider.
    /// </summary>
    private static SyntaxEditorHintProvider CreateHints(TestShell shell, params Func<IDocumentMarkup, IHighlighter>[] highlighters)
    {
      // A fresh document per call keeps each test's highlighters apart.
      var document = new Document(Text, "test.txt", null);
      var locks = shell.Get<IShellLocks>();
      var markup = shell.Get<IDocumentMarkupManager>().GetMarkupModel(document);
      var container = new RangeableContainer<IHighlighter, DefaultRangeableSet<IHighlighter>>(document, locks, DefaultRangeableSet<IHighlighter>.Factory);
      foreach (var highlighter in highlighters)
        container.Add(highlighter(markup));
      var provider = new SyntaxEditorHintProvider();
      provider.AttachContainer(new SyntaxEditorHintContainer(locks, document, container));
      return provider;
    }

    private static Func<IDocumentMarkup, IHighlighter> Highlighter(int start, int end, string toolTip)
    {
      // Every test highlighter has priority 100; a null tooltip makes one that covers text but
      // adds no hint.
      return markup => markup.AddHighlighter("test", new JetBrains.Util.TextRange(start, end), 100, null, toolTip);
    }

    /// <summary>
    /// A separate editor document with the same text, so snapshot offsets match the markup
    /// document's.
    /// </summary>
    private static ITextSnapshot Snapshot()
    {
      var editor = new EditorDocument();
      editor.SetText(Text);
      return editor.CurrentSnapshot;
    }

    [Fact]
    public void HintJoinsTheTooltipsAtThePositionOverTheirOverlap()
    {
      using (var shell = new TestShell())
      {
        // Position (1, 4) is offset 15. It lies inside Outer 11..18 and Inner 13..22 and inside
        // the untooltipped 14..16, but not inside 0..5. The expected range 13..18 is the overlap
        // of the two tooltipped highlighters only.
        var hints = CreateHints(shell, Highlighter(11, 18, "Outer"), Highlighter(13, 22, "Inner"),
          Highlighter(14, 16, null), Highlighter(0, 5, "Elsewhere"));

        var hint = hints.SyntaxEditorHintContainer.GetHint(new TextPosition(1, 4), Snapshot());

        Assert.Equal("Outer" + Environment.NewLine + "Inner", hint.StringContent);
        Assert.Equal(13, hint.Range.StartOffset);
        Assert.Equal(18, hint.Range.EndOffset);
        // Inside a guarded section the hint is built directly.
        SyntaxEditorHint guarded = null;
        // Position (0, 1) is offset 1, which lies only inside the 0..5 highlighter.
        shell.Get<IShellLocks>().ReentrancyGuard.Execute("test", () => guarded = hints.SyntaxEditorHintContainer.GetHint(new TextPosition(0, 1), Snapshot()));
        Assert.Equal("Elsewhere", guarded.StringContent);
      }
    }

    [Fact]
    public void NoHintWhereNoHighlighterHasATooltip()
    {
      using (var shell = new TestShell())
      {
        // Offset 2 lies only inside the untooltipped 0..5, so no hint; position (1, 2) is offset
        // 13, inside 11..17.
        var hints = CreateHints(shell, Highlighter(0, 5, null), Highlighter(3, 3, "Empty"), Highlighter(11, 17, "Second"));

        Assert.Null(hints.SyntaxEditorHintContainer.GetHint(new TextPosition(0, 2), Snapshot()));
        // An empty highlighter gives a hint only at its own offset.
        Assert.Null(hints.SyntaxEditorHintContainer.GetHint(new TextPosition(0, 8), Snapshot()));
        Assert.Equal("Second", hints.SyntaxEditorHintContainer.GetHint(new TextPosition(1, 2), Snapshot()).StringContent);
      }
    }

    [Fact]
    public void SecondHintContainerIsRefused()
    {
      using (var shell = new TestShell())
      {
        var hints = CreateHints(shell);
        var first = hints.SyntaxEditorHintContainer;

        // Re-attaching even the same container throws, and the first stays attached.
        Assert.Throws<ApplicationException>(() => hints.AttachContainer(first));
        Assert.Same(first, hints.SyntaxEditorHintContainer);
      }
    }
  }
}
