// Stand-in for the host platform's colour helpers: a colour for both UI frameworks and contrast adjustment.
using System;

namespace JetBrains.Util.Colors
{
  // A colour usable by both UI frameworks.
  public struct EitherColor : IEquatable<EitherColor>
  {
    public EitherColor(System.Drawing.Color color) { GDIColor = color; }
    public readonly System.Drawing.Color GDIColor;
    public System.Windows.Media.Color WpfColor { get { return System.Windows.Media.Color.FromArgb(GDIColor.A, GDIColor.R, GDIColor.G, GDIColor.B); } }
    public bool Equals(EitherColor other) { return GDIColor.ToArgb() == other.GDIColor.ToArgb(); }
  }

  public static class ColorManagement
  {
    // The foreground, or its brightness-inverted form when it is too close to the background in brightness.
    public static System.Drawing.Color GetContrastedForeground(System.Drawing.Color background, System.Drawing.Color foreground, double minDifference, double step, double maxShift)
    {
      var difference = foreground.GetBrightness() - background.GetBrightness();
      if (Math.Abs(difference) >= minDifference) return foreground;
      return System.Drawing.Color.FromArgb(foreground.A, 255 - foreground.R, 255 - foreground.G, 255 - foreground.B);
    }
  }
}
