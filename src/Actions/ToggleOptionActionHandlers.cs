using JetBrains.UI.ActionsRevised;

namespace JetBrains.Standalone.TextControl.TextControl.Actions
{
  /// <summary>
  /// Options menu toggle of the WordWrap setting.
  /// </summary>
  [ActionAttribute("&Word Wrap", Id = 3041)]
  public class ToggleWordWrapActionHandler : ToggleOptionActionHandlerBase<StandaloneTextControlSettings>
  {
    public ToggleWordWrapActionHandler() : base(s => s.WordWrap)
    {
    }
  }

  /// <summary>
  /// Options menu toggle of the ShowWhitespaces setting.
  /// </summary>
  [ActionAttribute("Show &Whitespaces", Id = 3042)]
  public class ToggleWhitespacesActionHandler : ToggleOptionActionHandlerBase<StandaloneTextControlSettings>
  {
    public ToggleWhitespacesActionHandler() : base(s => s.ShowWhitespaces)
    {
    }
  }

  /// <summary>
  /// Options menu toggle of the ShowLineNumbers setting.
  /// </summary>
  [ActionAttribute("Show &Line Numbers", Id = 3043)]
  public class ToggleLineNumbersActionHandler : ToggleOptionActionHandlerBase<StandaloneTextControlSettings>
  {
    public ToggleLineNumbersActionHandler() : base(s => s.ShowLineNumbers)
    {
    }
  }
}
