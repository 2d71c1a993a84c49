/*
 * Provides Print and Print Preview commands that open the editor's own dialogs. Both classes
 * follow the same scheme: Update enables them only for a SyntaxEditorTextControl, and Execute
 * re-reads the control and does nothing if it is some other kind.
 */
using JetBrains.Application.DataContext;
using JetBrains.ActionManagement;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  [ActionAttribute("&Print...", Id = 8350)]
  public class TextControlPrintActionHandler : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      var textControl = context.GetData(TextControlDataConstants.TEXT_CONTROL);
      // Visible when there is no text control, or when the control is a SyntaxEditorTextControl.
      // Another control type hides the item entirely.
      presentation.Visible = textControl == null || textControl is SyntaxEditorTextControl;
      // With no text control the item is visible but disabled.
      return textControl is SyntaxEditorTextControl;
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var syntaxEditorTextControl = context.GetData(TextControlDataConstants.TEXT_CONTROL) as SyntaxEditorTextControl;
      // A re-check, because the data context at execution time may not hold a
      // SyntaxEditorTextControl.
      if (syntaxEditorTextControl != null)
        syntaxEditorTextControl.SyntaxEditor.ShowPrintDialog();
    }
  }

  [ActionAttribute("Print Pre&view...", Id = 7947)]
  public class TextControlPrintPreviewActionHandler : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      var textControl = context.GetData(TextControlDataConstants.TEXT_CONTROL);
      // Same visibility rule as the print command.
      presentation.Visible = textControl == null || textControl is SyntaxEditorTextControl;
      return textControl is SyntaxEditorTextControl;
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var syntaxEditorTextControl = context.GetData(TextControlDataConstants.TEXT_CONTROL) as SyntaxEditorTextControl;
      if (syntaxEditorTextControl != null)
        syntaxEditorTextControl.SyntaxEditor.ShowPrintPreviewDialog();
    }
  }
}
