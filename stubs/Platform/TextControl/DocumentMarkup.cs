// Stand-in for the host platform's document markup: highlighters per document that follow edits, with change events.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Data;
using JetBrains.UI.BulbMenu;
using JetBrains.UI.Icons;
using JetBrains.Util;
using Color = System.Drawing.Color;

namespace JetBrains.TextControl.DocumentMarkup
{
  public enum EffectType
  {
    NOTHING, TEXT, CanvasText, TextForeground, TextBackground, THIN_BORDER, BOX, ROUNDED_BOX, BORDER,
    WAVE_UNDERSCORE, LINE_UNDERSCORE, DOTTED_LINE, GUTTER_MARK, ERROR_STRIPE_MARK
  }

  public struct Effect
  {
    public Effect(EffectType type, Color color, double thickness) { Type = type; Color = color; Thickness = thickness; }
    public readonly EffectType Type;
    public readonly Color Color;
    public readonly double Thickness;
  }

  // Colours with alpha 0 mean "none".
  public class HighlighterAttributes
  {
    public Effect Effect { get; set; }
    public Color Color { get; set; }
    public Color BackgroundColor { get; set; }
    public Color DarkColor { get; set; }
    public Color DarkBackgroundColor { get; set; }
    // The colour of the highlighter's marker on the error stripe.
    public Color ErrorStripeColor { get; set; }
  }

  public interface IHighlightingAttributeRegistry
  {
    // Unknown ids give empty attributes.
    HighlighterAttributes GetAttributes(string attributeId);
  }

  // Attributes per id, registered by whoever defines the id; the platform defines the current line's.
  [ShellComponent]
  public class HighlightingAttributeRegistry : IHighlightingAttributeRegistry
  {
    private readonly Dictionary<string, HighlighterAttributes> myAttributes = new Dictionary<string, HighlighterAttributes>();

    public HighlightingAttributeRegistry()
    {
      Register("ReSharper Current Line Highlight",
        new HighlighterAttributes { BackgroundColor = Color.FromArgb(255, 255, 250, 205), DarkBackgroundColor = Color.FromArgb(255, 48, 48, 56) });
    }

    public void Register(string attributeId, HighlighterAttributes attributes) { myAttributes[attributeId] = attributes; }

    public HighlighterAttributes GetAttributes(string attributeId)
    {
      HighlighterAttributes attributes;
      return attributeId != null && myAttributes.TryGetValue(attributeId, out attributes) ? attributes : new HighlighterAttributes();
    }
  }

  public interface IHighlighterCustomization { }

  [ShellComponent]
  public class HighlighterCustomization : IHighlighterCustomization { }

  // A mark shown in the gutter at the highlighter's line; a click opens its menu items.
  public class GutterMark
  {
    private readonly BulbMenuItem[] myMenuItems;

    public GutterMark(IconId iconId, params BulbMenuItem[] menuItems)
    {
      IconId = iconId;
      myMenuItems = menuItems;
    }

    public IconId IconId { get; private set; }
    public virtual IEnumerable<BulbMenuItem> GetBulbMenuItems(IHighlighter highlighter) { return myMenuItems; }
  }

  public interface IHighlighter : IRangeable
  {
    IDocument Document { get; }
    string AttributeId { get; }
    HighlighterAttributes Attributes { get; }
    int Layer { get; }
    string ToolTip { get; }
    bool HasToolTip { get; }
    GutterMark GutterMark { get; }
  }

  public interface IDocumentMarkup
  {
    IDocument Document { get; }
    IEnumerable<IHighlighter> GetHighlightersEnumerable();
    // Attributes default to the registry's for the attribute id.
    IHighlighter AddHighlighter(string attributeId, TextRange range, int layer, HighlighterAttributes attributes = null, string toolTip = null, GutterMark gutterMark = null);
    void RemoveHighlighter(IHighlighter highlighter);
  }

  public interface IDocumentMarkupEvents
  {
    void OnDocumentMarkupChanged(IDocumentMarkup markup, ICollection<IHighlighter> added, ICollection<IHighlighter> removed, ICollection<IHighlighter> modified);
    void OnDocumentMarkupReset(IDocumentMarkup newMarkup);
  }

  public interface IDocumentMarkupManager
  {
    IDocumentMarkup GetMarkupModel(IDocument document);
    void AdviseMarkupEvents(Lifetime lifetime, IDocument document, IDocumentMarkupEvents events);
  }

  // One markup per document.
  [ShellComponent]
  public class DocumentMarkupManager : IDocumentMarkupManager
  {
    private readonly IHighlightingAttributeRegistry myRegistry;
    private readonly Dictionary<IDocument, Markup> myMarkups = new Dictionary<IDocument, Markup>();

    public DocumentMarkupManager(IHighlightingAttributeRegistry registry) { myRegistry = registry; }

    public IDocumentMarkup GetMarkupModel(IDocument document) { return GetMarkup(document); }

    public void AdviseMarkupEvents(Lifetime lifetime, IDocument document, IDocumentMarkupEvents events)
    {
      var markup = GetMarkup(document);
      markup.Listeners.Add(events);
      lifetime.AddAction(() => markup.Listeners.Remove(events));
    }

    private Markup GetMarkup(IDocument document)
    {
      return myMarkups.GetOrCreateValue(document, () => new Markup(document, myRegistry));
    }

    private class Markup : IDocumentMarkup
    {
      private readonly IHighlightingAttributeRegistry myRegistry;
      private readonly List<Highlighter> myHighlighters = new List<Highlighter>();
      public readonly List<IDocumentMarkupEvents> Listeners = new List<IDocumentMarkupEvents>();

      public Markup(IDocument document, IHighlightingAttributeRegistry registry)
      {
        Document = document;
        myRegistry = registry;
        // Highlighters move with edits; a deleted range collapses to the edit start.
        document.DocumentChanged += (sender, args) =>
        {
          foreach (var highlighter in myHighlighters)
          {
            bool deleted;
            var range = RangeShift.Move(highlighter.Range, args.Value, out deleted);
            highlighter.Range = deleted ? new TextRange(args.Value.StartOffset) : range;
          }
        };
      }

      public IDocument Document { get; private set; }
      public IEnumerable<IHighlighter> GetHighlightersEnumerable() { return myHighlighters.ToArray(); }

      public IHighlighter AddHighlighter(string attributeId, TextRange range, int layer, HighlighterAttributes attributes = null, string toolTip = null, GutterMark gutterMark = null)
      {
        if (range.EndOffset > Document.DocumentRange.EndOffset) throw new ArgumentOutOfRangeException("range", range, "Outside the document");
        var highlighter = new Highlighter(Document, attributeId, range, layer, attributes ?? myRegistry.GetAttributes(attributeId), toolTip, gutterMark);
        myHighlighters.Add(highlighter);
        Notify(new IHighlighter[] { highlighter }, new IHighlighter[0]);
        return highlighter;
      }

      public void RemoveHighlighter(IHighlighter highlighter)
      {
        if (myHighlighters.Remove((Highlighter) highlighter)) Notify(new IHighlighter[0], new[] { highlighter });
      }

      private void Notify(ICollection<IHighlighter> added, ICollection<IHighlighter> removed)
      {
        foreach (var listener in Listeners.ToArray()) listener.OnDocumentMarkupChanged(this, added, removed, new IHighlighter[0]);
      }
    }

    private class Highlighter : IHighlighter
    {
      public Highlighter(IDocument document, string attributeId, TextRange range, int layer, HighlighterAttributes attributes, string toolTip, GutterMark gutterMark)
      {
        Document = document;
        AttributeId = attributeId;
        Range = range;
        Layer = layer;
        Attributes = attributes;
        ToolTip = toolTip;
        GutterMark = gutterMark;
      }

      public IDocument Document { get; private set; }
      public string AttributeId { get; private set; }
      public TextRange Range { get; set; }
      public int Layer { get; private set; }
      public HighlighterAttributes Attributes { get; private set; }
      public string ToolTip { get; private set; }
      public bool HasToolTip { get { return !string.IsNullOrEmpty(ToolTip); } }
      public GutterMark GutterMark { get; private set; }
    }
  }
}
