/*
 * Draws the text of each collapsed-region spacer tag as a non-interactive TextBlock on the
 * collapsed-region adornment layer, centred horizontally within the spacer's bounds. The base
 * manager calls AddAdornment for each tagged range on a view line, and OnClosed empties the layer
 * so that no text outlives the manager.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using Math = System.Math;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  public class ActiproCollapsedRegionAdornmentManager : IntraTextAdornmentManagerBase<IEditorView, ActiproIntraTextSpacerWithTextTag>
  {
    public ActiproCollapsedRegionAdornmentManager(IEditorView view)
      : base(view, AdornmentLayerDefinitions.CollapsedRegion)
    {
    }

    protected override void AddAdornment(ITextViewLine viewLine, ActiproSoftware.Text.Tagging.TagSnapshotRange<ActiproIntraTextSpacerWithTextTag> tagRange, TextBounds bounds)
    {
      TextBlock textBlock = new TextBlock();
      // Hit testing is turned off so that mouse input over the placeholder goes to the editor
      // underneath.
      textBlock.IsHitTestVisible = false;
      textBlock.Text = tagRange.Tag.Text;
      textBlock.FontFamily = View.SyntaxEditor.FontFamily;
      textBlock.FontSize = View.SyntaxEditor.FontSize; 
      textBlock.Foreground = View.SyntaxEditor.Foreground;
      // Measuring with unlimited space gives the text's natural width, which the centring below
      // depends on.
      textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
      // For example, bounds 40 wide and text 30 wide give a margin of 5. If the text is wider than
      // the spacer, the margin goes negative and the text spills out on both sides.
      double marginLeft = (bounds.Width - textBlock.DesiredSize.Width) / 2;
      // Rounding to whole units keeps the glyphs aligned to the pixel grid.
      var point = new Point(Math.Round(bounds.Left + marginLeft), Math.Round(bounds.Top));
      AdornmentLayer.AddAdornment(textBlock, point, tagRange.Tag.Key, null);
    }

    protected override void OnClosed()
    {
      AdornmentLayer.RemoveAllAdornments();
    }
  }
}
