/*
 * Registers a provider for each syntax language that both holds the current-line highlight switch
 * and creates the highlight adornment for each editor view. The service provider hands the theme
 * manager and registry to a new CurrentLineHighlighterAdornmentProvider and registers it as
 * ICurrentLineHighlighter. Each view gets one adornment, stored under the provider's key in the
 * view's properties. That adornment listens to HighlightCurrentLineChanged, which the setter
 * raises only on a real change.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Standalone.TabWell.StdApplicationUI.Theming;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Util;

namespace JetBrains.Standalone.TextControl.TextControl.Services.HighlightCurrentLine
{
  [ShellComponent]
  public class CurrentLineHighlighterServiceProvider : ISyntaxLanguageServiceProvider
  {
    private readonly ActiproThemeManager myThemeManager;
    private readonly IHighlightingAttributeRegistry myHighlightingAttributeRegistry;

    public CurrentLineHighlighterServiceProvider(
      [NotNull] ActiproThemeManager themeManager,
      [NotNull] IHighlightingAttributeRegistry highlightingAttributeRegistry)
    {
      if (themeManager == null)
        throw new ArgumentNullException("themeManager");
      if (highlightingAttributeRegistry == null)
        throw new ArgumentNullException("highlightingAttributeRegistry");
      myThemeManager = themeManager;
      myHighlightingAttributeRegistry = highlightingAttributeRegistry;
    }

    #region ISyntaxLanguageServiceProvider Members

    public void RegisterServices(ActiproSoftware.Text.ISyntaxLanguage syntaxLanguage)
    {
      // Each call creates a new provider, so each language has its own switch and its own
      // adornments.
      syntaxLanguage.RegisterService<ICurrentLineHighlighter>(new CurrentLineHighlighterAdornmentProvider(myThemeManager, myHighlightingAttributeRegistry));
    }

    #endregion
  }

  public class CurrentLineHighlighterAdornmentProvider : IAdornmentManagerProvider, ICurrentLineHighlighter
  {
    private readonly ActiproThemeManager myThemeManager;
    private readonly IHighlightingAttributeRegistry myHighlightingAttributeRegistry;
    /// <summary>
    /// The key belongs to this instance, so adornments from different providers never collide in
    /// one view's properties.
    /// </summary>
    private readonly object mySingletonKey = new object();
    /// <summary>
    /// Starts false, so no highlight is drawn until a caller sets the property to true.
    /// </summary>
    private bool myHighlightCurrentLine;
    public event EventHandler HighlightCurrentLineChanged;

    public CurrentLineHighlighterAdornmentProvider(
      [NotNull] ActiproThemeManager themeManager,
      [NotNull] IHighlightingAttributeRegistry highlightingAttributeRegistry)
    {
      if (themeManager == null)
        throw new ArgumentNullException("themeManager");
      if (highlightingAttributeRegistry == null)
        throw new ArgumentNullException("highlightingAttributeRegistry");
      myThemeManager = themeManager;
      myHighlightingAttributeRegistry = highlightingAttributeRegistry;
    }

    public bool HighlightCurrentLine
    {
      get
      {
        return myHighlightCurrentLine;
      }

      set
      {
        // Setting the same value again raises nothing; setting true twice notifies only once.
        if (value == myHighlightCurrentLine)
          return;

        myHighlightCurrentLine = value;

        if (HighlightCurrentLineChanged != null)
          HighlightCurrentLineChanged(this, EventArgs.Empty);
      }
    }

    #region IAdornmentManagerProvider Members

    IAdornmentManager IAdornmentManagerProvider.GetAdornmentManager(ITextView view)
    {
      // Views that are not editor views get no adornment manager.
      var editorView = view as IEditorView;
      if (editorView == null)
        return null;

      // Repeated requests for the same view return the adornment created first, so each view has
      // only one highlighter from this provider.
      return view.Properties.GetOrCreateSingleton(
        mySingletonKey, 
        () => new CurrentLineHighlighterAdornment(myThemeManager, editorView, myHighlightingAttributeRegistry, this));
    }

    #endregion
  }
}
