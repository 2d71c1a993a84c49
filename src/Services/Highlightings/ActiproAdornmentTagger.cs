/*
 * Binds the shared tagger base to custom adornment tags, passing the layer name, orderings and
 * document straight through with the base's last argument set to true.
 */
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Utility;

namespace JetBrains.Standalone.TextControl.TextControl.Services.Highlightings
{
    internal class ActiproAdornmentTagger : ActiproTaggerBase<ICustomAdornmentTag>
    {
        public ActiproAdornmentTagger(string layerName, IEnumerable<Ordering> orderings, ICodeDocument document)
            : base(layerName, orderings, document, true)
        {
        }
    }
}
