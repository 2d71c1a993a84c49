/*
 * Inverts a boolean for WPF data binding in both directions, so Convert and ConvertBack perform
 * the same negation.
 */
using System;
using System.Windows.Data;

namespace JetBrains.Standalone.TextControl.TextControl.Internal
{
  public class BooleanInvertor : IValueConverter
  {
    public object Convert(Object value,
      Type targetType, Object parameter,
      System.Globalization.CultureInfo culture)
    {
      // The unboxing cast throws when value is null or not a bool.
      return !(bool) value;
    }

    public object ConvertBack(Object value,
      Type targetType, Object parameter,
      System.Globalization.CultureInfo culture)
    {
      return !(bool) value;
    }
  }
}
