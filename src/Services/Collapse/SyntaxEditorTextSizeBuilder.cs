/*
 * Measures text in the editor's current font, returning its baseline and a size 4 units wider than
 * measured, and caches results per string. Each GetTextSizes call first compares the editor's font
 * size, family, style, weight and stretch with the last recorded values, and any change empties
 * the cache before the lookup, so a cached size always belongs to the font in effect at the call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Util;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  public class SyntaxEditorTextSizeBuilder : ISyntaxEditorTextSizeBuilder
  {
    /// <summary>
    /// These start as defaults, so the first CheckForChange usually records the editor's real font
    /// and clears the still-empty cache.
    /// </summary>
    private double myLastFontSize = 12;
    private FontFamily myLastFontFamily = new FontFamily();
    private FontStyle myLastFontStyle;
    private FontWeight myLastFontWeight;
    private FontStretch myLastFontStretch;
    private readonly SyntaxEditor myEditor;
    /// <summary>
    /// Keyed by the exact text; the cache grows with each new string until a font change clears it.
    /// </summary>
    private readonly IDictionary<string, Pair<double, Size>> myCacheSize;
    /// <summary>
    /// Added to every measured width; a text measuring 30.5 wide is reported as 34.5.
    /// </summary>
    private const int AdditionalWidth = 4;

    public SyntaxEditorTextSizeBuilder(SyntaxEditor editor)
    {
      myEditor = editor;
      myCacheSize = new Dictionary<string, Pair<double, Size>>();
    }

    private bool ParamNotChanged(double fontSize, FontFamily fontFamily, FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
    {
      var difference = fontSize - myLastFontSize;
      // Sizes closer than 0.01 count as equal: with a last size of 12, a size of 12.005 keeps the
      // cache, while 12.01 gives a difference of 0.01 and resets it.
      if (difference >= 0.01 || difference <= -0.01)
        return false;
      return fontFamily.Equals(myLastFontFamily) &&
             fontStyle == myLastFontStyle && 
             fontWeight == myLastFontWeight &&
             fontStretch == myLastFontStretch;
    }

    private void CheckForChange()
    {
      double fontSize = myEditor.FontSize;
      FontFamily fontFamily =  myEditor.FontFamily;
      FontStyle fontStyle = myEditor.FontStyle;
      FontWeight fontWeight = myEditor.FontWeight;
      FontStretch fontStretch = myEditor.FontStretch;
             
      // Reads the editor directly, so a null editor throws here before the null branch in
      // GetTextSizesWithoutCache is reached.
      if (ParamNotChanged(fontSize, fontFamily, fontStyle, fontWeight, fontStretch))
        return;
      
      myLastFontSize = fontSize;
      myLastFontFamily = fontFamily;
      myLastFontStyle = fontStyle;
      myLastFontWeight = fontWeight;
      myLastFontStretch = fontStretch;

      // clear cache
      myCacheSize.Clear();
    }

    public void GetTextSizes(string unicodeText, out double baseline, out Size size)
    {
      // Clear cache if needed
      CheckForChange();

      // if string texts can't be found in cache need to generate its
      Pair<double, Size> sizeResult;
      // A null text makes the dictionary lookup throw ArgumentNullException.
      if (myCacheSize.TryGetValue(unicodeText, out sizeResult))
      {
        baseline = sizeResult.First;
        size = sizeResult.Second;
        return;
      }

      GetTextSizesWithoutCache(unicodeText, out baseline, out size);

      // Add is reached only after the lookup above missed for this key, so it stores the fresh
      // measurement for the next call.
      myCacheSize.Add(unicodeText, new Pair<double, Size>(baseline, size));
    }

    private void GetTextSizesWithoutCache(string unicodeText, out double baseline, out Size size)
    {
      FormattedText text;
      if (myEditor == null)
      {
        // Falls back to the last recorded font fields when there is no editor to read.
        text = new FormattedText(unicodeText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(myLastFontFamily, myLastFontStyle, myLastFontWeight, myLastFontStretch), myLastFontSize, Brushes.Gray);
      }
      else
      {
        text = new FormattedText(unicodeText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(myEditor.FontFamily, myEditor.FontStyle, myEditor.FontWeight, myEditor.FontStretch), myEditor.FontSize, Brushes.Gray);
      }
      baseline = text.Baseline;
      // Trailing whitespace is counted in the width, so a label ending in spaces is not clipped.
      size = new Size(text.WidthIncludingTrailingWhitespace + AdditionalWidth, text.Height);
    }
  }


}
