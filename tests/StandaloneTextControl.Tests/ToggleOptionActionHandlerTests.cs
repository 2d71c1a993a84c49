/*
 * Tests the menu toggle handlers for the standalone text control's settings. Update reports the
 * current setting as the checked state, and Execute flips the setting. The change reaches the
 * controls' default preferences. Each handler changes only its own setting. Every handler gets its
 * data context from the shell's component container.
 */
using System;
using JetBrains.ActionManagement;
using JetBrains.Application.DataContext;
using JetBrains.Application.Settings;
using JetBrains.Standalone.TextControl.TextControl;
using JetBrains.Standalone.TextControl.TextControl.Actions;
using JetBrains.TextControl;
using JetBrains.UI.ActionsRevised;
using Xunit;

namespace StandaloneTextControl.Tests
{
  public class ToggleOptionActionHandlerTests
  {
    /// <summary>
    /// Update must return true, meaning the action is available, before its Checked flag is read.
    /// </summary>
    private static bool IsChecked(ICheckableAction action, IDataContext context)
    {
      var presentation = new CheckedActionPresentation();
      Assert.True(action.Update(context, presentation));
      return presentation.Checked;
    }

    /// <summary>
    /// The menu item shows the setting, and its flip reaches the controls' default preferences.
    /// </summary>
    [Fact]
    public void ToggleShowsItsSettingAsCheckedAndFlipsIt()
    {
      using (var shell = new TestShell())
      {
        var context = new ComponentDataContext(shell.Container);
        // Taken before any Execute; since the defaults are one shared object, this preference
        // shows each later flip.
        var wrap = shell.Get<ITextControlSchemeManager>().GetDefaultPreferences().WrapLongLines;
        var toggle = new ToggleWordWrapActionHandler();

        // Word wrap starts off, so the toggle starts unchecked.
        Assert.False(IsChecked(toggle, context));
        toggle.Execute(context);
        Assert.True(IsChecked(toggle, context));
        Assert.Equal(true, wrap.Value);
        // A second Execute turns it back off, so Execute flips rather than sets.
        toggle.Execute(context);
        Assert.False(IsChecked(toggle, context));
        Assert.Equal(false, wrap.Value);
      }
    }

    [Fact]
    public void EachHandlerFlipsItsOwnSettingOnly()
    {
      // The order matches the values array, so handler i owns entry i.
      var toggles = new ICheckableAction[] { new ToggleWordWrapActionHandler(), new ToggleWhitespacesActionHandler(), new ToggleLineNumbersActionHandler() };
      for (var i = 0; i < toggles.Length; i++)
      {
        // A fresh shell per handler means each starts from the defaults and earlier flips do not
        // carry over.
        using (var shell = new TestShell())
        {
          var settings = shell.Get<ISettingsStore>().BindToContextTransient(ContextRange.ApplicationWide);
          toggles[i].Execute(new ComponentDataContext(shell.Container));

          var values = new[]
          {
            settings.GetValue((StandaloneTextControlSettings s) => s.WordWrap),
            settings.GetValue((StandaloneTextControlSettings s) => s.ShowWhitespaces),
            settings.GetValue((StandaloneTextControlSettings s) => s.ShowLineNumbers)
          };
          // Only entry i is true; for the whitespace handler at i = 1 that is {false, true,
          // false}.
          Assert.Equal(Array.ConvertAll(new[] { 0, 1, 2 }, j => j == i), values);
        }
      }
    }
  }
}
