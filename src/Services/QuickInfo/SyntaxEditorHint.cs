/*
 * Immutable pair of a hint's text and the document range it covers; the quick-info provider shows
 * StringContent in a session opened over Range.
 */
using ActiproSoftware.Text;

namespace JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo
{
  public class SyntaxEditorHint
  {
    public SyntaxEditorHint(TextRange range, string stringContent)
    {
      myRange = range;
      myStringContent = stringContent;
    }

    public string StringContent
    {
      get { return myStringContent; }
    }

    public TextRange Range
    {
      get { return myRange; }
    }

    #region Fields

    private readonly TextRange myRange;

    private readonly string myStringContent;

    #endregion
  }
}
