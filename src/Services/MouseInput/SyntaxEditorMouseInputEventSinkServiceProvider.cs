/*
 * Registers one new mouse event sink as a service on each syntax language passed to it.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;
using JetBrains.Application;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;

namespace JetBrains.Standalone.TextControl.TextControl.Services.MouseInput
{
  [ShellComponent]
  public class SyntaxEditorMouseInputEventSinkServiceProvider : ISyntaxLanguageServiceProvider
  {
    public void RegisterServices(ISyntaxLanguage syntaxLanguage)
    {
      syntaxLanguage.RegisterService(new SyntaxEditorMouseInputEventSink());
    }
  }
}
