// Stand-in for the editor's highlighting: the ambient registry of classification types and their styles, reading
// language definitions and highlighting settings (our own small XML formats), and the built-in display items.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Xml;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting
{
  public interface IHighlightingStyle
  {
    Brush Foreground { get; }
    Brush Background { get; }
  }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation
{
  public class HighlightingStyle : IHighlightingStyle
  {
    private readonly Brush myForeground;
    private readonly Brush myBackground;

    public HighlightingStyle(Brush foreground, Brush background = null)
    {
      myForeground = foreground;
      myBackground = background;
    }

    public Brush Foreground { get { return myForeground; } }
    public Brush Background { get { return myBackground; } }
  }

  // A style read from a file: colours as written there ("#RRGGBB" or "#AARRGGBB", null when absent). It holds no
  // WPF types, so reading files also works where WPF is missing.
  internal sealed class ColorStyle
  {
    public readonly string Foreground;
    public readonly string Background;
    public readonly bool Bold;

    public ColorStyle(string foreground, string background, bool bold)
    {
      Foreground = foreground;
      Background = background;
      Bold = bold;
    }

    public static ColorStyle Read(XmlElement element)
    {
      return new ColorStyle(Attribute(element, "Foreground"), Attribute(element, "Background"), Attribute(element, "Bold") == "true");
    }

    public static string Attribute(XmlElement element, string name)
    {
      return element.HasAttribute(name) ? element.GetAttribute(name) : null;
    }

    // The elements named elementName under a root named rootName.
    public static IEnumerable<XmlElement> ReadElements(Stream stream, string rootName, string elementName)
    {
      if (stream == null) throw new ArgumentNullException("stream");
      var document = new XmlDocument();
      document.Load(stream);
      if (document.DocumentElement.Name != rootName)
        throw new FormatException(string.Format("Expected a <{0}> document, found <{1}>.", rootName, document.DocumentElement.Name));
      foreach (var node in document.DocumentElement.ChildNodes)
      {
        var element = node as XmlElement;
        if (element != null && element.Name == elementName)
          yield return element;
      }
    }
  }

  // Classification types by key, each with its style: an IHighlightingStyle given by code, or a ColorStyle read
  // from a file.
  public class AmbientHighlightingStyleRegistry
  {
    private static readonly AmbientHighlightingStyleRegistry ourInstance = new AmbientHighlightingStyleRegistry();
    private readonly Dictionary<string, IClassificationType> myTypes = new Dictionary<string, IClassificationType>();
    private readonly Dictionary<string, object> myStyles = new Dictionary<string, object>();

    public static AmbientHighlightingStyleRegistry Instance { get { return ourInstance; } }

    public IEnumerable<IClassificationType> ClassificationTypes { get { return myTypes.Values; } }

    public void Register(IClassificationType classificationType, IHighlightingStyle style, bool overwrite)
    {
      RegisterCore(classificationType, style, overwrite);
    }

    // Without overwrite, a key already registered keeps its type and style.
    internal void RegisterCore(IClassificationType classificationType, object style, bool overwrite)
    {
      if (classificationType == null) throw new ArgumentNullException("classificationType");
      if (!overwrite && myTypes.ContainsKey(classificationType.Key))
        return;
      myTypes[classificationType.Key] = classificationType;
      myStyles[classificationType.Key] = style;
    }

    public void Unregister(IClassificationType classificationType)
    {
      if (classificationType == null) throw new ArgumentNullException("classificationType");
      myTypes.Remove(classificationType.Key);
      myStyles.Remove(classificationType.Key);
    }

    // Reads <HighlightingStyles><Style Key=".." Foreground=".." Background=".." [Bold="true"]/>...; each style
    // replaces the style of the registered type with that key. Keys not registered are skipped.
    public void ImportHighlightingStyles(Stream stream)
    {
      foreach (var element in ColorStyle.ReadElements(stream, "HighlightingStyles", "Style"))
      {
        var key = element.GetAttribute("Key");
        if (myTypes.ContainsKey(key))
          myStyles[key] = ColorStyle.Read(element);
      }
    }
  }

  // The editor's own display items (plain text, selection, line numbers, collapsed text), each with a default style.
  public class DisplayItemClassificationTypeProvider
  {
    private static readonly string[][] ourItems =
    {
      new[] { "PlainText", "Plain Text", "#000000", "#FFFFFF" },
      new[] { "SelectedText", "Selected Text", "#FFFFFF", "#3399FF" },
      new[] { "LineNumber", "Line Number", "#2B91AF", null },
      new[] { "CollapsedText", "Collapsed Text", "#808080", null }
    };

    // Registers every display item, replacing what is registered under its key.
    public void RegisterAll()
    {
      foreach (var item in ourItems)
        AmbientHighlightingStyleRegistry.Instance.RegisterCore(new ClassificationType(item[0], item[1]), new ColorStyle(item[2], item[3], false), true);
    }
  }
}

namespace ActiproSoftware.Text.Implementation
{
  // Reads a language definition: <LanguageDefinition Key=".." Name=".."> with <ClassificationType Key=".."
  // Description=".." Foreground=".." [Bold="true"]/> elements. Each classification type is registered with its
  // default style in the ambient registry, keeping a style already registered for its key.
  public class SyntaxLanguageDefinitionSerializer
  {
    public void InitializeFromStream(ISyntaxLanguage language, Stream stream)
    {
      if (language == null) throw new ArgumentNullException("language");
      foreach (var element in ColorStyle.ReadElements(stream, "LanguageDefinition", "ClassificationType"))
      {
        var type = new ClassificationType(element.GetAttribute("Key"), element.GetAttribute("Description"));
        AmbientHighlightingStyleRegistry.Instance.RegisterCore(type, ColorStyle.Read(element), false);
      }
    }
  }
}
