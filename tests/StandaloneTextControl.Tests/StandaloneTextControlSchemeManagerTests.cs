/*
 * Checks that the scheme manager's default preferences start from the settings store and follow
 * later changes, each setting feeding only its own preference. At the start the four display
 * options are off and both scrollbars are on. GetDefaultPreferences is expected to return one
 * shared object, so preferences read earlier keep tracking the store.
 */
using System;
using JetBrains.Application.Settings;
using JetBrains.Standalone.TextControl.TextControl;
using JetBrains.TextControl;
using Xunit;

namespace StandaloneTextControl.Tests
{
  public class StandaloneTextControlSchemeManagerTests
  {
    [Fact]
    public void DefaultPreferencesComeFromTheSettingsEntries()
    {
      using (var shell = new TestShell())
      {
        var defaults = shell.Get<ITextControlSchemeManager>().GetDefaultPreferences();

        Assert.Equal(false, defaults.HighlightCurrentLine.Value);
        Assert.Equal(false, defaults.WrapLongLines.Value);
        Assert.Equal(false, defaults.ShowLineNumbers.Value);
        Assert.Equal(false, defaults.ShowWhiteSpaces.Value);
        Assert.Equal(true, defaults.ShowVerticalScrollbar.Value);
        Assert.Equal(true, defaults.ShowHorizontalScrollbar.Value);
        // The same object on every call lets a caller hold a preference and still see later
        // setting changes.
        Assert.Same(defaults, shell.Get<ITextControlSchemeManager>().GetDefaultPreferences());
      }
    }

    /// <summary>
    /// One setting changes at a time, so a crossed pairing shows.
    /// </summary>
    [Fact]
    public void LaterSettingChangesFlowIntoTheirOwnDefaultPreference()
    {
      using (var shell = new TestShell())
      {
        var defaults = shell.Get<ITextControlSchemeManager>().GetDefaultPreferences();
        // Writes go through a transient application-wide binding to the same store the defaults
        // read from.
        var settings = shell.Get<ISettingsStore>().BindToContextTransient(ContextRange.ApplicationWide);
        // Order matches both the expected array and the indices passed to flip.
        var preferences = new[]
        {
          defaults.HighlightCurrentLine, defaults.WrapLongLines, defaults.ShowLineNumbers, defaults.ShowWhiteSpaces,
          defaults.ShowVerticalScrollbar, defaults.ShowHorizontalScrollbar
        };
        var expected = new bool?[] { false, false, false, false, true, true };
        // Only the changed index is toggled in expected before the whole array is compared, so a
        // change landing on the wrong preference, or on two, fails; after flip(0) and flip(1),
        // expected is {true, true, false, false, true, true}.
        Action<int, Action> flip = (index, change) =>
        {
          change();
          expected[index] = !expected[index];
          Assert.Equal(expected, Array.ConvertAll(preferences, p => p.Value));
        };

        // HighlightCurrentLine comes from TextControlSettings; the other five come from the
        // standalone settings under different names, such as WordWrap feeding WrapLongLines.
        flip(0, () => settings.SetValue((TextControlSettings s) => s.HighlightCurrentLine, true));
        flip(1, () => settings.SetValue((StandaloneTextControlSettings s) => s.WordWrap, true));
        flip(2, () => settings.SetValue((StandaloneTextControlSettings s) => s.ShowLineNumbers, true));
        flip(3, () => settings.SetValue((StandaloneTextControlSettings s) => s.ShowWhitespaces, true));
        // Both scrollbar settings start on, so their flips write false.
        flip(4, () => settings.SetValue((StandaloneTextControlSettings s) => s.ShowVerticalScrollbar, false));
        flip(5, () => settings.SetValue((StandaloneTextControlSettings s) => s.ShowHorizontalScrollbar, false));
      }
    }
  }
}
