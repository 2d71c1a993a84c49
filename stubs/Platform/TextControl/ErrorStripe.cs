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
using JetBrains.Util.dataStructures.TypedIntrinsics;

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
    // The control shows the document's markers with their tooltips; a click on a marker moves the caret to it, and a
    // click elsewhere on the bar to the line at that place.
    public static void BindToDocument(this IErrorStripeControl control, Lifetime lifetime, ErrorStripeDocumentBase document)
    {
      control.ShouldBeVisible.Value = true;
      document.DocumentMarkers.Change.Advise(lifetime, args => control.MarkersToShow.Value = args.New);
      control.MarkerClicked.Advise(lifetime, document.NavigateTo);
      control.MarkerBarClicked.Advise(lifetime, document.NavigateTo);
      control.MarkerTooltipInquiry.Advise(lifetime, args => args.Out = document.GetTooltip(args.In));
    }
  }

  // Markers are the highlighters with an error-stripe colour, placed by line and placed again after each edit of
  // the document.
  public class ErrorStripeDocumentBase : IDocumentMarkupEvents, IChangeProvider
  {
    private readonly ITextControl myTextControl;
    private readonly IShellLocks myShellLocks;
    private readonly IDocumentMarkup myMarkup;
    private readonly DocumentChangeManager myDocumentChanges;

    public ErrorStripeDocumentBase(Lifetime lifetime, ITextControl textControl, IShellLocks shellLocks, IDocumentMarkupManager documentMarkupManager,
      ChangeManager changeManager, ITextControlSchemeManager textControlSchemeManager, IHighlighterCustomization highlighterCustomization)
    {
      myTextControl = textControl;
      myShellLocks = shellLocks;
      IndicatorState = new Property<ErrorStripeIndicatorState>(lifetime, "ErrorStripe.IndicatorState");
      DocumentMarkers = new Property<IList<ErrorStripeMarker>>(lifetime, "ErrorStripe.DocumentMarkers");
      myMarkup = documentMarkupManager.GetMarkupModel(textControl.Document);
      documentMarkupManager.AdviseMarkupEvents(lifetime, textControl.Document, this);
      myDocumentChanges = changeManager.Providers.OfType<DocumentChangeManager>().FirstOrDefault();
      if (myDocumentChanges != null)
      {
        changeManager.RegisterChangeProvider(lifetime, this);
        changeManager.AddDependency(lifetime, this, myDocumentChanges);
      }
      InvalidateDocument();
    }

    public IProperty<ErrorStripeIndicatorState> IndicatorState { get; private set; }
    public IProperty<IList<ErrorStripeMarker>> DocumentMarkers { get; private set; }

    public void InvalidateDocument()
    {
      var document = myTextControl.Document;
      var lines = Math.Max(1, (int) document.GetLineCount() - 1);
      DocumentMarkers.Value = myMarkup.GetHighlightersEnumerable()
        .Where(h => h.Attributes.ErrorStripeColor.A != 0)
        .Select(h =>
        {
          var color = new EitherColor(h.Attributes.ErrorStripeColor);
          return new ErrorStripeMarker((double) (int) document.GetCoordsByOffset(h.Range.StartOffset).Line / lines, color, color, h.Range);
        })
        .OrderBy(m => m.Position).ToList();
    }

    // Whether the caret may be moved now.
    protected virtual bool EnsureCaretMovement() { return !myTextControl.Lifetime.IsTerminated; }

    internal void NavigateTo(ErrorStripeMarker marker) { MoveCaret(marker.Range.StartOffset); }

    // The position runs from 0 (first line) to 1 (last line), as the markers' do.
    internal void NavigateTo(double? position)
    {
      if (position == null) return;
      var document = myTextControl.Document;
      var lines = (int) document.GetLineCount();
      var line = Math.Min(lines - 1, (int) Math.Round(position.Value * Math.Max(1, lines - 1)));
      MoveCaret(document.GetOffsetByCoords(new DocumentCoords(new Int32<DocLine>(line), new Int32<DocColumn>(0))));
    }

    private void MoveCaret(int offset)
    {
      if (EnsureCaretMovement())
        myShellLocks.ReentrancyGuard.Execute("ErrorStripe.NavigateTo", () =>
          myTextControl.Caret.MoveTo(myTextControl.Coords.FromDocOffsetAndVirtual(new DocOffsetAndVirtual(offset)), CaretVisualPlacement.Generic));
    }

    // The tooltips of the highlighters over the marker's range, one a line; none gives no tooltip.
    internal ErrorStripeTooltip GetTooltip(ErrorStripeMarker marker)
    {
      var toolTips = myMarkup.GetHighlightersEnumerable()
        .Where(h => h.HasToolTip && h.Range.StartOffset <= marker.Range.EndOffset && h.Range.EndOffset >= marker.Range.StartOffset)
        .Select(h => h.ToolTip).ToArray();
      return toolTips.Length == 0 ? new ErrorStripeTooltip() : new ErrorStripeTooltip(string.Join(Environment.NewLine, toolTips), null);
    }

    object IChangeProvider.Execute(IChangeMap changeMap)
    {
      var change = changeMap.GetChange<DocumentChange>(myDocumentChanges);
      if (change != null && change.Document == myTextControl.Document) InvalidateDocument();
      return null;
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
