/*
 * Builds a single shared syntax language on demand and offers it to every registered service
 * provider. The language is cached until a provider is added or removed. After that, the next
 * request builds it again, so a new provider takes part in it.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Syntax
{
  [ShellComponent]
  public class ActiproSyntaxLanguageProvider
  {
    private readonly IEnumerable<ISyntaxLanguageServiceProvider> myEnumProviders;
    [CanBeNull] private ISyntaxLanguage myLanguage;
    private readonly IThreading myThreading;

    public ActiproSyntaxLanguageProvider([NotNull] Lifetime lifetime, [NotNull] IViewable<ISyntaxLanguageServiceProvider> viewProviders, 
      [NotNull] IEnumerable<ISyntaxLanguageServiceProvider> enumProviders, [NotNull] IThreading threading)
    {
      if (lifetime == null) 
        throw new ArgumentNullException("lifetime");
      if (viewProviders == null) 
        throw new ArgumentNullException("viewProviders");
      if (enumProviders == null) 
        throw new ArgumentNullException("enumProviders");
      if (threading == null) 
        throw new ArgumentNullException("threading");
      
      myEnumProviders = enumProviders;
      myThreading = threading;
      // Adding or removing a provider only clears the cache. Rebuilding is deferred to the next
      // GetLanguage call.
      viewProviders.View(lifetime, provider => myLanguage = null, provider => myLanguage = null);
    }

    [NotNull]
    public virtual ISyntaxLanguage GetLanguage([NotNull] IDocument document)
    {
      if (document == null) 
        throw new ArgumentNullException("document");
      // Access is limited to the dispatcher thread, which lets the lazy cache below work without
      // locking.
      myThreading.Dispatcher.AssertAccess();
      // The document is only checked for null. Every document gets the same language instance.
      return myLanguage ?? (myLanguage = CreateLanguageCore());
    }

    [NotNull]
    private ISyntaxLanguage CreateLanguageCore()
    {
      var language = new SyntaxLanguage("ActiproSyntaxLanguage");
      // Each registration runs inside Logger.Catch, so a provider that throws does not prevent the
      // ones after it from registering.
      myEnumProviders.ForEach(provider => Logger.Catch(() => provider.RegisterServices(language)));
      return language;
    }
  }
}
