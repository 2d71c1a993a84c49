/*
 * Draws a thin strip beside a text editor: a clickable icon at the top, two empty spacers, and a
 * canvas that paints error markers as short coloured bars at heights scaled from a document
 * position in [0,1]. Callers drive it through lifetime-bound properties and read clicks and
 * tooltip requests back through signals. A new marker list rebuilds the bar geometry at once. A
 * resize only stretches the old geometry until the next list arrives. Tooltip requests are
 * answered by firing the inquiry signals and anchoring a popup beside the strip. A second, minimal
 * subclass leaves all behaviour to its base type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Interop.NativeHook;
using JetBrains.Application.UI.CrossFramework;
using JetBrains.CommonControls;
using JetBrains.DataFlow;
using JetBrains.TextControl.ErrorStripe;
using JetBrains.TextControl.Src.BaseImpl;
using JetBrains.UI;
using JetBrains.UI.Avalon;
using JetBrains.UI.Avalon.Tooltips;
using JetBrains.UI.Components.Theming;
using JetBrains.UI.Icons;
using JetBrains.UI.PopupWindowManager;
using JetBrains.UI.Theming;
using JetBrains.UI.Tooltips;
using JetBrains.Util;
using JetBrains.Util.Colors;
using JetBrains.Util.Logging;
using AvalonTooltipManagerComponent = JetBrains.UI.Avalon.Tooltips.AvalonTooltipManagerComponent;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// Every property and signal below is created against the child lifetime defined in the
  /// constructor, and all event handlers are registered against that same lifetime.
  /// </summary>
  internal class SyntaxEditorErrorStripeControl : DockPanel, IErrorStripeControl
  {
    #region Rendering constants

    /// <summary>
    /// Horizontal margin, in WPF units, on each side of a marker bar; with a 17-unit-wide bar, a
    /// one-colour marker spans x=3 to x=14.
    /// </summary>
    private const int ERROR_LINE_GAP = 3;
    /// <summary>
    /// Height of each marker bar, which is also the lower reach of the hit window in GetMarkerForY;
    /// a marker at canvas y=100 is hit for mouse y from 99 to 102.
    /// </summary>
    private const int ERROR_LINE_HEIGHT = 2;

    #endregion

    private readonly LifetimeDefinition myLifetimeDefinition;
    private readonly IShellLocks myShellLocks;
    private readonly IWindowsHookManager myWindowsHookManager;
    private readonly MainWindowPopupWindowContext myMainWindowPopupWindowContext;
    private readonly ITheming myTheming;
    /// <summary>
    /// Last value read from the live theme colour; the marker bar reads it on every render to work
    /// out contrasted marker colours.
    /// </summary>
    private EitherColor myBackgroundColor;
    /// <summary>
    /// Owns only the live colour currently in use; SetThemedBackgroundColor terminates it and
    /// defines a fresh one on each call.
    /// </summary>
    private LifetimeDefinition myLiveColorLifetime;
    private readonly IProperty<bool> myShouldBeVisible;
    /// <summary>
    /// Written by the marker bar's ArrangeOverride with its arranged height truncated to an int.
    /// </summary>
    private readonly IProperty<int> myMarkerBarHeight;
    private readonly IProperty<IList<ErrorStripeMarker>> myMarkersToShow;
    private readonly IProperty<IconId> myIndicatorIconId;
    /// <summary>
    /// Inside this class a change here only triggers InvalidateErrorStripe; no drawing code reads
    /// its value.
    /// </summary>
    private readonly IProperty<Pair<double, double>> myViewportRange;
    private readonly ISimpleSignal myIndicatorClicked;
    private readonly ISignal<ErrorStripeMarker> myMarkerClicked;
    private readonly ISignal<double?> myMarkerBarClicked;
    private readonly ISignal<InOutEventArgs<ErrorStripeMarker, ErrorStripeTooltip>> myMarkerTooltipInquiry;
    private readonly ISignal<InOutEventArgs<object, ErrorStripeTooltip>> myIndicatorTooltipInquiry;

    private ThemedIconViewImage myIndicatorElement;
    private ErrorStripeMarkerBar myMarkerBarElement;
    private UIElement myTopFillerElement;
    private UIElement myBottomFillerElement;

    public SyntaxEditorErrorStripeControl([NotNull] Lifetime parentLifetime,
      [NotNull] IShellLocks shellLocks,
      [NotNull] IWindowsHookManager windowsHookManager,
      [NotNull] MainWindowPopupWindowContext mainWindowPopupWindowContext,
      [NotNull] ITheming theming)
    {
      if (parentLifetime == null) throw new ArgumentNullException("parentLifetime");
      if (shellLocks == null) throw new ArgumentNullException("shellLocks");
      if (windowsHookManager == null) throw new ArgumentNullException("windowsHookManager");
      if (mainWindowPopupWindowContext == null) throw new ArgumentNullException("mainWindowPopupWindowContext");
      if (theming == null) throw new ArgumentNullException("theming");

      myShellLocks = shellLocks;
      myWindowsHookManager = windowsHookManager;
      myMainWindowPopupWindowContext = mainWindowPopupWindowContext;
      myTheming = theming;

      myLifetimeDefinition = Lifetimes.Define(parentLifetime, "VsErrorStripeControlDevTen");
      Lifetime lifetime = myLifetimeDefinition.Lifetime;

      myShouldBeVisible = new Property<bool>(lifetime, "ShouldBeVisible");
      myMarkerBarHeight = new Property<int>(lifetime, "MarkerSlotCount");
      myMarkersToShow = new Property<IList<ErrorStripeMarker>>(lifetime, "MarkersToShow");
      myIndicatorIconId = new Property<IconId>(lifetime, "IndicatorIconId");
      myViewportRange = new Property<Pair<double, double>>(lifetime, "ViewportRange");
      myIndicatorClicked = new SimpleSignal(lifetime, "IndicatorClicked");
      myMarkerClicked = new Signal<ErrorStripeMarker>(lifetime, "MarkerClicked");
      myMarkerBarClicked = new Signal<double?>(lifetime, "MarkersBarClicked");
      myMarkerTooltipInquiry = new Signal<InOutEventArgs<ErrorStripeMarker, ErrorStripeTooltip>>(lifetime,
        "MarkerTooltipInquiry");
      myIndicatorTooltipInquiry = new Signal<InOutEventArgs<object, ErrorStripeTooltip>>(lifetime,
        "IndicatorTooltipInquiry");

      // Init_Create must run before Init_SetHandlers, because the handlers use myMarkerBarElement
      // and myIndicatorElement, which Init_Create creates.
      Logger.Catch(Init_Create);
      Logger.Catch(Init_SetHandlers);
      Logger.Catch(delegate
      {
        // Routes the tooltip event for the whole panel, indicator and marker bar included, into
        // OnGetJetTooltip.
        AddHandler(AvalonTooltipManagerComponent.GetJetTooltipEvent,
          new GetJetTooltipEventHandler(OnGetJetTooltip));
      });
    }

    private void Init_Create()
    {
      // The indicator takes one scroll-button height at the top and the bottom spacer takes two,
      // so the marker bar gets what is left in the middle.
      double scrollButtonHeight = SystemParameters.VerticalScrollBarButtonHeight;

      // With LastChildFill, the last child added (the marker bar) takes all remaining space, so
      // the order of the Children.Add calls decides the layout.
      LastChildFill = true;
      HorizontalAlignment = HorizontalAlignment.Stretch;
      VerticalAlignment = VerticalAlignment.Stretch;
      SnapsToDevicePixels = true;

      // Sets Background, which the marker bar also paints under its markers in OnRender.
      SetThemedBackgroundColor();

      myIndicatorElement = new ErrorStripeIndicator(this, scrollButtonHeight);
      myTopFillerElement = new ErrorStripeSpacer(7, Dock.Top);
      myBottomFillerElement = new ErrorStripeSpacer(scrollButtonHeight * 2, Dock.Bottom);
      myMarkerBarElement = new ErrorStripeMarkerBar(this);

      // Docking follows insertion order; for a 500-unit-high panel and 17-unit buttons the bar
      // gets 500 - 17 - 7 - 34 = 442 units.
      Children.Add(myIndicatorElement); // Children[0]
      Children.Add(myTopFillerElement);
      Children.Add(myBottomFillerElement);
      Children.Add(myMarkerBarElement);
    }

    private void Init_SetHandlers()
    {
      Lifetime lifetime = myLifetimeDefinition.Lifetime;
      // Every new marker list rebuilds the bar geometry straight away; a null value leaves every
      // colour group empty.
      myMarkersToShow.Change.Advise_NoAcknowledgement(lifetime,
        args => myMarkerBarElement.RenderNow(args.GetNewOrNull()));
      myIndicatorIconId.Change.Advise_NoAcknowledgement(lifetime, delegate(
        PropertyChangedEventArgs<IconId> args)
      {
        myIndicatorElement.IconId = args.GetNewOrNull();
        myIndicatorElement.InvalidateVisual();
      });
      myViewportRange.Change.Advise_NoAcknowledgement(lifetime, InvalidateErrorStripe);
      // Advise_HasNew runs only for changes that carry a new value; Collapsed also removes the
      // strip from layout.
      myShouldBeVisible.Change.Advise_HasNew(lifetime,
        args => Visibility = args.New ? Visibility.Visible : Visibility.Collapsed);
      myShouldBeVisible.Change.Advise_RaisingFront(lifetime, InvalidateErrorStripe);
      // On a theme change the background is read again, and later renders contrast the markers
      // against the new colour.
      myTheming.ColorThemeChanged.Advise(lifetime, SetThemedBackgroundColor);
    }

    public EitherColor BackgroundColor
    {
      get { return myBackgroundColor; }
    }

    private void SetThemedBackgroundColor()
    {
      // Reads the live color's value once; the ColorThemeChanged handler calls this again to pick
      // up new theme colors. Each call ends the live color of the call before.
      if (myLiveColorLifetime != null)
        myLiveColorLifetime.Terminate();
      myLiveColorLifetime = myLifetimeDefinition.Lifetime.Define("ThemedBackgroundColor");
      myBackgroundColor = myTheming.CreateLiveColor(myLiveColorLifetime.Lifetime,
        ThemeColor.ScrollBarBackground).Value;
      // The colour is copied into a new brush, so a theme change only shows up when this method
      // runs again.
      Background = new SolidColorBrush(myBackgroundColor.WpfColor);
    }

    /// <summary>
    /// Keeps the strip at least as wide as a system vertical scroll bar, even when the children ask
    /// for less.
    /// </summary>
    protected override Size MeasureOverride(Size constraint)
    {
      Size size = base.MeasureOverride(constraint);
      size.Width = Math.Max(size.Width, SystemParameters.VerticalScrollBarWidth);
      return size;
    }

    private void OnGetJetTooltip(object sender, GetJetTooltipEventArgs argsTooltipForAvalon)
    {
      // Marked handled before any hit test, so it is handled even when no tooltip results,
      // including the early return below.
      argsTooltipForAvalon.Handled = true;
      // Point relative to the whole panel, in 96-dpi WinForms coordinates; it becomes the 1x1 tool
      // area of any tooltip set below.
      var args = new ErrorStripeTooltipEventArgs(
        SizeAndLength.ToWinFormsPoint96(argsTooltipForAvalon.GetPointInVisual(this)));

      Point point = argsTooltipForAvalon.GetPointInVisual(myIndicatorElement);
      // The indicator tooltip is set only when a handler of the inquiry signal returns non-null
      // text content.
      if (VisualTreeHelper.HitTest(myIndicatorElement, point) != null)
      {
        ErrorStripeTooltip tooltip = myIndicatorTooltipInquiry.FireInOut(args);
        if (tooltip.TextContent != null)
          args.SetTooltip(tooltip.TextContent, tooltip.RichContent,
            new Rectangle {X = args.ClientPoint.X, Y = args.ClientPoint.Y, Width = 1, Height = 1});
      }

      // Point is reused but recomputed relative to the marker bar.
      point = argsTooltipForAvalon.GetPointInVisual(myMarkerBarElement);
      if (VisualTreeHelper.HitTest(myMarkerBarElement, point) != null)
      {
        ErrorStripeMarker? marker = myMarkerBarElement.GetMarkerForY(point.Y);
        // No marker under the pointer means no tooltip at all, even if the indicator test above
        // had set one.
        if (marker == null) return;
        ErrorStripeTooltip tooltip = myMarkerTooltipInquiry.FireInOut(marker.Value);
        if (tooltip.TextContent != null)
          args.SetTooltip(tooltip.TextContent, tooltip.RichContent,
            new Rectangle {X = args.ClientPoint.X, Y = args.ClientPoint.Y, Width = 1, Height = 1});
      }

      // Rich content is used when it is an IWindowlessControl; otherwise the tooltip falls back to
      // plain text.
      if (args.HasTooltip)
      {
        var tooltipControl = args.TooltipRichContent as IWindowlessControl;
        var tooltipInfo = tooltipControl != null
                            ? new TooltipInfo(tooltipControl, args.ToolArea)
                            : new TooltipInfo(args.TooltipPlainTextContent, args.ToolArea);

        // Local bounds of the whole strip, combined horizontally with the 1x1 tool area so that
        // AnchorAside places the popup beside the strip rather than at the cursor.
        var errorStripeArea = new Rect(new Point(0, 0), RenderSize);
        // The static rectangle is nested in the control's on-screen rectangle; every anchor,
        // layouter and popup context here lives only as long as the tooltip event's lifetime.
        IAnchoringRect anchor = new NestedAnchoringRect(argsTooltipForAvalon.Lifetime,
                                                        new StaticAnchoringRect(argsTooltipForAvalon.Lifetime, Rects.UniteHorizontally(tooltipInfo.ToolArea, errorStripeArea)),
                                                        new AvalonAnchoringRect(argsTooltipForAvalon.Lifetime, this, myWindowsHookManager));
        tooltipInfo.Layouter = new DockingLayouter(argsTooltipForAvalon.Lifetime, anchor, Anchoring2D.AnchorAside);
        tooltipInfo.PopupWindowContext = myMainWindowPopupWindowContext.Create(argsTooltipForAvalon.Lifetime);

        argsTooltipForAvalon.SetTooltip(this, tooltipInfo);
      }
    }

    /// <summary>
    /// Asks for a new render pass of the panel only; marker geometry is rebuilt only by RenderNow.
    /// </summary>
    public void InvalidateErrorStripe()
    {
      InvalidateVisual();
    }

    public IProperty<bool> ShouldBeVisible
    {
      get { return myShouldBeVisible; }
    }

    public IProperty<int> MarkerBarHeight
    {
      get { return myMarkerBarHeight; }
    }

    public IProperty<IconId> IndicatorIconId
    {
      get { return myIndicatorIconId; }
    }

    public IProperty<IList<ErrorStripeMarker>> MarkersToShow
    {
      get { return myMarkersToShow; }
    }

    public IProperty<Pair<double, double>> ViewportRange
    {
      get { return myViewportRange; }
    }

    public ISimpleSignal IndicatorClicked
    {
      get { return myIndicatorClicked; }
    }

    public ISignal<ErrorStripeMarker> MarkerClicked
    {
      get { return myMarkerClicked; }
    }

    public ISignal<double?> MarkerBarClicked
    {
      get { return myMarkerBarClicked; }
    }

    public ISignal<InOutEventArgs<object, ErrorStripeTooltip>> IndicatorTooltipInquiry
    {
      get { return myIndicatorTooltipInquiry; }
    }

    public ISignal<InOutEventArgs<ErrorStripeMarker, ErrorStripeTooltip>> MarkerTooltipInquiry
    {
      get { return myMarkerTooltipInquiry; }
    }

    /// <summary>
    /// Icon button at the top of the strip. It starts with the ErrorStripeInvalid icon until
    /// IndicatorIconId changes, shows a hand cursor, and fires IndicatorClicked on a left-button
    /// press.
    /// </summary>
    private class ErrorStripeIndicator : ThemedIconViewImage
    {
      private readonly SyntaxEditorErrorStripeControl myErrorStripe;

      #region Setup

      public ErrorStripeIndicator([NotNull] SyntaxEditorErrorStripeControl errorStripe, double height)
        : base(ErrorStripeThemedIcons.ErrorStripeInvalid.Id)
      {
        if (errorStripe == null) throw new ArgumentNullException("errorStripe");
        myErrorStripe = errorStripe;

        SnapsToDevicePixels = true;
        HorizontalAlignment = HorizontalAlignment.Stretch;
        Height = height;
        AvalonEx.Dock(this, Dock.Top);
      }

      #endregion

      #region Mouse handling

      protected override void OnQueryCursor(QueryCursorEventArgs args)
      {
        args.Cursor = Cursors.Hand;
      }

      protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
      {
        myErrorStripe.IndicatorClicked.Fire();
      }

      #endregion
    }

    /// <summary>
    /// Used as a filler element, so that the middle part is actually the Y axis
    /// of the original document scaled to fit the canvas.
    /// </summary>
    private class ErrorStripeSpacer : Border
    {
      #region Setup

      /// <summary>
      /// Null background and border brushes let the panel's themed background show through.
      /// </summary>
      public ErrorStripeSpacer(double height, Dock dock)
      {
        SnapsToDevicePixels = true;
        HorizontalAlignment = HorizontalAlignment.Stretch;
        Height = height;
        Background = null;
        BorderBrush = null;
        AvalonEx.Dock(this, dock);
      }

      #endregion
    }

    /// <summary>
    /// Keeps one GeometryGroup per marker colour. RenderNow fills the groups with rectangles sized
    /// to the current RenderSize. OnRender stretches them vertically by myScaleRatio until the next
    /// RenderNow.
    /// </summary>
    private class ErrorStripeMarkerBar : Canvas
    {
      private readonly SyntaxEditorErrorStripeControl myErrorStripe;

      /// <summary>
      /// Entries are never removed; RenderNow only empties them, so a colour seen once keeps an
      /// empty group.
      /// </summary>
      private readonly Dictionary<EitherColor, GeometryGroup> myGeometryGroups =
        new Dictionary<EitherColor, GeometryGroup>();

      /// <summary>
      /// RenderSize at the last RenderNow, the height the geometry was built for.
      /// </summary>
      private Size? myPreviousRenderSize;
      private double myScaleRatio = 1.0;

      public ErrorStripeMarkerBar([NotNull] SyntaxEditorErrorStripeControl errorStripe)
      {
        if (errorStripe == null) throw new ArgumentNullException("errorStripe");
        myErrorStripe = errorStripe;

        // Style
        SnapsToDevicePixels = true;
        HorizontalAlignment = HorizontalAlignment.Stretch;
      }

      /// <summary>
      /// Expects MarkersToShow in ascending Position order: the scan stops at the first marker
      /// below the pointer, so any marker listed after it is never found.
      /// </summary>
      public ErrorStripeMarker? GetMarkerForY(double mouseY)
      {
        if (myErrorStripe.MarkersToShow.Value == null) return null;
        foreach (ErrorStripeMarker marker in myErrorStripe.MarkersToShow.Value)
        {
          // With ActualHeight 400 and Position 0.25 this gives canvas y=100; it matches the
          // stretched drawing because myScaleRatio maps the build height onto the current height.
          double markerCanvasY = GetCanvasY(marker.Position);
          if (markerCanvasY - 1 <= mouseY && mouseY <= markerCanvasY + ERROR_LINE_HEIGHT)
            return marker;
          if (markerCanvasY > mouseY)
            break;
        }
        return null;
      }

      #region Rendering

      /// <summary>
      ///  Renders the error stripe <paramref name="markers"/> to the markers canvas.
      /// </summary>
      /// <param name="markers">Error stripe markers to render to the markers canvas</param>
      public void RenderNow(IEnumerable<ErrorStripeMarker> markers)
      {
        try
        {
          // The geometry is rebuilt at the current size, so no stretch is needed until the next
          // arrange at a different height.
          myScaleRatio = 1;
          myPreviousRenderSize = RenderSize;
          foreach (var entry in myGeometryGroups) entry.Value.Children.Clear();
          if (markers == null) return;

          foreach (ErrorStripeMarker marker in markers)
          {
            var geometryGroup =
              myGeometryGroups.GetOrCreateValue(marker.Color, () => new GeometryGroup());

            double canvasPositionY = GetCanvasY(marker.Position);
            double positionX = ERROR_LINE_GAP;
            double width = RenderSize.Width - 2 * ERROR_LINE_GAP;

            // A two-colour marker is split: the left half uses SecondColor and the right half uses
            // Color. With width 17, width becomes floor(11/2)=5, the left rectangle is at x=3 and
            // the right one at x=17-3-5=9.
            if (!marker.SecondColor.Equals(marker.Color))
            {
              width = Math.Floor(width / 2);
              GeometryGroup geometryGroup2 =
                myGeometryGroups.GetOrCreateValue(marker.SecondColor, () => new GeometryGroup());
              var primaryRectangle = new RectangleGeometry(new Rect(positionX, canvasPositionY, width, ERROR_LINE_HEIGHT));
              geometryGroup2.Children.Add(primaryRectangle);
              positionX = RenderSize.Width - ERROR_LINE_GAP - width;
            }

            var rectangle = new RectangleGeometry(new Rect(positionX, canvasPositionY, width, ERROR_LINE_HEIGHT));
            geometryGroup.Children.Add(rectangle);
          }
        }
        catch (Exception e)
        {
          Logger.LogException(e);
        }

        InvalidateVisual();
      }

      protected override void OnRender(DrawingContext dc)
      {
        try
        {
          Lifetimes.Using(lifetime =>
          {
            var renderRect = new Rect(RenderSize);
            // The whole bar is painted with the panel's background brush first, so markers sit on
            // the themed colour.
            dc.DrawRectangle(myErrorStripe.Background, /* fill */ null, renderRect);
            // Scales only the y axis by the ratio computed in ArrangeOverride.
            var trans = new ScaleTransform(1, myScaleRatio);

            // The push happens now, and the matching Pop is tied to the lifetime that
            // Lifetimes.Using ends.
            lifetime.AddBracket(() => dc.PushTransform(trans), () => dc.Pop());
            foreach (KeyValuePair<EitherColor, GeometryGroup> pair in myGeometryGroups)
            {
              EitherColor backColor = myErrorStripe.BackgroundColor;
              // Each group's colour is passed through GetContrastedForeground against the current
              // background before drawing.
              var foreColor = new EitherColor(ColorManagement.GetContrastedForeground(backColor.GDIColor, pair.Key.GDIColor,
                0.1, 0.02, 0.66));
              dc.DrawGeometry(new SolidColorBrush(foreColor.WpfColor), null, pair.Value);
            }
          });
        }
        catch (Exception exception)
        {
          Logger.LogException(exception);
        }
      }

      protected override Size ArrangeOverride(Size arrangeSize)
      {
        // Publishes the arranged height to the MarkerBarHeight property on every arrange.
        myErrorStripe.MarkerBarHeight.Value = (int) arrangeSize.Height;
        // Falls back to 1 when there has been no RenderNow yet or its height was 0, which avoids a
        // division by zero.
        double height = (myPreviousRenderSize != null && myPreviousRenderSize.Value.Height > 0)
          ? myPreviousRenderSize.Value.Height
          : 1.0;
        // Built at 400 and now arranged at 500, the ratio is 1.25, so a bar built at y=100 is
        // drawn at y=125.
        myScaleRatio = arrangeSize.Height/height;
        return base.ArrangeOverride(arrangeSize);
      }

      #endregion

      #region Mouse handling

      protected override void OnQueryCursor(QueryCursorEventArgs args)
      {
        double y = args.GetPosition(this).Y;
        args.Cursor =
          GetMarkerForY(y).HasValue
            ? Cursors.Hand
            : Cursors.Arrow;
      }

      protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
      {
        Point point = args.GetPosition(this);
        ErrorStripeMarker? marker = GetMarkerForY(point.Y);
        if (marker != null)
        {
          myErrorStripe.MarkerClicked.Fire(marker.Value);
          return;
        }
        // Fired only when no marker is under the click, with the clamped document position of the
        // click.
        myErrorStripe.MarkerBarClicked.Fire(GetDocumentPosition(point.Y));
      }

      // returns the document Y position in the range [0,1]
      private double GetDocumentPosition(double y)
      {
        // The point is in the arranged height, which already holds the stretch of the markers
        // built at an earlier size. Result is clamped to [0,1].
        double docY = y/ActualHeight;
        // y=-5 gives 0 and y above ActualHeight gives 1; with ActualHeight 0 the quotient is NaN
        // or infinity, which yields 0 or 1.
        return docY >= 0 ? (docY <= 1 ? docY : 1) : 0;
      }

      // Transforms given document position to the local Y position in the marker canvas.
      private double GetCanvasY(double docPosition)
      {
        // Position 0.5 with ActualHeight 442 gives 221; the result is clamped to [0,
        // ActualHeight], and a NaN position falls through to 0.
        double canvasY = Math.Round(docPosition*ActualHeight);
        return canvasY >= 0 ? (canvasY <= ActualHeight ? canvasY : ActualHeight) : 0;
      }

      #endregion
    }
  }

  /// <summary>
  /// Adds only a null check on the lifetime; all error-stripe behaviour comes from
  /// WpfErrorStripeControl.
  /// </summary>
  internal class SyntaxEditorErrorStripeControlNew : WpfErrorStripeControl
  {
    public SyntaxEditorErrorStripeControlNew([NotNull] Lifetime parentLifetime)
      : base(parentLifetime)
    {
      if (parentLifetime == null) throw new ArgumentNullException("parentLifetime");
    }
  }
}
