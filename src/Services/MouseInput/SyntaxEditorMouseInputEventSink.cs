/*
 * Forwards move, down and up mouse events from the editor view to the text control attached to
 * that view. The other notifications do nothing. Each forward looks up the control in the view's
 * properties and sends arguments only when the pointer is currently over the control.
 */
using System;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.TextControl;
using JetBrains.Util.Logging;
using ITextView = ActiproSoftware.Windows.Controls.SyntaxEditor.ITextView;

namespace JetBrains.Standalone.TextControl.TextControl.Services.MouseInput
{
  public class SyntaxEditorMouseInputEventSink : IEditorViewMouseInputEventSink
  {
    public void NotifyMouseMove(IEditorView view, MouseEventArgs ea)
    {
      WithTextControlMouseEventArgs(view, (control, args) => control.MouseMove.Fire(args));
    }
    
    public void NotifyMouseDown(IEditorView view, MouseButtonEventArgs ea)
    {
      WithTextControlMouseEventArgs(view, (control, args) => control.MouseDown.Fire(args));
    }

    public void NotifyMouseUp(IEditorView view, MouseButtonEventArgs ea)
    {
      WithTextControlMouseEventArgs(view, (control, args) => control.MouseUp.Fire(args));
    }
    
    /// <summary>
    /// Enter, hover, leave and wheel are not forwarded to the text control.
    /// </summary>
    public void NotifyMouseEnter(IEditorView view, MouseEventArgs ea)
    {
    }

    public void NotifyMouseHover(IEditorView view, MouseEventArgs ea)
    {
    }

    public void NotifyMouseLeave(IEditorView view, MouseEventArgs ea)
    {
    }

    public void NotifyMouseWheel(IEditorView view, MouseWheelEventArgs ea)
    {
    }

    /// <summary>
    /// Events are dropped when the view has no attached control or the pointer is not over it. The
    /// event arguments passed in are ignored, because position and state are read afresh.
    /// </summary>
    private void WithTextControlMouseEventArgs(IEditorView view, Action<SyntaxEditorTextControl, TextControlMouseEventArgs> action)
    {
      // Logger.Catch keeps an exception from a handler from reaching the editor's input pipeline.
      Logger.Catch(() =>
      {
        SyntaxEditorTextControl control;
        if (((ITextView)view).Properties.TryGetValue(typeof (SyntaxEditorTextControl), out control) && control != null)
        {
          var args = TextControlMouseEventArgs.FromCurrentPositionAndStateIfOverTextControl(control);
          if (args != null)
          {
            action(control, args);
          }
        }
      });
    }
  }
}
