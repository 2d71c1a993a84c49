/*
 * Parameters for creating a WPF text control on a syntax editor, adding a Lifetime to the document
 * and window frame kept by the base parameters; the constructor throws ArgumentNullException if
 * any of the three is null.
 */
using System;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.TextControl;
using JetBrains.UI.WindowManagement;

namespace JetBrains.Standalone.TextControl.TextControl
{
  public class CreateSyntaxEditorTextControlParams : CreateTextControlParams<IWpfTextControl>
  {
    [NotNull]
    public readonly Lifetime Lifetime;

    public CreateSyntaxEditorTextControlParams([NotNull] Lifetime lifetime, [NotNull] IDocument document, [NotNull] WindowFrame frame)
      : base(document, frame)
    {
      // These checks run only after the base constructor has already been given document and
      // frame.
      if (lifetime == null)
        throw new ArgumentNullException("lifetime");
      if (document == null)
        throw new ArgumentNullException("document");
      if (frame == null)
        throw new ArgumentNullException("frame");
      Lifetime = lifetime;
    }
  }
}
