/*
 * Adapts the SyntaxEditor view to ITextControlScrolling. The visible document range is published
 * as a guarded, read-only property that is refreshed after each text area layout. ScrollTo works
 * out a line offset from the target position and sets the view's first visible position from it.
 * The layout handler is attached and detached with the text control's lifetime, and only this
 * class holds the token that can write the properties.
 */
using System;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.UI.RichText;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using JetBrains.TextControl;
using JetBrains.TextControl.Coords;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

using JetBrains.Threading;
using JetBrains.Application;
using PropertyValidatorFluent = JetBrains.DataFlow.PropertyValidatorFluent;


namespace JetBrains.Standalone.TextControl.TextControl
{
  using ReadonlyToken = StandardPreconditions.ReadonlyToken;
  using Graphics = JetBrains.TextControl.Graphics;
  internal class SyntaxEditorTextControlScrolling : ITextControlScrolling
  {
    /// <summary>
    /// Write token for both properties; code outside this class can read and subscribe to them but
    /// not set them.
    /// </summary>
    private static readonly ReadonlyToken OurReadonlyToken = new ReadonlyToken("ActiProTextControlScrolling");

    private readonly SyntaxEditorTextControl myTextControl;
    private readonly IShellLocks myLocks;
    private readonly IProperty<TextControlPosRange> myViewportRange;
    private readonly IProperty<Graphics.Rect> myViewportRect;

    public SyntaxEditorTextControlScrolling(
      [NotNull] SyntaxEditorTextControl textControl,
      [NotNull] IShellLocks locks)
    {
      if (textControl == null) throw new ArgumentNullException("textControl");
      if (locks == null) throw new ArgumentNullException("locks");
      
      myTextControl = textControl;
      myLocks = locks;

      // Starts as a 1x1 rectangle at the default point, guarded by the shell locks.
      myViewportRect =
        new Property<Graphics.Rect>(myTextControl.Lifetime, "ActiProTextControlScrolling::ViewportRect",
                                    new Graphics.Rect(new Graphics.PointEx(),
                                                      new Graphics.Size(new Graphics.Width(1), new Graphics.Height(1))))
          .EnsureGuarded(locks).EnsureReadonly(OurReadonlyToken);

      // The initial value comes from TextControlPosRange.FromDocRange on the text control and is
      // replaced when the first layout event runs.
      myViewportRange = new Property<TextControlPosRange>(myTextControl.Lifetime, "ActiProTextControlScrolling::ViewportRange", 
        TextControlPosRange.FromDocRange(myTextControl))
        .EnsureGuarded(locks).EnsureReadonly(OurReadonlyToken);

      // AddBracket subscribes now and unsubscribes when the lifetime ends, so the handler never
      // runs against a torn-down control.
      myTextControl.Lifetime.AddBracket(
        () => { myTextControl.EditorView.TextAreaLayout += EditorView_OnTextAreaLayout; },
        () => { myTextControl.EditorView.TextAreaLayout -= EditorView_OnTextAreaLayout; });
    }

    private void EditorView_OnTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs args)
    {
      // The update runs now if the read lock can be taken, otherwise later; VisibleViewLines is
      // read inside the lambda, so a queued run sees the view as it is then.
      myLocks.ExecuteOrQueueReadLock("ActiProTextControlScrolling::EditorView_OnTextAreaLayout", () =>
        {
          var range = args.View.VisibleViewLines.SnapshotRange;
          // SyntaxEditor line and character are cast to typed document line and column values,
          // then turned into text-control coordinates; the end position gets the same treatment.
          var textStart =
            TextControl.Coords.FromDocLineColumn(
              new DocumentModel.DocumentCoords((Int32<DocumentModel.DocLine>)range.StartPosition.Line, (Int32<DocumentModel.DocColumn>)range.StartPosition.Character));
          var textEnd =
            TextControl.Coords.FromDocLineColumn(
              new DocumentModel.DocumentCoords((Int32<DocumentModel.DocLine>)range.EndPosition.Line, (Int32<DocumentModel.DocColumn>)range.EndPosition.Character));
          TextControlPosRange textCtrlRange = new TextControlPosRange(textStart, textEnd);
          myViewportRange.SetValue(textCtrlRange, OurReadonlyToken);
        });
    }

    public void ScrollTo(Graphics.PointEx ptCanvas)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The offset is the number of lines between the new first visible line and the target, so -n
    /// leaves the target n lines below the top. For example, CenterOfView with 20 fully visible
    /// lines gives -10.
    /// </summary>
    public void ScrollTo(ITextControlPos position, TextControlScrollType scrollType)
    {
      IEditorView view = myTextControl.EditorView;
      // Every offset is scaled by this count, which can be zero.
      int fullyVisibleCount = view.VisibleViewLines.FullyVisibleCount;

      TextPosition ptPos = position.ToActiproTextPosition();

      // in line offset from current visible range
      var inLineOffset = 0;

      switch (scrollType)
      {
        case TextControlScrollType.MinDistanceToViewEdge:
          // Keeps one line of context above the target.
          inLineOffset = -1;
          break;
        case TextControlScrollType.CenterOfView:
          inLineOffset = -fullyVisibleCount / 2;
          break;
        case TextControlScrollType.BottomOfView:
          // Multiplies before dividing, so with 20 lines this gives -60 / 4 = -15.
          inLineOffset = -fullyVisibleCount * 3 / 4;
          break;
        case TextControlScrollType.TopOfView:
          // With 20 lines this gives -5.
          inLineOffset = -fullyVisibleCount / 4;
          break;
        case TextControlScrollType.MakeCaretVisible:
        case TextControlScrollType.UseMargins:
        case TextControlScrollType.TopVisible:
        case TextControlScrollType.BottomVisible:
          // These types depend on where the target line sits right now.
          IEditorViewLine line = view.GetViewLine(ptPos);
          switch (line.Visibility)
          {
            case TextViewLineVisibility.Invisible:
              // The first line gets offset 0, since nothing lies above it.
              if (!line.IsFirstLine)
                inLineOffset = -1;
              break;
            case TextViewLineVisibility.PartiallyVisible:
              // A partially visible line is taken to be at the bottom, so the view starts that many
              // lines back from the target and brings it up from the bottom edge.
              inLineOffset = fullyVisibleCount > 0 ? -(fullyVisibleCount - 1) : 0;
              break;
            case TextViewLineVisibility.Visible:
              // The caret is already on screen, so the view stays put.
              if (scrollType == TextControlScrollType.MakeCaretVisible)
                return;
              // A target on the top row is given one line of context unless TopVisible asks for it
              // there. A target on the last fully visible row gets -(n-1), which the halving below
              // cuts in two: with 10 lines, -9 becomes -4, so the target ends 4 lines below the
              // top. Any other visible line returns without scrolling.
              if (line.StartOffset == view.VisibleViewLines[0].StartOffset
                  && scrollType != TextControlScrollType.TopVisible)
                inLineOffset = -1;
              else if (fullyVisibleCount > 0 && line.StartOffset == view.VisibleViewLines[fullyVisibleCount - 1].StartOffset
                       && scrollType != TextControlScrollType.BottomVisible)
                inLineOffset = -(fullyVisibleCount - 1);
              else
                return;
              break;
          }
          break;
        default:
          // Any enum value not listed above is rejected.
          throw new InvalidOperationException("Unknown text scroll type " + scrollType);
      }

      // With no fully visible lines, the offset is dropped. An offset that would push the target
      // to the very edge is halved. For example, with 4 lines an offset of -3 becomes -1.
      if (fullyVisibleCount == 0)
        inLineOffset = 0;
      else if (Math.Abs(inLineOffset) >= fullyVisibleCount - 1)
      {
        // try to ensure that the target line is visible
        inLineOffset /= 2;
      }

      // The new top is found by moving inLineOffset lines from the target position.
      view.FirstVisiblePosition = view.PositionFinder.GetPositionForLineDelta(ptPos, inLineOffset, true, false);
    }


    public ITextControl TextControl
    {
      get { return myTextControl; }
    }

    /// <summary>
    /// Follows the editor's layout events and is written only through OurReadonlyToken.
    /// </summary>
    public IProperty<TextControlPosRange> ViewportRange
    {
      get { return myViewportRange; }
    }

    public IProperty<Graphics.Rect> ViewportRect
    {
      get { return myViewportRect; }
    }
  }
}
