// Stand-in for the host platform's themes, colours, fonts and icons: stored values only.
using System;
using System.Collections.Generic;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.UI.Theming;
using JetBrains.Util.Colors;

namespace JetBrains.UI.Theming
{
  public enum Theme { Light, Dark }

  public enum ThemeColor { ScrollBarBackground }

  public interface ITheming
  {
    ISimpleSignal ColorThemeChanged { get; }
    IProperty<EitherColor> CreateLiveColor(Lifetime lifetime, ThemeColor color);
  }

  // Colours come from the system palette.
  [ShellComponent]
  public class Theming : ITheming
  {
    private readonly Dictionary<ThemeColor, System.Drawing.Color> myColors = new Dictionary<ThemeColor, System.Drawing.Color>
    {
      { ThemeColor.ScrollBarBackground, System.Drawing.SystemColors.ScrollBar }
    };

    public Theming(Lifetime lifetime) { ColorThemeChanged = new SimpleSignal(lifetime, "ColorThemeChanged"); }

    public ISimpleSignal ColorThemeChanged { get; private set; }

    public IProperty<EitherColor> CreateLiveColor(Lifetime lifetime, ThemeColor color)
    {
      var property = new Property<EitherColor>(lifetime, "LiveColor." + color, new EitherColor(myColors[color]));
      ColorThemeChanged.Advise(lifetime, () => property.Value = new EitherColor(myColors[color]));
      return property;
    }
  }
}

namespace JetBrains.UI.Components.Theming
{
  public interface IColorThemeManager { }

  [ShellComponent]
  public class ColorThemeManager : IColorThemeManager { }
}

namespace JetBrains.UI.Components.Fonts
{
  public class AvalonFont
  {
    public AvalonFont(string familyName, double size) { FamilyName = familyName; Size = size; }
    public string FamilyName { get; private set; }
    public double Size { get; private set; }

    public void ApplyTo(System.Windows.Controls.Control control)
    {
      control.FontFamily = new System.Windows.Media.FontFamily(FamilyName);
      control.FontSize = Size;
    }
  }

  public class CodeFont
  {
    public CodeFont(AvalonFont avalonFont) { AvalonFont = avalonFont; }
    public AvalonFont AvalonFont { get; private set; }
  }

  // No font until one is set.
  [ShellComponent]
  public class FontsManager
  {
    public FontsManager(Lifetime lifetime) { DefaultCodeFont = new Property<CodeFont>(lifetime, "DefaultCodeFont"); }
    public IProperty<CodeFont> DefaultCodeFont { get; private set; }
  }
}

namespace JetBrains.UI.Icons
{
  public class IconId
  {
    public IconId(string name) { Name = name; }
    public string Name { get; private set; }
  }

  // An image element for a themed icon; no icon images exist here, so it stays empty.
  public class ThemedIconViewImage : System.Windows.Controls.Image
  {
    public ThemedIconViewImage(IconId iconId) { IconId = iconId; }
    public IconId IconId { get; set; }
  }
}

namespace JetBrains.UI.Resources.CommonThemedIcons
{
  public sealed class QuickSearch
  {
    public static readonly JetBrains.UI.Icons.IconId Id = new JetBrains.UI.Icons.IconId("QuickSearch");
  }
}
