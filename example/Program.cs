using System;
using System.IO;
using System.Windows;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.DocumentModel.Impl;
using JetBrains.Standalone.TextControl.TextControl;
using JetBrains.TextControl;
using JetBrains.UI.WindowManagement;

namespace Example
{
  /// <summary>
  /// Does the host's part: builds the component container over the library's shell components and
  /// the platform's, opens the file named on the command line as a document and shows a text control
  /// for it in a window. Closing the window ends the container's lifetime.
  /// </summary>
  public static class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      if (args.Length == 0 || !File.Exists(args[0]))
      {
        Console.Error.WriteLine("Usage: Example <path of an existing file to open>");
        return 1;
      }

      var lifetimeDefinition = Lifetimes.Define(EternalLifetime.Instance, "Example");
      var lifetime = lifetimeDefinition.Lifetime;
      var container = new ComponentContainer(lifetime,
        new[] { typeof(CreateSyntaxEditorTextControlParams).Assembly, typeof(ShellLocks).Assembly });
      var document = new Document(File.ReadAllText(args[0]), args[0], container.GetComponent<DocumentChangeManager>());

      var window = new Window { Title = Path.GetFileName(args[0]), Width = 900, Height = 700 };
      container.GetComponent<IShellLocks>().ReentrancyGuard.Execute("Example.CreateTextControl", () =>
      {
        var textControlParams = new CreateSyntaxEditorTextControlParams(lifetime, document, new WindowFrame(lifetime));
        window.Content = container.GetComponent<TextControlCreator>().CreateTextControl(textControlParams).Element;
      });
      window.Closed += (sender, eventArgs) => lifetimeDefinition.Terminate();
      return new Application().Run(window);
    }
  }
}
