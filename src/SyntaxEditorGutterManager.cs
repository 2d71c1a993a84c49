/*
 * Tracks gutter marks for each Actipro SyntaxEditor and mirrors them into the gutter margin of
 * every editor view that shows that editor. Two pieces of state work together: a map from each
 * editor to its open views, and a set of recorded marks that hold the editor, the highlighter and
 * the start position. AddHighlighter records a mark and pushes it to the current views.
 * AddRemoveTextControl replays recorded marks into a newly added view and drops an editor's marks
 * once no view of it remains. RemoveHighlighter takes the mark out of the views and out of the
 * record. Highlighters without a gutter mark are ignored by both add and remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using JetBrains.Application;
using JetBrains.DataFlow;
using JetBrains.TextControl;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.Extensions;
using JetBrains.Util;
using JetBrains.Standalone.TextControl.TextControl.Internal;
using JetBrains.Annotations;
using JetBrains.Util.Logging;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [ShellComponent]
  public class SyntaxEditorGutterManager
  {
    /// <summary>
    /// One editor may be shown in several views, and each view has its own margin that needs its
    /// own copy of every mark.
    /// </summary>
    private readonly OneToSetMap<SyntaxEditor, IEditorView> myEditorViewMap = 
      new OneToSetMap<SyntaxEditor, IEditorView>();

    /// <summary>
    /// The marks are kept here so that marks added before a view exists can be replayed into that
    /// view later.
    /// </summary>
    private readonly JetHashSet<GutterMarkHighlighter> myHighlighters = new JetHashSet<GutterMarkHighlighter>();

    public void AddRemoveTextControl(AddRemoveEventArgs<KeyValuePair<SyntaxEditorTextControl, SyntaxEditor>> args)
    {
      var syntaxEditor = args.Value.Value;
      var editorView = args.Value.Key.EditorView;
      switch (args.Action)
      {
        case AddRemove.Added:
          {
            var gutterMargin =
              editorView.Margins.FirstOrDefault(margin => margin is ActiproEditorViewGutterMargin)
              as ActiproEditorViewGutterMargin;

            if (gutterMargin != null)
            {
              // Replays the marks recorded for this editor, at their stored start positions, into
              // the newly added view's margin.
              foreach (var item in myHighlighters.Where(item => item.Editor == syntaxEditor))
                gutterMargin.AddGutterMark(item.Highlighter, item.Position);
            }

            myEditorViewMap.Add(syntaxEditor, editorView);
          }
          break;
        case AddRemove.Removed:
          myEditorViewMap.Remove(syntaxEditor, editorView);
          // The editor's marks are discarded only when no other view of the same editor remains in
          // the map.
          if (!myEditorViewMap.ContainsKey(syntaxEditor))
            myHighlighters.RemoveWhere(item => item.Editor == syntaxEditor);
          break;
      }
    }
    
    [CanBeNull]
    public FrameworkElement GetGutterMarginElement([NotNull] ITextControl textControl)
    {
      if (textControl == null) throw new ArgumentNullException("textControl");

      var syntaxEditorTextControl = textControl as SyntaxEditorTextControl;
      if (syntaxEditorTextControl == null)
      {
        Logger.LogError("Text control must be a SyntaxEditorTextControl");
        return null;
      }

      var gutterMargin = syntaxEditorTextControl.EditorView.Margins.OfType<ActiproEditorViewGutterMargin>().FirstOrDefault();
      if (gutterMargin == null) 
        return null;
     
      return gutterMargin.GutterMarginElement;
    }

    private struct GutterMarkHighlighter
    {
      public readonly SyntaxEditor Editor;
      public readonly IHighlighter Highlighter;
      /// <summary>
      /// Only the start of the snapshot range is kept, because a mark is placed at a single
      /// position.
      /// </summary>
      public readonly ActiproSoftware.Text.TextPosition Position;

      public GutterMarkHighlighter(SyntaxEditor editor, IHighlighter highlighter, ActiproSoftware.Text.TextPosition position)
      {
        Editor = editor;
        Highlighter = highlighter;
        Position = position;
      }
    }

    public void AddHighlighter(
      [NotNull] SyntaxEditor syntaxEditor,
      [NotNull] IHighlighter highlighter, 
      ActiproSoftware.Text.TextSnapshotRange snapshotRange)
    {
      if (syntaxEditor == null)
        throw new ArgumentNullException("syntaxEditor");
      if (highlighter == null)
        throw new ArgumentNullException("highlighter");

      if (highlighter.GutterMark == null)
        return;

      // Each highlighter may be recorded once; a second add throws instead of creating a duplicate
      // mark.
      if (myHighlighters.FirstOrNull(item => item.Highlighter == highlighter).HasValue)
        throw new InvalidOperationException("Highlighter is already in the list");

      myHighlighters.Add(new GutterMarkHighlighter(syntaxEditor, highlighter, snapshotRange.StartPosition));

      // With no view yet, the mark is only recorded, and it appears when AddRemoveTextControl
      // later adds a view of this editor.
      if (myEditorViewMap.ContainsKey(syntaxEditor))
      {
        foreach (var editorView in myEditorViewMap[syntaxEditor])
        {
          var gutterMargin =
            editorView.Margins.FirstOrDefault(margin => margin is ActiproEditorViewGutterMargin)
            as ActiproEditorViewGutterMargin;

          if (gutterMargin != null)
            gutterMargin.AddGutterMark(highlighter, snapshotRange.StartPosition);
        }
      }
    }

    public void RemoveHighlighter([NotNull] IHighlighter highlighter)
    {
      if (highlighter == null)
        throw new ArgumentNullException("highlighter");

      if (highlighter.GutterMark == null)
        return;

      // When nothing matches, FirstOrDefault on the struct yields a default record whose Editor is
      // null, and the check below detects that.
      var editor = myHighlighters.FirstOrDefault(item => item.Highlighter == highlighter).Editor;
      if (editor == null)
        throw new InvalidOperationException("Highlighter is not found");

      foreach (var editorView in myEditorViewMap[editor])
      {
        var gutterMargin =
          editorView.Margins.FirstOrDefault(margin => margin is ActiproEditorViewGutterMargin)
            as ActiproEditorViewGutterMargin;

        if (gutterMargin != null)
          gutterMargin.RemoveGutterMark(highlighter);
      }

      myHighlighters.RemoveWhere(item => item.Highlighter == highlighter);
    }
  }
}
