/*
 * Shell component that registers a new CollapsedRegionQuickInfoProvider from the Actipro library
 * on each syntax language passed to RegisterServices.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using JetBrains.Application;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Syntax
{
  [ShellComponent]
  public class SyntaxLanguageCollapsedRegionQuickInfoServiceProvider : ISyntaxLanguageServiceProvider
  {
    public void RegisterServices(ISyntaxLanguage syntaxLanguage)
    {
      syntaxLanguage.RegisterService(new CollapsedRegionQuickInfoProvider());
    }
  }
}
