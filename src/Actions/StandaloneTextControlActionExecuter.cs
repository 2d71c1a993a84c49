/*
 * Maps the editor's text control action types onto the Actipro SyntaxEditor's routed editor
 * commands, so caret movement, selection, clipboard, undo and editing keys run through the WPF
 * command system of the editor's visual element. Update and Execute both look up the action's
 * runtime type and find the SyntaxEditorTextControl's visual element in the data context. They
 * then ask the routed command whether it can run on that element. When there is no mapping, no
 * such element, or the command refuses, control passes to the next delegate in the chain. Unmapped
 * actions are logged as errors on each Update and Execute call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.ActionManagement;
using JetBrains.Application;
using JetBrains.Application.CommandProcessing;
using JetBrains.Application.DataContext;
using JetBrains.TextControl;
using JetBrains.TextControl.Actions;
using JetBrains.TextControl.DataContext;
using JetBrains.UI.ActionsRevised.Handlers;
using JetBrains.Util.Logging;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  [ShellComponent]
  internal class StandaloneTextControlActionExecuter : TextControlActionExecuterImpl
  {
    /// <summary>
    /// Keyed by the exact runtime type, since lookups use GetType(), so a subclass of a listed
    /// action is not matched and lands in the "not configured" branch.
    /// </summary>
    private readonly Dictionary<Type, RoutedCommand> myCommands = new Dictionary<Type, RoutedCommand>
    {
      {typeof (TextControl_Backspace), EditorCommands.Backspace},
      {typeof (TextControl_Copy), EditorCommands.CopyToClipboard},
      {typeof (TextControl_Cut), EditorCommands.CutToClipboard},
      {typeof (TextControl_Delete), EditorCommands.Delete},
      {typeof (TextControl_DocumentEnd), EditorCommands.MoveToDocumentEnd},
      {typeof (TextControl_DocumentEnd_Selection), EditorCommands.SelectToDocumentEnd},
      {typeof (TextControl_DocumentHome), EditorCommands.MoveToDocumentStart},
      {typeof (TextControl_DocumentHome_Selection), EditorCommands.SelectToDocumentStart},
      {typeof (TextControl_Down), EditorCommands.MoveDown},
      {typeof (TextControl_Down_Selection), EditorCommands.SelectDown},
      {typeof (TextControl_End), EditorCommands.MoveToLineEnd},
      {typeof (TextControl_End_Selection), EditorCommands.SelectToLineEnd},
      {typeof (TextControl_Enter), EditorCommands.InsertLineBreak},
      {typeof (TextControl_Home), EditorCommands.MoveToLineStart},
      {typeof (TextControl_Home_Selection), EditorCommands.SelectToLineStart},
      {typeof (TextControl_Left), EditorCommands.MoveLeft},
      {typeof (TextControl_Left_Selection), EditorCommands.SelectLeft},
      {typeof (TextControl_NextWord), EditorCommands.MoveToNextWord},
      {typeof (TextControl_NextWord_Selection), EditorCommands.SelectToNextWord},
      {typeof (TextControl_PageDown), EditorCommands.MovePageDown},
      {typeof (TextControl_PageDown_Selection), EditorCommands.SelectPageDown},
      {typeof (TextControl_PageUp), EditorCommands.MovePageUp},
      {typeof (TextControl_PageUp_Selection), EditorCommands.SelectPageUp},
      {typeof (TextControl_Paste), EditorCommands.PasteFromClipboard},
      {typeof (TextControl_PrevWord), EditorCommands.MoveToPreviousWord},
      {typeof (TextControl_PrevWord_Selection), EditorCommands.SelectToPreviousWord},
      {typeof (TextControl_Redo), EditorCommands.Redo},
      {typeof (TextControl_Right), EditorCommands.MoveRight},
      {typeof (TextControl_Right_Selection), EditorCommands.SelectRight},
      {typeof (TextControl_SelectAll), EditorCommands.SelectAll},
      {typeof (TextControl_Tab), EditorCommands.InsertTabStopOrIndent},
      {typeof (TextControl_Undo), EditorCommands.Undo},
      {typeof (TextControl_Up), EditorCommands.MoveUp},
      {typeof (TextControl_Up_Selection), EditorCommands.SelectUp},
      {typeof (TextControl_WordDeleteToStart), EditorCommands.DeleteToPreviousWord},
      {typeof (TextControl_WordDeleteToEnd), EditorCommands.DeleteToNextWord},
    };

    public StandaloneTextControlActionExecuter(TextControlActionsScheme scheme, IActionHandlers handlers, ICommandProcessor commandProcessor)
      : base(scheme, handlers, commandProcessor)
    {
    }

    /// <summary>
    /// Returns true without touching the presentation when the routed command can execute on the
    /// editor element; otherwise it hides the presentation and returns whatever the next update
    /// delegate returns.
    /// </summary>
    public override bool Update(TextControlActionBase textControlAction, IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      RoutedCommand routedCommand;
      if (myCommands.TryGetValue(textControlAction.GetType(), out routedCommand))
      {
        UIElement routedElement = GetRoutedElement(context);
        if (routedElement != null && routedCommand.CanExecute(null, routedElement))
          return true;
      }
      else
      {
        Logger.LogError("Action {0} is not configured.", textControlAction);
      }

      // Hidden before delegating, so a later handler that wants the action shown has to set
      // Visible again itself.
      presentation.Visible = false;
      return nextUpdate();
    }

    /// <summary>
    /// Uses the same checks as Update; on success it executes the routed command with a null
    /// parameter on the editor element and skips the next delegate entirely.
    /// </summary>
    public override void Execute(TextControlActionBase textControlAction, IDataContext context, DelegateExecute nextExecute)
    {
      RoutedCommand routedCommand;
      if (myCommands.TryGetValue(textControlAction.GetType(), out routedCommand))
      {
        UIElement routedElement = GetRoutedElement(context);
        if (routedElement != null && routedCommand.CanExecute(null, routedElement))
        {
          routedCommand.Execute(null, routedElement);
          return;
        }
      }
      else
      {
        Logger.LogError("Action {0} is not configured.", textControlAction);
      }
      nextExecute();
    }

    /// <summary>
    /// Yields null when the data context has no text control or it is not a
    /// SyntaxEditorTextControl, which sends both Update and Execute to the next delegate.
    /// </summary>
    private UIElement GetRoutedElement(IDataContext context)
    {
      var textControl = context.GetData<ITextControl>(TextControlDataConstants.TEXT_CONTROL) as SyntaxEditorTextControl;
      return textControl != null ? textControl.VisualElement : null;
    }
  }
}
