/*
 * Sends the Ctrl+M, L chords to ToggleAllOutliningExpansion. It works on read-only documents and
 * stays visible when disabled.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions.Outlining
{
  [ActionAttribute("Toggle &All Expansion", VsShortcuts = new[] {"Control+M L", "Control+M Control+L"}, IdeaShortcuts = new []{"Control+M L", "Control+M Control+L"}, Id = 4718)]
  public class ToggleAllOutliningActionHandler : SyntaxEditorBaseActionHandler, IExecutableAction
  {
    public ToggleAllOutliningActionHandler() : base(EditorCommands.ToggleAllOutliningExpansion, true, false)
    {
    }
  }
}
