/*
 * Quick-info provider that shows plain-text hints over code. A hit test or an offset is turned
 * into a context holding the text position and the hint container exposed by the
 * SyntaxEditorHintProvider stored in the document's properties. RequestSession then asks that
 * container for a hint at the position in the view's current snapshot and, if one exists, opens a
 * quick-info session over the hint's range.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;

namespace JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo
{
  public class ActiproQuickInfoProvider : QuickInfoProviderBase
  {
    public ActiproQuickInfoProvider() : base(typeof(ActiproQuickInfoProvider).Name) {}

    protected override IEnumerable<Type> ContextTypes
    {
      // Declares the nested context class as the only context type this provider produces.
      get { return new[] {typeof (HighlighterQuickInfoContext)}; }
    }

    public override object GetContext(IHitTestResult hitTestResult)
    {
      // Only hits on code yield a context; any other hit type returns null, so no quick info is
      // offered.
      switch (hitTestResult.Type)
      {
      case HitTestResultType.Code:
        return GetContext(hitTestResult.View, hitTestResult.Offset);
      }
      return null;
    }

    public override object GetContext(IEditorView view, int offset)
    {
      SyntaxEditorHintProvider hintProvider;
      // The control creator stores a SyntaxEditorHintProvider in each document's properties under
      // its type; a document without one throws here instead of returning null.
      if (!view.SyntaxEditor.Document.Properties.TryGetValue(typeof(SyntaxEditorHintProvider), out hintProvider))
        throw new ApplicationException("HintProvider");
      // The container may still be null if none was attached yet; RequestSession treats that as no
      // hint.
      return new HighlighterQuickInfoContext(view.OffsetToPosition(offset), hintProvider.SyntaxEditorHintContainer);
    }

    protected override bool RequestSession(IEditorView view, object context)
    {
      var quickInfoContext = context as HighlighterQuickInfoContext;
      // Each missing piece (wrong context type, no container attached, no hint at the position)
      // ends with false and no session.
      if (quickInfoContext == null)
        return false;

      var hintContainer = quickInfoContext.HintContainer;
      if (hintContainer == null)
        return false;

      var hint = hintContainer.GetHint(quickInfoContext.Position, view.CurrentSnapshot);
      if (hint == null)
        return false;
      try
      {
        var session = new QuickInfoSession
          {
            Context = context,
            Content = new PlainTextContentProvider(hint.StringContent).GetContent()
          };
        session.Open(view, hint.Range);
      }
      catch (Exception e)
      {
        // Any failure while building or opening the session is rethrown with the hint text
        // attached.
        throw new ApplicationException(String.Format("Cannot display hint: {0}", hint.StringContent), e);
      }

      return true;
    }

    #region Nested Types

    /// <summary>
    /// Immutable pair of position and container captured when the context is built.
    /// </summary>
    private class HighlighterQuickInfoContext
    {
      public HighlighterQuickInfoContext(TextPosition position, ISyntaxEditorHintContainer container)
      {
        Position = position;
        HintContainer = container;
      }

      public ISyntaxEditorHintContainer HintContainer { get; private set; }

      public TextPosition Position { get; private set; }
    }

    #endregion
  }
}
