/*
 * Draws custom adornment tags into their own adornment layer, which sits after squiggles and
 * before the text foreground and caret layers. For each tagged range the base class reports, the
 * tag builds a UI element from the text bounds. The element is anchored at the rounded left edge,
 * raised from the bottom by the tag's thickness. Closing the manager clears every adornment from
 * the layer.
 */
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using Point = System.Windows.Point;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  public class ActiproCustomAdornmentManager : DecorationAdornmentManagerBase<ITextView, ICustomAdornmentTag>
  {
    private static readonly AdornmentLayerDefinition ourCustomLayerDefinition =
      new AdornmentLayerDefinition(
        "CustomAdornmentLayer",
        new Ordering(
          AdornmentLayerDefinitions.Squiggle.Key,
          OrderPlacement.After),
        new Ordering(
          AdornmentLayerDefinitions.TextForeground.Key,
          OrderPlacement.Before),
        new Ordering(
          AdornmentLayerDefinitions.Caret.Key,
          OrderPlacement.Before));

    public ActiproCustomAdornmentManager(ITextView view) : base(view, ourCustomLayerDefinition) { }

    protected override void AddAdornment(ITextViewLine viewLine, TagSnapshotRange<ICustomAdornmentTag> tagRange, TextBounds bounds)
    {
      var uiElement = tagRange.Tag.BuildElement(bounds);
      // A tag may decline to draw for the given bounds; null means nothing is added for this
      // range.
      if (uiElement == null)
        return;

      // Example: Left 10.6, Bottom 20 and Thickness 2 give a head point of (11, 18).
      var headPoint = new Point(System.Math.Round(bounds.Left), bounds.Bottom - tagRange.Tag.Thickness);

      AdornmentLayer.AddAdornment(uiElement, headPoint, viewLine, null);
    }

    protected override void OnClosed()
    {
      AdornmentLayer.RemoveAllAdornments();
    }
  }
}
