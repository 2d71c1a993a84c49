/*
 * Supplies the standalone editor's default text control preferences from the settings store. The
 * first GetDefaultPreferences call creates one TextControlPreferences, binds the store live at
 * application-wide scope, and flows six boolean settings into its properties. Later calls return
 * that cached object, and because the flows stay active for the component's lifetime, a changed
 * setting updates the object callers already hold.
 */
using System;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.Store.Implementation;
using JetBrains.DataFlow;
using JetBrains.UI.Components.Fonts;
using JetBrains.UI.Components.Theming;
using JetBrains.TextControl;
using JetBrains.TextControl.Impl;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [ShellComponent]
  public class StandaloneTextControlSchemeManager : TextControlSchemeManager
  {
    /// <summary>
    /// Scopes the live settings binding and every flow; once it terminates, the preferences stop
    /// following setting changes.
    /// </summary>
    private readonly JetBrains.DataFlow.Lifetime myLifetime;
    private readonly ISettingsStore mySettingsStore;
    /// <summary>
    /// Null until the first GetDefaultPreferences call builds it.
    /// </summary>
    private TextControlPreferences myDefaultPreferences;

    public StandaloneTextControlSchemeManager([NotNull] JetBrains.DataFlow.Lifetime lifetime, [NotNull] FontsManager fontsman, [NotNull] IColorThemeManager themeManager, [NotNull] ISettingsStore settingsStore)
      : base(lifetime, fontsman, themeManager, settingsStore)
    {
      if (lifetime == null)
        throw new ArgumentNullException("lifetime");
      if (fontsman == null)
        throw new ArgumentNullException("fontsman");
      if (themeManager == null)
        throw new ArgumentNullException("themeManager");
      if (settingsStore == null)
        throw new ArgumentNullException("settingsStore");
      myLifetime = lifetime;
      mySettingsStore = settingsStore;
    }

    public override TextControlPreferences GetDefaultPreferences()
    {
      // Built once and then reused, so all callers share one instance whose properties track the
      // settings.
      if (myDefaultPreferences == null)
      {
        myDefaultPreferences = new TextControlPreferences();

        // A live binding makes the value properties below report later edits to the store, not
        // just the values at this moment.
        IContextBoundSettingsStoreLive settingsStore = mySettingsStore.BindToContextLive(myLifetime, ContextRange.ApplicationWide);
        // Each of these calls copies one bool setting into its preference through an identity
        // conversion; line highlighting comes from the shared TextControlSettings key, the rest
        // from StandaloneTextControlSettings.
        settingsStore.GetValueProperty(myLifetime, (TextControlSettings s) => s.HighlightCurrentLine).FlowInto(myLifetime, myDefaultPreferences.HighlightCurrentLine, b => b);
        settingsStore.GetValueProperty(myLifetime, (StandaloneTextControlSettings s) => s.ShowLineNumbers).FlowInto(myLifetime, myDefaultPreferences.ShowLineNumbers, b => b);
        // The WordWrap setting feeds the WrapLongLines preference.
        settingsStore.GetValueProperty(myLifetime, (StandaloneTextControlSettings s) => s.WordWrap).FlowInto(myLifetime, myDefaultPreferences.WrapLongLines, b => b);
        settingsStore.GetValueProperty(myLifetime, (StandaloneTextControlSettings s) => s.ShowWhitespaces).FlowInto(myLifetime, myDefaultPreferences.ShowWhiteSpaces, b => b);
        settingsStore.GetValueProperty(myLifetime, (StandaloneTextControlSettings s) => s.ShowVerticalScrollbar).FlowInto(myLifetime, myDefaultPreferences.ShowVerticalScrollbar, b => b);
        settingsStore.GetValueProperty(myLifetime, (StandaloneTextControlSettings s) => s.ShowHorizontalScrollbar).FlowInto(myLifetime, myDefaultPreferences.ShowHorizontalScrollbar, b => b);
      }

      return myDefaultPreferences;
    }
  }
}
