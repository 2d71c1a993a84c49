/*
 * Maps a markup Effect's type to a delegate that builds a WPF shape drawn as a SyntaxEditor
 * adornment under or around text. Each builder takes the text bounds, a brush and a thickness, and
 * returns an element as wide as the bounds. Effect types that are handled by other means throw
 * InvalidOperationException, unknown types throw NotSupportedException, and NOTHING and
 * ROUNDED_BOX yield no builder at all.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Annotations;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;
using JetBrains.TextControl.DocumentMarkup;
using Line = System.Windows.Shapes.Line;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace JetBrains.Standalone.TextControl.TextControl
{
  internal static class SyntaxEditorAdornmentElementBuilder
  {
    /// <summary>
    /// A null result means the effect gets no adornment, so callers must check it before invoking
    /// the delegate.
    /// </summary>
    [CanBeNull]
    internal static CustomAdornmentUiElementBuilder GetBuilder(Effect effect)
    {
      switch (effect.Type)
      {
        case EffectType.NOTHING:
          return null;

        // Both types share the filled-bar builder, so they draw the same 2-unit-high rectangle.
        case EffectType.THIN_BORDER:
        case EffectType.BOX:
          return GetHighlightAdornment;

        case EffectType.WAVE_UNDERSCORE:
          return GetWaveAdornment;

        case EffectType.LINE_UNDERSCORE:
          return GetSolidUnderlineAdornment;

        case EffectType.DOTTED_LINE:
          return GetDottedUnderlineAdornment;

        case EffectType.BORDER:
          return GetSolidOutlineAdornment;

        case EffectType.ROUNDED_BOX:
          return null;

        // Per their messages, these three types belong to classifications, glyph tags or nowhere
        // in the editor, so reaching here is an error.
        case EffectType.TEXT:
          throw new InvalidOperationException("TEXT should be marked as Classification");

        case EffectType.GUTTER_MARK:
          throw new InvalidOperationException("GUTTER_MARK should be marked as GlyphTag");

        case EffectType.ERROR_STRIPE_MARK:
          throw new InvalidOperationException("ERROR_STRIPE_MARK should not be getting added to the editor.");

        // The message carries the unrecognised type value to aid diagnosis.
        default:
          throw new NotSupportedException(string.Format("Unknown effect type: {0}", effect.Type));
      }
    }

    private static UIElement GetSolidOutlineAdornment(TextBounds bounds, Brush foregroundbrush, double thickness)
    {
      return null;
    }

    /// <summary>
    /// Draws a horizontal line at y 0 spanning the bounds; WPF scales dash lengths by
    /// StrokeThickness, so at the default thickness of 1 the {2, 2} array gives 2-unit dashes and
    /// 2-unit gaps.
    /// </summary>
    private static UIElement GetDottedUnderlineAdornment(TextBounds bounds, Brush foregroundbrush, double thickness)
    {
      return new Line
      {
        X1 = 0,
        X2 = bounds.Width,
        Y1 = 0,
        Y2 = 0,
        StrokeDashArray = new DoubleCollection {2, 2},
        Stroke = foregroundbrush,
        SnapsToDevicePixels = true
      };
    }

    /// <summary>
    /// Same span as the dotted line but solid, with its stroke thickness taken from the caller.
    /// </summary>
    private static UIElement GetSolidUnderlineAdornment(TextBounds bounds, Brush foregroundBrush, double thickness)
    {
      return new Line
      {
        X1 = 0,
        X2 = bounds.Width,
        Y1 = 0,
        Y2 = 0,
        Stroke = foregroundBrush,
        StrokeThickness = thickness,
        SnapsToDevicePixels = true
      };
    }

    /// <summary>
    /// The path runs from (0,0) up to (1.5,-1.5), down to (4.5,1.5) and back to (6,0), forming one
    /// wave period 6 units wide; the absolute viewport is also 6 wide, so tiling repeats the wave
    /// along the whole fill.
    /// </summary>
    private static Style GetSquiggleStyle(Brush brush)
    {
      return new Style
      {
        Setters =
          {
            new Setter
            {
              Property = Shape.FillProperty,
              Value = new DrawingBrush
              {
                Stretch = Stretch.None,
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, -.6, 6, 4.3),
                ViewportUnits = BrushMappingMode.Absolute,
                Drawing = new GeometryDrawing
                {
                  Geometry = Geometry.Parse("M0,0 L1.5,-1.5 4.5,1.5 6,0"),
                  Pen = new Pen
                  {
                    Brush = brush,
                    EndLineCap = PenLineCap.Square,
                    LineJoin = PenLineJoin.Round,
                    MiterLimit = 10,
                    StartLineCap = PenLineCap.Square,
                    Thickness = 0.6
                  }
                }
              }
            }
          }
      };
    }

    /// <summary>
    /// The squiggle style's tiled fill draws the wave, so text 30 units wide shows five 6-unit
    /// periods in a strip 3 units high.
    /// </summary>
    private static UIElement GetWaveAdornment(TextBounds bounds, Brush foregroundBrush, double thickness)
    {
      return new Rectangle
      {
        Width = bounds.Width,
        Height = 3,
        Style = GetSquiggleStyle(foregroundBrush),
        SnapsToDevicePixels = true
      };
    }

    /// <summary>
    /// A solid bar 2 units high, filled with the foreground brush across the full bounds width.
    /// </summary>
    private static UIElement GetHighlightAdornment(TextBounds bounds, Brush foregroundBrush, double thickness)
    {
      return new Rectangle
      {
        Width = bounds.Width,
        Height = 2,
        Fill = foregroundBrush,
        SnapsToDevicePixels = true
      };
    }
  }
}
