/*
 * Keeps SyntaxEditor highlighting styles in step with the current theme. The constructor
 * subscribes to theme changes for the given lifetime; when the new or old theme is Dark, it
 * rebuilds styles for classification types keyed "JetBrains;id;classification", unregisters every
 * other type, re-registers display item types, reloads language definitions and, for Dark, imports
 * the bundled dark settings. GetClassificationType builds a style from a highlighter's attributes
 * for the current theme and registers a type named by the highlighter's attribute id, or by a
 * generated counter value.
 */
using System;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.Standalone.TabWell.StdApplicationUI.Theming;
using JetBrains.Standalone.TextControl.Src.TextControl.Theming.ThemingResources;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.Theming;

namespace JetBrains.Standalone.TextControl.TextControl.Theming
{
  [ShellComponent]
  public class SyntaxEditorThemeManager
  {
    private const string ClassificationTypeKeyPrefix = "JetBrains";
    private readonly ActiproThemeManager myThemeManager;
    /// <summary>
    /// Names classification types for highlighters without an attribute id; it is pre-incremented,
    /// so the first generated name is "1".
    /// </summary>
    private ulong myNextFakeHighlighterAttributeId;

    public SyntaxEditorThemeManager([NotNull] Lifetime lifetime, [NotNull] ActiproThemeManager themeManager, [NotNull] IHighlightingAttributeRegistry highlightingAttributeRegistry)
    {
      if (lifetime == null)
        throw new ArgumentNullException("lifetime");
      if (themeManager == null)
        throw new ArgumentNullException("themeManager");
      if (highlightingAttributeRegistry == null)
        throw new ArgumentNullException("highlightingAttributeRegistry");

      myThemeManager = themeManager;

      myThemeManager.CurrentTheme.Change.Advise_HasNew(lifetime,
        args =>
        {
          // Returns early unless the theme moves into or out of Dark, so going from one non-dark
          // theme to another changes nothing, while Dark to any other theme reruns every step
          // below.
          if (args.New != Theme.Dark && !(args.HasOld && args.Old == Theme.Dark))
            return;

          // ToArray copies the types first, because the loop registers and unregisters entries in
          // the same registry it walks.
          foreach (var classificationType in AmbientHighlightingStyleRegistry.Instance.ClassificationTypes.ToArray())
          {
            var subKeys = classificationType.Key.Split(new[] { ';' });

            // Keys made by GetClassificationType split into three parts, so subKeys[1] is the
            // attribute id; e.g. "JetBrains;42;classification" looks up the attributes of "42".
            if (subKeys.Length == 3 && subKeys[0] == ClassificationTypeKeyPrefix)
            {
              var attributes = highlightingAttributeRegistry.GetAttributes(subKeys[1]);
              var style = BuildHighlightingStyle(attributes, args.New);

              // A null style means both colours are fully transparent for the new theme, and the
              // type keeps whatever style it already had.
              if (style != null)
              {
                AmbientHighlightingStyleRegistry.Instance.Register(classificationType, style, true);
              }
            }
            else
            {
              // Any other type, including one with the prefix but a different part count, is
              // removed; the steps below re-register display item types and language definitions.
              AmbientHighlightingStyleRegistry.Instance.Unregister(classificationType);
            }
          }

          var classificationTypeProvider = new DisplayItemClassificationTypeProvider();
          classificationTypeProvider.RegisterAll(); // this is very important to overwrite default classification types (this fixes TW-15504)

          // in order to forcibly synchronize everything from other services coupled to classification types
          // e.g. SyntaxBraceMatchingService doesn't reset brace matching immediately
          foreach (var languageKey in JetBrains.Standalone.TextControl.TextControl.Services.Syntax.SyntaxLanguageRegistry.GetSupportedLanguages())
          {
            // Languages without a definition are skipped; each new SyntaxLanguage is only built
            // from its definition and then discarded.
            var definition = JetBrains.Standalone.TextControl.TextControl.Services.Syntax.SyntaxLanguageRegistry.TryGetLanguageDefinition(languageKey);
            if (definition != null)
            {
              var language = new SyntaxLanguage(languageKey);
              new SyntaxLanguageDefinitionSerializer().InitializeFromStream(language, definition);
            }
          }

          // Runs after the rebuild above and only when switching into Dark; switching out leaves
          // the styles rebuilt from the regular attribute colours.
          if (args.New == Theme.Dark)
          {
            AmbientHighlightingStyleRegistry.Instance.ImportHighlightingStyles(ThemingResources.DarkVssettings);
          }
        });
    }

    [CanBeNull]
    public IClassificationType GetClassificationType([NotNull] IHighlighter highlighter)
    {
      if (highlighter == null)
        throw new ArgumentNullException("highlighter");

      // A highlighter whose two colours for the current theme are both transparent gets no
      // classification type, and the caller receives null.
      var style = BuildHighlightingStyle(highlighter.Attributes, myThemeManager.CurrentTheme.Value);
      if (style == null)
        return null;

      // Highlighters with an attribute id reuse it as the name; others get a fresh counter value
      // on each call, e.g. "1", then "2".
      var classification = highlighter.AttributeId ?? (++myNextFakeHighlighterAttributeId).ToString();

      var result = new ClassificationType(string.Format("JetBrains;{0};classification", classification), classification);
      AmbientHighlightingStyleRegistry.Instance.Register(result, style, true);

      return result;
    }

    /// <summary>
    /// Static, so a type returned by GetClassificationType can be dropped without an instance.
    /// </summary>
    public static void UnregisterClassificationTypes([NotNull] IClassificationType classificationType)
    {
      if (classificationType == null)
        throw new ArgumentNullException("classificationType");

      AmbientHighlightingStyleRegistry.Instance.Unregister(classificationType);
    }

    [CanBeNull]
    public static IHighlightingStyle BuildHighlightingStyle([NotNull] HighlighterAttributes attributes, Theme theme)
    {
      if (attributes == null)
        throw new ArgumentNullException("attributes");

      return theme == Theme.Dark
                 ? BuildHighlightingStyle(attributes.DarkColor, attributes.DarkBackgroundColor)
                 : BuildHighlightingStyle(attributes.Color, attributes.BackgroundColor);
    }

    [CanBeNull]
    private static IHighlightingStyle BuildHighlightingStyle(System.Drawing.Color foreground, System.Drawing.Color background)
    {
      return BuildHighlightingStyle(
        System.Windows.Media.Color.FromArgb(foreground.A, foreground.R, foreground.G, foreground.B),
        System.Windows.Media.Color.FromArgb(background.A, background.R, background.G, background.B));
    }

    [CanBeNull]
    private static IHighlightingStyle BuildHighlightingStyle(System.Windows.Media.Color foreground, System.Windows.Media.Color background)
    {
      if (foreground.A == 0 && background.A == 0)
        return null;

      if (background.A == 0)
        return new HighlightingStyle(new System.Windows.Media.SolidColorBrush(foreground));

      if (foreground.A == 0)
        return new HighlightingStyle(null, new System.Windows.Media.SolidColorBrush(background));

      return new HighlightingStyle(new System.Windows.Media.SolidColorBrush(foreground), new System.Windows.Media.SolidColorBrush(background));
    }
  }
}
