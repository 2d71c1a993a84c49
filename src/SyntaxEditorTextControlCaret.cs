using System;
using JetBrains.Util;
using System.Windows;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.TextControl;
using JetBrains.TextControl.BaseImpl;
using JetBrains.TextControl.Coords;
using JetBrains.TextControl.Impl;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Text;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// Currently our Caret in SyntaxEditor mode acts as a dummy.  It doesn't 
  /// appropriately reflect the SyntaxEditor's actual caret.  
  /// 
  /// We implement the caret class in order to support such features as Rename,
  /// which positions the caret nd selection in response to a command.
  /// 
  /// This implementation listens to the SyntaxEditor's SelectionChanged
  /// event and updates the caret's position in reponse to it.  This is similar
  /// to how the LayoutManager's caret is handled.
  /// </summary>
  internal sealed class SyntaxEditorTextControlCaret : TextControlCaretBase, IDocumentModelChangeListener
  {
    private readonly SyntaxEditorTextControl myTextControl;
    private readonly IShellLocks myLocks;

    /// <summary>
    /// Holds the last document line and column the caret was moved to.
    /// </summary>
    private DocumentCoords myLastPosition;

    public SyntaxEditorTextControlCaret([NotNull] SyntaxEditorTextControl textcontrol, [NotNull] IShellLocks locks)
      : base(textcontrol, locks)
    {
      if (textcontrol == null) throw new ArgumentNullException("textcontrol");
      if (locks == null) throw new ArgumentNullException("locks");

      myTextControl = textcontrol;
      myLocks = locks;
      myLastPosition = default(DocumentCoords);

      // Subscribing inside a lifetime bracket detaches the handler when the text control's
      // lifetime ends.
      myTextControl.Lifetime.AddBracket(() => myTextControl.EditorView.SelectionChanged += EditorView_OnSelectionChanged,
                                        () => myTextControl.EditorView.SelectionChanged -= EditorView_OnSelectionChanged);
    }

    private void EditorView_OnSelectionChanged(object sender, EditorViewSelectionEventArgs e)
    {
      var position = e.CaretPosition.ToTextControlPosition(myTextControl.Coords);
      // SyntaxEditor raises this event outside the shell's read lock, so the update is queued
      // until the lock can be taken.
      myLocks.ExecuteOrQueueReadLock("CaretMoved", () => VirtualCaretMoveTo(position));
    }

    private void VirtualCaretMoveTo(ITextControlPos position)
    {
      using (myTextControl.StartChange())
      {
        // The empty action skips moving the SyntaxEditor caret, because this change came from that
        // caret.
        myTextControl.CurrentChange.CaretChange = UpdateCaretPosition(position.ToDocLineColumn(), () => { });
      }
    }

    /// <summary>
    /// We make MoveToCore a sync method that performs the caret update directly
    /// to circumvent the threading issues described in MoveToAsync (see TextControlCaretBase).
    /// Plus, we cannot easily notify about the caret change event with MoveToAsync.
    /// </summary>
    /// <param name="position">New position to move the caret to</param>
    /// <param name="visualplace">ignored</param>
    public override void MoveTo(ITextControlPos position, CaretVisualPlacement visualplace)
    {
      // The caret change is recorded into CurrentChange, so it must run inside a StartChange
      // scope.
      using (myTextControl.StartChange())
        base.MoveTo(position, visualplace);
    }

    public override void EnsureVisible()
    {
      // Ignore
    }

    protected override void MoveToCore(ITextControlPos position, bool bAdvancedScrollMode)
    {
      myTextControl.CurrentChange.CaretChange = UpdateCaretPosition(position.ToDocLineColumn(), () =>
      {
        // The SyntaxEditor caret is only pushed while the view is active. The model position is
        // updated either way.
        if (myTextControl.EditorView.IsActive)
          myTextControl.SyntaxEditor.Caret.Position = position.ToActiproTextPosition();
      });
    }

    private CaretMovedEventArgs UpdateCaretPosition(DocumentCoords position, Action setCanvasCaret)
    {
      // Callers must hold the reentrancy guard, because this writes Position and CurrentChange.
      myLocks.ReentrancyGuard.AssertGuarded();

      var oldPosition = Position.Value;
      myLastPosition = position;
      // The canvas caret is set before Position is published, so listeners of Position see both
      // carets agree.
      setCanvasCaret();
      Position.SetValue(myTextControl.Coords.FromDocLineColumn(position), myReadonly);
      var newPosition = Position.Value;
      return new CaretMovedEventArgs(myTextControl, oldPosition, newPosition);
    }

    public void BeforeDocumentChange(DocumentChange args)
    {
    }

    public void OnDocumentChange(DocumentChange change, RowModelChangeInfo args)
    {
      // Takes the view's caret (the end of its selection) after an edit: the editor's buffer
      // already holds the edit, and its caret has moved with the text.
      var caretMovedEventArgs = UpdateCaretPosition(
        myTextControl.EditorView.Selection.EndPosition.ToTextControlPosition(myTextControl.Coords).ToDocLineColumn(), () => { });
      myTextControl.CurrentChange.CaretChange = caretMovedEventArgs;
    }
  }
}
