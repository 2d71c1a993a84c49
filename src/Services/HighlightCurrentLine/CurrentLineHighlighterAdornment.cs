/*
 * Draws a full-width rectangle behind the view line that holds the caret, on a layer ordered after
 * the text background. The brush comes from the theme: each theme value rebuilds it from the
 * registry's current-line attributes and redraws. Selection changes, text-area layouts and option
 * toggles all go through UpdateHighlighter, which moves the single adornment, adds it or removes
 * it. The event subscriptions live on a lifetime that OnClosed terminates before it clears the
 * layer.
 */
using System;
using System.Linq;
using System.Windows.Media;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Standalone.TabWell.StdApplicationUI.Theming;
using JetBrains.Standalone.TextControl.TextControl.Theming;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.UI.Theming;
using JetBrains.Util;

namespace JetBrains.Standalone.TextControl.TextControl.Services.HighlightCurrentLine
{
  public class CurrentLineHighlighterAdornment : AdornmentManagerBase<IEditorView>
  {
    private static readonly AdornmentLayerDefinition ourLayerDefinition =
      new AdornmentLayerDefinition("CurrentLineAdornmentLayer",
          new Ordering(AdornmentLayerDefinitions.TextBackground.Key, OrderPlacement.After));

    private readonly ICurrentLineHighlighter myOption;
    private readonly LifetimeDefinition myLifetimeDefinition;
    private Brush myCurrentLineBrush;

    /// <summary>
    /// Null whenever no highlight is on screen; myCurrentTop records where the adornment sits so a
    /// move can translate by the difference.
    /// </summary>
    private IAdornment myCurrentAdornment;
    private double myCurrentTop;

    public CurrentLineHighlighterAdornment(
      [NotNull] ActiproThemeManager themeManager,
      [NotNull] IEditorView view,
      [NotNull] IHighlightingAttributeRegistry highlightingAttributeRegistry,
      [NotNull] ICurrentLineHighlighter option)
      : base(view, ourLayerDefinition, true)
    {
      if (themeManager == null)
        throw new ArgumentNullException("themeManager");
      if (view == null)
        throw new ArgumentNullException("view");
      if (highlightingAttributeRegistry == null)
        throw new ArgumentNullException("highlightingAttributeRegistry");
      if (option == null)
        throw new ArgumentNullException("option");

      myOption = option;
      // Lives until OnClosed terminates it, which detaches every bracket registered below.
      myLifetimeDefinition = Lifetimes.Define(EternalLifetime.Instance, "CurrentLineHighlighterAdornment");
      var lifetime = myLifetimeDefinition.Lifetime;

      var attributes = highlightingAttributeRegistry.GetAttributes("ReSharper Current Line Highlight");
      themeManager.CurrentTheme.ForEachValue(lifetime, (lt, theme) =>
                                                         {
                                                           // The old adornment is removed first so that
                                                           // OnOptionChanged re-adds it with the new brush when
                                                           // highlighting is on.
                                                           DeleteCurrentLineHighlighter();
                                                           IHighlightingStyle style =
                                                             SyntaxEditorThemeManager.BuildHighlightingStyle(attributes, theme);
                                                           // A theme without a background for the attributes
                                                           // leaves the brush null, and AddAdornment then draws
                                                           // nothing.
                                                           if (style == null || style.Background == null)
                                                           {
                                                             myCurrentLineBrush = null;
                                                           }
                                                           else
                                                           {
                                                             myCurrentLineBrush = style.Background;
                                                             myCurrentLineBrush.Freeze();
                                                           }

                                                           OnOptionChanged(this, EventArgs.Empty);
                                                         });

      // Each bracket subscribes now and unsubscribes when the lifetime terminates.
      lifetime.AddBracket(
        () => view.SelectionChanged += OnSelectionChanged, 
        () => View.SelectionChanged -= OnSelectionChanged);

      lifetime.AddBracket(
        () => view.TextAreaLayout += OnViewTextAreaLayout, 
        () => View.TextAreaLayout -= OnViewTextAreaLayout);

      lifetime.AddBracket(
        () => option.HighlightCurrentLineChanged += OnOptionChanged,
        () => myOption.HighlightCurrentLineChanged -= OnOptionChanged);
    }

    private void OnOptionChanged(object sender, EventArgs e)
    {
      if (myOption.HighlightCurrentLine)
      {
        // Option changes carry no view data, so the caret and visible lines are read from the view
        // itself.
        UpdateHighlighter(View.SyntaxEditor.Caret, View.VisibleViewLines.OfType<ITextViewLine>());
      }
      else
      {
        DeleteCurrentLineHighlighter();
      }
    }

    private void AddAdornment(ITextViewLine viewLine)
    {
      // With no brush the adornment stays null, so a later update tries AddAdornment again.
      if (myCurrentLineBrush == null)
        return;
        
      // The huge width spans any realistic line, and the height matches the caret's line.
      var rectangle = new System.Windows.Shapes.Rectangle
        {
          Width = 1000000,
          Height = viewLine.Bounds.Height,
          Fill = myCurrentLineBrush
        };

      myCurrentTop = viewLine.Bounds.Top;
      myCurrentAdornment = AdornmentLayer.AddAdornment(
        rectangle, 
        new System.Windows.Point(0, myCurrentTop), this);
    }

    private void AdjustAdornment(ITextViewLine textViewLine)
    {
      // Moves by the change in top: an adornment at 40 moving to a line at 56 is shifted 16 down,
      // then 56 is recorded.
      myCurrentAdornment.Translate(0, textViewLine.Bounds.Top - myCurrentTop);
      myCurrentTop = textViewLine.Bounds.Top;
    }

    private void BuildCurrentLineHighlighter(ITextViewLine textViewLine)
    {
      if (myCurrentAdornment == null)
      {
        AddAdornment(textViewLine);
      }
      else
      {
        AdjustAdornment(textViewLine);
      }
    }

    private void DeleteCurrentLineHighlighter()
    {
      if (myCurrentAdornment == null) 
        return;
      
      AdornmentLayer.RemoveAdornment(myCurrentAdornment);
      myCurrentAdornment = null;
    }

    private void UpdateHighlighter(ICaret caret, System.Collections.Generic.IEnumerable<ITextViewLine> visibleViewLines)
    {
      if (!myOption.HighlightCurrentLine)
        return;

      var offset = caret.Offset;
      foreach (var textViewLine in visibleViewLines)
      {
        // The range includes the line terminator, so a caret placed after the last character still
        // matches its line. Only the first matching line is used.
        if (!textViewLine.TextRangeIncludingLineTerminator.Contains(offset))
          continue;
        BuildCurrentLineHighlighter(textViewLine);
        return;
      }
      // The caret's line is not visible, so the highlight is removed until it scrolls back into
      // view.
      DeleteCurrentLineHighlighter();
    }

    private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e)
    {
      UpdateHighlighter(e.View.SyntaxEditor.Caret, e.View.VisibleViewLines);
    }

    private void OnSelectionChanged(object sender, EditorViewSelectionEventArgs e)
    {
      UpdateHighlighter(e.View.SyntaxEditor.Caret, e.View.VisibleViewLines.OfType<ITextViewLine>());
    }

    protected override void OnClosed()
    {
      // Terminating first detaches the handlers so that no update can add an adornment after the
      // layer is cleared.
      myLifetimeDefinition.Terminate();
      AdornmentLayer.RemoveAllAdornments();
      base.OnClosed();
    }
  }
}
