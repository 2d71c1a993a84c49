/*
 * Tests how the syntax language provider builds a language. Each registered service provider
 * registers its services on the language. A provider whose registration throws is logged and
 * skipped. The same language instance keeps coming back until the viewed provider set changes. The
 * tests either take the provider from the shell's container or build one directly over a Providers
 * list. That list stands in for both provider arguments, so adding or removing a provider can be
 * pushed to the language provider while it watches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.DocumentModel.Impl;
using JetBrains.Standalone.TextControl.TextControl.Services.HighlightCurrentLine;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;
using JetBrains.Standalone.TextControl.TextControl.Services.MouseInput;
using JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;
using Xunit;

namespace StandaloneTextControl.Tests
{
  public class ActiproSyntaxLanguageProviderTests
  {
    /// <summary>
    /// Shared by every test here; the third test expects the same language for a different
    /// document, so the document does not select the language.
    /// </summary>
    private static readonly Document ourDocument = new Document("text", "test.txt", null);

    [Fact]
    public void ContainerBuiltLanguageHoldsEveryProvidersService()
    {
      using (var shell = new TestShell())
      {
        var language = shell.Get<ActiproSyntaxLanguageProvider>().GetLanguage(ourDocument);

        // Each assertion expects a service that some provider registered on the built language; a
        // null means that provider never ran or failed.
        Assert.NotNull(language.GetService<SyntaxEditorLayerManager>());
        Assert.NotNull(language.GetService<ActiproQuickInfoProvider>());
        Assert.NotNull(language.GetService<CollapsedRegionQuickInfoProvider>());
        Assert.NotNull(language.GetService<ICurrentLineHighlighter>());
        Assert.NotNull(language.GetService<SyntaxEditorMouseInputEventSink>());
        Assert.NotNull(language.GetService<AdornmentManagerProvider<ActiproCustomAdornmentManager>>());
        // The collapsed-region provider holds a WPF editor field, cannot load under Mono and is logged and skipped.
      }
    }

    [Fact]
    public void ThrowingProviderIsLoggedAndSkippedWhileOthersRegister()
    {
      using (var shell = new TestShell())
      {
        // Throwing is listed first, so the test shows that its failure does not stop the provider
        // after it from registering.
        var providers = new Providers { new Throwing(), new SyntaxLanguageQuickInfoServiceProvider() };
        var provider = new ActiproSyntaxLanguageProvider(shell.Lifetime, providers, providers, shell.Get<IShellLocks>());
        var log = new StringWriter();
        // The console is redirected so the failure log can be read, and it is restored in finally
        // so a throw from GetLanguage cannot leave later tests writing into this StringWriter.
        var console = Console.Out;
        Console.SetOut(log);
        // Declared outside the try so it stays in scope for the assertions after the finally
        // block.
        ISyntaxLanguage language;
        try
        {
          language = provider.GetLanguage(ourDocument);
        }
        finally
        {
          Console.SetOut(console);
        }

        // The quick-info service can only come from the second provider, so this proves
        // registration went on after the throw.
        Assert.NotNull(language.GetService<ActiproQuickInfoProvider>());
        // The logged text must carry the exception message that Throwing raises.
        Assert.Contains("Provider failed", log.ToString());
      }
    }

    [Fact]
    public void SameLanguageComesBackUntilTheProviderSetChanges()
    {
      using (var shell = new TestShell())
      {
        var providers = new Providers { new SyntaxLanguageQuickInfoServiceProvider() };
        var provider = new ActiproSyntaxLanguageProvider(shell.Lifetime, providers, providers, shell.Get<IShellLocks>());
        var first = provider.GetLanguage(ourDocument);
        // A different document still gets the identical instance, so the language is cached rather
        // than built per document.
        Assert.Same(first, provider.GetLanguage(new Document("other", "other.txt", null)));

        var sink = new SyntaxEditorMouseInputEventSinkServiceProvider();
        // AddViewed calls the onAdd callback the language provider gave in View, so the next
        // request must build a fresh language.
        providers.AddViewed(sink);
        var second = provider.GetLanguage(ourDocument);
        Assert.NotSame(first, second);
        Assert.NotNull(second.GetService<SyntaxEditorMouseInputEventSink>());
        // The earlier language is left as it was; only the rebuilt one gains the new provider's
        // service.
        Assert.Null(first.GetService<SyntaxEditorMouseInputEventSink>());

        // Removal goes through the onRemove callback, and the rebuilt language again lacks the
        // sink.
        providers.RemoveViewed(sink);
        var third = provider.GetLanguage(ourDocument);
        Assert.NotSame(second, third);
        Assert.Null(third.GetService<SyntaxEditorMouseInputEventSink>());
      }
    }

    /// <summary>
    /// A provider whose registration always throws.
    /// </summary>
    private sealed class Throwing : ISyntaxLanguageServiceProvider
    {
      public void RegisterServices(ISyntaxLanguage syntaxLanguage) { throw new InvalidOperationException("Provider failed"); }
    }

    /// <summary>
    /// A provider set that can change while viewed.
    /// </summary>
    private sealed class Providers : List<ISyntaxLanguageServiceProvider>, IViewable<ISyntaxLanguageServiceProvider>
    {
      /// <summary>
      /// Set only by View; AddViewed and RemoveViewed call them, so View must run first.
      /// </summary>
      private Action<ISyntaxLanguageServiceProvider> myOnAdd;
      private Action<ISyntaxLanguageServiceProvider> myOnRemove;

      /// <summary>
      /// The lifetime is ignored; current items are replayed through onAdd, and a later View
      /// replaces both callbacks.
      /// </summary>
      public void View(Lifetime lifetime, Action<ISyntaxLanguageServiceProvider> onAdd, Action<ISyntaxLanguageServiceProvider> onRemove)
      {
        myOnAdd = onAdd;
        myOnRemove = onRemove;
        ForEach(onAdd);
      }

      public void AddViewed(ISyntaxLanguageServiceProvider provider)
      {
        // The list is updated before the callback, so it already holds the provider when the
        // viewer reacts.
        Add(provider);
        myOnAdd(provider);
      }

      public void RemoveViewed(ISyntaxLanguageServiceProvider provider)
      {
        Remove(provider);
        myOnRemove(provider);
      }
    }
  }
}
