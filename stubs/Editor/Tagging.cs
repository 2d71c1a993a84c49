// Stand-in for the editor's tagging: tags, tag ranges, taggers and the providers that make taggers for documents.
using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text.Tagging
{
  public interface ITag
  {
  }

  public interface IClassificationTag : ITag
  {
    IClassificationType ClassificationType { get; }
  }

  public interface ICollapsedRegionTag : ITag
  {
  }

  public interface IIntraTextSpacerTag : ITag
  {
    double Baseline { get; }
    object Key { get; }
    Size Size { get; }
  }

  public class TagSnapshotRange<T> where T : ITag
  {
    private readonly TextSnapshotRange mySnapshotRange;
    private readonly T myTag;

    public TagSnapshotRange(TextSnapshotRange snapshotRange, T tag)
    {
      mySnapshotRange = snapshotRange;
      myTag = tag;
    }

    public TextSnapshotRange SnapshotRange { get { return mySnapshotRange; } }
    public T Tag { get { return myTag; } }
  }

  public class TagsChangedEventArgs : EventArgs
  {
    private readonly TextSnapshotRange mySnapshotRange;

    public TagsChangedEventArgs(TextSnapshotRange snapshotRange)
    {
      mySnapshotRange = snapshotRange;
    }

    public TextSnapshotRange SnapshotRange { get { return mySnapshotRange; } }
  }

  public interface ITagger<T> where T : ITag
  {
    event EventHandler<TagsChangedEventArgs> TagsChanged;
    IEnumerable<TagSnapshotRange<T>> GetTags(TextSnapshotRange snapshotRange);
  }

  public interface ICodeDocumentTaggerProvider
  {
    ITagger<T> GetTagger<T>(ICodeDocument document) where T : ITag;
  }

  // Lets a document skip providers whose taggers cannot give the tag type it asks for.
  internal interface ITaggerKind
  {
    bool Makes<T>() where T : ITag;
  }
}

namespace ActiproSoftware.Text.Tagging.Implementation
{
  public class ClassificationTag : IClassificationTag
  {
    private readonly IClassificationType myClassificationType;

    public ClassificationTag(IClassificationType classificationType)
    {
      myClassificationType = classificationType;
    }

    public IClassificationType ClassificationType { get { return myClassificationType; } }
  }

  public abstract class TaggerBase<T> : ITagger<T> where T : ITag
  {
    // The key and orderings place the tagger among the editor's layers, which the stand-in does not draw.
    protected TaggerBase(string key, IEnumerable<Ordering> orderings, ICodeDocument document, bool isForLanguage)
    {
    }

    public event EventHandler<TagsChangedEventArgs> TagsChanged;

    public abstract IEnumerable<TagSnapshotRange<T>> GetTags(TextSnapshotRange snapshotRange);

    protected virtual void OnTagsChanged(TagsChangedEventArgs e)
    {
      var handler = TagsChanged;
      if (handler != null)
        handler(this, e);
    }
  }

  // Only named as the tagger type of a provider; nothing here builds one.
  public abstract class CollectionTagger<T> : ITagger<T> where T : ITag
  {
    public abstract event EventHandler<TagsChangedEventArgs> TagsChanged;
    public abstract IEnumerable<TagSnapshotRange<T>> GetTags(TextSnapshotRange snapshotRange);
  }

  // TTagger names the tagger type the provider makes: a document asks it only for tag types that TTagger gives.
  public abstract class TaggerProviderBase<TTagger> : ITaggerKind where TTagger : class
  {
    bool ITaggerKind.Makes<T>()
    {
      return typeof(ITagger<T>).IsAssignableFrom(typeof(TTagger));
    }
  }
}
