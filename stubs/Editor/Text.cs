// Stand-in for the editor's text model: positions, ranges, snapshots with their lines, text changes and languages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Text
{
  public struct TextPosition
  {
    private readonly int myLine;
    private readonly int myCharacter;

    public TextPosition(int line, int character)
    {
      myLine = line;
      myCharacter = character;
    }

    public int Line { get { return myLine; } }
    public int Character { get { return myCharacter; } }
  }

  public struct TextRange
  {
    private readonly int myStartOffset;
    private readonly int myEndOffset;

    public TextRange(int startOffset, int endOffset)
    {
      myStartOffset = startOffset;
      myEndOffset = endOffset;
    }

    public int StartOffset { get { return myStartOffset; } }
    public int EndOffset { get { return myEndOffset; } }

    // The end is exclusive: a range 0..4 holds offsets 0 to 3.
    public bool Contains(int offset) { return offset >= myStartOffset && offset < myEndOffset; }
  }

  public struct TextSnapshotRange
  {
    private readonly ITextSnapshot mySnapshot;
    private readonly TextRange myTextRange;

    public TextSnapshotRange(ITextSnapshot snapshot, TextRange textRange)
    {
      if (snapshot == null) throw new ArgumentNullException("snapshot");
      mySnapshot = snapshot;
      myTextRange = textRange;
    }

    public ITextSnapshot Snapshot { get { return mySnapshot; } }
    public TextRange TextRange { get { return myTextRange; } }
    public int StartOffset { get { return myTextRange.StartOffset; } }
    public int EndOffset { get { return myTextRange.EndOffset; } }
    public TextPosition StartPosition { get { return mySnapshot.OffsetToPosition(myTextRange.StartOffset); } }
    public TextPosition EndPosition { get { return mySnapshot.OffsetToPosition(myTextRange.EndOffset); } }
  }

  public interface ITextSnapshot
  {
    string Text { get; }
    int PositionToOffset(TextPosition position);
    TextPosition OffsetToPosition(int offset);
  }

  // An immutable text with its line starts. Lines end at "\r\n", "\n" or "\r"; out-of-range positions and offsets
  // are clamped to the text.
  internal sealed class TextSnapshot : ITextSnapshot
  {
    private readonly string myText;
    private readonly int[] myLineStarts;

    public TextSnapshot(string text)
    {
      myText = text ?? "";
      var starts = new List<int> { 0 };
      for (var i = 0; i < myText.Length; i++)
      {
        var c = myText[i];
        if (c == '\r' && i + 1 < myText.Length && myText[i + 1] == '\n')
          i++;
        if (c == '\r' || c == '\n')
          starts.Add(i + 1);
      }
      myLineStarts = starts.ToArray();
    }

    public string Text { get { return myText; } }
    public int LineCount { get { return myLineStarts.Length; } }
    public int GetLineStart(int line) { return myLineStarts[line]; }

    public int GetLineEndIncludingTerminator(int line)
    {
      return line + 1 < myLineStarts.Length ? myLineStarts[line + 1] : myText.Length;
    }

    public int GetLineEnd(int line)
    {
      var end = GetLineEndIncludingTerminator(line);
      if (line + 1 == myLineStarts.Length)
        return end;
      // Drops the terminator: "\n" (with a "\r" before it) or a lone "\r".
      if (myText[--end] == '\n' && end > myLineStarts[line] && myText[end - 1] == '\r')
        end--;
      return end;
    }

    public int PositionToOffset(TextPosition position)
    {
      var line = Math.Max(0, Math.Min(position.Line, myLineStarts.Length - 1));
      var start = myLineStarts[line];
      return start + Math.Max(0, Math.Min(position.Character, GetLineEnd(line) - start));
    }

    public TextPosition OffsetToPosition(int offset)
    {
      offset = Math.Max(0, Math.Min(offset, myText.Length));
      var line = Array.BinarySearch(myLineStarts, offset);
      if (line < 0)
        line = ~line - 1;
      return new TextPosition(line, Math.Min(offset, GetLineEnd(line)) - myLineStarts[line]);
    }
  }

  public enum TextChangeTypes
  {
    Custom
  }

  public class TextChangeOptions
  {
    public bool RetainSelection { get; set; }
  }

  public interface ITextChange
  {
    void ReplaceText(TextSnapshotRange snapshotRange, string text);
    void Apply();
  }

  public interface ICodeDocument
  {
    ISyntaxLanguage Language { get; set; }
    PropertyDictionary Properties { get; }
    ITextSnapshot CurrentSnapshot { get; }
    bool IsReadOnly { get; set; }
    int TabSize { get; set; }
    void SetText(string text);
    ITextChange CreateTextChange(TextChangeTypes type, TextChangeOptions options);
  }

  // Collects replacements against the document's current text; Apply makes the edited text the new snapshot.
  internal sealed class TextChange : ITextChange
  {
    private readonly Func<string> myGetText;
    private readonly Action<string> mySetText;
    private readonly List<KeyValuePair<TextRange, string>> myReplacements = new List<KeyValuePair<TextRange, string>>();

    public TextChange(Func<string> getText, Action<string> setText)
    {
      myGetText = getText;
      mySetText = setText;
    }

    public void ReplaceText(TextSnapshotRange snapshotRange, string text)
    {
      myReplacements.Add(new KeyValuePair<TextRange, string>(snapshotRange.TextRange, text ?? ""));
    }

    // Replacements must not overlap; they are applied from the last to the first, so earlier offsets stay valid.
    // A second Apply does nothing.
    public void Apply()
    {
      if (myReplacements.Count == 0)
        return;
      var text = new StringBuilder(myGetText());
      foreach (var replacement in myReplacements.OrderByDescending(r => Math.Min(r.Key.StartOffset, r.Key.EndOffset)))
      {
        var start = Math.Min(replacement.Key.StartOffset, replacement.Key.EndOffset);
        var end = Math.Min(Math.Max(replacement.Key.StartOffset, replacement.Key.EndOffset), text.Length);
        text.Remove(start, end - start).Insert(start, replacement.Value);
      }
      myReplacements.Clear();
      mySetText(text.ToString());
    }
  }

  public interface IClassificationType
  {
    string Key { get; }
  }

  public interface ISyntaxLanguage
  {
    void RegisterService<T>(T service) where T : class;
    void RegisterService(object key, object service);
    T GetService<T>() where T : class;
  }
}

namespace ActiproSoftware.Text.Lexing
{
  public interface IToken
  {
  }
}

namespace ActiproSoftware.Text.Utility
{
  public enum OrderPlacement
  {
    Before,
    After
  }

  // Places a layer before or after the layer with the given key; the stand-in draws no layers.
  public class Ordering
  {
    public Ordering(string key, OrderPlacement placement)
    {
    }
  }

  public class PropertyDictionary
  {
    public delegate T Creator<T>();

    private readonly Dictionary<object, object> myItems = new Dictionary<object, object>();

    // A missing key reads as null.
    public object this[object key]
    {
      get { object value; return myItems.TryGetValue(key, out value) ? value : null; }
      set { myItems[key] = value; }
    }

    public void Add(object key, object value) { myItems.Add(key, value); }

    // False when the key is missing or its value is not a T.
    public bool TryGetValue<T>(object key, out T value)
    {
      object item;
      if (myItems.TryGetValue(key, out item) && item is T)
      {
        value = (T)item;
        return true;
      }
      value = default(T);
      return false;
    }

    // The creator runs only when the key is missing, and its result is stored even when null. A value of another
    // type under the key reads as the default of T.
    public T GetOrCreateSingleton<T>(object key, Creator<T> creator)
    {
      object item;
      if (myItems.TryGetValue(key, out item))
        return item is T ? (T)item : default(T);
      var value = creator();
      myItems[key] = value;
      return value;
    }
  }
}

namespace ActiproSoftware.Text.Implementation
{
  public class ClassificationType : IClassificationType
  {
    private readonly string myKey;

    public ClassificationType(string key, string description)
    {
      if (key == null) throw new ArgumentNullException("key");
      myKey = key;
    }

    public string Key { get { return myKey; } }
  }

  // A language is a registry of services keyed by type (or by any key object). Documents using the language hear
  // of each service registered later.
  public class SyntaxLanguage : ISyntaxLanguage
  {
    private readonly Dictionary<object, object> myServices = new Dictionary<object, object>();

    public SyntaxLanguage(string key)
    {
    }

    internal event Action<object> ServiceRegistered;

    internal object[] Services { get { return myServices.Values.ToArray(); } }

    public void RegisterService<T>(T service) where T : class
    {
      RegisterService(typeof(T), service);
    }

    public void RegisterService(object key, object service)
    {
      if (key == null) throw new ArgumentNullException("key");
      myServices[key] = service;
      var handler = ServiceRegistered;
      if (handler != null)
        handler(service);
    }

    public T GetService<T>() where T : class
    {
      object service;
      return myServices.TryGetValue(typeof(T), out service) ? service as T : null;
    }
  }
}
