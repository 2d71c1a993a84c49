/*
 * Declares the Quick Find tool window for the application's tool window management.
 */
using JetBrains.Application;
using JetBrains.UI.Resources.CommonThemedIcons;
using JetBrains.UI.ToolWindowManagement;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// All of the window's settings come from this attribute: it runs in modal scope, docks first at
  /// the main window's bottom left and shows the QuickSearch icon.
  /// </summary>
  [ToolWindowDescriptor(ProductNeutralId = "QuickFind", Text = "Quick Find", Type = ToolWindowType.InModalScope, InitialDocking = ToolWindowInitialDocking.AtLeftBottomOfMainWindow, Icon = typeof (QuickSearch))]
  public class QuickFindToolWindowDescriptor : ToolWindowDescriptor
  {
    public QuickFindToolWindowDescriptor(IApplicationHost host)
      : base(host)
    {
    }
  }
}
