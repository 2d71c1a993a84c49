using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace JetBrains.Standalone.TextControl.TextControl.Internal
{
  public partial class JetSyntaxEditor
  {
    public JetSyntaxEditor()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Left empty on purpose so the base context-menu handling never runs for this editor.
    /// </summary>
    protected override void OnContextMenuOpening(ContextMenuEventArgs e)
    {
      // side effects in Actipro, should not run IDEA popup logic
    }

    protected override void OnContextMenuClosing(ContextMenuEventArgs e)
    {
      // side effects in Actipro, should not run IDEA popup logic
    }
  }
}
