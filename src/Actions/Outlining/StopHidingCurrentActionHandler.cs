using System.Windows;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Application.DataContext;
using JetBrains.ActionManagement;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions.Outlining
{
  /// <summary>
  /// Stays available on read-only documents and is not hidden when disabled. Its routed command is
  /// EditorCommands.StopHidingCurrent.
  /// </summary>
  [ActionAttribute("Stop H&iding Current", VsShortcuts = new[] {"Control+M U", "Control+M Control+U"}, IdeaShortcuts = new []{"Control+M U", "Control+M Control+U" }, Id = 9015)]
  public class StopHidingCurrentActionHandler : SyntaxEditorBaseActionHandler, IExecutableAction
  {
    public StopHidingCurrentActionHandler() : base(EditorCommands.StopHidingCurrent, true, false)
    {
    }
  }
}
