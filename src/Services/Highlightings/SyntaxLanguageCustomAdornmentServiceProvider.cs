/*
 * Shell component that, for each syntax language passed to RegisterServices, registers an
 * adornment manager provider that creates ActiproCustomAdornmentManager instances for that
 * language.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using JetBrains.Application;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  [ShellComponent]
  public class SyntaxLanguageCustomAdornmentServiceProvider : ISyntaxLanguageServiceProvider
  {
    public void RegisterServices(ISyntaxLanguage syntaxLanguage)
    {
      syntaxLanguage.RegisterService(new AdornmentManagerProvider<ActiproCustomAdornmentManager>(typeof(ActiproCustomAdornmentManager)));
    }
  }
}
