/*
 * Shell component that registers a SyntaxEditorLayerManager service on each syntax language passed
 * to RegisterServices.
 */
using ActiproSoftware.Text;
using JetBrains.Application;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  [ShellComponent]
  public class SyntaxLanguageLayerManagerServiceProvider : ISyntaxLanguageServiceProvider
  {
    private readonly IShellLocks myShellLocks;

    public SyntaxLanguageLayerManagerServiceProvider(IShellLocks shellLocks)
    {
      myShellLocks = shellLocks;
    }

    public void RegisterServices(ISyntaxLanguage syntaxLanguage)
    {
      // A new manager is built per language, bound to that language and to the shell locks
      // received through the constructor.
      syntaxLanguage.RegisterService(new SyntaxEditorLayerManager(myShellLocks, syntaxLanguage));
    }
  }
}
