/*
 * Tests the layer manager that the shell's language carries as a service. A classification tagger
 * exists for each document and layer number, made when the document takes the language. A tagger
 * gives tags from the container attached to it. Batches hold change notifications and raise them
 * as one joined range when they end. Only one open batch is accepted at a time. Tags come from a
 * rangeable highlighter container over the markup document, mapped to grouping items by
 * highlighter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Application;
using JetBrains.DocumentModel.Impl;
using JetBrains.Standalone.TextControl.TextControl;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using Xunit;
using TextRange = ActiproSoftware.Text.TextRange;

namespace StandaloneTextControl.Tests
{
  public class SyntaxEditorLayerManagerTests
  {
    private const string Text = "first line\nsecond line";
    /// <summary>
    /// The markup document whose highlighters feed the tagger; each editor document is a separate
    /// document holding the same text.
    /// </summary>
    private static readonly Document ourDocument = new Document(Text, "test.txt", null);

    /// <summary>
    /// The editor document of a control: the shell's language, then the text.
    /// </summary>
    private static EditorDocument CreateEditorDocument(TestShell shell)
    {
      // Every call asks the container's provider for its language, so all editor documents here
      // reach one layer manager.
      var editor = new EditorDocument { Language = shell.Get<ActiproSyntaxLanguageProvider>().GetLanguage(ourDocument) };
      editor.SetText(Text);
      return editor;
    }

    private static SyntaxEditorLayerManager Layers(ICodeDocument editor)
    {
      return editor.Language.GetService<SyntaxEditorLayerManager>();
    }

    [Fact]
    public void EachLayerGetsItsOwnTaggerMadeForTheDocument()
    {
      using (var shell = new TestShell())
      {
        var editor = CreateEditorDocument(shell);
        var layers = Layers(editor);

        // Two different layer numbers give two taggers, and asking again for the same number
        // returns the same tagger.
        var low = layers.GetClassificationTaggerCollection(editor.Properties, 100);
        var high = layers.GetClassificationTaggerCollection(editor.Properties, 3000);
        Assert.IsAssignableFrom<ITagger<IClassificationTag>>(low);
        Assert.NotSame(low, high);
        Assert.Same(low, layers.GetClassificationTaggerCollection(editor.Properties, 100));

        // A document given the language after the layers exist gets taggers of its own.
        var other = CreateEditorDocument(shell);
        // The same layer number on another document gives a separate tagger, so taggers are kept
        // per document.
        Assert.NotSame(low, layers.GetClassificationTaggerCollection(other.Properties, 100));
      }
    }

    [Fact]
    public void LayerTaggerAskedForBeforeTheDocumentMadeItThrows()
    {
      using (var shell = new TestShell())
      {
        var editor = CreateEditorDocument(shell);
        var layers = Layers(editor);

        // Only views ask for adornment tags, and none exists under Mono.
        Assert.Throws<ApplicationException>(() => layers.GetAdornmentTaggerCollection(editor.Properties, 100));
        // A document without the manager's language never made its layer taggers.
        Assert.Throws<ApplicationException>(() => layers.GetClassificationTaggerCollection(new EditorDocument().Properties, 100));
      }
    }

    [Fact]
    public void SecondOpenBatchIsRefusedUntilTheFirstEnds()
    {
      using (var shell = new TestShell())
      {
        var layers = Layers(CreateEditorDocument(shell));
        // All batch calls run inside the shell's reentrancy guard.
        shell.Get<IShellLocks>().ReentrancyGuard.Execute("test", () =>
        {
          var first = shell.Lifetime.Define("first");
          layers.StartBatch(first.Lifetime);
          // A second batch while the first lifetime is alive throws ApplicationException.
          Assert.Throws<ApplicationException>(() => layers.StartBatch(shell.Lifetime.Define("second").Lifetime));

          // Terminating the first lifetime ends its batch, so the next StartBatch is accepted.
          first.Terminate();
          layers.StartBatch(shell.Lifetime.Define("third").Lifetime);
        });
      }
    }

    [Fact]
    public void TaggerGivesTheAttachedContainersTagsWhichSkipItemsWithoutTagRange()
    {
      using (var shell = new TestShell())
      {
        var editor = CreateEditorDocument(shell);
        var tagger = Layers(editor).GetClassificationTaggerCollection(editor.Properties, 100);
        var locks = shell.Get<IShellLocks>();
        var markup = shell.Get<IDocumentMarkupManager>().GetMarkupModel(ourDocument);
        var highlighters = new RangeableContainer<IHighlighter, DefaultRangeableSet<IHighlighter>>(ourDocument, locks, DefaultRangeableSet<IHighlighter>.Factory);
        var items = new Dictionary<IHighlighter, IActiProGroupingItem>();
        // Adds a highlighter to both the markup and the container and maps it to an Item; an
        // untagged Item has a null classification range.
        Func<int, int, bool, TagSnapshotRange<IClassificationTag>> add = (start, end, tagged) =>
        {
          var highlighter = markup.AddHighlighter("test", new JetBrains.Util.TextRange(start, end), 100);
          var range = tagged ? new TagSnapshotRange<IClassificationTag>(
            new TextSnapshotRange(editor.CurrentSnapshot, new TextRange(start, end)), new ClassificationTag(new ClassificationType("Keyword", "Keyword"))) : null;
          items.Add(highlighter, new Item(range));
          highlighters.Add(highlighter);
          return range;
        };
        // The container ends up with 0..5 tagged, 2..8 untagged, 11..17 tagged, and 3..4, which
        // has no Item at all.
        var first = add(0, 5, true);
        add(2, 8, false);
        var second = add(11, 17, true);
        highlighters.Add(markup.AddHighlighter("unmapped", new JetBrains.Util.TextRange(3, 4), 100));
        Func<int, int, IEnumerable<TagSnapshotRange<IClassificationTag>>> tags = (start, end) =>
          ((ITagger<IClassificationTag>) tagger).GetTags(new TextSnapshotRange(editor.CurrentSnapshot, new TextRange(start, end)));

        // With no container attached the tagger has nothing to give.
        Assert.Empty(tags(0, Text.Length));
        tagger.AttachContainer(new RangeableActiproTagContainer<IClassificationTag>(locks, ourDocument, highlighters, items, item => item.ClassificationTagRange));
        // Only the two tagged items come back, in offset order; the untagged and the unmapped
        // highlighters are skipped.
        Assert.Equal(new[] { first, second }, tags(0, Text.Length));
        // A query from offset 12 overlaps 11..17 but not 0..5.
        Assert.Equal(new[] { second }, tags(12, Text.Length));
      }
    }

    [Fact]
    public void ChangesNotifiedInsideABatchAreRaisedOnceJoinedWhenItEnds()
    {
      using (var shell = new TestShell())
      {
        var editor = CreateEditorDocument(shell);
        var tagger = Layers(editor).GetClassificationTaggerCollection(editor.Properties, 100);
        var raised = new List<string>();
        ((ITagger<IClassificationTag>) tagger).TagsChanged += (sender, args) => raised.Add(args.SnapshotRange.StartOffset + ".." + args.SnapshotRange.EndOffset);
        Action<int, int> notify = (start, end) => tagger.NotifyTagsChanged(new TextSnapshotRange(editor.CurrentSnapshot, new TextRange(start, end)));

        // Outside a batch a notification is raised at once.
        notify(0, 2);
        Assert.Equal(new[] { "0..2" }, raised);

        // Nested batches: changes 10..12 and then 4..6 are held while either batch is open.
        var outer = tagger.CreateBatch();
        var inner = tagger.CreateBatch();
        notify(10, 12);
        notify(4, 6);
        inner.Dispose();
        // A second dispose of the same handle must not end the outer batch.
        inner.Dispose();
        Assert.Single(raised);
        // Ending the outer batch raises one event spanning both held ranges, 4..12.
        outer.Dispose();
        Assert.Equal(new[] { "0..2", "4..12" }, raised);
      }
    }

    /// <summary>
    /// A grouping item carrying only a classification range; the other taggers and ranges are null
    /// and Dispose does nothing.
    /// </summary>
    private sealed class Item : IActiProGroupingItem
    {
      public Item(TagSnapshotRange<IClassificationTag> range) { ClassificationTagRange = range; }

      public IRangeableTagger<IClassificationTag> ClassificationTagger { get { return null; } }
      public IRangeableTagger<ICustomAdornmentTag> AdornmentTagger { get { return null; } }
      public TagSnapshotRange<IClassificationTag> ClassificationTagRange { get; private set; }
      public TagSnapshotRange<ICustomAdornmentTag> AdornmentTagRange { get { return null; } }
      public void Dispose() { }
    }
  }
}
