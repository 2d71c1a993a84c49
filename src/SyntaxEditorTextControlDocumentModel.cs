/*
 * Mirrors edits of a JetBrains document into the Actipro SyntaxEditor document and relays each
 * edit to a listener that updates the gutter, tags, layers and hints. For the given lifetime, the
 * constructor subscribes to the document's before-change event. On that event it fires the
 * before-change signal and builds an Actipro text change for the old extent, without applying it.
 * A later call to DocumentChanged applies that pending change, clears it and fires the change
 * signal, so for each edit the two calls must come in that order.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;
using JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.TextControl.Impl;
using System;
using JetBrains.Util;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [UsedImplicitly]
  public class SyntaxEditorTextControlDocumentModel
  {
    private readonly IShellLocks myInvocator;
    private readonly IEditorDocument mySyntaxEditorDocument;
    private readonly ISignal<DocumentChange> myBeforeChangeSignal;
    private readonly ISignal<DocumentChange> myOnChangeSignal;

    /// <summary>
    /// Pending Actipro change, built in BeforeDocumentChanged and consumed by DocumentChanged; it
    /// is null between edits.
    /// </summary>
    private ITextChange myActiproTextChange;

    public SyntaxEditorTextControlDocumentModel(
      [NotNull] Lifetime lifetime,
      [NotNull] IShellLocks invocator,
      [NotNull] IDocument document,
      [NotNull] IDocumentMarkupManager documentMarkupManager,
      // Dependencies on SyntaxEditor-specific services
      [NotNull] ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor syntaxEditor,
      [NotNull] SyntaxEditorGutterManager gutterManager,
      [NotNull] SyntaxEditorTagManager tagManager
      )
    {
      if (lifetime == null) throw new ArgumentNullException("lifetime");
      if (invocator == null) throw new ArgumentNullException("invocator");
      if (document == null) throw new ArgumentNullException("document");
      if (documentMarkupManager == null) throw new ArgumentNullException("documentMarkupManager");
      if (syntaxEditor == null) throw new ArgumentNullException("syntaxEditor");
      if (gutterManager == null) throw new ArgumentNullException("gutterManager");
      if (tagManager == null) throw new ArgumentNullException("tagManager");

      myInvocator = invocator;
      mySyntaxEditorDocument = syntaxEditor.Document;
      myBeforeChangeSignal = new Signal<DocumentChange>(lifetime, "ActiProTextControlDocumentModelImpl.myBeforeChangeSignal");
      myOnChangeSignal = new Signal<DocumentChange>(lifetime, "ActiProTextControlDocumentModelImpl.myOnChangeSignal");

      // The layer manager is looked up as a language service, and the hint provider is read from
      // the Actipro document's properties, keyed by its type. Both go to the listener along with
      // the other managers.
      var layerManager = mySyntaxEditorDocument.Language.GetService<SyntaxEditorLayerManager>();
      var hintProvider = (SyntaxEditorHintProvider)mySyntaxEditorDocument.Properties[typeof(SyntaxEditorHintProvider)];
      var documentModelChangeListener = new SyntaxEditorDocumentModelChangeListener(lifetime, invocator, document, syntaxEditor,
        gutterManager, tagManager, layerManager, hintProvider, documentMarkupManager);

      // Subscribes now and unsubscribes when the lifetime ends.
      lifetime.AddBracket(() => document.BeforeDocumentChanged += BeforeDocumentChanged, () => document.BeforeDocumentChanged -= BeforeDocumentChanged);
      myOnChangeSignal.Advise(lifetime, change => documentModelChangeListener.OnDocumentChange(change, new RowModelChangeInfo(change)));
      myBeforeChangeSignal.Advise(lifetime, documentModelChangeListener.BeforeDocumentChange);
    }

    internal void DocumentChanged(DocumentChange change)
    {
      // Apply writes the buffered replacement into the Actipro document. When nothing was
      // buffered, the Actipro buffer stays as it is and only the signal fires.
      if (myActiproTextChange != null)
        myActiproTextChange.Apply();
      myActiproTextChange = null; // if buffer was modified manually (e.g. by snippets) then text change will be null
      myOnChangeSignal.Fire(change);
    }

    /// <summary>
    /// Handles when the document is about to be changed, prior to the actual text modification.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="args">The pending document change.</param>
    private void BeforeDocumentChanged(object sender, EventArgs<DocumentChange> args)
    {
      myBeforeChangeSignal.Fire(args.Value);
      // The change is built before the JetBrains document changes, because the old extent's
      // offsets are resolved to line and column through that document and must still describe the
      // old text.
      myActiproTextChange = MakeDocumentChange(args.Value);
    }

    /// <summary>
    /// Shared options that keep the Actipro selection when a change is applied.
    /// </summary>
    private static readonly TextChangeOptions ChangeOptions = new TextChangeOptions
    {
      RetainSelection = true
    };

    [NotNull]
    private ITextChange MakeDocumentChange(DocumentChange change)
    {
      // Example: replacing old extent 10..14 with "abc" turns 10 and 14 into lines and columns in
      // the document, then into offsets in the current snapshot, and records a replacement of that
      // snapshot range by "abc".
      var textSnapshotRange = change.OldExtent.ToActiproTextSnapshotRange(change.Document, mySyntaxEditorDocument.CurrentSnapshot);
      var actiproChange = mySyntaxEditorDocument.CreateTextChange(TextChangeTypes.Custom, ChangeOptions);
      actiproChange.ReplaceText(textSnapshotRange, change.NewText);
      return actiproChange;
    }
  }
}
