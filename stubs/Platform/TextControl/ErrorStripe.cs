// Stand-in for the host platform's error stripe: markers from error-stripe highlighters, bound to a stripe control.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application;
using JetBrains.Application.changes;
using JetBrains.Application.Settings.Store.Implementation;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Coords;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.Icons;
using JetBrains.Util;
using JetBrains.Util.Colors;

namespace JetBrains.TextControl.ErrorStripe
{
  public enum ErrorStripeIndicatorState { ActiveWithMarkers }

  [Flags]
  public enum ErrorStripeLayout { Simple = 1, SimpleWithMenu = 2 }

  public struct ErrorStripeMarker
  {
    public ErrorStripeMarker(double position, EitherColor color, EitherColor secondColor, TextRange range)
    {
      Position = position;
      Color = color;
      SecondColor = secondColor;
      Range = range;
    }

    // From 0 (document start) to 1 (document end).
    public readonly double Position;
    public readonly EitherColor Color;
    public readonly EitherColor SecondColor;
    public readonly TextRange Range;
  }

  public struct ErrorStripeTooltip
  {
    public ErrorStripeTooltip(string textContent, object richContent) { TextContent = textContent; RichContent = richContent; }
    public readonly string TextContent;
    public readonly object RichContent;
  }

  public class ErrorStripeTooltipEventArgs : System.EventArgs
  {
    public ErrorStripeTooltipEventArgs(System.Drawing.Point clientPoint) { ClientPoint = clientPoint; }

    public System.Drawing.Point ClientPoint { get; private set; }
    public bool HasTooltip { get; private set; }
    public string TooltipPlainTextContent { get; private set; }
    public object TooltipRichContent { get; private set; }
    public System.Windows.Rect ToolArea { get; private set; }

    public void SetTooltip(string text, object richContent, System.Drawing.Rectangle toolArea)
    {
      HasTooltip = true;
      TooltipPlainTextContent = text;
      TooltipRichContent = richContent;
      ToolArea = new System.Windows.Rect(toolArea.X, toolArea.Y, toolArea.Width, toolArea.Height);
    }
  }

  public interface IErrorStripeControl
  {
    IProperty<bool> ShouldBeVisible { get; }
    IProperty<int> MarkerBarHeight { get; }
    IProperty<IconId> IndicatorIconId { get; }
    IProperty<IList<ErrorStripeMarker>> MarkersToShow { get; }
    IProperty<Pair<double, double>> ViewportRange { get; }
    ISimpleSignal IndicatorClicked { get; }
    ISignal<ErrorStripeMarker> MarkerClicked { get; }
    ISignal<double?> MarkerBarClicked { get; }
    ISignal<InOutEventArgs<object, ErrorStripeTooltip>> IndicatorTooltipInquiry { get; }
    ISignal<InOutEventArgs<ErrorStripeMarker, ErrorStripeTooltip>> MarkerTooltipInquiry { get; }
    void InvalidateErrorStripe();
  }

  public static class ErrorStripeControlEx
  {
    // The control shows the document's markers; a click on a marker moves the caret to it.
    public static void BindToDocument(this IErrorStripeControl control, Lifetime lifetime, ErrorStripeDocumentBase document)
    {
      control.ShouldBeVisible.Value = true;
      document.DocumentMarkers.Change.Advise(lifetime, args => control.MarkersToShow.Value = args.New);
      control.MarkerClicked.Advise(lifetime, document.NavigateTo);
    }
  }

  // Markers are the highlighters with an ERROR_STRIPE_MARK effect, placed by line.
  public class ErrorStripeDocumentBase : IDocumentMarkupEvents
  {
    private readonly ITextControl myTextControl;
    private readonly IShellLocks myShellLocks;
    private readonly IDocumentMarkup myMarkup;

    public ErrorStripeDocumentBase(Lifetime lifetime, ITextControl textControl, IShellLocks shellLocks, IDocumentMarkupManager documentMarkupManager,
      ChangeManager changeManager, ITextControlSchemeManager textControlSchemeManager, IHighlighterCustomization highlighterCustomization)
    {
      myTextControl = textControl;
      myShellLocks = shellLocks;
      IndicatorState = new Property<ErrorStripeIndicatorState>(lifetime, "ErrorStripe.IndicatorState");
      DocumentMarkers = new Property<IList<ErrorStripeMarker>>(lifetime, "ErrorStripe.DocumentMarkers");
      myMarkup = documentMarkupManager.GetMarkupModel(textControl.Document);
      documentMarkupManager.AdviseMarkupEvents(lifetime, textControl.Document, this);
      InvalidateDocument();
    }

    public IProperty<ErrorStripeIndicatorState> IndicatorState { get; private set; }
    public IProperty<IList<ErrorStripeMarker>> DocumentMarkers { get; private set; }

    public void InvalidateDocument()
    {
      var document = myTextControl.Document;
      var lines = Math.Max(1, (int) document.GetLineCount() - 1);
      DocumentMarkers.Value = myMarkup.GetHighlightersEnumerable()
        .Where(h => h.Attributes.Effect.Type == EffectType.ERROR_STRIPE_MARK)
        .Select(h =>
        {
          var color = new EitherColor(h.Attributes.Effect.Color);
          return new ErrorStripeMarker((double) (int) document.GetCoordsByOffset(h.Range.StartOffset).Line / lines, color, color, h.Range);
        })
        .OrderBy(m => m.Position).ToList();
    }

    // Whether the caret may be moved now.
    protected virtual bool EnsureCaretMovement() { return !myTextControl.Lifetime.IsTerminated; }

    internal void NavigateTo(ErrorStripeMarker marker)
    {
      if (EnsureCaretMovement())
        myShellLocks.ReentrancyGuard.Execute("ErrorStripe.NavigateTo", () =>
          myTextControl.Caret.MoveTo(myTextControl.Coords.FromDocOffsetAndVirtual(new DocOffsetAndVirtual(marker.Range.StartOffset)), CaretVisualPlacement.Generic));
    }

    void IDocumentMarkupEvents.OnDocumentMarkupChanged(IDocumentMarkup markup, ICollection<IHighlighter> added, ICollection<IHighlighter> removed, ICollection<IHighlighter> modified) { InvalidateDocument(); }
    void IDocumentMarkupEvents.OnDocumentMarkupReset(IDocumentMarkup newMarkup) { InvalidateDocument(); }
  }

  public class ErrorStripeLayoutManager
  {
    public ErrorStripeLayoutManager(Lifetime lifetime, SettingsStore settingsStore) { }
    public virtual ErrorStripeLayout AvailableLayouts { get { return ErrorStripeLayout.Simple | ErrorStripeLayout.SimpleWithMenu; } }
  }

  public static class ErrorStripeThemedIcons
  {
    public static class ErrorStripeInvalid { public static readonly IconId Id = new IconId("ErrorStripeInvalid"); }
  }
}

namespace JetBrains.TextControl.Src.BaseImpl
{
  // An empty stripe panel.
  public class WpfErrorStripeControl : System.Windows.Controls.DockPanel
  {
    public WpfErrorStripeControl(Lifetime parentLifetime) { }
  }
}
