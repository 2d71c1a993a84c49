/*
 * Measures a string of text and returns its baseline and size through out parameters.
 */
using System.Windows;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  public interface ISyntaxEditorTextSizeBuilder
  {
    void GetTextSizes(string unicodeText, out double baseline, out Size size);
  }
}
