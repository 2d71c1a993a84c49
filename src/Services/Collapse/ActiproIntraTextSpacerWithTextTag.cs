using System.Windows;
using ActiproSoftware.Text.Tagging;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  /// <summary>
  /// Spacer tag of a collapsed region whose text size and baseline are measured once, at construction, with the
  /// font current at that moment.
  /// </summary>
  public class ActiproIntraTextSpacerWithTextTag : IIntraTextSpacerTag {
    private readonly double myBaseline;
    private readonly object myKey;
    private readonly Size mySize;
    private readonly string myText;

    public ActiproIntraTextSpacerWithTextTag(object key, ISyntaxEditorTextSizeBuilder sizebuilder, string unicodeText) {
      myKey = key;
      myText = unicodeText;
      // The size builder reads the editor font and may return a cached size for the same text.
      sizebuilder.GetTextSizes(unicodeText, out myBaseline, out mySize);
    }

    #region Implementation of IIntraTextSpacerTag

    public double Baseline {
      get {
        return myBaseline;
      }
    }

    public object Key {
      get {
        return myKey;
      }
    }

    public Size Size {
      get {
        return mySize;
      }
    }

    public string Text {
      get {
        return myText;
      }
    }

    #endregion
  }
}
