/*
 * Sends the Ctrl+M, M chords to ToggleOutliningExpansion. It works on read-only documents and
 * stays visible when disabled.
 */
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions.Outlining
{
  [ActionAttribute("&Toggle Outlining Expansion", VsShortcuts = new[] {"Control+M M", "Control+M Control+M"}, IdeaShortcuts = new []{"Control+M M", "Control+M Control+M"}, Id = 9823)]
  public class ToggleOutliningExpansionActionHandler : SyntaxEditorBaseActionHandler, IExecutableAction
  {
    public ToggleOutliningExpansionActionHandler() : base(ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.ToggleOutliningExpansion, true, false)
    {
    }
  }
}
