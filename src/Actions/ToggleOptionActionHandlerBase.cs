/*
 * Base for checkable actions that toggle one boolean setting, chosen by a lambda over the settings
 * key class TKeyClass. Update shows the stored value as the check mark, and Execute writes back
 * its negation. Both go through a transient, application-wide binding of the settings store taken
 * from the data context.
 */
using System.Linq.Expressions;
using JetBrains.ActionManagement;
using JetBrains.Annotations;
using JetBrains.Application.DataContext;
using JetBrains.Application.Settings;
using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  public abstract class ToggleOptionActionHandlerBase<TKeyClass> : ICheckableAction
  {
    private readonly Expression<System.Func<TKeyClass, bool>> myLambdaexpression;

    protected ToggleOptionActionHandlerBase([NotNull] Expression<System.Func<TKeyClass, bool>> lambdaexpression)
    {
      myLambdaexpression = lambdaexpression;
    }

    public bool Update(IDataContext context, CheckedActionPresentation presentation)
    {
      presentation.Checked = GetSettings(context).GetValue(myLambdaexpression);
      return true;
    }

    public void Execute(IDataContext context)
    {
      // GetSettings is called twice here, so the read and the write each use their own freshly
      // bound store.
      GetSettings(context).SetValue(myLambdaexpression, !GetSettings(context).GetValue(myLambdaexpression));
    }

    private static IContextBoundSettingsStore GetSettings(IDataContext context)
    {
      var settingsStore = context.GetComponent<ISettingsStore>();
      return settingsStore.BindToContextTransient(ContextRange.ApplicationWide);
    }
  }
}
