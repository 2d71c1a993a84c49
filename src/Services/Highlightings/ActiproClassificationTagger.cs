/*
 * Same shape as the adornment tagger, but for classification tags: every constructor argument goes
 * straight to the base, with the flag set to true.
 */
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
  internal class ActiproClassificationTagger : ActiproTaggerBase<IClassificationTag>
  {
    public ActiproClassificationTagger(string layerName, IEnumerable<Ordering> orderings, ICodeDocument document) 
      : base(layerName, orderings, document, true)
    {
    }
  }
}
