/*
 * Builds the set of margins for each editor view as a shell component. The constructor checks and
 * stores the shell locks, bulb menu component and main-window popup context. CreateMargins then
 * passes them, together with the view, into a new gutter margin and adds an error stripe margin.
 */
using System;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins.Implementation;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.UI.BulbMenu;
using JetBrains.UI.PopupWindowManager;

namespace JetBrains.Standalone.TextControl.TextControl.Internal
{
  [ShellComponent]
  internal class ActiproEditorViewMarginFactory : IEditorViewMarginFactory
  {
    [NotNull] private readonly IShellLocks myLocks;
    [NotNull] private readonly BulbMenuComponent myBulbMenuComponent;
    [NotNull] private readonly MainWindowPopupWindowContext myMainWindowPopupWindowContext;

    public ActiproEditorViewMarginFactory([NotNull] IShellLocks locks, [NotNull] BulbMenuComponent bulbMenuComponent, [NotNull] MainWindowPopupWindowContext mainWindowPopupWindowContext)
    {
      // Each dependency is checked at construction, so a missing one fails here rather than later
      // when a view's margins are created.
      if (locks == null) throw new ArgumentNullException("locks");
      if (bulbMenuComponent == null) throw new ArgumentNullException("bulbMenuComponent");
      if (mainWindowPopupWindowContext == null) throw new ArgumentNullException("mainWindowPopupWindowContext");
      myLocks = locks;
      myBulbMenuComponent = bulbMenuComponent;
      myMainWindowPopupWindowContext = mainWindowPopupWindowContext;
    }

    public IEditorViewMarginCollection CreateMargins(IEditorView view)
    {
      // A new collection and new margin instances are created on every call, so no two views share
      // a margin. The gutter is added before the error stripe.
      IEditorViewMarginCollection margins = new EditorViewMarginCollection();
      margins.Add(new ActiproEditorViewGutterMargin(myLocks, view, myBulbMenuComponent, myMainWindowPopupWindowContext));
      margins.Add(new ActiproEditorViewErrorStripeMargin(view));

      return margins;
    }
  }
}
