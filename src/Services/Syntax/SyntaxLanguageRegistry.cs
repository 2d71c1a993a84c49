/*
 * Maps five language names to embedded syntax definition streams, read once from SyntaxResources
 * when the class initializes. Callers list the names or look one up by key, and all callers share
 * the same stream object per language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using JetBrains.Extension;
using JetBrains.Standalone.TextControl.Src.TextControl.Services.Syntax.SyntaxResources;
using JetBrains.Util;
using JetBrains.Util.Special;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Syntax
{
  public static class SyntaxLanguageRegistry
  {
    private static readonly IDictionary<string, Stream> ourSupportedLanguages = new Dictionary<string, Stream>
      {
        {"CSharp", SyntaxResources.CSharp},
        {"Html", SyntaxResources.Html},
        {"VB", SyntaxResources.VB},
        {"Xml", SyntaxResources.Xml},
        {"Xaml", SyntaxResources.Xaml},
      };

    public static ICollection<string> GetSupportedLanguages()
    {
      return ourSupportedLanguages.Keys;
    }

    [CanBeNull]
    public static Stream TryGetLanguageDefinition([NotNull] string key)
    {
      if (key == null)
        throw new ArgumentNullException("key");
      // An unknown key gives null; a found stream is rewound first so the shared stream is not
      // handed out at a previous reader's position.
      return ourSupportedLanguages.TryGetValue(key).WithNotNull(s => s.Rewind());
    }
  }
}
