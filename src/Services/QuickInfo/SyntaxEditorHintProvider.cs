/*
 * Holds at most one hint container per document; the container stays null until attached, and a
 * second attach while one is set throws.
 */
using System;
using JetBrains.Annotations;

namespace JetBrains.Standalone.TextControl.TextControl.Services.QuickInfo
{
  internal class SyntaxEditorHintProvider
  {
    [CanBeNull]
    public ISyntaxEditorHintContainer SyntaxEditorHintContainer { get; private set; }

    public void AttachContainer(ISyntaxEditorHintContainer hintContainer)
    {
      if (SyntaxEditorHintContainer != null)
        throw new ApplicationException("Another hint container is already attached");

      SyntaxEditorHintContainer = hintContainer;
    }
  }
}
