// Stand-in for the host platform's action system: action contracts, presentations, attributes and the text control editing actions.
using System;
using JetBrains.ActionManagement;
using JetBrains.Application;
using JetBrains.Application.CommandProcessing;
using JetBrains.Application.DataContext;
using JetBrains.UI.ActionsRevised;
using JetBrains.UI.ActionsRevised.Handlers;

namespace JetBrains.ActionManagement
{
  public class ActionPresentation
  {
    public ActionPresentation() { Visible = true; }
    public bool Visible { get; set; }
  }

  public class CheckedActionPresentation
  {
    public bool Checked { get; set; }
  }

  // The next handler in the chain.
  public delegate bool DelegateUpdate();
  public delegate void DelegateExecute();
}

namespace JetBrains.UI.ActionsRevised
{
  public interface IAction { }

  public interface IExecutableAction : IAction
  {
    // True when the action is enabled.
    bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate);
    void Execute(IDataContext context, DelegateExecute nextExecute);
  }

  public interface ICheckableAction : IAction
  {
    bool Update(IDataContext context, CheckedActionPresentation presentation);
    void Execute(IDataContext context);
  }

  public enum ActionGroupInsertStyles { Embedded, Submenu }

  [AttributeUsage(AttributeTargets.Class)]
  public class ActionAttribute : Attribute
  {
    public ActionAttribute(string text) { Text = text; }
    public string Text { get; private set; }
    public int Id { get; set; }
    public string[] VsShortcuts { get; set; }
    public string[] IdeaShortcuts { get; set; }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public class ActionGroupAttribute : Attribute
  {
    public ActionGroupAttribute(ActionGroupInsertStyles insertStyles) { InsertStyles = insertStyles; }
    public ActionGroupAttribute(string actionId, ActionGroupInsertStyles insertStyles) : this(insertStyles) { }
    public ActionGroupInsertStyles InsertStyles { get; private set; }
    public int Id { get; set; }
    public string Text { get; set; }
  }
}

namespace JetBrains.UI.ActionsRevised.Handlers
{
  public interface IActionHandlers { }

  [ShellComponent]
  public class ActionHandlers : IActionHandlers { }
}

namespace JetBrains.TextControl.Actions
{
  [ShellComponent]
  public class TextControlActionsScheme { }

  // Decides, for the editing actions, what the text control does; the base passes everything on.
  public class TextControlActionExecuterImpl
  {
    public TextControlActionExecuterImpl(TextControlActionsScheme scheme, IActionHandlers handlers, ICommandProcessor commandProcessor) { }

    public virtual bool Update(TextControlActionBase action, IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate) { return nextUpdate(); }
    public virtual void Execute(TextControlActionBase action, IDataContext context, DelegateExecute nextExecute) { nextExecute(); }
  }

  // An editing action handled by the executer component.
  public abstract class TextControlActionBase : IExecutableAction
  {
    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      return context.GetComponent<TextControlActionExecuterImpl>().Update(this, context, presentation, nextUpdate);
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      context.GetComponent<TextControlActionExecuterImpl>().Execute(this, context, nextExecute);
    }
  }

  public class TextControl_Backspace : TextControlActionBase { }
  public class TextControl_Copy : TextControlActionBase { }
  public class TextControl_Cut : TextControlActionBase { }
  public class TextControl_Delete : TextControlActionBase { }
  public class TextControl_DocumentEnd : TextControlActionBase { }
  public class TextControl_DocumentEnd_Selection : TextControlActionBase { }
  public class TextControl_DocumentHome : TextControlActionBase { }
  public class TextControl_DocumentHome_Selection : TextControlActionBase { }
  public class TextControl_Down : TextControlActionBase { }
  public class TextControl_Down_Selection : TextControlActionBase { }
  public class TextControl_End : TextControlActionBase { }
  public class TextControl_End_Selection : TextControlActionBase { }
  public class TextControl_Enter : TextControlActionBase { }
  public class TextControl_Home : TextControlActionBase { }
  public class TextControl_Home_Selection : TextControlActionBase { }
  public class TextControl_Left : TextControlActionBase { }
  public class TextControl_Left_Selection : TextControlActionBase { }
  public class TextControl_NextWord : TextControlActionBase { }
  public class TextControl_NextWord_Selection : TextControlActionBase { }
  public class TextControl_PageDown : TextControlActionBase { }
  public class TextControl_PageDown_Selection : TextControlActionBase { }
  public class TextControl_PageUp : TextControlActionBase { }
  public class TextControl_PageUp_Selection : TextControlActionBase { }
  public class TextControl_Paste : TextControlActionBase { }
  public class TextControl_PrevWord : TextControlActionBase { }
  public class TextControl_PrevWord_Selection : TextControlActionBase { }
  public class TextControl_Redo : TextControlActionBase { }
  public class TextControl_Right : TextControlActionBase { }
  public class TextControl_Right_Selection : TextControlActionBase { }
  public class TextControl_SelectAll : TextControlActionBase { }
  public class TextControl_Tab : TextControlActionBase { }
  public class TextControl_Undo : TextControlActionBase { }
  public class TextControl_Up : TextControlActionBase { }
  public class TextControl_Up_Selection : TextControlActionBase { }
  public class TextControl_WordDeleteToStart : TextControlActionBase { }
  public class TextControl_WordDeleteToEnd : TextControlActionBase { }
}
