/*
 * Shell-wide error stripe layout manager that keeps the base's settings-backed behaviour but
 * reports a fixed SimpleWithMenu as the available layouts.
 */
using JetBrains.Application;
using JetBrains.Application.Settings.Store.Implementation;
using JetBrains.DataFlow;
using JetBrains.TextControl.ErrorStripe;
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [ShellComponent]
  public class SyntaxEditorErrorStripeLayoutManager : ErrorStripeLayoutManager
  {
    public SyntaxEditorErrorStripeLayoutManager([NotNull] Lifetime lifetime,
      [NotNull] SettingsStore settingsStore)
      : base(lifetime, settingsStore)
    {
    }

    /// <summary>
    /// Settings do not change what this property returns.
    /// </summary>
    public override ErrorStripeLayout AvailableLayouts
    {
      get { return ErrorStripeLayout.SimpleWithMenu; }
    }
  }
}
