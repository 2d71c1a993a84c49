using System;
using System.Windows;

using JetBrains.Application.Interop.NativeHook;
using JetBrains.DataFlow;
using JetBrains.Threading;
using JetBrains.TextControl;
using JetBrains.UI.WindowManagement;
using JetBrains.Application;
using JetBrains.UI;
using JetBrains.UI.Avalon.Tooltips;
using JetBrains.UI.PopupWindowManager;
using JetBrains.Annotations;
using JetBrains.UI.RichText;
using JetBrains.UI.Tooltips;
using JetBrains.Util;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// Exposes focus, visibility, keyboard and mouse signals for the editor's visual element. The
  /// signals are forwarded from the text control and live as long as it does.
  /// </summary>
  internal class SyntaxEditorTextControlWindow : ITextControlWindow
  {
    private readonly SyntaxEditorTextControl myTextControl;
    private readonly WindowFrame myFrame;
    private readonly IWindowsHookManager myHookman;
    /// <summary>
    /// The UI focus event writes to this property. The value then reaches myIsFocusedGuarded
    /// through a flow that depends on the dispatcher mode.
    /// </summary>
    private readonly IProperty<bool> myIsFocusedUnguarded;
    private readonly IProperty<bool> myIsFocusedGuarded;
    private readonly IProperty<bool> myIsVisibleOrFocusedGuarded;
    private readonly ISignal<EventArgs<ITextControl>> myKeyboard;
    private readonly ISignal<TextControlMouseEventArgs> myMouseDown;
    private readonly ISignal<TextControlMouseEventArgs> myMouseMove;
    private readonly ISignal<TextControlMouseEventArgs> myMouseUp;
    private static readonly StandardPreconditions.ReadonlyToken ReadonlyToken = new StandardPreconditions.ReadonlyToken("TextControlWindowBase");

    public SyntaxEditorTextControlWindow(
      [NotNull] SyntaxEditorTextControl textControl,[NotNull] IThreading threading, [NotNull] WindowFrame frame, [NotNull] IWindowsHookManager hookman)
    {
      if (textControl == null) throw new ArgumentNullException("textControl");
      if (threading == null) throw new ArgumentNullException("threading");
      if (frame == null) throw new ArgumentNullException("frame");
      if (hookman == null) throw new ArgumentNullException("hookman");

      myTextControl = textControl;
      myFrame = frame;
      myHookman = hookman;

      myIsFocusedUnguarded = new Property<bool>("ActiProTextControlWindow::IsFocused.Unguarded");
      // Safe to use Property here as we're only updating the value on the main thread
      myIsFocusedGuarded = new Property<bool>(textControl.Lifetime, "ActiProTextControlWindow::IsFocused").EnsureReadonly(ReadonlyToken).EnsureGuarded(textControl.Lifetime, threading);
      myIsVisibleOrFocusedGuarded = new Property<bool>(textControl.Lifetime, "ActiProTextControlWindow::IsVisibleOrFocused").EnsureReadonly(ReadonlyToken).EnsureGuarded(textControl.Lifetime, threading);

      myKeyboard = new Signal<EventArgs<ITextControl>>(textControl.Lifetime, "ActiProTextControlWindow::Keyboard");
      myMouseDown = new Signal<TextControlMouseEventArgs>(textControl.Lifetime, "ActiProTextControlWindow::MouseDown");
      myMouseMove = new Signal<TextControlMouseEventArgs>(textControl.Lifetime, "ActiProTextControlWindow::MouseMove");
      myMouseUp = new Signal<TextControlMouseEventArgs>(textControl.Lifetime, "ActiProTextControlWindow::MouseUp");

      textControl.Keyboard.FlowInto(textControl.Lifetime, myKeyboard);
      textControl.MouseDown.FlowInto(textControl.Lifetime, myMouseDown);
      textControl.MouseMove.FlowInto(textControl.Lifetime, myMouseMove);
      textControl.MouseUp.FlowInto(textControl.Lifetime, myMouseUp);

      // The focus event handler is detached when the text control's lifetime ends.
      textControl.Lifetime.AddAction(UnSubscribeToTextControlEvent);

      SubscribeToTextControlEvent(threading);
    }

    private FrameworkElement MyElement
    {
      get { return myTextControl.VisualElement; }
    }
    private void OnGetJetTooltip(object sender, GetJetTooltipEventArgs argsTooltipForAvalon)
    {
      argsTooltipForAvalon.Handled = true;
      var richText = new RichText("Hint!!!");
      var rectangle = new Rect(0, 0, MyElement.ActualWidth, MyElement.ActualHeight);
      var toolTipInfo = new TooltipInfo(richText, rectangle);
      argsTooltipForAvalon.SetTooltip(MyElement, toolTipInfo);
    }

    private void SubscribeToTextControlEvent(IThreading invocator)
    {
      // IsVisibleOnScreen reports true when the frame is visible on screen or the control has
      // focus.
      PropertyBinding.Create2(myTextControl.Lifetime, myIsFocusedGuarded, myFrame.IsVisibleOnScreen, myIsVisibleOrFocusedGuarded, (isFocused, isFrameVisible) => isFocused || isFrameVisible, ReadonlyToken);

      // This must run on the dispatcher thread. When async behaviour is prohibited, the focus
      // value flows synchronously. Otherwise it is handed to the reentrancy guard and the current
      // value is not replayed.
      invocator.Dispatcher.AssertAccess();
      if (invocator.Dispatcher.IsAsyncBehaviorProhibited)
        myIsFocusedUnguarded.FlowIntoReadonly(myTextControl.Lifetime, myIsFocusedGuarded, ReadonlyToken);
      else
        myIsFocusedUnguarded.FlowIntoGuarded_NoReplay(myTextControl.Lifetime, myIsFocusedGuarded, invocator.ReentrancyGuard, ReadonlyToken);

      MyElement.IsKeyboardFocusWithinChanged += Element_OnIsKeyboardFocusWithinChanged;
    }

    private void UnSubscribeToTextControlEvent()
    {
      MyElement.IsKeyboardFocusWithinChanged -= Element_OnIsKeyboardFocusWithinChanged;
    }

    private void Element_OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      bool focused = (bool) e.NewValue;
      // We are on the UI thread, so it's safe to use the unguarded Property and FlowIntoReadonly
      myIsFocusedUnguarded.SetValue(focused, ReadonlyToken);

      var debugInfo = MyElement.Tag as TextControlDebugInfo;
      if (debugInfo != null)
        debugInfo.LogFocusState(focused, myTextControl.VisualElement);
    }

    public IAnchoringRect CreateViewportAnchor(Lifetime lifetime)
    {
      // A disposed control gets an empty static rect instead of being anchored to its visual
      // element.
      return myTextControl.IsDisposed 
        ? (IAnchoringRect)new StaticAnchoringRect(lifetime, new Rect()) 
        : new AvalonAnchoringRect(lifetime, MyElement, myHookman);
    }

    public void Focus()
    {
      MyElement.Focus();
    }

    public void Show()
    {
      // Showing the window is done by asking the frame to switch to it, not by changing visibility
      // directly.
      myFrame.SwitchToFrameRequested.Fire();
    }

    /// <summary>
    /// <para>Gets the edit frame of this window. This should never be <c>null</c>.</para>
    /// </summary>
    public WindowFrame Frame
    {
      get { return myFrame; }
    }

    /// <summary>
    /// <para>Gets a boolean value indicating whether this window is the currently focused document window.</para>
    /// </summary>
    /// <value>
    /// <para><c>True</c> if this window or any of its visual children have keyboard focus, else <c>false</c>.</para>
    /// </value>
    /// <remarks>
    /// <para>This property is safe to access on any thread.</para>
    /// </remarks>
    public IProperty<bool> IsFocused
    {
      get { return myIsFocusedGuarded; }
    }

    /// <summary>
    /// This is true when the frame is on screen or the control is focused, not on-screen visibility
    /// alone.
    /// </summary>
    public IProperty<bool> IsVisibleOnScreen
    {
      get { return myIsVisibleOrFocusedGuarded; }
    }

    /// <summary>
    /// <para>Gets a signal that fires in response to <c>WM_KEYDOWN</c>, <c>WM_KEYUP</c> and other key related window messages.</para>
    /// </summary>
    /// <remarks>
    /// <para>This property is safe to access and the signal may fire on any thread.</para>
    /// </remarks>
    public ISignal<EventArgs<ITextControl>> Keyboard
    {
      get { return myKeyboard; }
    }

    /// <summary>
    /// <para>Gets a signal that fires in response to when the mouse is pressed, fires <see cref="T:JetBrains.TextControl.TextControlMouseEventArgs"/>.</para>
    /// </summary>
    public ISignal<TextControlMouseEventArgs> MouseDown
    {
      get { return myMouseDown; }
    }

    /// <summary>
    /// <para>Gets a signal that fires when the mouse moves over the control, fires <see cref="T:JetBrains.TextControl.TextControlMouseEventArgs"/>.</para>
    /// </summary>
    public ISignal<TextControlMouseEventArgs> MouseMove
    {
      get { return myMouseMove; }
    }

    /// <summary>
    /// <para>Gets a signal that fires when the mouse is released, fires <see cref="T:JetBrains.TextControl.TextControlMouseEventArgs"/>.</para>
    /// </summary>
    public ISignal<TextControlMouseEventArgs> MouseUp
    {
      get { return myMouseUp; }
    }

    public ITextControl TextControl
    {
      get { return myTextControl; }
    }
  }
} 
