// Stand-in for the host platform's typed integers: an int tagged with what it counts (lines, columns...).
using System;
using System.Globalization;

namespace JetBrains.Util.dataStructures.TypedIntrinsics
{
  public struct Int32<T> : IFormattable
  {
    private readonly int myValue;

    public Int32(int value) { myValue = value; }

    public static readonly Int32<T> O = new Int32<T>(0);
    public static readonly Int32<T> I = new Int32<T>(1);

    public Int32<T> Minus1() { return new Int32<T>(myValue - 1); }
    public Int32<T> Plus1() { return new Int32<T>(myValue + 1); }

    public static Int32<T> Parse(string s) { return new Int32<T>(int.Parse(s, CultureInfo.CurrentCulture)); }

    public static bool TryParse(string s, out Int32<T> value)
    {
      int result;
      var ok = int.TryParse(s, NumberStyles.Integer, CultureInfo.CurrentCulture, out result);
      value = new Int32<T>(result);
      return ok;
    }

    public static explicit operator int(Int32<T> value) { return value.myValue; }
    public static explicit operator Int32<T>(int value) { return new Int32<T>(value); }

    public static bool operator <(Int32<T> a, Int32<T> b) { return a.myValue < b.myValue; }
    public static bool operator >(Int32<T> a, Int32<T> b) { return a.myValue > b.myValue; }
    public static bool operator <=(Int32<T> a, Int32<T> b) { return a.myValue <= b.myValue; }
    // The language asks for it beside <=.
    public static bool operator >=(Int32<T> a, Int32<T> b) { return a.myValue >= b.myValue; }

    public override string ToString() { return myValue.ToString(CultureInfo.CurrentCulture); }

    // Formats like the int, so "{0:N0}" works.
    public string ToString(string format, IFormatProvider provider) { return myValue.ToString(format, provider); }
  }
}
