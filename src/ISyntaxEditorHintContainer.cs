/*
 * Declares a lookup that returns the hint at a text position in a snapshot, or null.
 */
using ActiproSoftware.Text;
using JetBrains.Annotations;
using JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo;

namespace JetBrains.Standalone.TextControl.TextControl
{
  public interface ISyntaxEditorHintContainer
  {
    [CanBeNull]
    SyntaxEditorHint GetHint(TextPosition textPosition, ITextSnapshot snapshot);
  }
}
