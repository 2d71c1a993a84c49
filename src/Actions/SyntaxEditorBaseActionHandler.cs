/*
 * Common base for the actions that forward a WPF routed command to the editor. GetRoutedElement
 * chooses which element receives the command, or returns null when there is none.
 */
using System.Windows;
using System.Windows.Input;
using JetBrains.Application.DataContext;
using JetBrains.Standalone.Shell.ActionManagement;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  public class SyntaxEditorBaseActionHandler : RoutedCommandActionHandler
  {
    /// <summary>
    /// When false, the command gets no target while the document is read-only.
    /// </summary>
    private readonly bool myAvailableOnReadonly;

    protected SyntaxEditorBaseActionHandler(RoutedCommand routedUiCommand, bool availableOnReadonly, bool hideIfDisabled) : base(routedUiCommand, hideIfDisabled)
    {
      myAvailableOnReadonly = availableOnReadonly;
    }

    protected override UIElement GetRoutedElement(IDataContext context)
    {
      SyntaxEditorTextControl textControl = context.GetData(TextControlDataConstants.TEXT_CONTROL) as SyntaxEditorTextControl;
      // Returning null leaves the routed command without a target.
      if (textControl == null)
        return null;

      // On a read-only document, only handlers built with availableOnReadonly set to true keep a
      // target.
      if (!myAvailableOnReadonly && textControl.SyntaxEditor.IsDocumentReadOnly)
        return null;

      return textControl.VisualElement;
    }
  }
}
