using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.TextControl;
using JetBrains.TextControl.Coords;
using JetBrains.UI.ToolWindowManagement;

namespace JetBrains.Standalone.TextControl.TextControl
{
  /// <summary>
  /// Opens the Quick Find tool window for the text control the user was in. Enter in its find box
  /// selects the next occurrence of the typed text after the caret, wrapping to the document start.
  /// </summary>
  [ShellComponent]
  public class QuickFindManager
  {
    [NotNull] private readonly Lifetime myLifetime;
    [NotNull] private readonly IShellLocks myLocks;
    [NotNull] private readonly ToolWindowClass myToolWindowClass;
    [NotNull] private readonly RunningTextControls myRunningTextControls;
    [CanBeNull] private ToolWindowInstance myToolWindowInstance;
    [CanBeNull] private TextBox myFindBox;
    [CanBeNull] private ITextControl myTextControl;

    public QuickFindManager([NotNull] Lifetime lifetime, [NotNull] IShellLocks locks,
      [NotNull] ToolWindowManager toolWindowManager, [NotNull] QuickFindToolWindowDescriptor descriptor,
      [NotNull] RunningTextControls runningTextControls)
    {
      if (lifetime == null) throw new ArgumentNullException("lifetime");
      if (locks == null) throw new ArgumentNullException("locks");
      if (toolWindowManager == null) throw new ArgumentNullException("toolWindowManager");
      if (descriptor == null) throw new ArgumentNullException("descriptor");
      if (runningTextControls == null) throw new ArgumentNullException("runningTextControls");

      myLifetime = lifetime;
      myLocks = locks;
      myToolWindowClass = toolWindowManager.Classes[descriptor];
      myRunningTextControls = runningTextControls;
    }

    /// <summary>
    /// The focused text control is searched, else one visible on screen. The find box is built on
    /// the first call and kept.
    /// </summary>
    public void Show()
    {
      myTextControl = myRunningTextControls.TextControls.FirstOrDefault(textControl => textControl.Window.IsFocused.Value)
                      ?? myRunningTextControls.TextControls.FirstOrDefault(textControl => textControl.Window.IsVisibleOnScreen.Value);

      if (myToolWindowInstance == null)
      {
        var findBox = new TextBox();
        findBox.KeyDown += (sender, args) =>
        {
          if (args.Key != Key.Enter)
            return;
          args.Handled = true;
          myLocks.ExecuteOrQueueReadLock("QuickFindManager.FindNext", () => FindNext(findBox.Text));
        };
        myFindBox = findBox;
        myToolWindowInstance = myToolWindowClass.RegisterInstance(myLifetime, findBox);
      }

      myToolWindowInstance.Show();
      myFindBox.Focus();
    }

    /// <summary>
    /// The search ignores case. The caret goes to the end of the match first and the selection is set
    /// after it, so the editor keeps the match selected.
    /// </summary>
    private void FindNext(string text)
    {
      var textControl = myTextControl;
      if (textControl == null || textControl.IsDisposed || string.IsNullOrEmpty(text))
        return;

      var document = textControl.Document;
      var documentText = document.GetText();
      var caretOffset = document.GetOffsetByCoords(textControl.Caret.Position.Value.ToDocLineColumn());
      var start = documentText.IndexOf(text, caretOffset, StringComparison.OrdinalIgnoreCase);
      if (start < 0)
        start = documentText.IndexOf(text, StringComparison.OrdinalIgnoreCase);
      if (start < 0)
        return;

      var startPosition = textControl.Coords.FromDocLineColumn(document.GetCoordsByOffset(start));
      var endPosition = textControl.Coords.FromDocLineColumn(document.GetCoordsByOffset(start + text.Length));
      textControl.Caret.MoveTo(endPosition, CaretVisualPlacement.Generic);
      textControl.Selection.SetRanges(new[] { new TextControlPosRange(startPosition, endPosition) });
    }
  }
}
