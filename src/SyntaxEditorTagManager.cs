/*
 * Turns document highlighters into Actipro tagging objects. Each highlighter maps to a
 * classification tag for the three text colour effects, or to a custom adornment tag for other
 * visible effects, and the tag is wrapped with its snapshot range and layer. Tag sets for
 * highlighters with an AttributeId are cached and shared by that id, and their classification
 * types are unregistered when the component's lifetime ends. Tag sets for highlighters without an
 * id are built for each highlighter and unregistered when the returned highlighter is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using ActiproSoftware.Text.Tagging.Implementation;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.Standalone.TextControl.TextControl.Services.Highlightings;
using JetBrains.Standalone.TextControl.TextControl.Theming;
using JetBrains.Util;
using JetBrains.Annotations;
using JetBrains.Util.Logging;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [ShellComponent]
  public class SyntaxEditorTagManager
  {
    [NotNull] private readonly SyntaxEditorThemeManager myThemeManager;
    /// <summary>
    /// Keyed by AttributeId, this cache holds only shared, non-local tag sets.
    /// </summary>
    [NotNull] private readonly IDictionary<string, HighlighterTags> mySharedHighlighterTags = new Dictionary<string, HighlighterTags>();

    public SyntaxEditorTagManager([NotNull] Lifetime lifetime, [NotNull] SyntaxEditorThemeManager themeManager)
    {
      if (lifetime == null) 
        throw new ArgumentNullException("lifetime");
      if (themeManager == null) 
        throw new ArgumentNullException("themeManager");

      myThemeManager = themeManager;

      // When the lifetime ends, every shared tag set gives back its classification types and the
      // cache is emptied; local sets are not held here and are released by Dispose instead.
      lifetime.AddAction(() =>
        {
          foreach (var entry in mySharedHighlighterTags.ToArray())
            UnregisterClassificationTypes(entry.Value);
          mySharedHighlighterTags.Clear();
        });
    }

    public ISyntaxEditorHighlighter CreateSyntaxEditorHighlighter(IHighlighter highlighter, TextSnapshotRange snapshotRange)
    {
      var highlighterTags = GetOrCreateHighlighterTags(highlighter);

      // Null when the highlighter's effect yields neither a classification nor a visible
      // adornment, so callers must handle a null result.
      return highlighterTags != null
               ? new SyntaxEditorHighlighter(highlighterTags, snapshotRange)
               : null;
    }
    
    private HighlighterTags GetOrCreateHighlighterTags(IHighlighter highlighter)
    {
      HighlighterTags highlighterTags;
      // A cached entry is returned as it is, so the layer and effect of the first highlighter seen
      // with an id apply to every later one; for example, with layers 1 and then 2 under one id,
      // both highlighters get layer 1.
      if (highlighter.AttributeId != null &&
          mySharedHighlighterTags.TryGetValue(highlighter.AttributeId, out highlighterTags))
      {
        return highlighterTags;
      }

      IClassificationType classificationType = null;
      CustomAdornmentUiElementBuilder uiElementBuilder = null;

      var effect = highlighter.Attributes.Effect;
      if (IsClassificationType(effect.Type))
      {
        classificationType = myThemeManager.GetClassificationType(highlighter);
      }
      else
      {
        // Alpha 0 is a fully transparent colour, so no adornment is built for it.
        uiElementBuilder = (highlighter.Attributes.Effect.Color.A != 0) ?
          SyntaxEditorAdornmentElementBuilder.GetBuilder(highlighter.Attributes.Effect) : null;
      }

      // Returns here before construction because HighlighterTags throws when both are null; such
      // results are not cached, so a later highlighter with the same id is evaluated afresh.
      if (classificationType == null && uiElementBuilder == null)
        return null;

      if (highlighter.AttributeId == null)
      {
        // Without an id there is nothing to share the set under, so it is marked local and left
        // out of the cache.
        highlighterTags = new HighlighterTags(classificationType, highlighter.Layer, uiElementBuilder,
                                              highlighter.Attributes.Effect, isLocalTag: true);
      }
      else
      {
        highlighterTags = new HighlighterTags(classificationType, highlighter.Layer, uiElementBuilder,
                                              highlighter.Attributes.Effect, isLocalTag: false);
        mySharedHighlighterTags.Add(highlighter.AttributeId, highlighterTags);
      }

      return highlighterTags;
    }

    private static void UnregisterClassificationTypes([NotNull] HighlighterTags tags)
    {
      if (tags == null) 
        throw new ArgumentNullException("tags");

      if (tags.ClassificationTag != null)
      {
        SyntaxEditorThemeManager.UnregisterClassificationTypes(tags.ClassificationTag.ClassificationType);
      }
    }

    private class HighlighterTags
    {
      private readonly ICustomAdornmentTag myAdornmentTag;
      private readonly IClassificationTag myClassificationTag;
      private readonly int myLayer;
      private readonly bool myIsLocalTag;

      public HighlighterTags(IClassificationType classificationType, int layer,
        CustomAdornmentUiElementBuilder uiElementBuilder, Effect effect, bool isLocalTag)
      {
        // A tag set must carry at least one tag.
        if (classificationType == null && uiElementBuilder == null)
          throw new ApplicationException("classificationType == null && uiElementBuilder == null");

        myLayer = layer;
        myIsLocalTag = isLocalTag;
        myAdornmentTag = uiElementBuilder == null
                           ? null
                           : new CustomAdornmentTag(effect, uiElementBuilder);

        myClassificationTag = classificationType == null
                                ? null
                                : new ClassificationTag(classificationType);
      }

      public ICustomAdornmentTag AdornmentTag { get { return myAdornmentTag; } }
      public IClassificationTag ClassificationTag { get { return myClassificationTag; } }
      public int Layer { get { return myLayer; } }
      public bool IsLocalTag { get { return myIsLocalTag; } }
    }

    private class SyntaxEditorHighlighter : ISyntaxEditorHighlighter
    {
      private readonly HighlighterTags myHighlighterTags;
      private readonly TagSnapshotRange<ICustomAdornmentTag> myAdornmentTagSnapshotRange;
      private readonly TagSnapshotRange<IClassificationTag> myClassificationTagSnapshotRange;

      public SyntaxEditorHighlighter([NotNull] HighlighterTags highlighterTags, TextSnapshotRange snapshotRange)
      {
        if (highlighterTags == null) 
          throw new ArgumentNullException("highlighterTags");

        myHighlighterTags = highlighterTags;

        // A range is created only for the tags the set has, and the other property stays null.
        myClassificationTagSnapshotRange = highlighterTags.ClassificationTag == null
                                             ? null
                                             : new TagSnapshotRange<IClassificationTag>(
                                                 snapshotRange, highlighterTags.ClassificationTag);

        myAdornmentTagSnapshotRange = highlighterTags.AdornmentTag == null
                                        ? null
                                        : new TagSnapshotRange<ICustomAdornmentTag>(snapshotRange,
                                                                                    highlighterTags.AdornmentTag);
      }

      public int Layer { get { return myHighlighterTags.Layer; } }
      public TagSnapshotRange<IClassificationTag> ClassificationTagSnapshotRange { get { return myClassificationTagSnapshotRange; } }
      public TagSnapshotRange<ICustomAdornmentTag> AdornmentTagSnapshotRange { get { return myAdornmentTagSnapshotRange; } }

      public void Dispose()
      {
        // Shared sets stay registered after one of their users is disposed, because other
        // highlighters with the same id may still use them.
        if (myHighlighterTags.IsLocalTag)
          UnregisterClassificationTypes(myHighlighterTags);
      }
    }

    /// <summary>
    /// These three effect kinds are handled through classification types from the theme manager;
    /// every other kind takes the adornment route.
    /// </summary>
    private static bool IsClassificationType(EffectType type)
    {
      return
        type == EffectType.CanvasText ||
        type == EffectType.TextBackground ||
        type == EffectType.TextForeground;
    }
  }

}
