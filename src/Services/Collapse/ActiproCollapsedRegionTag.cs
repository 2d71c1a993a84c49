/*
 * Describes a collapsed region that can turn itself into a spacer tag, which carries the visible
 * placeholder text, or into a plain collapsed-region tag over the same snapshot range.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Collapse
{
  public class ActiproCollapsedRegionTag : ICollapsedRegionTag
  {
    private readonly object myKey;
    private readonly string myRealText;
    private readonly ISyntaxEditorTextSizeBuilder myBuilder;

    public ActiproCollapsedRegionTag(IToken key, string realText, ISyntaxEditorTextSizeBuilder builder)
    {
      myRealText = realText;
      myBuilder = builder;
      // Without a token, the tag itself acts as the key, so each instance still has a distinct
      // key.
      myKey = key ?? (object)this;
    }

    public TagSnapshotRange<IIntraTextSpacerTag> ToIntraTextSpacerTagRange(TextSnapshotRange snapshotRange)
    {
      // Each call builds a new spacer tag, but every one of them shares this tag's key, builder
      // and text.
      return new TagSnapshotRange<IIntraTextSpacerTag>(snapshotRange, new ActiproIntraTextSpacerWithTextTag(myKey, myBuilder, myRealText));
    }

    public TagSnapshotRange<ICollapsedRegionTag> ToCollapsedRegionTagRange(TextSnapshotRange snapshotRange)
    {
      return new TagSnapshotRange<ICollapsedRegionTag>(snapshotRange, this);
    }
  }
}
