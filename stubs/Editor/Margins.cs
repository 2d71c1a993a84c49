// Stand-in for the editor's view margins: margin contracts, placements, factories and a plain margin collection.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using ActiproSoftware.Text.Utility;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins
{
  public enum EditorViewMarginPlacement { Left, ScrollableRight }

  public interface IEditorViewMargin
  {
    string Key { get; }
    IEnumerable<Ordering> Orderings { get; }
    FrameworkElement VisualElement { get; }
    EditorViewMarginPlacement Placement { get; }
  }

  public interface IEditorViewMarginCollection : ICollection<IEditorViewMargin>
  {
  }

  public interface IEditorViewMarginFactory
  {
    IEditorViewMarginCollection CreateMargins(IEditorView view);
  }
}

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Margins.Implementation
{
  public class EditorViewMarginCollection : Collection<IEditorViewMargin>, IEditorViewMarginCollection
  {
  }
}
