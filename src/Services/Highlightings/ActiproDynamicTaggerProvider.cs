/*
 * Supplies each code document with one tagger per provider key. The first request for a document
 * calls the creator, and the result is kept in that document's properties under the key for later
 * requests.
 */
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  internal class ActiproDynamicTaggerProvider<TTag> : TaggerProviderBase<CollectionTagger<TTag>>, ICodeDocumentTaggerProvider
    where TTag : class, ITag
  {
    private readonly Func<ICodeDocument, ITagger<TTag>> myCreator;
    private readonly object myKey;

    public ActiproDynamicTaggerProvider(object singletonKey, Func<ICodeDocument, ITagger<TTag>> creator)
    {
      myCreator = creator;
      myKey = singletonKey;
    }

    public ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag
    {
      return document.Properties.GetOrCreateSingleton(
        myKey,
        () => myCreator(document) as ITagger<T>);
    }
  }
}
