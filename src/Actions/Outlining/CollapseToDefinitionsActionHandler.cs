/*
 * Binds the Ctrl+M, O chords to the editor's CollapseToDefinitions routed command.
 */
using JetBrains.Standalone.Shell.ActionManagement;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions.Outlining
{
  [ActionAttribute("&Collapse to Definitions", VsShortcuts = new[] {"Control+M O", "Control+M Control+O"}, IdeaShortcuts = new []{"Control+M O", "Control+M Control+O"}, Id = 3911)]
  public class CollapseToDefinitionsActionHandler : SyntaxEditorBaseActionHandler
  {
    // The flags keep the action available on read-only documents and leave it visible when
    // disabled.
    public CollapseToDefinitionsActionHandler() : base(ActiproSoftware.Windows.Controls.SyntaxEditor.EditorCommands.CollapseToDefinitions, true, false)
    {
    }
  }
}
