/*
 * Keeps one icon per highlighter on a canvas down the left side of an editor view, set at the top
 * of that highlighter's line. AddGutterMark and RemoveGutterMark change the dictionary of marks
 * and the canvas children together. Every text area layout of the view places all marks again. A
 * click queues that mark's menu under the shell locks, tied to a lifetime that ends when the view
 * destroys its margins; that event also unhooks both view handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.BulbMenu;
using JetBrains.UI.Icons;
using JetBrains.UI.PopupWindowManager;

namespace JetBrains.Standalone.TextControl.TextControl.Internal
{
  /// <summary>
  /// Left margin that shows each highlighter's gutter mark beside its line. A click on a mark opens
  /// that mark's menu.
  /// </summary>
  internal class ActiproEditorViewGutterMargin : Canvas, IEditorViewMargin
  {
    /// <summary>
    /// Used as the margin's width and as each icon's width and height, so an icon fills the margin
    /// across.
    /// </summary>
    private const double MarginWidth = 16;

    [NotNull] private readonly IShellLocks myLocks;
    [NotNull] private readonly IEditorView myView;
    [NotNull] private readonly BulbMenuComponent myBulbMenuComponent;
    [NotNull] private readonly MainWindowPopupWindowContext myMainWindowPopupWindowContext;
    private readonly LifetimeDefinition myLifetimeDefinition;
    /// <summary>
    /// The stored position lets each layout pass find the mark's line again without going back to
    /// the highlighter.
    /// </summary>
    private readonly Dictionary<IHighlighter, KeyValuePair<FrameworkElement, TextPosition>> myMarks =
      new Dictionary<IHighlighter, KeyValuePair<FrameworkElement, TextPosition>>();

    public ActiproEditorViewGutterMargin([NotNull] IShellLocks locks, [NotNull] IEditorView view,
      [NotNull] BulbMenuComponent bulbMenuComponent, [NotNull] MainWindowPopupWindowContext mainWindowPopupWindowContext)
    {
      if (locks == null) throw new ArgumentNullException("locks");
      if (view == null) throw new ArgumentNullException("view");
      if (bulbMenuComponent == null) throw new ArgumentNullException("bulbMenuComponent");
      if (mainWindowPopupWindowContext == null) throw new ArgumentNullException("mainWindowPopupWindowContext");

      myLocks = locks;
      myView = view;
      myBulbMenuComponent = bulbMenuComponent;
      myMainWindowPopupWindowContext = mainWindowPopupWindowContext;
      // Menus opened from this margin close when its view's margins are destroyed.
      myLifetimeDefinition = Lifetimes.Define(EternalLifetime.Instance, "ActiproEditorViewGutterMargin");

      myView.MarginsDestroyed += myView_OnMarginsDestroyed;
      myView.TextAreaLayout += myView_OnTextAreaLayout;
      Width = MarginWidth;
      ClipToBounds = true;
    }

    /// <summary>
    /// Line tops move with scrolling and edits, so every mark is placed again from its stored
    /// position.
    /// </summary>
    private void myView_OnTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs args)
    {
      foreach (var mark in myMarks.Values)
        PlaceMark(mark.Key, mark.Value);
    }

    private void myView_OnMarginsDestroyed(object sender, EventArgs args)
    {
      // Unhooking stops the view from calling into this margin after its margins are gone.
      myView.MarginsDestroyed -= myView_OnMarginsDestroyed;
      myView.TextAreaLayout -= myView_OnTextAreaLayout;
      myLifetimeDefinition.Terminate();
    }

    /// <summary>
    /// A highlighter already shown here keeps its first mark.
    /// </summary>
    public void AddGutterMark([NotNull] IHighlighter highlighter, TextPosition position)
    {
      if (highlighter == null) throw new ArgumentNullException("highlighter");
      // Returning on a duplicate also keeps the Add call below from throwing on an existing key.
      if (highlighter.GutterMark == null || myMarks.ContainsKey(highlighter))
        return;

      var element = new ThemedIconViewImage(highlighter.GutterMark.IconId) { Width = MarginWidth, Height = MarginWidth };
      element.MouseLeftButtonDown += (sender, args) =>
      {
        // Marking the click handled stops the routed event from reaching handlers further up the
        // visual tree.
        args.Handled = true;
        // The menu is queued under the shell locks instead of being opened inside the mouse
        // handler, and the queued call is tied to this margin's lifetime.
        myLocks.ExecuteOrQueue(myLifetimeDefinition.Lifetime, "ActiproEditorViewGutterMargin.ShowMenu", () => ShowMenu(highlighter));
      };
      myMarks.Add(highlighter, new KeyValuePair<FrameworkElement, TextPosition>(element, position));
      Children.Add(element);
      PlaceMark(element, position);
    }

    public void RemoveGutterMark([NotNull] IHighlighter highlighter)
    {
      if (highlighter == null) throw new ArgumentNullException("highlighter");

      KeyValuePair<FrameworkElement, TextPosition> mark;
      // A highlighter that was never added, or was already removed, is ignored.
      if (!myMarks.TryGetValue(highlighter, out mark))
        return;
      Children.Remove(mark.Key);
      myMarks.Remove(highlighter);
    }

    /// <summary>
    /// The mark sits at the top of its line; a line that is not laid out hides it.
    /// </summary>
    private void PlaceMark(FrameworkElement element, TextPosition position)
    {
      var viewLine = myView.GetViewLine(position);
      if (viewLine == null || viewLine.Visibility == TextViewLineVisibility.Invisible)
      {
        // Collapsed takes the element out of layout and hit testing until a later pass finds its
        // line again.
        element.Visibility = Visibility.Collapsed;
        return;
      }
      element.Visibility = Visibility.Visible;
      // Only the top is set, so each mark stays at the canvas's left edge.
      SetTop(element, viewLine.Bounds.Top);
    }

    private void ShowMenu(IHighlighter highlighter)
    {
      // The gutter mark is read again because it can be cleared between the click and the queued
      // call.
      var gutterMark = highlighter.GutterMark;
      if (gutterMark == null)
        return;
      var lifetime = myLifetimeDefinition.Lifetime;
      // The menu items come from the mark for this highlighter, and a popup context is created for
      // each call.
      myBulbMenuComponent.ShowBulbMenu(lifetime, gutterMark.GetBulbMenuItems(highlighter), myMainWindowPopupWindowContext.Create(lifetime));
    }

    public FrameworkElement GutterMarginElement
    {
      // The canvas is the margin's own element, here and in VisualElement.
      get { return this; }
    }

    public string Key { get { return "GutterMargin"; } }

    /// <summary>
    /// No orderings are given, so the margin asks for no place relative to other margins.
    /// </summary>
    private readonly IEnumerable<Ordering> myOrderings = Enumerable.Empty<Ordering>();
    public IEnumerable<Ordering> Orderings { get { return myOrderings; } }

    public FrameworkElement VisualElement
    {
      get { return this; }
    }

    public EditorViewMarginPlacement Placement { get { return EditorViewMarginPlacement.Left; } }
  }
}
