using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using JetBrains.Application;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  /// <summary>
  /// Registers the collapsed-region tagger provider and the adornment manager that draws the
  /// placeholder text of collapsed regions with every syntax language.
  /// </summary>
  [ShellComponent]
  public class SyntaxLanguageCollapsedRegionServiceProvider : ISyntaxLanguageServiceProvider
  {
    public void RegisterServices(ISyntaxLanguage syntaxLanguage)
    {
      // The singleton key keeps one tagger per document, so both tag types a document asks for come
      // from the same tagger.
      syntaxLanguage.RegisterService(new ActiproCollapsedRegionTaggerProvider(new object()));
      syntaxLanguage.RegisterService(new AdornmentManagerProvider<ActiproCollapsedRegionAdornmentManager>(typeof(ActiproCollapsedRegionAdornmentManager)));
    }
  }
}
