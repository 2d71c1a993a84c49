/*
 * Keeps the SyntaxEditor selection and the base class's single-entry Ranges property in step in
 * both directions. Selection changes made in the editor come in through the SelectionChanged
 * handler. SetRanges and RemoveSelection write Ranges and then push the same range onto the editor
 * view. All writes go through SetRangeCore, which asserts the reentrancy guard and marks the text
 * control's current change as a selection change. A volatile flag mutes the handler while this
 * class sets the editor selection itself, so its own writes do not loop back.
 */
using System;

using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.TextControl;
using JetBrains.TextControl.Coords;
using JetBrains.Util;
using ActiproSoftware.Windows.Controls.SyntaxEditor;


namespace JetBrains.Standalone.TextControl.TextControl
{
  internal class SyntaxEditorTextControlSelection : JetBrains.TextControl.BaseImpl.TextControlSelectionBase
  {
    private readonly SyntaxEditorTextControl myTextcontrol;
    private readonly IShellLocks myLocks;
    /// <summary>
    /// Set only for the duration of SetVisualSelection.
    /// </summary>
    private volatile bool myDisableSelectionHandler;

    public SyntaxEditorTextControlSelection(
      [NotNull] SyntaxEditorTextControl textcontrol,
      [NotNull] IShellLocks locks) : base(textcontrol, locks)
    {
      if (textcontrol == null) throw new ArgumentNullException("textcontrol");
      if (locks == null) throw new ArgumentNullException("locks");

      myLocks = locks;
      myTextcontrol = textcontrol;

      myTextcontrol.Lifetime.AddBracket(
        () => { myTextcontrol.EditorView.SelectionChanged += EditorView_OnSelectionChanged; },
        () => { myTextcontrol.EditorView.SelectionChanged -= EditorView_OnSelectionChanged; });
    }

    private void EditorView_OnSelectionChanged(object sender, EditorViewSelectionEventArgs e)
    {
      if (myDisableSelectionHandler)
        return;

      var selection = e.View.Selection;
      var start = selection.StartPosition.ToTextControlPosition( myTextcontrol.Coords );
      var end = selection.EndPosition.ToTextControlPosition( myTextcontrol.Coords );

      // On the dispatcher thread inside guarded execution, the range is applied at once under a
      // read lock. Otherwise it is queued, using positions already converted from the event.
      if (myLocks.ReentrancyGuard.Dispatcher.CheckAccess() && myLocks.ReentrancyGuard.IsExecuting)
      {
        using (myLocks.UsingReadLock())
          SetRangeCore(new TextControlPosRange(start, end));
      }
      else
      {
        myLocks.ExecuteOrQueueReadLock("ActiProTextControlSelection.OnSelectionChanged", 
          () => SetRangeCore(new TextControlPosRange(start, end)));
      }
    }

    /// <summary>
    /// Collapses to the start or end of the first range, so Ranges must hold at least one entry.
    /// </summary>
    public override void RemoveSelection(bool bCollapseToAnchor)
    {
      var pos = bCollapseToAnchor
        ? Ranges.Value[0].Start
        : Ranges.Value[0].End;
      SetRangeCore(new TextControlPosRange(pos, pos), SetVisualSelection);
    }

    public override void SetRanges(TextControlPosRange[] ranges)
    {
      // The range array is reduced to one anchor and one active position. Min and Max then order
      // them, so the stored range always runs from start to end whatever the selection's
      // direction.
      var pair = JetBrains.TextControl.BaseImpl.TextControlSelectionBase.GetAnchorToActiveSpanForContinuousSelection(ranges);
      var anchor = pair.Item1;
      var active = pair.Item2;

      var start = myTextcontrol.Coords.FromDocOffsetAndVirtual(DocOffsetAndVirtual.Min(anchor, active));
      var end = myTextcontrol.Coords.FromDocOffsetAndVirtual(DocOffsetAndVirtual.Max(anchor, active));

      SetRangeCore(new TextControlPosRange(start,end), SetVisualSelection);
    }

    private void SetVisualSelection(ActiproSoftware.Text.TextPosition start, ActiproSoftware.Text.TextPosition end)
    {
      myDisableSelectionHandler = true;
      myTextcontrol.EditorView.Selection.StartPosition = start;
      myTextcontrol.EditorView.Selection.EndPosition = end;
      myDisableSelectionHandler = false;
    }

    /// <summary>
    /// Callers reacting to the editor pass no callback, since the view already shows that
    /// selection.
    /// </summary>
    private void SetRangeCore(TextControlPosRange textControlPosRange, Action <ActiproSoftware.Text.TextPosition, ActiproSoftware.Text.TextPosition> setVisualSelection = null)
    {
      myLocks.ReentrancyGuard.AssertGuarded();
      // The change scope groups the Ranges update, the change marker and the view update into one
      // change.
      using (myTextcontrol.StartChange())
      {
        Ranges.SetValue(new EquatableList<TextControlPosRange>(new[] { textControlPosRange }), myReadonly);
        myTextcontrol.CurrentChange.SelectionChange = this;

        if(setVisualSelection != null)
          setVisualSelection(textControlPosRange.Start.ToActiproTextPosition(), textControlPosRange.End.ToActiproTextPosition());
      }
    }
  }
}
