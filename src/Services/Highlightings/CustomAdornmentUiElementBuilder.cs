/*
 * Delegate type that builds a UI element for an adornment from text bounds, a foreground brush and
 * a thickness.
 */
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  internal delegate UIElement CustomAdornmentUiElementBuilder(TextBounds bounds, Brush foregroundBrush, double thickness);
}
