/*
 * Declares a provider that registers services on a given non-null syntax language.
 */
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Syntax
{  
  public interface ISyntaxLanguageServiceProvider
  {
    void RegisterServices([NotNull] ActiproSoftware.Text.ISyntaxLanguage syntaxLanguage);
  }
}
