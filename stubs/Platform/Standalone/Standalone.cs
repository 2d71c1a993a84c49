// Stand-in for the host application's own parts: the editor theme manager and the routed-command action handler.
using System.Windows;
using System.Windows.Input;
using JetBrains.ActionManagement;
using JetBrains.Application;
using JetBrains.Application.DataContext;
using JetBrains.DataFlow;
using JetBrains.UI.ActionsRevised;
using JetBrains.UI.Theming;

namespace JetBrains.Standalone.TabWell.StdApplicationUI.Theming
{
  [ShellComponent]
  public class ActiproThemeManager
  {
    public ActiproThemeManager(Lifetime lifetime) { CurrentTheme = new Property<Theme>(lifetime, "CurrentTheme", Theme.Light); }
    public IProperty<Theme> CurrentTheme { get; private set; }
  }
}

namespace JetBrains.Standalone.Shell.ActionManagement
{
  // Runs a routed command on the element the subclass picks; disabled when there is none or the command cannot execute.
  public abstract class RoutedCommandActionHandler : IExecutableAction
  {
    private readonly RoutedCommand myCommand;
    private readonly bool myHideIfDisabled;

    protected RoutedCommandActionHandler(RoutedCommand command, bool hideIfDisabled)
    {
      myCommand = command;
      myHideIfDisabled = hideIfDisabled;
    }

    protected abstract UIElement GetRoutedElement(IDataContext context);

    public bool Update(IDataContext context, ActionPresentation presentation, DelegateUpdate nextUpdate)
    {
      var element = GetRoutedElement(context);
      var enabled = element != null && myCommand.CanExecute(null, element);
      if (myHideIfDisabled) presentation.Visible = enabled;
      return enabled;
    }

    public void Execute(IDataContext context, DelegateExecute nextExecute)
    {
      var element = GetRoutedElement(context);
      if (element != null && myCommand.CanExecute(null, element)) myCommand.Execute(null, element);
      else nextExecute();
    }
  }
}
