using System.Collections.Generic;
using System.Text;
using System.Windows;
using JetBrains.DataFlow;
using JetBrains.TextControl;
using JetBrains.Util;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// Keeps an in-memory log of focus and data-context changes for one editor view, identified by
  /// its moniker, so the log can be dumped with ToString.
  /// </summary>
  internal class TextControlDebugInfo
  {
    private readonly string myMoniker;
    private readonly FrameworkElement mySyntaxEditorView;
    private readonly IList<string> myLogList;

    public TextControlDebugInfo(string moniker, FrameworkElement syntaxEditorView)
    {
      myLogList = new List<string>();
      myMoniker = moniker;
      mySyntaxEditorView = syntaxEditorView;
    }

    public void LogFocusState(bool focused, FrameworkElement elementFromManager)
    {
      // Id have preferred to log directly into TextControlDebugInfo from the focus manager
      // However, the timing is wrong, because the SyntaxEditor already has new focus, before _one_ or _both_ of the PropertyChange notifications are shown
      // Therefore debugInfo is always to old, and identifies the manager as being the one from the SyntaxEditor that is losing focus

      // Therefore, we log the current (potentially outdated) info from the manager in this function
      var debugInfoFromManager = elementFromManager == null ? null : elementFromManager.Tag as TextControlDebugInfo;
      // The manager's element is read now rather than at notification time, so the name logged may
      // be the editor that is losing focus.
      myLogList.Add(string.Format("{0} FocusState: {1} CurrentDataContext: {2}", GetCurrentTime(), focused, GetTextControlName(debugInfoFromManager)));
    }

    public void LogDataContextChange(PropertyChangedEventArgs<ITextControl> args)
    {
      LogManagerChange(args, "DataContextChange");
    }

    public void LogFocusChange(PropertyChangedEventArgs<ITextControl> args)
    {
      LogManagerChange(args, "FocusChange");
    }

    public override string ToString()
    {
      var b = new StringBuilder();
      b.AppendFormat("{0} Info for text document: {1}", GetCurrentTime(), myMoniker);
      b.AppendLine();
      // Entries are printed newest first. The list is never trimmed, so it grows for the lifetime
      // of the view.
      foreach (var log in myLogList.Reverse())
      {
        b.AppendLine(log);
      }
      return b.ToString();
    }

    /// <summary>
    /// Only changes where at least one side carries a TextControlDebugInfo in its element's Tag are
    /// logged. The owning view prints as "Self".
    /// </summary>
    private void LogManagerChange(PropertyChangedEventArgs<ITextControl> args, string info)
    {

      var from = args.HasOld ? args.Old as SyntaxEditorTextControl : null;
      var oldElement = from == null ? null : from.VisualElement;
      var fromDebugInfo = oldElement == null ? null : oldElement.Tag as TextControlDebugInfo;
      var to = args.HasNew ? args.New as SyntaxEditorTextControl : null;
      var newElement = to == null ? null : to.VisualElement;
      var toDebugInfo = newElement == null ? null : newElement.Tag as TextControlDebugInfo;
      if (fromDebugInfo != null || toDebugInfo != null)
      {
        myLogList.Add(string.Format("{0} {1}: {2} => {3}", GetCurrentTime(), info,
              mySyntaxEditorView == oldElement ? "Self" : GetTextControlName(fromDebugInfo),
              mySyntaxEditorView == newElement ? "Self" : GetTextControlName(toDebugInfo)));
      }
    }

    private string GetCurrentTime()
    {
      // The seven fractional digits keep the order visible between events that fire within the
      // same millisecond.
      return string.Format("{0}: ", System.DateTime.Now.ToString("HH:mm:ss.fffffff"));
    }

    private string GetTextControlName(TextControlDebugInfo from)
    {
      // A missing debug info prints as "null" so the log line keeps its shape.
      return from != null ? from.myMoniker : "null";
    }
  }
}
