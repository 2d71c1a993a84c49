/*
 * Declares three action groups: two submenus, Options and Outlining, and an embedded context-menu
 * group with cut, copy, paste and delete. Each constructor asks for its handlers and has an empty
 * body, so no handler is stored; the parameter types are the only link between a group and its
 * handlers.
 */
using JetBrains.TextControl.Actions;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  /// <summary>
  /// Submenu group shown as "Options", holding the word-wrap, whitespace and line-number toggles.
  /// </summary>
  [ActionGroup(ActionGroupInsertStyles.Submenu, Id = 3031, Text = "&Options")]
  public class TextControlOptionsActionGroup : IAction
  {
    public TextControlOptionsActionGroup(ToggleWordWrapActionHandler toggleWordWrapActionHandler, ToggleWhitespacesActionHandler toggleWhitespacesActionHandler, ToggleLineNumbersActionHandler toggleLineNumbersActionHandler) {} 
  }

  [ActionGroup(ActionGroupInsertStyles.Submenu, Id = 3032, Text = "Out&lining")]
  public class OutliningActionGroup : IAction
  {
    public OutliningActionGroup(
      Outlining.CollapseToDefinitionsActionHandler collapseToDefinitionsActionHandler,
      Outlining.ToggleOutliningExpansionActionHandler toggleOutliningExpansionActionHandler,
      Outlining.ToggleAllOutliningActionHandler toggleAllOutliningActionHandler,
      Outlining.StopOutliningActionHandler stopOutliningActionHandler,
      Outlining.StopHidingCurrentActionHandler stopHidingCurrentActionHandler,
      Outlining.StartAutomaticOutliningActionHandler startAutomaticOutliningActionHandler)
    {}    
  }
  
  /// <summary>
  /// Uses the Embedded style, not Submenu, and has no display text.
  /// </summary>
  [ActionGroup("ContextMenuTextControlActions", ActionGroupInsertStyles.Embedded, Id = 3034)]
  public class ContextMenuTextControlActionsActionGroup : IAction
  {
    public ContextMenuTextControlActionsActionGroup(
      TextControl_Cut cutActionHandler,
      TextControl_Copy copyActionHandler,
      TextControl_Paste pasteActionHandler,
      TextControl_Delete deleteActionHandler)
    {}
  }
}
