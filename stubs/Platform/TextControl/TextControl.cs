// Stand-in for the host platform's text control contracts: the control, its parts, creation parameters, preferences and registry.
using System;
using System.Linq;
using System.Windows;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.DataContext;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Coords;
using JetBrains.TextControl.ErrorStripe;
using JetBrains.UI;
using JetBrains.UI.WindowManagement;

namespace JetBrains.TextControl
{
  public interface ITextControl
  {
    Lifetime Lifetime { get; }
    IDocument Document { get; }
    ITextControlCaret Caret { get; }
    ITextControlCoords Coords { get; }
    ITextControlScrolling Scrolling { get; }
    ITextControlSelection Selection { get; }
    ITextControlWindow Window { get; }
    ITextControlOptions Options { get; }
    bool IsReadOnly { get; }
    bool IsDisposed { get; }
    ErrorStripeIndicatorState ErrorStripeIndicatorState { get; set; }
    event EventHandler<EventArgs<ITextControl>> BeforeDispose;
  }

  public interface IWpfTextControl : ITextControl
  {
    UIElement Element { get; }
  }

  public enum CaretVisualPlacement { DontScroll, Generic }

  public interface ITextControlCaret
  {
    IProperty<ITextControlPos> Position { get; }
    ITextControlPos PositionValue { get; }
    void MoveTo(ITextControlPos position, CaretVisualPlacement visualPlacement);
    void EnsureVisible();
  }

  public interface ITextControlSelection
  {
    // The selected ranges; an empty range at the caret when nothing is selected.
    IProperty<System.Collections.Generic.IList<TextControlPosRange>> Ranges { get; }
    void SetRanges(TextControlPosRange[] ranges);
    void RemoveSelection(bool collapseToAnchor);
  }

  public enum TextControlScrollType { MinDistanceToViewEdge, CenterOfView, BottomOfView, TopOfView, MakeCaretVisible, UseMargins, TopVisible, BottomVisible }

  public interface ITextControlScrolling
  {
    ITextControl TextControl { get; }
    IProperty<TextControlPosRange> ViewportRange { get; }
    IProperty<Graphics.Rect> ViewportRect { get; }
    void ScrollTo(Graphics.PointEx canvasPoint);
    void ScrollTo(ITextControlPos position, TextControlScrollType scrollType);
  }

  public interface ITextControlWindow
  {
    ITextControl TextControl { get; }
    WindowFrame Frame { get; }
    IProperty<bool> IsFocused { get; }
    IProperty<bool> IsVisibleOnScreen { get; }
    ISignal<EventArgs<ITextControl>> Keyboard { get; }
    ISignal<TextControlMouseEventArgs> MouseDown { get; }
    ISignal<TextControlMouseEventArgs> MouseMove { get; }
    ISignal<TextControlMouseEventArgs> MouseUp { get; }
    IAnchoringRect CreateViewportAnchor(Lifetime lifetime);
    void Focus();
    void Show();
  }

  public interface ITextControlOptions
  {
    bool ReadOnly { get; set; }
    int TabSize { get; set; }
    bool WordWrap { get; set; }
    bool LineNumbers { get; set; }
    bool WhiteSpaces { get; set; }
    bool VerticalScrollbar { get; set; }
    bool HorizontalScrollbar { get; set; }
    bool ZoomControl { get; set; }
    bool CurrentLineHighlighting { get; set; }
  }

  public class CaretMovedEventArgs : System.EventArgs
  {
    public CaretMovedEventArgs(ITextControl textControl, ITextControlPos oldPosition, ITextControlPos newPosition)
    {
      TextControl = textControl;
      OldPosition = oldPosition;
      NewPosition = newPosition;
    }

    public ITextControl TextControl { get; private set; }
    public ITextControlPos OldPosition { get; private set; }
    public ITextControlPos NewPosition { get; private set; }
  }

  public class TextControlMouseEventArgs : System.EventArgs
  {
    public TextControlMouseEventArgs(ITextControl textControl, ITextControlPos position)
    {
      TextControl = textControl;
      Position = position;
    }

    public ITextControl TextControl { get; private set; }
    public ITextControlPos Position { get; private set; }

    // Null unless the mouse pointer is over the control's element; the position comes from the screen point.
    public static TextControlMouseEventArgs FromCurrentPositionAndStateIfOverTextControl(ITextControl textControl)
    {
      var wpfTextControl = textControl as IWpfTextControl;
      if (wpfTextControl == null || !wpfTextControl.Element.IsMouseOver) return null;
      return new TextControlMouseEventArgs(textControl, textControl.Coords.FromScreen(System.Windows.Forms.Control.MousePosition));
    }
  }

  public interface ITextControlsZone { }

  // What the creator hands to its base; the host would pick the rendering with it.
  public interface ITextControlGraphicsProvider { }

  [SettingsKey(typeof(EnvironmentSettings), "Text control settings")]
  public class TextControlSettings
  {
    [SettingsEntry(false, "Highlight current line")]
    public bool HighlightCurrentLine;
  }

  // The text controls alive in the shell.
  [ShellComponent]
  public class RunningTextControls
  {
    public RunningTextControls(Lifetime lifetime) { TextControls = new CollectionEvents<ITextControl>(lifetime, "RunningTextControls"); }
    public CollectionEvents<ITextControl> TextControls { get; private set; }
  }

  // Each value is a nullable preference: null means "not set here".
  public class TextControlPreferences
  {
    public readonly IProperty<bool?> HighlightCurrentLine = new Property<bool?>("HighlightCurrentLine", null);
    public readonly IProperty<bool?> WrapLongLines = new Property<bool?>("WrapLongLines", null);
    public readonly IProperty<bool?> ShowLineNumbers = new Property<bool?>("ShowLineNumbers", null);
    public readonly IProperty<bool?> ShowWhiteSpaces = new Property<bool?>("ShowWhiteSpaces", null);
    public readonly IProperty<bool?> ShowHorizontalScrollbar = new Property<bool?>("ShowHorizontalScrollbar", null);
    public readonly IProperty<bool?> ShowVerticalScrollbar = new Property<bool?>("ShowVerticalScrollbar", null);
    public readonly IProperty<bool?> ShowZoomControl = new Property<bool?>("ShowZoomControl", null);

    internal IProperty<bool?>[] All
    {
      get { return new[] { HighlightCurrentLine, WrapLongLines, ShowLineNumbers, ShowWhiteSpaces, ShowHorizontalScrollbar, ShowVerticalScrollbar, ShowZoomControl }; }
    }
  }

  public interface ITextControlSchemeManager
  {
    TextControlPreferences GetDefaultPreferences();
    TextControlPreferences GetEffectivePreferences(TextControlPreferences preferences);
  }

  public interface ICreateTextControlParams
  {
    IDocument Document { get; }
    WindowFrame Frame { get; }
    // Null means the defaults of the scheme manager.
    TextControlPreferences Preferences { get; }
    bool ReadOnly { get; }
  }

  public class CreateTextControlParams<TTextControl> : ICreateTextControlParams where TTextControl : class, ITextControl
  {
    public CreateTextControlParams(IDocument document, WindowFrame frame)
    {
      Document = document;
      Frame = frame;
    }

    public IDocument Document { get; private set; }
    public WindowFrame Frame { get; private set; }
    public TextControlPreferences Preferences { get; set; }
    public bool ReadOnly { get; set; }
  }

  public abstract class TextControlCreator
  {
    protected readonly Lifetime myLifetime;
    protected readonly IComponentContainer myComponentContainer;
    protected readonly IShellLocks myShellLocks;

    protected TextControlCreator(Lifetime lifetime, IComponentContainer componentContainer, ITextControlGraphicsProvider graphicsProvider,
      IShellLocks shellLocks, RunningTextControls runningTextControls)
    {
      myLifetime = lifetime;
      myComponentContainer = componentContainer;
      myShellLocks = shellLocks;
    }

    // The base knows no parameter kinds of its own.
    public virtual TTextControl CreateTextControl<TTextControl>(CreateTextControlParams<TTextControl> param) where TTextControl : class, ITextControl
    {
      throw new NotSupportedException("No text control can be created for parameters of type " + param.GetType().FullName);
    }
  }
}

namespace JetBrains.TextControl.UIParts
{
  // Creates the control as a child of the frame's element.
  public class CreateInPlaceTextControlParams : CreateTextControlParams<IWpfTextControl>
  {
    public CreateInPlaceTextControlParams(Lifetime lifetime, IDocument document, WindowFrame frame) : base(document, frame) { Lifetime = lifetime; }
    public Lifetime Lifetime { get; private set; }
  }
}

namespace JetBrains.TextControl.DataContext
{
  public static class TextControlDataConstants
  {
    public static readonly DataConstant<ITextControl> TEXT_CONTROL = new DataConstant<ITextControl>("TEXT_CONTROL");
  }
}
