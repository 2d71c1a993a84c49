// Stand-in for the editor's document: text snapshots and edits, properties, the language, and the taggers that the
// language's tagger providers make for it; plus its outlining manager (a node list nothing fills here).
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
  public interface IOutliningNode
  {
    TextRange TextRange { get; }
    string CollapsedText { get; }
  }

  public interface IOutliningManager
  {
    IEnumerable<IOutliningNode> GetCollapsedNodes();
  }

  // No outlining source builds or collapses nodes in the stand-in, so the list stays as it is.
  internal sealed class OutliningManager : IOutliningManager
  {
    private readonly List<IOutliningNode> myCollapsedNodes = new List<IOutliningNode>();

    public IEnumerable<IOutliningNode> GetCollapsedNodes() { return myCollapsedNodes; }
  }

  public interface IEditorDocument : ICodeDocument
  {
    IOutliningManager OutliningManager { get; }
  }

  // Asks each tagger provider of its language for taggers of every requested tag type: classification tags for
  // itself, plus the tag types that adornment managers of its views ask for. Providers registered on the language
  // later are asked as well. Keyed providers keep their tagger in Properties.
  public class EditorDocument : IEditorDocument
  {
    private readonly PropertyDictionary myProperties = new PropertyDictionary();
    private readonly OutliningManager myOutliningManager = new OutliningManager();
    private readonly Dictionary<Type, Action<ICodeDocumentTaggerProvider>> myTagRequests =
      new Dictionary<Type, Action<ICodeDocumentTaggerProvider>>();
    private TextSnapshot mySnapshot = new TextSnapshot("");
    private ISyntaxLanguage myLanguage;

    public EditorDocument()
    {
      TabSize = 4;
      RequestTaggers<IClassificationTag>();
    }

    // Raised for each service of the language when it is set, and for each service registered on it later.
    internal event Action<object> LanguageServiceAdded;

    public PropertyDictionary Properties { get { return myProperties; } }
    public ITextSnapshot CurrentSnapshot { get { return mySnapshot; } }
    internal TextSnapshot Snapshot { get { return mySnapshot; } }
    public IOutliningManager OutliningManager { get { return myOutliningManager; } }
    // Read-only guards user input, which the stand-in has none of; text changes from code still apply.
    public bool IsReadOnly { get; set; }
    public int TabSize { get; set; }

    public ISyntaxLanguage Language
    {
      get { return myLanguage; }
      set
      {
        if (myLanguage == value)
          return;
        var old = myLanguage as SyntaxLanguage;
        if (old != null)
          old.ServiceRegistered -= OnLanguageService;
        myLanguage = value;
        var language = value as SyntaxLanguage;
        if (language == null)
          return;
        language.ServiceRegistered += OnLanguageService;
        foreach (var service in language.Services)
          OnLanguageService(service);
      }
    }

    public void SetText(string text)
    {
      mySnapshot = new TextSnapshot(text);
    }

    // The type and options describe the change for undo and selection, which the stand-in does not keep.
    public ITextChange CreateTextChange(TextChangeTypes type, TextChangeOptions options)
    {
      return new TextChange(() => mySnapshot.Text, SetText);
    }

    internal static void RequestTaggers<T>(ITextView view) where T : ITag
    {
      var document = view.SyntaxEditor.Document as EditorDocument;
      if (document != null)
        document.RequestTaggers<T>();
    }

    internal void RequestTaggers<T>() where T : ITag
    {
      if (myTagRequests.ContainsKey(typeof(T)))
        return;
      Action<ICodeDocumentTaggerProvider> request = provider =>
      {
        var kind = provider as ITaggerKind;
        if (kind == null || kind.Makes<T>())
          provider.GetTagger<T>(this);
      };
      myTagRequests.Add(typeof(T), request);
      var language = myLanguage as SyntaxLanguage;
      if (language != null)
        foreach (var provider in language.Services.OfType<ICodeDocumentTaggerProvider>())
          request(provider);
    }

    private void OnLanguageService(object service)
    {
      var provider = service as ICodeDocumentTaggerProvider;
      if (provider != null)
        foreach (var request in myTagRequests.Values.ToArray())
          request(provider);
      var handler = LanguageServiceAdded;
      if (handler != null)
        handler(service);
    }
  }
}
