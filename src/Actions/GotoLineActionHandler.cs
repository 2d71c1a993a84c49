/*
 * Implements the Go to Line command. It prompts for a 1-based line number, validates it against
 * the document's line count, and moves the caret to column 0 of that line.
 */
using JetBrains.ActionManagement;
using JetBrains.Application.DataContext;
using JetBrains.DocumentModel;
using JetBrains.TextControl;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.ActionsRevised;
using JetBrains.UI.CommonDialogs;
using JetBrains.UI.Validation;
using JetBrains.UI.Application;
using JetBrains.Application.Interop.NativeHook;
using System.Windows.Forms;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using JetBrains.Util.Logging;
using System;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  [ActionAttribute("&Go to Line…", VsShortcuts = new[] { "Control+G" },  IdeaShortcuts = new[]{"Control+G"}, Id=3246)]
  public class GotoLineActionHandler : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      // The command is available only when the data context holds a text control.
      return context.CheckAllNotNull(TextControlDataConstants.TEXT_CONTROL);
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var textControl = context.GetData(TextControlDataConstants.TEXT_CONTROL);
      if (textControl == null)
        return;

      var lineCount = textControl.Document.GetLineCount();
      // An empty document has no line to go to, so the prompt is never shown.
      if (lineCount <= Int32<DocLine>.O)
        return;

      // Returns null for valid input, otherwise an error message; lineCount is captured from the
      // enclosing method. For a 50-line document, "0" and "51" are rejected and "1" through "50"
      // are accepted.
      Func<string, string> validate = s =>
      {
        Int32<DocLine> line;
        if (!Int32<DocLine>.TryParse(s, out line))
          return "The line number is not a valid integer.";
        if (line < Int32<DocLine>.I)
            return "The line number must not be below 1.";
        if (line > lineCount)
            return string.Format("The line number must not be above the total number of document lines {0:N0}.", lineCount);
        return null;
      };

      Int32<DocLine> enteredLine;
      // Pre-fills the prompt with the caret's current line, shifted from 0-based to 1-based.
      using (PromptWinForm promptWinForm = new PromptWinForm((IWin32Window) null, "Go to Line", string.Format("Line number (1 - {0:N0})", lineCount), textControl.Caret.Position.Value.ToDocLineColumn().Line.Plus1().ToString(), validate, context.GetComponent<IWindowsHookManager>(), context.GetComponent<FormValidators>(), context.GetComponent<IUIApplication>()))
      {
        if (!promptWinForm.ShowDialog())
          return;
        // Parse is only reached after a confirmed dialog, which implies the text passed the
        // validator.
        enteredLine = Int32<DocLine>.Parse(promptWinForm.Value);
      }
      var coords = new DocumentCoords(enteredLine.Minus1(), Int32<DocColumn>.O);

      // Any exception thrown while moving the caret is swallowed, so a failed move does not escape
      // Execute.
      Logger.CatchIgnore(() => textControl.Caret.MoveTo(textControl.Coords.FromDocLineColumn(coords), CaretVisualPlacement.Generic));
    }
  }  
}
