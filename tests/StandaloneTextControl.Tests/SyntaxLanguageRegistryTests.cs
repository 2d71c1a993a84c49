/*
 * Checks the registry of built-in language definitions. It offers exactly five keys, and each
 * definition loads through the editor's serializer. The same stream also loads as XML whose root
 * key matches the requested key and whose classification types all appear in the ambient
 * highlighting style registry. An unknown key gives null, and a null key throws.
 */
using System.Linq;
using System.Xml.Linq;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;
using Xunit;

namespace StandaloneTextControl.Tests
{
  public class SyntaxLanguageRegistryTests
  {
    /// <summary>
    /// As the theme manager does: each definition is read by the editor's serializer, which leaves the stream at
    /// its end; the next request gets it rewound.
    /// </summary>
    [Fact]
    public void EverySupportedKeyGivesItsOwnDefinitionRewound()
    {
      // Sorted before comparing, so the order the registry lists its keys in does not matter.
      Assert.Equal(new[] { "CSharp", "Html", "VB", "Xaml", "Xml" }, SyntaxLanguageRegistry.GetSupportedLanguages().OrderBy(k => k));
      foreach (var key in SyntaxLanguageRegistry.GetSupportedLanguages())
      {
        var stream = SyntaxLanguageRegistry.TryGetLanguageDefinition(key);
        new SyntaxLanguageDefinitionSerializer().InitializeFromStream(new SyntaxLanguage(key), stream);
        // Position equal to Length shows the serializer read the whole stream.
        Assert.Equal(stream.Length, stream.Position);

        var again = SyntaxLanguageRegistry.TryGetLanguageDefinition(key);
        Assert.Equal(0, again.Position);
        // XDocument.Load reads from the current position, so this only parses if the second
        // request starts at zero.
        var definition = XDocument.Load(again).Root;
        Assert.Equal("LanguageDefinition", definition.Name.LocalName);
        Assert.Equal(key, (string) definition.Attribute("Key"));
        // Collected after the definition was loaded, so the check covers the registry as that load
        // leaves it.
        var registered = AmbientHighlightingStyleRegistry.Instance.ClassificationTypes.Select(t => t.Key).ToList();
        Assert.NotEmpty(definition.Elements("ClassificationType"));
        // Every classification type key the definition declares must already be in the registry.
        Assert.All(definition.Elements("ClassificationType"), type => Assert.Contains((string) type.Attribute("Key"), registered));
      }
    }

    [Fact]
    public void UnknownKeyGivesNullAndNullKeyThrows()
    {
      // A key outside the five gives null rather than an exception.
      Assert.Null(SyntaxLanguageRegistry.TryGetLanguageDefinition("Cobol"));
      Assert.Throws<System.ArgumentNullException>(() => SyntaxLanguageRegistry.TryGetLanguageDefinition(null));
    }
  }
}
