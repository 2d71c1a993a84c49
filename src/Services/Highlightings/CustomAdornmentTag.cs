/*
 * Turns an effect's color and thickness into an adornment tag whose visual element comes from a
 * supplied builder delegate. BuildElement hands the builder the text bounds, a solid brush in the
 * effect's color and the thickness. The brush is made on first use and then reused.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Annotations;
using JetBrains.TextControl.DocumentMarkup;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using Brush = System.Windows.Media.Brush;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  internal class CustomAdornmentTag : ICustomAdornmentTag
  {
    private readonly CustomAdornmentUiElementBuilder myUiElementBuilder;
    private readonly Effect myEffect;
    private Brush myBrush;

    public CustomAdornmentTag(Effect effect, [NotNull] CustomAdornmentUiElementBuilder uiElementBuilder)
    {
      if (uiElementBuilder == null) throw new ArgumentNullException("uiElementBuilder");

      myEffect = effect;
      myUiElementBuilder = uiElementBuilder;
    }

    public double Thickness
    {
      get{return myEffect.Thickness;}
    }

    public System.Windows.UIElement BuildElement(TextBounds bounds)
    {
      return myUiElementBuilder(bounds, GetForegroundBrush(), myEffect.Thickness);
    }

    private Brush GetForegroundBrush()
    {
      if (myBrush == null)
      {
        // Copies the System.Drawing color into a WPF color channel by channel, alpha included.
        var c = System.Windows.Media.Color.FromArgb(myEffect.Color.A, myEffect.Color.R, myEffect.Color.G, myEffect.Color.B);
        myBrush = new SolidColorBrush(c);
        // A frozen brush cannot change, so the cached instance can be shared freely.
        myBrush.Freeze();
      }
      return myBrush;
    }

  }
}
