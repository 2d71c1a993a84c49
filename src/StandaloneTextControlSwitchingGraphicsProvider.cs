using JetBrains.Application;
using JetBrains.TextControl;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// The graphics provider that StandaloneTextControlCreator hands to its base creator.
  /// </summary>
  [ShellComponent]
  public class StandaloneTextControlSwitchingGraphicsProvider : ITextControlGraphicsProvider
  {
  }
}
