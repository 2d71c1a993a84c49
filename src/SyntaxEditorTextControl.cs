/*
 * Wraps a SyntaxEditor WPF control and its editor view as an ITextControl for one IDocument. The
 * constructor checks every dependency, defines a child lifetime and, under a read lock, builds
 * caret, scrolling, selection, coordinate and window helpers, each handed this object. Changes are
 * batched through the shared myCurrentChange field: StartChange opens a TextControlChange only
 * when none is open and fires it on dispose, while Execute opens one around a document change and
 * returns it to the change manager. Preference, font and error stripe subscriptions are bound to
 * the lifetime, so Dispose ends them all and raises BeforeDispose.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Interop.NativeHook;
using JetBrains.Application.Progress;
using JetBrains.Application.changes;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.DocumentModel.Impl;
using JetBrains.Standalone.TextControl.TextControl.Internal;
using JetBrains.Standalone.TextControl.TextControl.Services.HighlightCurrentLine;
using JetBrains.TextControl;
using JetBrains.TextControl.Coords;
using JetBrains.TextControl.DocumentMarkup;
using JetBrains.TextControl.ErrorStripe;
using JetBrains.TextControl.Impl;
using JetBrains.Threading;
using JetBrains.UI.ActionSystem.ActionBar;
using JetBrains.UI.Application;
using JetBrains.UI.Components.Fonts;
using JetBrains.UI.PopupWindowManager;
using JetBrains.Util;
using JetBrains.Util.Logging;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using ITextView = ActiproSoftware.Windows.Controls.SyntaxEditor.ITextView;
using EventArgs = JetBrains.DataFlow.EventArgs;
using IDocument = JetBrains.DocumentModel.IDocument;
using ITextControl = JetBrains.TextControl.ITextControl;

namespace JetBrains.Standalone.TextControl.TextControl
{
	/// <summary>
	/// As an IChangeProvider, this class answers the change manager in Execute with the caret,
	/// selection or visible area changes caused by an edit to its document.
	/// </summary>
	public class SyntaxEditorTextControl : UserDataHolder, IWpfTextControl, ITextControl, IDisposable, IChangeProvider
	{
		public SyntaxEditorTextControl(
			[NotNull] Lifetime lifetime, [NotNull] IShellLocks shellLocks, [NotNull] SyntaxEditor syntaxEditor, [NotNull] IEditorView editorView,
			[NotNull] ICreateTextControlParams createParams, [NotNull] TextControlPreferences textControlPreferences,
			[NotNull] IActionBarManager actionBarManager, [NotNull] DocumentChangeManager documentChangeManager,
			[NotNull] ChangeManager changeManager, [NotNull] IWindowsHookManager hookman, [NotNull] IDocumentMarkupManager documentMarkupManager,
			[NotNull] MainWindowPopupWindowContext mainWindowPopupWindowContext, [NotNull] ITextControlSchemeManager textControlSchemeManager,
			[NotNull] IHighlighterCustomization highlighterCustomization, [NotNull] SyntaxEditorTextControlDocumentModel syntaxEditorTextControlDocumentModel,
			[NotNull] FontsManager fontsManager, [NotNull] IUIApplication environment)
		{
			// A null dependency fails here with the parameter name, before any field or
			// subscription is set up.
			if (lifetime == null) throw new ArgumentNullException("lifetime");
			if (shellLocks == null) throw new ArgumentNullException("shellLocks");
			if (syntaxEditor == null) throw new ArgumentNullException("syntaxEditor");
			if (editorView == null) throw new ArgumentNullException("editorView");
			if (createParams == null) throw new ArgumentNullException("createParams");
			if (textControlPreferences == null) throw new ArgumentNullException("textControlPreferences");
			if (actionBarManager == null) throw new ArgumentNullException("actionBarManager");
			if (documentChangeManager == null) throw new ArgumentNullException("documentChangeManager");
			if (changeManager == null) throw new ArgumentNullException("changeManager");
			if (hookman == null) throw new ArgumentNullException("hookman");
			if (documentMarkupManager == null) throw new ArgumentNullException("documentMarkupManager");
			if (mainWindowPopupWindowContext == null) throw new ArgumentNullException("mainWindowPopupWindowContext");
			if (textControlSchemeManager == null) throw new ArgumentNullException("textControlSchemeManager");
			if (highlighterCustomization == null) throw new ArgumentNullException("highlighterCustomization");
			if (syntaxEditorTextControlDocumentModel == null) throw new ArgumentNullException("syntaxEditorTextControlDocumentModel");
			if (fontsManager == null) throw new ArgumentNullException("fontsManager");
			if (environment == null) throw new ArgumentNullException("environment");

			// Every signal, bracket and subscription below is bound to this child lifetime through
			// the Lifetime property, so it must be assigned before anything reads Lifetime.
			myLifetimeDefinition = lifetime.Define("ActiproSyntaxEditorTextControl").EnsureEverTerminated_FreeThreaded("ActiproSyntaxEditorTextControl");
			myShellLocks = shellLocks;
			myShellLocks.LogAssertGuarded();

			myDocument = createParams.Document;
			mySyntaxEditor = syntaxEditor;
			myEditorView = editorView;
			// The editor's document is cast to ICodeDocument, so a document of another type throws
			// here. InitPreferences later asks this language for its current-line highlighter
			// service.
			mySyntaxLanguage = ((ICodeDocument) syntaxEditor.Document).Language;

			myDocumentChangeManager = documentChangeManager;
			myChangeManager = changeManager;
			myDocumentModel = syntaxEditorTextControlDocumentModel;

			// Of these signals, only the keyboard signal is fired in this class; the mouse signals
			// are handed out through internal properties further down.
			myKeyboard = new Signal<EventArgs<ITextControl>>(Lifetime, "ActiProTextControl::Keyboard");
			myMouseDown = new Signal<TextControlMouseEventArgs>(Lifetime, "ActiProTextControl::MouseDown");
			myMouseMove = new Signal<TextControlMouseEventArgs>(Lifetime, "ActiProTextControl::MouseMove");
			myMouseUp = new Signal<TextControlMouseEventArgs>(Lifetime, "ActiProTextControl::MouseUp");

			// The options wrapper must exist before InitPreferences, which writes ReadOnly and the
			// view flags through it.
			myOptions = new TextControlOptions(this);


			// Both methods only register actions and brackets on Lifetime, so nothing they attach
			// outlives the control.
			InitDisposes();
			InitMouseAndKeyboard();

			using (shellLocks.UsingReadLock())
			{
				// debug info
				var debugInfo = new TextControlDebugInfo(myDocument.Moniker, VisualElement);
				// ExtractVisualTree prints the Tag of any SyntaxEditor it walks through, which is
				// how this debug info, built from the document moniker, shows up in logged
				// exceptions.
				VisualElement.Tag = debugInfo;
				actionBarManager.AttachPopupMenuToAvalonElement(Lifetime, VisualElement, "SyntaxEditorContextMenu", myShellLocks);

				// change manager
				changeManager.RegisterChangeProvider(Lifetime, this);
				// This dependency on the document change manager is what lets Execute find a
				// DocumentChange for that manager in the change map it receives.
				changeManager.AddDependency(Lifetime, this, documentChangeManager);
				// coordinates
				myCoords = new TextControlCoords(new SyntaxEditorTextControlCoordinateConversion(this));
				//caret
				myCaret = new SyntaxEditorTextControlCaret(this, shellLocks);
				// scroll
				myScrolling = new SyntaxEditorTextControlScrolling(this, shellLocks);
				// selection
				mySelection = new SyntaxEditorTextControlSelection(this, shellLocks);
				// window
				myTextControlWindow = new SyntaxEditorTextControlWindow(this, shellLocks, createParams.Frame, hookman);

				// The error stripe is set up last in the lock because its document is given this
				// control, whose helpers are all assigned by now.
				InitErrorStripe(documentMarkupManager, changeManager, textControlSchemeManager, highlighterCustomization, 
					mainWindowPopupWindowContext, hookman, environment);
			}

			editorView.Properties.Add(typeof(SyntaxEditorTextControl), this);
			// Preferences come after the helpers and the view registration, because their handlers
			// write straight to the editor.
			InitPreferences(createParams.ReadOnly, textControlPreferences);

			// ExecuteOrQueue applies the new font now or queues it, and passing Lifetime drops the
			// pending update once the control is gone.
			fontsManager.DefaultCodeFont.Change.Advise_NewNotNull(
				Lifetime, args => myShellLocks.ExecuteOrQueue(Lifetime, "SetFont", () => args.New.AvalonFont.ApplyTo(SyntaxEditor)));
		}

		private void InitDisposes()
		{
			// BeforeDispose starts as an empty delegate, so raising it needs no null check.
			// IsDisposed turns true only on termination, which lets Dispose skip a second
			// Terminate.
			Lifetime.AddAction(() => BeforeDispose(this, new EventArgs<ITextControl>(this)));
			Lifetime.AddAction(() => { IsDisposed = true; });
		}

		private void InitMouseAndKeyboard()
		{
			// KeyDown and KeyUp fire the same signal, carrying only the control, so subscribers
			// can't tell which key or direction caused it.
			KeyEventHandler onKeyboard = (sender, args) => myKeyboard.Fire(new EventArgs<ITextControl>(this));

			// AddBracket attaches the handler now and detaches it when the lifetime ends.
			Lifetime.AddBracket(() => VisualElement.KeyDown += onKeyboard, () => VisualElement.KeyDown -= onKeyboard);
			Lifetime.AddBracket(() => VisualElement.KeyUp += onKeyboard, () => VisualElement.KeyUp -= onKeyboard);
		}

		private void InitErrorStripe(
			IDocumentMarkupManager documentMarkupManager, ChangeManager changeManager, ITextControlSchemeManager textControlSchemeManager,
			IHighlighterCustomization highlighterCustomization, MainWindowPopupWindowContext mainWindowPopupWindowContext,
			IWindowsHookManager windowsHookManager, IUIApplication environment)
		{
			var errorStripeControl = new SyntaxEditorErrorStripeControl(Lifetime, myShellLocks, windowsHookManager, mainWindowPopupWindowContext, environment.Theming);
			// The stripe document starts at ActiveWithMarkers, the same value
			// myErrorStripeIndicatorState defaults to.
			var errorStripeDocument = new SyntaxEditorErrorStripeDocument(Lifetime, this, myShellLocks, documentMarkupManager, changeManager, textControlSchemeManager, highlighterCustomization) { IndicatorState = { Value = ErrorStripeIndicatorState.ActiveWithMarkers } };
			errorStripeControl.BindToDocument(Lifetime, errorStripeDocument);

			// Only the first margin of this type is used. Without one, the stripe control is still
			// bound and invalidated but never placed in the view.
			var margin = myEditorView.Margins.FirstOrDefault(m => m is ActiproEditorViewErrorStripeMargin) as ActiproEditorViewErrorStripeMargin;
			if (margin != null)
			{
				margin.VisualElement = errorStripeControl;
				var marginPanel = VisualTreeHelper.GetParent(margin) as UIElement;
				// The margin's visual parent is shown only while markers exist: three markers give
				// Visible, an empty or null list gives Collapsed. If the parent isn't a UIElement,
				// its visibility is left alone.
				if (marginPanel != null)
					errorStripeDocument.DocumentMarkers.Change.Advise_NewNotNull(
						myLifetimeDefinition.Lifetime, args => marginPanel.Visibility = args.New != null && args.New.Count > 0 ? Visibility.Visible : Visibility.Collapsed);
			}
			// Requests the first redraw of the stripe after it is bound to its document.
			errorStripeControl.InvalidateErrorStripe();
		}
		
		private void InitPreferences(bool readOnly, TextControlPreferences prefs)
		{
			myOptions.ReadOnly = readOnly;
			// A null preference maps to false here and in the next three handlers. This handler
			// drives the language's ICurrentLineHighlighter, not the CurrentLineHighlighting
			// option below.
			prefs.HighlightCurrentLine.Change.Advise_HasNew(Lifetime, args => mySyntaxLanguage.GetService<ICurrentLineHighlighter>().HighlightCurrentLine = args.New ?? false);
			prefs.WrapLongLines.Change.Advise_NewNotNull(Lifetime, args => myOptions.WordWrap = args.New ?? false);
			prefs.ShowLineNumbers.Change.Advise_NewNotNull(Lifetime, args => myOptions.LineNumbers = args.New ?? false);
			prefs.ShowWhiteSpaces.Change.Advise_NewNotNull(Lifetime, args => myOptions.WhiteSpaces = args.New ?? false);
			// Scrollbars and the zoom control read a null preference as true. The ZoomControl
			// setter ignores its value anyway.
			prefs.ShowHorizontalScrollbar.Change.Advise_NewNotNull(Lifetime, args => myOptions.HorizontalScrollbar = args.New ?? true);
			prefs.ShowVerticalScrollbar.Change.Advise_NewNotNull(Lifetime, args => myOptions.VerticalScrollbar = args.New ?? true);
			prefs.ShowZoomControl.Change.Advise_NewNotNull(Lifetime, args => myOptions.ZoomControl = args.New ?? true);
		}

		public SyntaxEditor SyntaxEditor
		{
			get
			{
				return mySyntaxEditor;
			}
		}

		public IEditorView EditorView
		{
			get
			{
				return myEditorView;
			}
		}

		/// <summary>
		/// This is the editor view's element. The popup menu, the keyboard brackets and the
		/// coordinate conversions use it, while IWpfTextControl.Element returns the SyntaxEditor
		/// itself.
		/// </summary>
		public FrameworkElement VisualElement
		{
			get
			{
				return myEditorView.VisualElement;
			}
		}

		/// <summary>
		/// After the lifetime has ended, IsDisposed is true and further calls do nothing.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
				myLifetimeDefinition.Terminate();
		}

		#region Change

		internal TextControlChange CurrentChange
		{
			get
			{
				return myCurrentChange;
			}
		}

		/// <summary>
		/// Changes nest: only the outermost StartChange creates the TextControlChange and fires it
		/// on dispose, and inner ones add to it. Dispose the result in reverse order of creation,
		/// as a using block does.
		/// </summary>
		internal IDisposable StartChange()
		{
			return new MyChanger(this);
		}

		private void InitiateChange()
		{
			myCurrentChange = new TextControlChange(this);
		}

		private void FinishChange()
		{
			// The change reaches the change manager only if it recorded something. Clearing the
			// field lets the next StartChange open a fresh change.
			myCurrentChange.FireIfNotEmpty(myChangeManager);
			myCurrentChange = null;
		}

		/// <summary>
		/// Remembers whether this instance opened the change, so disposing an inner changer leaves
		/// the outer change open.
		/// </summary>
		private class MyChanger : IDisposable
		{
			public MyChanger(SyntaxEditorTextControl textControl)
			{
				myTextControl = textControl;
				if (myTextControl.myCurrentChange == null)
				{
					myTextControl.InitiateChange();
					myDoFinish = true;
				}
				else
					myDoFinish = false;
			}

			public void Dispose()
			{
				if (myDoFinish)
					myTextControl.FinishChange();
			}

			private readonly SyntaxEditorTextControl myTextControl;

			private readonly bool myDoFinish;
		}

		private TextControlChange myCurrentChange;

		#endregion

		#region IChangeProvider

		/// <summary>
		/// Only a DocumentChange for this control's own document is handled; other maps give null.
		/// Whatever is recorded into myCurrentChange while the document model reacts is returned
		/// only if caret, selection or visible area was set. The field is then cleared without
		/// firing, because the result goes back through the return value.
		/// </summary>
		public object Execute(IChangeMap changeMap)
		{
			var documentChange = changeMap.GetChange<DocumentChange>(myDocumentChangeManager);
			if (documentChange != null && documentChange.Document == myDocument)
			{
				InitiateChange();
				myDocumentModel.DocumentChanged(documentChange);
				var change = myCurrentChange.CaretChange == null && myCurrentChange.SelectionChange == null && myCurrentChange.VisibleAreaChange == null
					? null
					: myCurrentChange;
				myCurrentChange = null;
				return change;
			}
			return null;
		}

		#endregion

		#region ITextControl

		public ITextControlCaret Caret
		{
			get
			{
				return myCaret;
			}
		}

		public ITextControlCoords Coords
		{
			get
			{
				return myCoords;
			}
		}

		public Lifetime Lifetime
		{
			get
			{
				return myLifetimeDefinition.Lifetime;
			}
		}

		public IDocument Document
		{
			get
			{
				return myDocument;
			}
		}

		public ITextControlScrolling Scrolling
		{
			get
			{
				return myScrolling;
			}
		}

		public ITextControlSelection Selection
		{
			get
			{
				return mySelection;
			}
		}

		public ITextControlWindow Window
		{
			get
			{
				return myTextControlWindow;
			}
		}

		public ITextControlOptions Options
		{
			get
			{
				return myOptions;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return myOptions.ReadOnly;
			}
		}

		public bool IsDisposed
		{
			get; private set;
		}

		private readonly IProperty<ErrorStripeIndicatorState> myErrorStripeIndicatorState = new Property<ErrorStripeIndicatorState>("ErrorStripeIndicatorState", ErrorStripeIndicatorState.ActiveWithMarkers);
		/// <summary>
		/// Explicit implementation backed by a standalone property whose default is
		/// ActiveWithMarkers.
		/// </summary>
		ErrorStripeIndicatorState ITextControl.ErrorStripeIndicatorState
		{
			get
			{
				return myErrorStripeIndicatorState.Value;
			}
			set
			{
				myErrorStripeIndicatorState.Value = value;
			}
		}

		public event EventHandler<EventArgs<ITextControl>> BeforeDispose = delegate { };

		private readonly LifetimeDefinition myLifetimeDefinition;

		private readonly SyntaxEditor mySyntaxEditor;

		private readonly IEditorView myEditorView;

		private readonly ISyntaxLanguage mySyntaxLanguage;

		private readonly IDocument myDocument;

		private readonly IShellLocks myShellLocks;

		private readonly DocumentChangeManager myDocumentChangeManager;

		private readonly ChangeManager myChangeManager;

		private readonly SyntaxEditorTextControlDocumentModel myDocumentModel;

		private readonly ITextControlCoords myCoords;

		private readonly ITextControlCaret myCaret;

		private readonly ITextControlScrolling myScrolling;

		private readonly ITextControlSelection mySelection;

		private readonly SyntaxEditorTextControlWindow myTextControlWindow;

		private readonly ITextControlOptions myOptions;

		private readonly Signal<EventArgs<ITextControl>> myKeyboard;

		private readonly Signal<TextControlMouseEventArgs> myMouseDown;

		private readonly Signal<TextControlMouseEventArgs> myMouseMove;

		private readonly Signal<TextControlMouseEventArgs> myMouseUp;

		/// <summary>
		/// Each option reads and writes the SyntaxEditor or its document directly, so no value is
		/// cached here and the getters always show the editor's current state.
		/// </summary>
		private class TextControlOptions : ITextControlOptions
		{
			public TextControlOptions([NotNull] SyntaxEditorTextControl textControl)
			{
				if (textControl == null) throw new ArgumentNullException("textControl");

				myTextControl = textControl;
			}

			public bool ReadOnly
			{
				get
				{
					return myTextControl.SyntaxEditor.Document.IsReadOnly;
				}
				set
				{
					myTextControl.SyntaxEditor.Document.IsReadOnly = value;
				}
			}

			public int TabSize
			{
				get
				{
					return myTextControl.SyntaxEditor.Document.TabSize;
				}
				set
				{
					myTextControl.SyntaxEditor.Document.TabSize = value;
				}
			}

			public bool WordWrap
			{
				get
				{
					// Any mode other than None reads as true, but setting true always picks Word
					// mode and also turns on the wrap glyphs.
					return myTextControl.SyntaxEditor.WordWrapMode != WordWrapMode.None;
				}
				set
				{
					myTextControl.SyntaxEditor.AreWordWrapGlyphsVisible = value;
					myTextControl.SyntaxEditor.WordWrapMode = value ? WordWrapMode.Word : WordWrapMode.None;
				}
			}

			public bool LineNumbers
			{
				get
				{
					return myTextControl.SyntaxEditor.IsLineNumberMarginVisible;
				}
				set
				{
					myTextControl.SyntaxEditor.IsLineNumberMarginVisible = value;
				}
			}

			public bool WhiteSpaces
			{
				get
				{
					return myTextControl.SyntaxEditor.IsWhitespaceVisible;
				}
				set
				{
					myTextControl.SyntaxEditor.IsWhitespaceVisible = value;
				}
			}

			public bool VerticalScrollbar
			{
				get
				{
					// Any visibility other than Hidden, such as Auto, reads as true. The setter
					// writes only Visible or Hidden.
					return myTextControl.SyntaxEditor.VerticalScrollBarVisibility != ScrollBarVisibility.Hidden;
				}
				set
				{
					myTextControl.SyntaxEditor.VerticalScrollBarVisibility = value ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
				}
			}

			public bool HorizontalScrollbar
			{
				get
				{
					return myTextControl.SyntaxEditor.HorizontalScrollBarVisibility != ScrollBarVisibility.Hidden;
				}
				set
				{
					myTextControl.SyntaxEditor.HorizontalScrollBarVisibility = value ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
				}
			}

			public bool ZoomControl
			{
				get
				{
					// Zoom isn't supported: the getter always returns false and the setter
					// discards its value.
					return false;
				}
				set
				{
				}
			}

			public bool CurrentLineHighlighting
			{
				get
				{
					// This editor flag is separate from the HighlightCurrentLine preference, which
					// goes to the language service instead.
					return myTextControl.SyntaxEditor.IsCurrentLineHighlightingEnabled;
				}
				set
				{
					myTextControl.SyntaxEditor.IsCurrentLineHighlightingEnabled = value;
				}
			}

			private readonly SyntaxEditorTextControl myTextControl;
		}

		#endregion
		
		#region IWpfTextControl

		UIElement IWpfTextControl.Element
		{
			get
			{
				return mySyntaxEditor;
			}
		}

		#endregion

		#region SyntaxEditorTextControlBase methods

		internal Signal<EventArgs<ITextControl>> Keyboard
		{
			get
			{
				return myKeyboard;
			}
		}

		internal Signal<TextControlMouseEventArgs> MouseDown
		{
			get
			{
				return myMouseDown;
			}
		}

		internal Signal<TextControlMouseEventArgs> MouseMove
		{
			get
			{
				return myMouseMove;
			}
		}

		internal Signal<TextControlMouseEventArgs> MouseUp
		{
			get
			{
				return myMouseUp;
			}
		}

		internal TextControlLineColumn ComponentPointToVisual(Point componentPosition)
		{
			// The point is passed to PointFromScreen, so it is taken as screen coordinates before
			// the editor hit-tests it.
			var hitTestResult = mySyntaxEditor.HitTest(mySyntaxEditor.PointFromScreen(componentPosition));
			switch (hitTestResult.Type)
			{

				// Hits on content, the text margins or a wrap glyph map to that position's line
				// and character. Any other hit type falls back to the caret's position.
				case HitTestResultType.Content:
				case HitTestResultType.TextLeadingMargin:
				case HitTestResultType.TextTrailingMargin:
				case HitTestResultType.WordWrapGlyph:
					var point = hitTestResult.Position;
					return new TextControlLineColumn((Int32<TextControlLine>)point.Line, (Int32<TextControlColumn>)hitTestResult.Position.Character);
				default:
					return myCaret.PositionValue.ToTextControlLineColumn();
			}
		}

		internal Point ControlToScreen(Point point)
		{
			// Without a presentation source the editor isn't shown, and PointToScreen would fail,
			// so the middle of the primary screen is returned instead: 960,540 on a 1920x1080
			// screen.
			if (PresentationSource.FromVisual(mySyntaxEditor) == null)
				return new Point(SystemParameters.PrimaryScreenWidth / 2d, SystemParameters.PrimaryScreenHeight / 2d);
			// The text-area point is first mapped into view coordinates. If PointToScreen still
			// throws InvalidOperationException, the visual trees are logged and this view point is
			// returned unconverted.
			var transformFromTextArea = myEditorView.TransformFromTextArea(point);
			try
			{
				return VisualElement.PointToScreen(transformFromTextArea);
			}
			catch (InvalidOperationException invalidOperationException)
			{
				LogInvalidOperationException(invalidOperationException);
			}
			return transformFromTextArea;
		}

		internal Point ScreenToControl(Point point)
		{
			// Without a presentation source, the result is the centre of the element's content
			// bounds, or the origin when the bounds hold NaN or infinity, as empty bounds do.
			if (PresentationSource.FromVisual(VisualElement) == null)
			{
				var contentBounds = VisualTreeHelper.GetContentBounds(VisualElement);
				return contentBounds.IsNanOrInf() ? new Point() : contentBounds.GetCenter();
			}

			// The screen point goes through the view's TransformToTextArea before PointFromScreen.
			// On InvalidOperationException the transformed point is returned as is.
			var fromTextArea = myEditorView.TransformToTextArea(point);
			try
			{
				return VisualElement.PointFromScreen(fromTextArea);
			}
			catch (InvalidOperationException invalidOperationException)
			{
				LogInvalidOperationException(invalidOperationException);
			}
			return fromTextArea;
		}
	
		private void LogInvalidOperationException(InvalidOperationException invalidOperationException)
		{
			// The message lists the ancestor chain of this editor and of the element holding
			// keyboard focus, so the failure can be matched with the control that had focus.
			var sb = new StringBuilder();
			sb.AppendFormat("Curent text control: {0}", ExtractVisualTree(mySyntaxEditor)).AppendLine();
			var focusedElement = System.Windows.Input.Keyboard.FocusedElement as DependencyObject;
			sb.AppendFormat("Focused text control: {0}", ExtractVisualTree(focusedElement)).AppendLine();
			var description = sb.ToString();
			Logger.LogException(description, invalidOperationException);
		}

		/// <summary>
		/// Walks up to the visual root, appending "=&gt; TypeName" for each element and each
		/// SyntaxEditor's Tag in parentheses on its own lines. A null start gives the text "null".
		/// </summary>
		private static string ExtractVisualTree(DependencyObject focusedElement)
		{
			if (focusedElement == null) return "null";
			var sb = new StringBuilder();
			while (focusedElement != null)
			{
				sb.AppendFormat("=> {0}", focusedElement.GetType().Name);
				var syntaxEditor = focusedElement as SyntaxEditor;
				if (syntaxEditor != null)
				{
					sb.AppendLine("(");
					sb.Append(syntaxEditor.Tag);
					sb.AppendLine(")");
				}
				focusedElement = VisualTreeHelper.GetParent(focusedElement);
			}
			return sb.ToString();
		}

		#endregion
	}
}
