/*
 * Maps the Ctrl+M, P chords to the editor's StopOutlining routed command. It stays enabled on
 * read-only documents and is not hidden when disabled, following the same pattern as the other
 * outlining handlers.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Application.DataContext;
using JetBrains.ActionManagement;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions.Outlining
{
  [ActionAttribute("Sto&p Outlining", VsShortcuts = new[]{"Control+M P", "Control+M Control+P"}, IdeaShortcuts = new []{"Control+M P", "Control+M Control+P"}, Id = 4315)]
  public class StopOutliningActionHandler : SyntaxEditorBaseActionHandler, IExecutableAction
  {
    public StopOutliningActionHandler() : base(EditorCommands.StopOutlining, true, false)
    {
    }
  }
}
