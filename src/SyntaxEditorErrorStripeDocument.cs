/*
 * Bridges the shared error stripe logic to an Actipro SyntaxEditor view: the document keeps its
 * text control, asks the base to invalidate itself each time the view's text area is laid out
 * again, and activates the view when caret movement is accepted.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Application;
using JetBrains.Application.changes;
using JetBrains.DataFlow;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.TextControl.ErrorStripe;
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl
{
  internal class SyntaxEditorErrorStripeDocument : ErrorStripeDocumentBase
  {
    private readonly SyntaxEditorTextControl myTextControl;

    public SyntaxEditorErrorStripeDocument([NotNull] Lifetime lifetime,
      [NotNull] SyntaxEditorTextControl textControl, [NotNull] IShellLocks shellLocks,
      [NotNull] IDocumentMarkupManager documentMarkupManager, [NotNull] ChangeManager changeManager,
      [NotNull] ITextControlSchemeManager textControlSchemeManager,
      [NotNull] IHighlighterCustomization highlighterCustomization) :
        base(lifetime, textControl, shellLocks, documentMarkupManager, changeManager,
          textControlSchemeManager, highlighterCustomization)
    {
      myTextControl = textControl;
      // The intersection ends as soon as either the document or the text control ends, so the
      // layout subscription below never outlives either one.
      var layoutLifetime = Lifetimes.CreateIntersection2(new[] { lifetime, textControl.Lifetime });

      EventHandler<TextViewTextAreaLayoutEventArgs> onLayoutChanged =
        (sender, args) => InvalidateDocument();
      layoutLifetime.Lifetime.AddBracket(
        () => myTextControl.EditorView.TextAreaLayout += onLayoutChanged,
        () => myTextControl.EditorView.TextAreaLayout -= onLayoutChanged);
    }

    protected override bool EnsureCaretMovement()
    {
      // The view is activated only after the base accepts the caret movement, and a refusal from
      // the base is passed on unchanged.
      if (!base.EnsureCaretMovement())
        return false;
      if (!myTextControl.EditorView.IsActive)
        myTextControl.EditorView.Activate();
      return true;
    }
  }
}
