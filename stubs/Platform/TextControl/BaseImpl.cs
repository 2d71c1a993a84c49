// Stand-in for the host platform's text control base implementations: caret, selection, change records, scheme manager.
using System;
using System.Collections.Generic;
using JetBrains.Application;
using JetBrains.Application.changes;
using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.TextControl.Coords;
using JetBrains.UI.Components.Fonts;
using JetBrains.UI.Components.Theming;
using JetBrains.Util;

namespace JetBrains.TextControl.BaseImpl
{
  public abstract class TextControlCaretBase : ITextControlCaret
  {
    // Only the subclass sets Position, with this token.
    protected readonly StandardPreconditions.ReadonlyToken myReadonly = new StandardPreconditions.ReadonlyToken("TextControlCaret");
    private readonly IProperty<ITextControlPos> myPosition;

    // The caret starts at the document start.
    protected TextControlCaretBase(ITextControl textControl, IShellLocks locks)
    {
      myPosition = new Property<ITextControlPos>(textControl.Lifetime, "Caret.Position",
        textControl.Coords.FromDocLineColumn(default(DocumentCoords))).EnsureReadonly(myReadonly);
    }

    public IProperty<ITextControlPos> Position { get { return myPosition; } }
    public ITextControlPos PositionValue { get { return myPosition.Value; } }

    // Moves, then brings the caret into view unless asked not to scroll.
    public virtual void MoveTo(ITextControlPos position, CaretVisualPlacement visualPlacement)
    {
      MoveToCore(position, false);
      if (visualPlacement != CaretVisualPlacement.DontScroll) EnsureVisible();
    }

    protected abstract void MoveToCore(ITextControlPos position, bool advancedScrollMode);
    public abstract void EnsureVisible();
  }

  public abstract class TextControlSelectionBase : ITextControlSelection
  {
    protected readonly StandardPreconditions.ReadonlyToken myReadonly = new StandardPreconditions.ReadonlyToken("TextControlSelection");
    private readonly IProperty<IList<TextControlPosRange>> myRanges;

    // Starts as an empty range at the document start.
    protected TextControlSelectionBase(ITextControl textControl, IShellLocks locks)
    {
      var start = textControl.Coords.FromDocLineColumn(default(DocumentCoords));
      myRanges = new Property<IList<TextControlPosRange>>(textControl.Lifetime, "Selection.Ranges",
        new EquatableList<TextControlPosRange>(new[] { new TextControlPosRange(start, start) })).EnsureReadonly(myReadonly);
    }

    public IProperty<IList<TextControlPosRange>> Ranges { get { return myRanges; } }
    public abstract void SetRanges(TextControlPosRange[] ranges);
    public abstract void RemoveSelection(bool collapseToAnchor);

    // Treats the ranges as one span: the anchor is the start of the first, the active end the end of the last.
    public static Tuple<DocOffsetAndVirtual, DocOffsetAndVirtual> GetAnchorToActiveSpanForContinuousSelection(TextControlPosRange[] ranges)
    {
      if (ranges == null || ranges.Length == 0) throw new ArgumentException("No selection ranges");
      return Tuple.Create(ranges[0].Start.ToDocOffsetAndVirtual(), ranges[ranges.Length - 1].End.ToDocOffsetAndVirtual());
    }
  }
}

namespace JetBrains.TextControl.Impl
{
  public class RowModelChangeInfo
  {
    public RowModelChangeInfo(DocumentChange change) { Change = change; }
    public DocumentChange Change { get; private set; }
  }

  public interface IDocumentModelChangeListener
  {
    void BeforeDocumentChange(DocumentChange change);
    void OnDocumentChange(DocumentChange change, RowModelChangeInfo args);
  }

  // What one operation did to a text control.
  public class TextControlChange
  {
    public TextControlChange(ITextControl textControl) { TextControl = textControl; }

    public ITextControl TextControl { get; private set; }
    public CaretMovedEventArgs CaretChange { get; set; }
    public ITextControlSelection SelectionChange { get; set; }
    public object VisibleAreaChange { get; set; }

    public bool IsEmpty { get { return CaretChange == null && SelectionChange == null && VisibleAreaChange == null; } }

    // Announces this change with the text control (an IChangeProvider) as its origin, unless nothing changed.
    public void FireIfNotEmpty(ChangeManager changeManager)
    {
      var provider = TextControl as IChangeProvider;
      if (!IsEmpty && provider != null) changeManager.OnProviderChanged(provider, this);
    }
  }

  public class TextControlSchemeManager : ITextControlSchemeManager
  {
    private readonly Lifetime myLifetime;
    private TextControlPreferences myDefaults;

    public TextControlSchemeManager(Lifetime lifetime, FontsManager fontsManager, IColorThemeManager colorThemeManager, ISettingsStore settingsStore)
    {
      myLifetime = lifetime;
    }

    // All unset here.
    public virtual TextControlPreferences GetDefaultPreferences() { return myDefaults ?? (myDefaults = new TextControlPreferences()); }

    // Each preference is the given one when set, else the default; it follows later changes of both.
    public TextControlPreferences GetEffectivePreferences(TextControlPreferences preferences)
    {
      var defaults = GetDefaultPreferences();
      var result = new TextControlPreferences();
      var targets = result.All;
      var sources = defaults.All;
      var given = preferences == null ? null : preferences.All;
      for (int i = 0; i < targets.Length; i++)
      {
        var target = targets[i];
        var fallback = sources[i];
        var own = given == null ? null : given[i];
        Action update = () => target.Value = (own == null ? null : own.Value) ?? fallback.Value;
        fallback.Change.Advise(myLifetime, _ => update());
        if (own != null) own.Change.Advise(myLifetime, _ => update());
      }
      return result;
    }
  }
}
