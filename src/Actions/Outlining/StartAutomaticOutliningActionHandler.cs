/*
 * Wraps EditorCommands.StartAutomaticOutlining; it stays usable on read-only documents and is not
 * hidden when disabled.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions.Outlining
{
  [ActionAttribute("&Start Automatic Outlining", Id = 8612)]
  public class StartAutomaticOutliningActionHandler : SyntaxEditorBaseActionHandler, IExecutableAction
  {
    public StartAutomaticOutliningActionHandler() : base(EditorCommands.StartAutomaticOutlining, true, false)
    {
    }
  }
}
