// Stand-in for the host platform's small extension helpers: null-safe calls, stream rewinding, geometry and sequences.
using System;
using System.Collections.Generic;
using System.IO;

namespace JetBrains.Util.Special
{
  public static class NullEx
  {
    // f(value), or the default when value is null.
    public static TResult WithNotNull<T, TResult>(this T value, Func<T, TResult> f) where T : class
    {
      return value == null ? default(TResult) : f(value);
    }
  }
}

namespace JetBrains.Extension
{
  public static class StreamEx
  {
    // Back to the start; the same stream is returned.
    public static Stream Rewind(this Stream stream)
    {
      stream.Seek(0, SeekOrigin.Begin);
      return stream;
    }
  }
}

namespace JetBrains.Util
{
  public static class RectEx
  {
    public static bool IsNanOrInf(this System.Windows.Rect rect)
    {
      return IsNanOrInf(rect.X) || IsNanOrInf(rect.Y) || IsNanOrInf(rect.Width) || IsNanOrInf(rect.Height);
    }

    public static System.Windows.Point GetCenter(this System.Windows.Rect rect)
    {
      return new System.Windows.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
    }

    private static bool IsNanOrInf(double value) { return double.IsNaN(value) || double.IsInfinity(value); }
  }
}

namespace JetBrains.UI.Extensions
{
  public static class SequenceEx
  {
    public static T? FirstOrNull<T>(this IEnumerable<T> items, Func<T, bool> predicate) where T : struct
    {
      foreach (var item in items)
        if (predicate(item)) return item;
      return null;
    }
  }
}

// The library imports this namespace without using anything from it; the namespace exists only for that.
namespace JetBrains.Application.Progress
{
  internal static class ImportTarget { }
}
