/*
 * Keeps a SyntaxEditor control's tags and gutter marks in step with the highlighters of one
 * document's markup model. Each highlighter is mirrored by a grouping item: a SyntaxEditor
 * highlighter plus the classification and adornment taggers for its layer. The item sits in a map
 * keyed by the highlighter, and the highlighter itself goes into a rangeable container that
 * follows document edits. Adding or removing a highlighter notifies the affected taggers, and the
 * first notification of a tagger in a round opens one batch for it. CommitChanges disposes those
 * batches after the initial load, after each markup event and after each document change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Tagging;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;
using JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo;
using JetBrains.TextControl.Data;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.TextControl.Impl;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// Listener for document changes and Highlightings changes.
  /// </summary>
  internal class SyntaxEditorDocumentModelChangeListener : IDocumentModelChangeListener, IDocumentMarkupEvents
  {
    /// <summary>
    /// Target control; highlighter ranges are converted against its document's current snapshot.
    /// </summary>
    private readonly ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor mySyntaxEditor;

    /// <summary>
    /// Collection with all RangeTaggers, Taggers & Highlighter.
    /// </summary>
    private readonly SyntaxEditorLayerManager myLayerManager;

    /// <summary>
    /// Required for creation <see cref="ISyntaxEditorHighlighter"/>.
    /// </summary>
    private readonly SyntaxEditorTagManager myTagManager;

    /// <summary>
    /// Required for addition or removal GutterMarks.
    /// </summary>
    private readonly SyntaxEditorGutterManager myGutterManager;

    /// <summary>
    /// Rangeable container with all known <see cref="IHighlighter"/>s.
    /// </summary>
    private readonly IRangeableContainer<IHighlighter> myHighlighterContainer;

    /// <summary>
    /// Mapping from <see cref="IHighlighter"/> <see cref="IActiProGroupingItem"/>.
    /// </summary>
    private readonly IDictionary<IHighlighter, IActiProGroupingItem> myTagRangeMap;

    /// <summary>
    /// Mapping from all active <see cref="IRangeableTagger{T}"/> to their opened batch. 
    /// </summary>
    private readonly IDictionary<IRangeableTagger<IClassificationTag>, IDisposable> myClassificationTaggerBatchMap = new Dictionary<IRangeableTagger<IClassificationTag>, IDisposable>();

    /// <summary>
    /// Mapping from all active <see cref="IRangeableTagger{T}"/> to their opened batch. 
    /// </summary>
    private readonly IDictionary<IRangeableTagger<ICustomAdornmentTag>, IDisposable> myAdornmentTaggerBatchMap = new Dictionary<IRangeableTagger<ICustomAdornmentTag>, IDisposable>();

    /// <summary>
    /// Handed to a tagger through AttachContainer whenever a batch is opened for it. Both
    /// containers share the highlighter container and the tag range map, and differ only in which
    /// tag range they take from each grouping item.
    /// </summary>
    private readonly IRangeableActiproTagContainer<IClassificationTag> myClassificationActiproTagContainer;
    private readonly IRangeableActiproTagContainer<ICustomAdornmentTag> myAdornmentActiproTagContainer;

    /// <summary>
    /// Main constructor.
    /// </summary>
    /// <param name="lifetime">Lifetimedefinition to use for cleanup in defined lifetime.</param>
    /// <param name="locks">Locks for synchronisation for collection access.</param>
    /// <param name="document">Document this listener belongs to. Used for BeforeDocumentChange and OnDocumentChange.</param>
    /// <param name="syntaxEditor">Required for passing to Syntax Editor Highlighter.</param>
    /// <param name="gutterManager">Required for addition or removal GutterMarks.</param>
    /// <param name="tagManager">Required for creation <see cref="ISyntaxEditorHighlighter"/>.</param>
    /// <param name="layerManager">Collection with all RangeTaggers, Taggers & Highlighter.</param>
    /// <param name="hintProvider">Required for ExternalHint provding.</param>
    /// <param name="documentMarkupManager">Required to Attach/Dettach <see cref="IDocumentMarkupEvents"/>.</param>
    public SyntaxEditorDocumentModelChangeListener([NotNull] Lifetime lifetime, [NotNull] IShellLocks locks, [NotNull] IDocument document, [NotNull] ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxEditor, [NotNull] SyntaxEditorGutterManager gutterManager, [NotNull] SyntaxEditorTagManager tagManager, [NotNull] SyntaxEditorLayerManager layerManager, [NotNull] SyntaxEditorHintProvider hintProvider, [NotNull] IDocumentMarkupManager documentMarkupManager)
    {
      if (lifetime == null) throw new ArgumentNullException("lifetime");
      if (locks == null) throw new ArgumentNullException("locks");
      if (document == null) throw new ArgumentNullException("document");
      if (syntaxEditor == null) throw new ArgumentNullException("syntaxEditor");
      if (tagManager == null) throw new ArgumentNullException("tagManager");
      if (layerManager == null) throw new ArgumentNullException("layerManager");
      if (hintProvider == null) throw new ArgumentNullException("hintProvider");
      if (gutterManager == null) throw new ArgumentNullException("gutterManager");
      if (documentMarkupManager == null) throw new ArgumentNullException("documentMarkupManager");

      mySyntaxEditor = syntaxEditor;

      myLayerManager = layerManager;
      myTagManager = tagManager;
      myGutterManager = gutterManager;

      // Receives both halves of every edit through BeforeDocumentChange and OnDocumentChange
      // below, so tracked highlighter ranges move with the text.
      myHighlighterContainer = new RangeableContainer<IHighlighter, DefaultRangeableSet<IHighlighter> > (document, locks, DefaultRangeableSet<IHighlighter>.Factory);
      myTagRangeMap = new Dictionary<IHighlighter, IActiProGroupingItem>();

      myClassificationActiproTagContainer = new RangeableActiproTagContainer<IClassificationTag>(locks, document, myHighlighterContainer, myTagRangeMap, c => c.ClassificationTagRange);
      myAdornmentActiproTagContainer = new RangeableActiproTagContainer<ICustomAdornmentTag>(locks, document, myHighlighterContainer, myTagRangeMap, c => c.AdornmentTagRange);
      // When the lifetime ends, every grouping item disposes its SyntaxEditor highlighter. The
      // values are copied with ToArray first because the map is cleared right after.
      lifetime.AddAction(() =>
      {
        foreach (var groupItem in myTagRangeMap.Values.ToArray()) groupItem.Dispose();
        myTagRangeMap.Clear();
      });

      var documentMarkup = documentMarkupManager.GetMarkupModel(document);

      // Highlighters already in the markup are loaded before markup events are advised.
      // CommitChanges then closes the batches these additions opened.
      foreach (var highlighter in documentMarkup.GetHighlightersEnumerable())
      {
        AddHighlighter(highlighter);
      }

      CommitChanges();

      // Highlighters that the container drops during an edit are cleaned up only while the
      // lifetime lasts. The container has already removed them, so only the tag and gutter part
      // runs.
      lifetime.AddBracket(()=>
                            {
                              myHighlighterContainer.RemovedOnDocumentChange += RemoveHighlighterImpl;
                            },
                            () =>
                            {
                              myHighlighterContainer.RemovedOnDocumentChange -= RemoveHighlighterImpl;
                            });

      // Advised only after the initial load, so the load and later events do not overlap.
      documentMarkupManager.AdviseMarkupEvents(lifetime, document, this);

      {
        // The hint container reads the same highlighter container, so quick-info hints see exactly
        // the tracked highlighters.
        var hintContainer = new SyntaxEditorHintContainer(locks, document, myHighlighterContainer);
        hintProvider.AttachContainer(hintContainer);
      }
    }

    /// <summary>
    /// Adding a highlighter twice throws an ApplicationException. Re-adding is only possible after
    /// RemoveHighlighter or a document-change removal has taken it out of both the container and
    /// the map.
    /// </summary>
    private void AddHighlighter([NotNull] IHighlighter highlighter)
    {
      if (myHighlighterContainer.Contains(highlighter))
        throw new ApplicationException("Highlighter allready present in RangeableContainer");

      if (myTagRangeMap.ContainsKey(highlighter))
        throw new ApplicationException("Highlighter allready present in TagRangeMap");

      // The markup range is converted once here, and the same SyntaxEditor range is reused for the
      // gutter mark below.
      var synEdHighlightRange = ActiProTextCoordinateConversionHelper.ToActiproTextSnapshotRange(highlighter.Range, highlighter.Document, mySyntaxEditor.Document.CurrentSnapshot);

      var synedHighlighter = myTagManager.CreateSyntaxEditorHighlighter(highlighter, synEdHighlightRange);

      IRangeableTagger<IClassificationTag> classificationTagger = null;
      IRangeableTagger<ICustomAdornmentTag> adornmentTagger = null;

      if (synedHighlighter != null)
      {
        // Taggers are picked by the SyntaxEditor highlighter's layer. When the tag manager returns
        // null, both taggers stay null and the item's tag ranges read as null, so no tagger is
        // notified.
        classificationTagger = myLayerManager.GetClassificationTaggerCollection(mySyntaxEditor.Document.Properties, synedHighlighter.Layer);
        adornmentTagger = myLayerManager.GetAdornmentTaggerCollection(mySyntaxEditor.Document.Properties, synedHighlighter.Layer);
      }

      var groupItem = new ActiProGroupingItem(classificationTagger, adornmentTagger, synedHighlighter);

      NotifyHighlighterChanged(groupItem);

      myTagRangeMap.Add(highlighter, groupItem);
      myHighlighterContainer.Add(highlighter);

      // ReSharper disable once ConditionIsAlwaysTrueOrFalse
      if (highlighter.GutterMark != null)
      {
        myGutterManager.AddHighlighter(mySyntaxEditor, highlighter, synEdHighlightRange);
      }

    }

    /// <summary>
    /// An unknown highlighter only logs a warning. For a modified highlighter that was never added,
    /// this lets the following AddHighlighter still register it.
    /// </summary>
    private void RemoveHighlighter([NotNull] IHighlighter highlighter)
    {
      if (!myHighlighterContainer.Contains(highlighter))
      {
        Logger.LogMessage(LoggingLevel.WARN, "Highlighter {0} {1} not present in RangeableContainer", highlighter.AttributeId, highlighter.Range);
        return;
      }

      if (!myTagRangeMap.ContainsKey(highlighter))
      {
        Logger.LogMessage(LoggingLevel.WARN, "Highlighter {0} {1} not present in TagRangeMap", highlighter.AttributeId, highlighter.Range);
        return;
      }

      // The container is cleared first. RemoveHighlighterImpl is also the handler for the
      // container's own document-change removals, where this step has already happened.
      myHighlighterContainer.Remove(highlighter);
      RemoveHighlighterImpl(highlighter);
    }

    /// <summary>
    /// Tolerates a highlighter missing from the map, and still removes its gutter mark.
    /// </summary>
    private void RemoveHighlighterImpl([NotNull] IHighlighter highlighter)
    {
      if (myTagRangeMap.ContainsKey(highlighter))
      {
        var groupItem = myTagRangeMap[highlighter];
        myTagRangeMap.Remove(highlighter);
        // Taggers must be notified before Dispose. Dispose nulls the SyntaxEditor highlighter, and
        // the item's tag ranges then read as null, so notifying afterwards would skip the old
        // range.
        NotifyHighlighterChanged(groupItem);
        groupItem.Dispose();
      }


      // ReSharper disable once ConditionIsAlwaysTrueOrFalse
      if (highlighter.GutterMark != null)
      {
        myGutterManager.RemoveHighlighter(highlighter);
      }
    }

    /// <summary>
    /// Disposing a batch ends it for that tagger. Clearing the maps means the next notification
    /// opens a fresh batch and attaches the tag container again.
    /// </summary>
    private void CommitChanges()
    {
      foreach (var kvp in myClassificationTaggerBatchMap.ToArray())
        kvp.Value.Dispose();

      myClassificationTaggerBatchMap.Clear();

      foreach (var kvp in myAdornmentTaggerBatchMap.ToArray())
        kvp.Value.Dispose();

      myAdornmentTaggerBatchMap.Clear();
    }

    /// <summary>
    /// A null item or a null tag range is skipped. Within one round, a tagger gets a single batch
    /// and a single AttachContainer call, however many highlighters touch it. Every touch still
    /// reports its own snapshot range through NotifyTagsChanged.
    /// </summary>
    private void NotifyHighlighterChanged(IActiProGroupingItem groupItem)
    {
      if (groupItem!=null)
      {
        if (groupItem.ClassificationTagRange != null)
        {
          var classificationTagger = groupItem.ClassificationTagger;
          if (!myClassificationTaggerBatchMap.ContainsKey(classificationTagger))
          {
            myClassificationTaggerBatchMap.Add(classificationTagger, classificationTagger.CreateBatch());
            classificationTagger.AttachContainer(myClassificationActiproTagContainer);
          }

          classificationTagger.NotifyTagsChanged(groupItem.ClassificationTagRange.SnapshotRange);
        }

        if (groupItem.AdornmentTagRange != null)
        {
          var adornmentTagger = groupItem.AdornmentTagger;
          if (!myAdornmentTaggerBatchMap.ContainsKey(adornmentTagger))
          {
            myAdornmentTaggerBatchMap.Add(adornmentTagger, adornmentTagger.CreateBatch());
            adornmentTagger.AttachContainer(myAdornmentActiproTagContainer);
          }

          adornmentTagger.NotifyTagsChanged(groupItem.AdornmentTagRange.SnapshotRange);
        } 
      }
    }

    #region Implementation of IDocumentModelChangeListener

    /// <summary>
    /// Forwarded before the text changes, so the container can see the old positions first.
    /// </summary>
    public void BeforeDocumentChange(DocumentChange change)
    {
      myHighlighterContainer.BeforeDocumentChange(change);
    }

    /// <summary>
    /// The container may raise RemovedOnDocumentChange here, and those removals open tagger
    /// batches.
    /// </summary>
    public void OnDocumentChange(DocumentChange change, RowModelChangeInfo args)
    {
      myHighlighterContainer.OnDocumentChange(change);
      // Commits the batches that document-change removals opened.
      CommitChanges();
    }

    #endregion Implementation of IDocumentModelChangeListener

    #region Implementation of IDocumentMarkupEvents
    void IDocumentMarkupEvents.OnDocumentMarkupChanged(IDocumentMarkup markup, ICollection<IHighlighter> added, ICollection<IHighlighter> removed, ICollection<IHighlighter> modified)
    {
      // An empty notification returns without a commit; no batch could have been opened by it.
      if ((added.Count == 0) && (removed.Count == 0) && (modified.Count == 0))
        return;

      foreach (var highlighter in added)
      {
        AddHighlighter(highlighter);
      }

      foreach (var highlighter in removed)
      {
        RemoveHighlighter(highlighter);
      }

      // A modified highlighter is rebuilt from scratch. This converts its range again, creates a
      // new SyntaxEditor highlighter, and refreshes the taggers for both the old and the new range
      // in the same batch.
      foreach (var highlighter in modified)
      {
        RemoveHighlighter(highlighter);
        AddHighlighter(highlighter);
      }

      CommitChanges();
    }

    void IDocumentMarkupEvents.OnDocumentMarkupReset(IDocumentMarkup newMarkup)
    {
      // Every highlighter tracked over the new markup's whole document range is removed through
      // the regular path. Each removal notifies its taggers, and the single commit below closes
      // the batches.
      var wholeDocument = myHighlighterContainer.GetAllOverRange(newMarkup.Document.DocumentRange);
      foreach (var highlighter in wholeDocument)
      {
        RemoveHighlighter(highlighter);
      }

      CommitChanges();
    }
    #endregion Implementation of IDocumentMarkupEvents

    #region IActiProGroupingItem implementation

    /// <summary>
    /// Pairs a SyntaxEditor highlighter with its taggers. The taggers are kept only when a
    /// highlighter was supplied. Once disposed, the item reports null tag ranges, and a second
    /// Dispose does nothing.
    /// </summary>
    private class ActiProGroupingItem : IActiProGroupingItem
    {
      private readonly IRangeableTagger<IClassificationTag> myClassificationTagger;
      private readonly IRangeableTagger<ICustomAdornmentTag> myAdornmentTagger;
      private ISyntaxEditorHighlighter myHighlighter;

      public ActiProGroupingItem([CanBeNull] IRangeableTagger<IClassificationTag> classificationTagger, [CanBeNull] IRangeableTagger<ICustomAdornmentTag> adornmentTagger, [CanBeNull] ISyntaxEditorHighlighter highlighter)
      {
        myHighlighter = highlighter;
        if (highlighter==null)
          return;

        myClassificationTagger = classificationTagger;
        myAdornmentTagger = adornmentTagger;
      }

      #region Implementation of IDisposable

      public void Dispose()
      {
        if (myHighlighter != null)
          myHighlighter.Dispose();

        myHighlighter = null;
      }

      #endregion Implementation of IDisposable

      #region Implementation of IActiProGroupingItem

      public IRangeableTagger<IClassificationTag> ClassificationTagger
      {
        get { return myClassificationTagger; }
      }

      public IRangeableTagger<ICustomAdornmentTag> AdornmentTagger
      {
        get { return myAdornmentTagger; }
      }

      /// <summary>
      /// Null when no SyntaxEditor highlighter was created or after Dispose.
      /// NotifyHighlighterChanged treats that as nothing to report.
      /// </summary>
      public TagSnapshotRange<IClassificationTag> ClassificationTagRange
      {
        get { return myHighlighter != null ? myHighlighter.ClassificationTagSnapshotRange : null; }
      }

      public TagSnapshotRange<ICustomAdornmentTag> AdornmentTagRange
      {
        get { return myHighlighter != null ? myHighlighter.AdornmentTagSnapshotRange : null; }
      }

      #endregion Implementation of IActiProGroupingItem
    }

    #endregion IActiProGroupingItem implementation
  }
}
