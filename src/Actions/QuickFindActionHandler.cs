/*
 * Opens the quick find panel with Ctrl+F. Update uses the same rule as the print commands: visible
 * with no control or a SyntaxEditorTextControl, enabled only with the latter.
 */
using JetBrains.Application.DataContext;
using JetBrains.ActionManagement;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  [ActionAttribute("Quick &Find", VsShortcuts= new []{"Control+F"}, IdeaShortcuts = new []{"Control+F"}, Id = 3650)]
  public class QuickFindActionHandler : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      var textControl = context.GetData(TextControlDataConstants.TEXT_CONTROL);
      presentation.Visible = textControl == null || textControl is SyntaxEditorTextControl;
      return textControl is SyntaxEditorTextControl;
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      // Does not check the text control and shows the panel through the QuickFindManager
      // component.
      context.GetComponent<QuickFindManager>().Show();
    }
  }
}
