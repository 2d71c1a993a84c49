/*
 * Shell component that builds text controls backed by an Actipro SyntaxEditor for in-place and
 * syntax-editor creation requests, passing any other request to the base creator. Each such
 * request gets one editor carrying its language, text, hint provider and margin factory, one
 * document model, and a text control per editor view; views opened or closed later add or dispose
 * controls. Every control is recorded in a map from control to editor, which is mirrored into the
 * running text controls and reported to the gutter manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.DataFlow;
using JetBrains.Standalone.TextControl.TextControl.Internal;
using JetBrains.Standalone.TextControl.TextControl.Services.Syntax;
using JetBrains.TextControl;
using JetBrains.TextControl.UIParts;
using JetBrains.Threading;
using JetBrains.UI.CrossFramework;
using JetBrains.Util;

namespace JetBrains.Standalone.TextControl.TextControl
{
  [ShellComponent]
  internal class StandaloneTextControlCreator : TextControlCreator
  {
    /// <summary>
    /// All dependencies are checked for null after the first five have already gone to the base
    /// constructor.
    /// </summary>
    public StandaloneTextControlCreator([NotNull] Lifetime lifetime, [NotNull] IComponentContainer componentContainer,
      [NotNull] StandaloneTextControlSwitchingGraphicsProvider switchingGraphicsProvider,
      [NotNull] IShellLocks shellLocks, [NotNull] RunningTextControls runningTextControls,
      [NotNull] ITextControlSchemeManager textControlSchemeManager, [NotNull] SyntaxEditorGutterManager gutterManager,
      [NotNull] ActiproSyntaxLanguageProvider actiproSyntaxLanguageProvider,
      [NotNull] ActiproEditorViewMarginFactory actiproEditorViewMarginFactory)
      : base(lifetime, componentContainer, switchingGraphicsProvider, shellLocks, runningTextControls)
    {
      if (lifetime == null)
        throw new ArgumentNullException("lifetime");

      if (componentContainer == null)
        throw new ArgumentNullException("componentContainer");

      if (switchingGraphicsProvider == null)
        throw new ArgumentNullException("switchingGraphicsProvider");

      if (shellLocks == null)
        throw new ArgumentNullException("shellLocks");

      if (runningTextControls == null)
        throw new ArgumentNullException("runningTextControls");

      if (textControlSchemeManager == null)
        throw new ArgumentNullException("textControlSchemeManager");

      if (gutterManager == null)
        throw new ArgumentNullException("gutterManager");

      if (actiproSyntaxLanguageProvider == null)
        throw new ArgumentNullException("actiproSyntaxLanguageProvider");

      if (actiproEditorViewMarginFactory == null)
        throw new ArgumentNullException("actiproEditorViewMarginFactory");

      myTextControlSchemeManager = textControlSchemeManager;
      myActiproSyntaxLanguageProvider = actiproSyntaxLanguageProvider;
      myActiproEditorViewMarginFactory = actiproEditorViewMarginFactory;
      // The map and its bridges live as long as this component.
      myMapTextControlToSyntaxEditor = new DictionaryEvents<SyntaxEditorTextControl, SyntaxEditor>(lifetime, "MapTextControlToSyntaxEditor");

      // Each control added to the map is mirrored, by the pair's Key, into the running text
      // controls collection.
      myMapTextControlToSyntaxEditor.BridgeInto(lifetime, runningTextControls.TextControls,
        pair => pair.Key).AllowForeignTargetRemovals = true;

      // Every addition or removal in the map is passed on to the gutter manager.
      myMapTextControlToSyntaxEditor.AddRemove.Advise(lifetime, gutterManager.AddRemoveTextControl);
    }

    public override TTextControl CreateTextControl<TTextControl>(CreateTextControlParams<TTextControl> param)
    {
      if (param == null)
        throw new ArgumentNullException("param");

      // Creation is expected under the shell's guarded lock; the assertion logs a call made
      // outside it.
      myShellLocks.LogAssertGuarded();

      var paramInPlace = param as CreateInPlaceTextControlParams;
      if (paramInPlace != null)
      {
        // An in-place control needs a host element; without one, creation fails before any editor
        // is built.
        var uiElement = paramInPlace.Frame.UiElement.Value;
        if (uiElement == null)
          throw new InvalidOperationException("Failed to parent the text control. The window frame has no UI element.");

        var textControl = CreateWpfTextControl(paramInPlace.Lifetime, paramInPlace);
        // An error while adding the child is logged, not thrown, and the control is still
        // returned.
        uiElement.AddChild(textControl.Element, OnError.LogException);
        return (TTextControl)textControl;
      }

      var paramSyntaxEditor = param as CreateSyntaxEditorTextControlParams;
      if (paramSyntaxEditor != null)
        return (TTextControl)CreateWpfTextControl(paramSyntaxEditor.Lifetime, paramSyntaxEditor);

      return base.CreateTextControl(param);
    }

    #region Implementation

    [SuppressMessage("ReSharper", "UseNullPropagation")]
    private IWpfTextControl CreateWpfTextControl(Lifetime unguardedLifetime, ICreateTextControlParams param)
    {
      var document = param.Document;
      // The editor lifetime hangs off this component's lifetime rather than the caller's, so its
      // termination is controlled here.
      var guardedLifetimeDef = Lifetimes.Define(myLifetime, "SyntaxEditorTextControl");
      // When the caller's lifetime ends, terminating the editor lifetime is run or queued under
      // the shell locks.
      unguardedLifetime.AddAction(() => myShellLocks.ExecuteOrQueue(myLifetime, "SyntaxEditorTextControl.Lifetime.Terminate", guardedLifetimeDef.Terminate));
      var editorLifetime = guardedLifetimeDef.Lifetime;

      var preferences = myTextControlSchemeManager.GetEffectivePreferences(param.Preferences);

      var syntaxEditor = new JetSyntaxEditor();

      // The language chosen for the document decides which services the editor gets; a
      // collapsed-region tagger provider registered on it is bound to this editor before the
      // language is assigned.
      var syntaxLanguage = myActiproSyntaxLanguageProvider.GetLanguage(document);
      var collapsedRegionTaggerProvider =
        syntaxLanguage.GetService<Services.Collapse.ActiproCollapsedRegionTaggerProvider>();
      if (collapsedRegionTaggerProvider != null)
        collapsedRegionTaggerProvider.AttachSyntaxEditor(syntaxEditor);

      syntaxEditor.Document.Language = syntaxLanguage;
      // The editor starts from a snapshot of the document's text at creation time.
      syntaxEditor.Document.SetText(document.GetText());

      // Stored under its type so ActiproQuickInfoProvider.GetContext can find it; without it that
      // method throws.
      syntaxEditor.Document.Properties[typeof (Services.QuickInfo.SyntaxEditorHintProvider)] =
        new Services.QuickInfo.SyntaxEditorHintProvider();

      // setup editor
      syntaxEditor.ViewMarginFactories.Add(myActiproEditorViewMarginFactory);

      // One document model, built with the document and editor as constructor arguments, is shared
      // by every control made for this editor.
      var documentModel = FactoryComponentContainer.CreateInstance<SyntaxEditorTextControlDocumentModel>(editorLifetime,
        myComponentContainer, new object[] {document, syntaxEditor});

      // The first control wraps the editor's active view and is the one returned to the caller.
      var textControl = CreateSyntaxEditorTextControl(
        editorLifetime,
        syntaxEditor, syntaxEditor.ActiveView, documentModel, param, preferences);

      // A view opened later gets its own control sharing the same document model and preferences;
      // the work runs or is queued under the shell locks against the editor lifetime.
      EventHandler<TextViewEventArgs> onViewOpened = (sender, args) => myShellLocks.ExecuteOrQueue(editorLifetime,
        "ActiproSyntaxEditor.ViewOpened", () =>
        {
          var view = args.View as IEditorView;
          if (view != null)
            CreateSyntaxEditorTextControl(editorLifetime,
              syntaxEditor, view, documentModel, param, preferences);
        });

      EventHandler<TextViewEventArgs> onViewClosed = (sender, args) => myShellLocks.ExecuteOrQueue(editorLifetime,
        "ActiproSyntaxEditor.ViewClosed", () =>
        {
          var view = args.View as IEditorView;
          if (view == null)
            return;

          // Searches every mapped control for the one on the closed view; when none matches, the
          // default pair has a null Key and nothing is disposed.
          var tc = myMapTextControlToSyntaxEditor.FirstOrDefault(item => item.Key.EditorView == view);
          if (tc.Key != null)
            tc.Key.Dispose();
        });

      // Both handlers are attached for the editor lifetime and detached when it terminates, so a
      // torn-down editor no longer adds or disposes controls.
      editorLifetime.AddBracket(() => syntaxEditor.ViewOpened += onViewOpened, () => syntaxEditor.ViewOpened -= onViewOpened);
      editorLifetime.AddBracket(() => syntaxEditor.ViewClosed += onViewClosed, () => syntaxEditor.ViewClosed -= onViewClosed);

      return textControl;
    }

    /// <summary>
    /// Creates the control for one view through the component container, passing its dependencies
    /// positionally, then records it against its editor.
    /// </summary>
    private SyntaxEditorTextControl CreateSyntaxEditorTextControl(Lifetime lifetime, SyntaxEditor syntaxEditor,
      IEditorView editorView, SyntaxEditorTextControlDocumentModel documentModel, ICreateTextControlParams param,
      TextControlPreferences preferences)
    {
      var textControlParams = new object[]
        {
          param,
          syntaxEditor,
          editorView,
          documentModel,
          preferences
        };

      var result = FactoryComponentContainer.CreateInstance<SyntaxEditorTextControl>(lifetime, myComponentContainer, textControlParams);

      // The entry lives as long as the control, so a control leaves the map when it is disposed or
      // when the editor lifetime terminates.
      myMapTextControlToSyntaxEditor.Add(result.Lifetime, new KeyValuePair<SyntaxEditorTextControl, SyntaxEditor>(result, syntaxEditor));

      return result;
    }

    #endregion

    #region Non-serialized data

    private readonly ITextControlSchemeManager myTextControlSchemeManager;

    [NotNull]
    private readonly ActiproSyntaxLanguageProvider myActiproSyntaxLanguageProvider;

    [NotNull]
    private readonly ActiproEditorViewMarginFactory myActiproEditorViewMarginFactory;

    /// <summary>
    /// Holds every control this creator made together with its backing editor; its keys feed the
    /// running text controls and are searched when a view closes.
    /// </summary>
    [NotNull]
    private readonly DictionaryEvents<SyntaxEditorTextControl, SyntaxEditor> myMapTextControlToSyntaxEditor;

    #endregion
  }
}
