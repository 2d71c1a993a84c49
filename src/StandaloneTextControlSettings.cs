/*
 * Declares the standalone text control's settings key, nested under EnvironmentSettings, with five
 * bool entries: word wrap, line numbers and whitespace default off, and both scrollbars default
 * on.
 */
using JetBrains.Application.Settings;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [SettingsKey(typeof(EnvironmentSettings), "Standalone text control settings")]
  public class StandaloneTextControlSettings
  {
    [SettingsEntry(false, "Word Wrap")]
    public bool WordWrap;

    [SettingsEntry(false, "Show line numbers")]
    public bool ShowLineNumbers;

    [SettingsEntry(false, "Show whitespaces")]
    public bool ShowWhitespaces;

    [SettingsEntry(true, "Show vertical scrollbar")]
    public bool ShowVerticalScrollbar;

    [SettingsEntry(true, "Show horizontal scrollbar")]
    public bool ShowHorizontalScrollbar;
  }
}
