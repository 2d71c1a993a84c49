/*
 * Exposes a settable current-line highlighting flag together with an event for its changes.
 */
using System;
namespace JetBrains.Standalone.TextControl.TextControl.Services.HighlightCurrentLine
{
  public interface ICurrentLineHighlighter
  {
    event EventHandler HighlightCurrentLineChanged;
    bool HighlightCurrentLine { get; set; }
  }
}
