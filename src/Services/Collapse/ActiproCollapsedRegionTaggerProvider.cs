/*
 * Supplies collapsed-region taggers for code documents, each built with whatever editor was last
 * attached. With a singleton key, the document's property dictionary stores and reuses one tagger
 * per document; without a key, each call makes a new tagger.
 */
using System;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  public class ActiproCollapsedRegionTaggerProvider : TaggerProviderBase<ActiproCollapsedRegionTagger>, ICodeDocumentTaggerProvider
  {
    private readonly object mySingletonKey;
    private SyntaxEditor myEditor;

    [UsedImplicitly]
    public ActiproCollapsedRegionTaggerProvider()
      : this(null)
    {
    }

    [UsedImplicitly]
    public ActiproCollapsedRegionTaggerProvider(object singletonKey)
    {
      mySingletonKey = singletonKey;
    }

    public new ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag
    {
      if (document == null)
      {
        throw new ArgumentNullException("document");
      }
      if (mySingletonKey != null)
      {
        // The creator runs only when the key is missing, so later calls for the same document
        // return the first tagger, even if another editor was attached since.
        return document.Properties.GetOrCreateSingleton<ITagger<T>>(mySingletonKey, new PropertyDictionary.Creator<ITagger<T>>(() => new ActiproCollapsedRegionTagger(document, myEditor) as ITagger<T>));
      }
      return new ActiproCollapsedRegionTagger(document, myEditor) as ITagger<T>;
    }

    public void AttachSyntaxEditor(SyntaxEditor editor)
    {
      myEditor = editor;
    }
  }
}
