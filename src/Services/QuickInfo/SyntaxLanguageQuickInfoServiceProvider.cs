/*
 * Shell component that registers a new ActiproQuickInfoProvider on each syntax language passed to
 * RegisterServices, so languages do not share a provider instance.
 */
using ActiproSoftware.Text;
using JetBrains.Application;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;

namespace JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo
{
  [ShellComponent]
  public class SyntaxLanguageQuickInfoServiceProvider : ISyntaxLanguageServiceProvider
  {
    public void RegisterServices(ISyntaxLanguage syntaxLanguage)
    {
      syntaxLanguage.RegisterService(new ActiproQuickInfoProvider());
    }
  }
}
