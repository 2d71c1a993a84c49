/*
 * Declares a tag that carries a thickness and builds a UI element for given text bounds, or
 * returns null.
 */
using System.Windows;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  public interface ICustomAdornmentTag : ITag
  {
    double Thickness { get; }

    [CanBeNull]
    UIElement BuildElement(TextBounds bounds);
  }
}
