// Stand-in for the editor's quick-info: provider base, sessions that open no popup, plain-text content.
using System;
using System.Collections.Generic;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
  public abstract class QuickInfoProviderBase
  {
    protected QuickInfoProviderBase(string key)
    {
    }

    protected abstract IEnumerable<Type> ContextTypes { get; }
    public abstract object GetContext(IHitTestResult hitTestResult);
    public abstract object GetContext(IEditorView view, int offset);
    protected abstract bool RequestSession(IEditorView view, object context);
  }

  // Registered on languages; the stand-in view shows no previews of collapsed regions.
  public class CollapsedRegionQuickInfoProvider
  {
  }

  public class PlainTextContentProvider
  {
    private readonly string myText;

    public PlainTextContentProvider(string text)
    {
      myText = text;
    }

    public object GetContent() { return myText; }
  }

  public class QuickInfoSession
  {
    public object Context { get; set; }
    public object Content { get; set; }

    // No popup is shown in the stand-in.
    public void Open(IEditorView view, TextRange range)
    {
    }
  }
}
