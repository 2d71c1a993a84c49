/*
 * A scrollable right-hand margin for an Actipro editor view, as wide as a vertical scrollbar, that
 * hosts one replaceable child in a dock panel. Setting VisualElement hides and removes the
 * previous child, then adds and shows the new one. Until a child is set, the margin itself serves
 * as the visual element. It subscribes to the view's layout and margins-destroyed events, and
 * unsubscribes from both when the margins are destroyed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;

namespace JetBrains.Standalone.TextControl.TextControl.Internal
{
  internal class ActiproEditorViewErrorStripeMargin : DockPanel, IEditorViewMargin
  {
    private readonly IEditorView myView;
    private readonly double MarginWidth = SystemParameters.VerticalScrollBarWidth;
    private FrameworkElement myVisualElement;

    public ActiproEditorViewErrorStripeMargin(IEditorView view)
    {
      myView = view;

      myView.MarginsDestroyed += myView_OnMarginsDestroyed;
      myView.TextAreaLayout += myView_OnTextAreaLayout;
      myVisualElement = null;
      Width = MarginWidth;
      Background = SystemColors.WindowBrush;
      LastChildFill = true;
    }

    private void myView_OnTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs args)
    {
    }

    private void myView_OnMarginsDestroyed(object sender, System.EventArgs args)
    {
      // Detaching both handlers here drops the view's references to this margin once the view
      // tears its margins down.
      myView.MarginsDestroyed -= myView_OnMarginsDestroyed;
      myView.TextAreaLayout -= myView_OnTextAreaLayout;
    }

    public string Key { get { return "ErrorStripeMargin"; } }
    /// <summary>
    /// Asks the view to place this margin before the margin keyed "Word-Wrap Glyph".
    /// </summary>
    private readonly IEnumerable<Ordering> myOrderings = new[] { new Ordering("Word-Wrap Glyph", OrderPlacement.Before) };
    public IEnumerable<Ordering> Orderings { get { return myOrderings; } }

    public FrameworkElement VisualElement
    {
      // Falls back to the panel itself, so the view gets an element even before any child has been
      // assigned.
      get { return myVisualElement ?? this; }
      set
      {
        if (myVisualElement != null)
        {
          myVisualElement.Visibility = Visibility.Hidden;
          Children.Remove(myVisualElement);
        }
        myVisualElement = value;
        Children.Add(myVisualElement);
        myVisualElement.Visibility = Visibility.Visible;
        InvalidateVisual();
      }
    }

    public EditorViewMarginPlacement Placement { get { return EditorViewMarginPlacement.ScrollableRight; } }
  }
}
