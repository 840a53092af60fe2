/*
 * Shows one FB2 book as a page inside the main window's navigation frame, using a
 * FlowDocumentReader named reader. Assigning Target calls TargetChanged. If the book differs from
 * the one already shown, a BackgroundWorker takes over: TitleLoadState.OnDoWork opens the stream
 * through GetStream and runs the compiled stylesheet to produce XAML text, while
 * XPathTitleExtension pushes the book title to the UI thread. OnWorkCompleted then parses that
 * text, decodes the images, applies the configured styles in ToFlowDocument, and restores the
 * annotations and the saved reader state. MEF must set the imports before OnImportsSatisfied
 * subscribes the aggregator events, and OnViewClosed removes those subscriptions and saves the
 * state again. Activate and Deactivate register this page's zoom and view-mode commands with the
 * window-wide composite commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Annotations.Storage;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using BLToolkit.Data.Linq;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Views;
using Fb2Library.Xsl;
using VirtualFileSystem;
using ScreenOrientation = Fb2Library.Events.ScreenOrientation;

namespace Fb2Library
{
	/// <summary>
	/// Interaction logic for Fb2Reader.xaml
	/// </summary>
	[Export(typeof(System.Windows.Controls.Page)), PageMetadata("/Fb2Reader.xaml", ShowOnStartup = false, IsClosable = true)]
	public partial class Fb2Reader : Page, INavigableView, IPartImportsSatisfiedNotification, INotifyPropertyChanged, IProvideCustomContentState, IZoomableView
	{
		/// <summary>
		/// Window whose CommandBindings receive the three annotation command bindings; it is filled
		/// only through the MEF import setter below.
		/// </summary>
		private Window _window;
		[Import("MainWindow", typeof(Window))]
		protected Window MainWindow
		{
			set { _window = value; }
		}

		/// <summary>
		/// Used by OnNavigated to check whether this page's target is the current content, and by
		/// OnRequestNavigate to follow links inside the book.
		/// </summary>
		private NavigationService _service;
		[Import(typeof(NavigationService))]
		protected NavigationService Service
		{
			set { _service = value; }
		}

		/// <summary>
		/// Source of the seven event subscriptions made in OnImportsSatisfied and removed in
		/// OnViewClosed.
		/// </summary>
		private Fb2Library.EventBroker.IEventAggregator _eventAggregator;
		[Import(typeof(Fb2Library.EventBroker.IEventAggregator))]
		protected Fb2Library.EventBroker.IEventAggregator EventAggregator
		{
			set { _eventAggregator = value; }
		}

		/// <summary>
		/// Its Storage supplies the content of library books, that is targets that carry BookInfo.
		/// </summary>
		private Fb2Library.Providers.IServiceProvider _provider;
		[Import(typeof(Fb2Library.Providers.IServiceProvider))]
		protected Fb2Library.Providers.IServiceProvider Provider
		{
			set { _provider = value; }
		}

		/// <summary>
		/// Decides whether the annotation commands are enabled; the current user name is the key
		/// under which reader state is saved and loaded.
		/// </summary>
		private IUserInfoProvider _usrInfoProvider;
		[Import(typeof(IUserInfoProvider))]
		protected IUserInfoProvider UserInfoProvider
		{
			set { _usrInfoProvider = value; }
		}

		/// <summary>
		/// Holds the serialized reader state, page offsets and annotation stores, keyed by book and
		/// user name.
		/// </summary>
		private ILibraryDataStore _dataStore;
		[Import(typeof(ILibraryDataStore))]
		protected ILibraryDataStore DataStore
		{
			set { _dataStore = value; }
		}

		/// <summary>
		/// Resolves BookFile paths to file objects; BookFileContext closes the file system again
		/// once the book stream is closed.
		/// </summary>
		private IFileSystemManager _manager;
		[Import(typeof(IFileSystemManager))]
		protected IFileSystemManager Manager
		{
			set { _manager = value; }
		}

		/// <summary>
		/// Closes this page's view when the connection closes, when the shown book is removed, or
		/// when loading fails.
		/// </summary>
		private IViewManager _viewManager;
		[Import(typeof(IViewManager))]
		protected IViewManager ViewManager
		{
			set { _viewManager = value; }
		}

		/// <summary>
		/// Supplies bookReaderSettings for document styles and GeneralConfigSection for the
		/// screensaver setting.
		/// </summary>
		private IConfigManager _cfgManager;
		[Import(typeof(IConfigManager))]
		protected IConfigManager ConfigManager
		{
			set { _cfgManager = value; }
		}

		private BookNavigationTarget2 _target;
		/// <summary>
		/// BookId of the document now shown, written only after a load completes; TargetHasChanged
		/// uses it to skip reloading and OnBookRemoved to match the removed book.
		/// </summary>
		private int? _lastBookId;
		/// <summary>
		/// Counterpart of _lastBookId for books opened from a file path.
		/// </summary>
		private string _lastBookFile;

		/// <summary>
		/// True only when reflection found DocumentPageView, its TextPointer and
		/// TextPointer.CharOffset; every reflective read of the page position checks this flag
		/// first.
		/// </summary>
		private bool _hasPageOffset;
		/// <summary>
		/// Created once for reader in the constructor; SetupAnnotations enables it with a per-book
		/// store and ResetAnnotations disables it.
		/// </summary>
		private AnnotationService _annotationService;
		private AnnotationStore _annotationStore;
		/// <summary>
		/// Set when the shown book is removed, so that OnViewClosed does not save state for it; the
		/// next successful load clears it.
		/// </summary>
		private bool _isAnnotationDisabled;

		/// <summary>
		/// Page-level commands that Activate adds to the main window's composite commands and
		/// Deactivate removes again.
		/// </summary>
		private readonly ICommand _zoomInCommand;
		private readonly ICommand _zoomOutCommand;
		private readonly ICommand _zoomCommand;
		private readonly ICommand _setOnePageViewingModeCommand;
		private readonly ICommand _setTwoPageViewingModeCommand;
		private readonly ICommand _setScrollViewViewingModeCommand;

		/// <summary>
		/// GetJournalState and RestoreJournalState of an internal WPF interface; they are invoked
		/// on reader to capture and restore its viewing state.
		/// </summary>
		private MethodInfo _saveMethod;
		private MethodInfo _loadMethod;

		/// <summary>
		/// Tokens kept only so OnViewClosed can unsubscribe each event.
		/// </summary>
		private SubscriptionToken _navigatedToken;
		private SubscriptionToken _viewClosedToken;
		private SubscriptionToken _screenOrientationToken;
		private SubscriptionToken _closingConnectionToken;
		private SubscriptionToken _currentUserChangedToken;
		private SubscriptionToken _configurationChangedToken;
		private SubscriptionToken _bookRemovedToken;

		/// <summary>
		/// True between Activate and Deactivate; a PreventScreensaver change is applied only while
		/// this is true.
		/// </summary>
		private bool _isActive;
		private Point? _lastPointPosition;
		private double _deltaScroll;
		/// <summary>
		/// Holds the time the toolbar popup last closed, not a position; OnPreviewMouseMove does
		/// not reopen the popup within 2 seconds of it.
		/// </summary>
		private DateTime _lastMousePosition;

		/// <summary>
		/// Book uri relative book list
		/// </summary>
		public NavigationTarget Target
		{
			get { return _target; }
			set
			{
				// The as-cast turns any other NavigationTarget type into null, which TargetChanged
				// treats as clearing the document. Because the comparison is by reference,
				// assigning the same object again does nothing.
				BookNavigationTarget2 target = value as BookNavigationTarget2;
				if (_target != target)
				{
					_target = target;
					TargetChanged();
					NotifyChanged("PageUri");
				}
			}
		}

		private Uri PageUri
		{
			// Resolves the target against App.BaseUri and keeps only the path and query as a
			// relative URI, so the fragment is dropped. Two targets that differ only in #section
			// therefore give the same PageUri, and OnViewClosed matches on this value.
			get { return _target != null ? new Uri(new Uri(App.BaseUri, _target.Uri).PathAndQuery, UriKind.Relative) : new Uri(App.BaseUri.PathAndQuery, UriKind.Relative); }
		}

		public string BookTitle
		{
			// Null for file-based targets, because only library targets carry BookInfo.
			get { return (_target != null) && (_target.BookInfo != null) ? _target.BookInfo.BookTitle : null; }
		}

		public static RoutedUICommand CreateHighlightCommand = new RoutedUICommand("Mark text", "CreateHighlightCommand", typeof(Fb2Reader));
		public static RoutedUICommand CreateTextStickyNoteCommand = new RoutedUICommand("Leave text note", "CreateTextTextNoteCommand", typeof(Fb2Reader));
		public static RoutedUICommand CreateInkStickyNoteCommand = new RoutedUICommand("Leave ink note", "CreateInkStickyNoteCommand", typeof(Fb2Reader));

		/// <summary>
		/// Commands whose bindings DetachCommands strips from the main window, whichever page added
		/// them.
		/// </summary>
		private static readonly HashSet<ICommand> FreezedCommands = new HashSet<ICommand>()
		                                                            	{
		                                                            		CreateHighlightCommand,
		                                                            		CreateTextStickyNoteCommand,
		                                                            		CreateInkStickyNoteCommand,
		                                                            	};

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler CanIncreaseZoomChanged;

		public event EventHandler CanDecreaseZoomChanged;

		public event EventHandler ZoomChanged;

		public event EventHandler CanZoomChanged;

		/// <summary>
		/// PageNumber is the user-facing page number with a default of 1. When it changes to a
		/// value that differs from reader's page, OnPageNumberChanged moves the reader to that
		/// page.
		/// </summary>
		public static readonly DependencyProperty PageNumberProperty = DependencyProperty.Register("PageNumber", typeof(int), typeof(Fb2Reader), new UIPropertyMetadata(1, OnPageNumberChanged));
		/// <summary>
		/// Bound one way from reader.PageNumber; its callback copies each change into PageNumber,
		/// so the displayed number follows the reader.
		/// </summary>
		public static readonly DependencyProperty InnerPageNumberProperty = DependencyProperty.Register("InnerPageNumber", typeof(int), typeof(Fb2Reader), new UIPropertyMetadata(1, OnInnerPageNumberChanged));
		public static readonly DependencyProperty CanIncreaseZoomProperty = DependencyProperty.Register("CanIncreaseZoom", typeof(bool), typeof(Fb2Reader), new UIPropertyMetadata(false));
		public static readonly DependencyProperty CanDecreaseZoomProperty = DependencyProperty.Register("CanDecreaseZoom", typeof(bool), typeof(Fb2Reader), new UIPropertyMetadata(false));
		/// <summary>
		/// Bound two way with reader.Zoom, which starts at 100; OnPropertyChanged turns each change
		/// into ZoomChanged.
		/// </summary>
		public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(Fb2Reader), new UIPropertyMetadata(100d));

		public int InnerPageNumber
		{
			get { return (int)GetValue(InnerPageNumberProperty); }
			set { SetValue(InnerPageNumberProperty, value); }
		}

		public int PageNumber
		{
			get { return (int)GetValue(PageNumberProperty); }
			set { SetValue(PageNumberProperty, value); }
		}

		public bool CanDecreaseZoom
		{
			get { return (bool)GetValue(CanDecreaseZoomProperty); }
			set { SetValue(CanDecreaseZoomProperty, value); }
		}

		public bool CanIncreaseZoom
		{
			get { return (bool)GetValue(CanIncreaseZoomProperty); }
			set { SetValue(CanIncreaseZoomProperty, value); }
		}

		public double Zoom
		{
			get { return (double)GetValue(ZoomProperty); }
			set { SetValue(ZoomProperty, value); }
		}

		public bool CanZoom
		{
			// Constant, so zoom is always available for this view.
			get { return true; }
		}

		public void Refresh()
		{
		}

		/// <summary>
		/// Compiled once per page in the constructor and reused by every load worker.
		/// </summary>
		private readonly XslCompiledTransform _xslt;

		/// <summary>
		/// The namespace Fb2Reader.xsl calls the page's extension functions in.
		/// </summary>
		private const string ExtensionNamespace = "urn:fb2library:reader";

		/// <summary>
		/// Non-public members read by reflection to find the character position of the page
		/// currently shown.
		/// </summary>
		private readonly PropertyInfo _documentPageViewProperty;
		private readonly PropertyInfo _documentPageViewTextPointerProperty;
		private readonly PropertyInfo _textPointerCharOffsetProperty;

		public Fb2Reader()
		{
			InitializeComponent();

			XsltSettings settings = new XsltSettings();
			_xslt = new XslCompiledTransform();
			// The stylesheet is loaded by relative path with default XsltSettings, so the
			// document() function and embedded scripts stay disabled; includes are resolved
			// through MarkedTextUriResolver.
			_xslt.Load("Fb2Reader.xsl", settings, new MarkedTextUriResolver());

			// Hyperlinks in the document raise RequestNavigate, which bubbles up to this page;
			// OnRequestNavigate handles every such link.
			AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OnRequestNavigate));
			// The type is looked up by name in the WPF assembly, and the two methods are later
			// invoked on reader.
			Type journalState = typeof(FrameworkElement).Assembly.GetType("MS.Internal.AppModel.IJournalState");
			_saveMethod = journalState.GetMethod("GetJournalState");
			_loadMethod = journalState.GetMethod("RestoreJournalState");
			// If any of these lookups fails, _hasPageOffset stays false and saves go without a
			// page offset.
			_documentPageViewProperty = typeof(FlowDocumentReader).GetProperty("DocumentPageView", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (_documentPageViewProperty != null)
			{
				Type documentPageView = _documentPageViewProperty.PropertyType;
				_documentPageViewTextPointerProperty = documentPageView.GetProperty("TextPointer", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				_textPointerCharOffsetProperty = typeof(TextPointer).GetProperty("CharOffset", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (_documentPageViewTextPointerProperty != null && _textPointerCharOffsetProperty != null)
				{
					_hasPageOffset = true;
				}
			}

			// Attached to reader here but enabled only when SetupAnnotations supplies a store.
			_annotationService = new AnnotationService(reader);

			Stylus.SetIsTapFeedbackEnabled(this, true);
			// Only reader drives InnerPageNumber; PageNumber stays free for the user to edit.
			SetBinding(InnerPageNumberProperty, new Binding("PageNumber") { Source = reader, Mode = BindingMode.OneWay });
			SetBinding(CanIncreaseZoomProperty, new Binding("CanIncreaseZoom") { Source = reader, Mode = BindingMode.OneWay });
			SetBinding(CanDecreaseZoomProperty, new Binding("CanDecreaseZoom") { Source = reader, Mode = BindingMode.OneWay });
			SetBinding(ZoomProperty, new Binding("Zoom") { Source = reader, Mode = BindingMode.TwoWay });

			_zoomInCommand = new ZoomInCommand(this);
			_zoomOutCommand = new DecreaseZoomCommand(this);
			_zoomCommand = new ZoomCommand(this);
			// Three commands share the one reader, and each stands for one viewing mode.
			_setOnePageViewingModeCommand = new ViewingModeCommand(reader, FlowDocumentReaderViewingMode.Page);
			_setTwoPageViewingModeCommand = new ViewingModeCommand(reader, FlowDocumentReaderViewingMode.TwoPage);
			_setScrollViewViewingModeCommand = new ViewingModeCommand(reader, FlowDocumentReaderViewingMode.Scroll);
		}

		private void NotifyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Copies the bindings to an array first, because removing items from the collection while
		/// enumerating it directly would break the enumeration. Removing every binding for the
		/// three annotation commands leaves at most one page's handlers on the window, and
		/// OnNavigated adds back the handlers of the page now shown.
		/// </summary>
		private void DetachCommands()
		{
			CommandBinding[] bindings = new CommandBinding[_window.CommandBindings.Count];
			_window.CommandBindings.CopyTo(bindings, 0);
			foreach(CommandBinding binding in bindings)
			{
				if (FreezedCommands.Contains(binding.Command))
				{
					_window.CommandBindings.Remove(binding);
				}
			}
		}

		/// <summary>
		/// Runs after MEF has set every import, so _eventAggregator is available here. Handlers
		/// that touch UI run on the UI thread, while ViewClosed and ClosingConnection run on the
		/// thread that publishes them.
		/// </summary>
		public void OnImportsSatisfied()
		{
			_navigatedToken = _eventAggregator.GetEvent<NavigatedEvent>().Subscribe(ThreadOption.UIThread, OnNavigated);
			_viewClosedToken = _eventAggregator.GetEvent<ViewClosedEvent>().Subscribe(ThreadOption.Publisher, OnViewClosed);
			_screenOrientationToken = _eventAggregator.GetEvent<ScreenOrientationChangedEvent>().Subscribe(ThreadOption.UIThread, OnScreenOrientationChanged);
			_closingConnectionToken = _eventAggregator.GetEvent<ClosingConnectionEvent>().Subscribe(ThreadOption.Publisher, OnClosingConnection);
			_currentUserChangedToken = _eventAggregator.GetEvent<CurrentUserChangedEvent>().Subscribe(ThreadOption.UIThread, OnCurrentUserChanged);
			_configurationChangedToken = _eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.UIThread, OnConfigurationChanged);
			_bookRemovedToken = _eventAggregator.GetEvent<BookRemovedEvent>().Subscribe(ThreadOption.UIThread, OnBookRemoved);
		}

		/// <summary>
		/// Copies only the setters, each as a new Setter object; triggers and BasedOn of the source
		/// are not carried over.
		/// </summary>
		private static void CopyStyle(Style target, Style sourse)
		{
			foreach (Setter setter in sourse.Setters)
			{
				target.Setters.Add(new Setter(setter.Property, setter.Value));
			}
		}

		/// <summary>
		/// Rebuilds the document's style chain. B is the base for blocks; P and S are based on B;
		/// the type-keyed Paragraph and Section styles make unkeyed elements pick up P and S; each
		/// named key is built from its config entry and the page resource with the same key. Runs
		/// after each load and on a DefaultStyle config change; a null document leaves everything
		/// unchanged.
		/// </summary>
		private void ToFlowDocument(FlowDocument document)
		{
			if (document != null)
			{
				BookReaderConfigSection configSection = _cfgManager.GetConfigSection<BookReaderConfigSection>("bookReaderSettings");

				Style blockStyle = new Style(typeof(Block));
				configSection.DefaultStyle.BaseStyle.ApplyTo<Block>(blockStyle, (Style)Resources["B"]);
				document.Resources["B"] = blockStyle;

				Style paragraphStyle = new Style(typeof(Paragraph), blockStyle);
				configSection.DefaultStyle.ParagraphStyle.ApplyTo<Paragraph>(paragraphStyle, (Style)Resources["P"]);
				document.Resources["P"] = paragraphStyle;

				Style sectionStyle = new Style(typeof(Section), blockStyle);
				document.Resources["S"] = sectionStyle;

				Style styleP = new Style(typeof(Paragraph), paragraphStyle);
				document.Resources[typeof(Paragraph)] = styleP;

				Style styleS = new Style(typeof(Section), sectionStyle);
				document.Resources[typeof(Section)] = styleS;

				Style annotationStyle = new Style(typeof(Paragraph), paragraphStyle);
				configSection.DefaultStyle.BookTitleStyle.ApplyTo<Paragraph>(annotationStyle, (Style)Resources["HeaderBT"]);
				document.Resources["HeaderBT"] = annotationStyle;

				Style titleStleP = new Style(typeof(Paragraph), paragraphStyle);
				configSection.DefaultStyle.TitleStyle.ApplyTo<Paragraph>(titleStleP, (Style)Resources["HeaderT"]);
				document.Resources["HeaderT"] = titleStleP;

				Style subTitleStleP = new Style(typeof(Paragraph), paragraphStyle);
				configSection.DefaultStyle.SubTitleStyle.ApplyTo<Paragraph>(subTitleStleP, (Style)Resources["HeaderST"]);
				document.Resources["HeaderST"] = subTitleStleP;

				Style epigraphStyleP = new Style(typeof(Section), sectionStyle);
				configSection.DefaultStyle.EpigraphStyle.ApplyTo<Block>(epigraphStyleP, (Style)Resources["Epigraph"]);
				document.Resources["Epigraph"] = epigraphStyleP;

				// Annotation has no config entry, so it only copies the page resource.
				Style annotationStyleP = new Style(typeof(Paragraph), paragraphStyle);
				CopyStyle(annotationStyleP, (Style)Resources["Annotation"]);
				document.Resources["Annotation"] = annotationStyleP;

				// Code is an inline style for Span, so it is not based on the block style.
				Style codeStyle = new Style(typeof(Span));
				configSection.DefaultStyle.CodeStyle.ApplyTo<Inline>(codeStyle, (Style)Resources["Code"]);
				document.Resources["Code"] = codeStyle;

				Style styleSBlockquote = new Style(typeof(Section), sectionStyle);
				configSection.DefaultStyle.BlockQuoteStyle.ApplyTo<Block>(styleSBlockquote, (Style)Resources["Blockquote"]);
				document.Resources["Blockquote"] = styleSBlockquote;

				Style textauthorStyle = new Style(typeof(Paragraph), paragraphStyle);
				configSection.DefaultStyle.TextAuthorStyle.ApplyTo<Paragraph>(textauthorStyle, (Style)Resources["TextAuthor"]);
				document.Resources["TextAuthor"] = textauthorStyle;

				Style styleSStanza = new Style(typeof(Section), sectionStyle);
				configSection.DefaultStyle.StanzaStyle.ApplyTo<Block>(styleSStanza, (Style)Resources["Stanza"]);
				document.Resources["Stanza"] = styleSStanza;

				Style verseStyleP = new Style(typeof(Paragraph), paragraphStyle);
				configSection.DefaultStyle.VerseStyle.ApplyTo<Paragraph>(verseStyleP, (Style)Resources["Verse"]);
				document.Resources["Verse"] = verseStyleP;
			}
		}

		/// <summary>
		/// Activating page at container
		/// </summary>
		public void Activate()
		{
			// ES_DISPLAY_REQUIRED together with ES_CONTINUOUS keeps the display on until the state
			// is reset, which Deactivate does with ES_CONTINUOUS alone.
			GeneralConfigSection generalConfig = _cfgManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
			if (generalConfig.PreventScreensaver)
			{
				NativeMethods.SetThreadExecutionState(NativeMethods.EXECUTION_STATE.ES_DISPLAY_REQUIRED | NativeMethods.EXECUTION_STATE.ES_CONTINUOUS);
			}

			// Lets the main window's zoom and view-mode buttons act on this page only while it is
			// active.
			Fb2Library.MainWindow.ZoomInCommand.RegisterCommand(_zoomInCommand);
			Fb2Library.MainWindow.ZoomOutCommand.RegisterCommand(_zoomOutCommand);
			Fb2Library.MainWindow.ZoomCommand.RegisterCommand(_zoomCommand);
			Fb2ReaderCommands.SetOnePageViewingMode.RegisterCommand(_setOnePageViewingModeCommand);
			Fb2ReaderCommands.SetTwoPageViewingMode.RegisterCommand(_setTwoPageViewingModeCommand);
			Fb2ReaderCommands.SetScrollViewViewingMode.RegisterCommand(_setScrollViewViewingModeCommand);

			_isActive = true;
		}

		/// <summary>
		/// Deactivating page
		/// </summary>
		public void Deactivate()
		{
			// Clears any display-required request made by Activate or by OnConfigurationChanged.
			NativeMethods.SetThreadExecutionState(NativeMethods.EXECUTION_STATE.ES_CONTINUOUS);

			Fb2Library.MainWindow.ZoomInCommand.UnregisterCommand(_zoomInCommand);
			Fb2Library.MainWindow.ZoomOutCommand.UnregisterCommand(_zoomOutCommand);
			Fb2Library.MainWindow.ZoomCommand.UnregisterCommand(_zoomCommand);
			Fb2ReaderCommands.SetOnePageViewingMode.UnregisterCommand(_setOnePageViewingModeCommand);
			Fb2ReaderCommands.SetTwoPageViewingMode.UnregisterCommand(_setTwoPageViewingModeCommand);
			Fb2ReaderCommands.SetScrollViewViewingMode.UnregisterCommand(_setScrollViewViewingModeCommand);

			_isActive = false;
		}

		private void OnScreenOrientationChanged(ScreenOrientationChangedEventArgs args)
		{
			// Portrait switches TwoPage to Page and landscape switches Page to TwoPage; Scroll
			// mode and any other orientation value are left alone.
			switch (args.Orientation)
			{
				case ScreenOrientation.Portrait:
					if (reader.ViewingMode == FlowDocumentReaderViewingMode.TwoPage)
					{
						reader.ViewingMode = FlowDocumentReaderViewingMode.Page;
					}
					break;
				case ScreenOrientation.Landscape:
					if (reader.ViewingMode == FlowDocumentReaderViewingMode.Page)
					{
						reader.ViewingMode = FlowDocumentReaderViewingMode.TwoPage;
					}
					break;
				default:
					return;
			}
		}

		private void OnViewClosed(ViewClosedEventArgs args)
		{
			// Runs for every closed view, so only an exact, case-insensitive path-and-query match
			// with this page acts.
			if (Uri.Compare(args.ViewUri, PageUri, UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				_eventAggregator.GetEvent<NavigatedEvent>().Unsubscribe(_navigatedToken);
				_eventAggregator.GetEvent<ViewClosedEvent>().Unsubscribe(_viewClosedToken);
				_eventAggregator.GetEvent<ScreenOrientationChangedEvent>().Unsubscribe(_screenOrientationToken);
				_eventAggregator.GetEvent<ClosingConnectionEvent>().Unsubscribe(_closingConnectionToken);
				_eventAggregator.GetEvent<CurrentUserChangedEvent>().Unsubscribe(_currentUserChangedToken);
				_eventAggregator.GetEvent<ConfigurationChangedEvent>().Unsubscribe(_configurationChangedToken);
				_eventAggregator.GetEvent<BookRemovedEvent>().Unsubscribe(_bookRemovedToken);

				// Teardown order: unsubscribe, drop the annotation command bindings, disable
				// annotations, then save state for a signed-in user unless the book was removed.
				// Any exception from saving is swallowed so that closing the view continues.
				DetachCommands();
				try
				{
					if (!_isAnnotationDisabled)
					{
						ResetAnnotations();
						if (_usrInfoProvider.IsAuthorized)
						{
							SaveAnnotations(_usrInfoProvider.CurrentUserName);
						}
					}
				}
				catch (Exception)
				{
					//DoNothing
				}
			}
		}

		/// <summary>
		/// Saves the reader's viewing state for the given user key through _reader_DocumentCheck.
		/// </summary>
		private void SaveAnnotations(string key)
		{
            _reader_DocumentCheck(key);
		}

		/// <summary>
		/// Acts only when a document is shown and the target has BookInfo, so file-based books are
		/// never saved. Saves the journal state together with the page start offset and the
		/// document length in symbols.
		/// </summary>
		private void _reader_DocumentCheck(string key)
		{
            reader.Document.IsNotNull(doc => _target.BookInfo.IsNotNull(bookInfo =>
            {
                MemoryStream stream = new MemoryStream();
                try
                {
                    int? pageOffset = null;
                    int? total = null;
                    // Same call as in Fb2ReaderContentState, so both saved forms hold the same
                    // kind of state.
                    object obj = _saveMethod.Invoke(reader, new object[] { 3 });
                    if (_hasPageOffset)
                    {
                        object documentPageView = _documentPageViewProperty.GetValue(reader, null);
                        if (documentPageView != null)
                        {
                            TextPointer textPointer = _documentPageViewTextPointerProperty.GetValue(documentPageView, null) as TextPointer;
                            textPointer.IsNotNull(tp =>
                            {
                                // The offset to DocumentStart is zero or negative. With the page
                                // start 1200 symbols into the document and 800 before its end,
                                // pageOffset is 1200 and total is 800 + 1200 = 2000.
                                pageOffset = Math.Abs(tp.GetOffsetToPosition(tp.DocumentStart));
                                total = tp.GetOffsetToPosition(tp.DocumentEnd) + pageOffset;
                            });
                        }
                    }

                    BinaryFormatter fmt = new BinaryFormatter();
                    fmt.Serialize(stream, obj);
                    // Shrinking Capacity to Length makes GetBuffer return exactly the serialized
                    // bytes, without the unused tail of the buffer.
                    stream.Capacity = (int)stream.Length;
                    _dataStore.PutReaderData(_target.BookInfo, key, stream.GetBuffer(), pageOffset, total);
                }
                finally
                {
                    stream.Close();
                }
            }));
		}

		/// <summary>
		/// Reverse of _reader_DocumentCheck: restores the reader's viewing state saved under the
		/// key. It needs a shown document and BookInfo, and does nothing when the store has no
		/// data.
		/// </summary>
		private void LoadAnnotations(string key)
		{
            reader.Document.IsNotNull(doc => _target.BookInfo.IsNotNull(bookInfo =>
                                                                             {
                                                                                 byte[] data = _dataStore.GetReaderData(_target.BookInfo, key);
                                                                                 data.IsNotNull(d =>
                                                                                 {
                                                                                     MemoryStream stream = new MemoryStream(d, false);
                                                                                     try
                                                                                     {
                                                                                         BinaryFormatter fmt = new BinaryFormatter();
                                                                                         object state = fmt.Deserialize(stream);
                                                                                         _loadMethod.Invoke(reader, new object[] { state });
                                                                                     }
                                                                                     finally
                                                                                     {
                                                                                         stream.Close();
                                                                                     }
                                                                                 }); 
                                                                             }                                                                             
            ));
		}

		/// <summary>
		/// Lets the navigation journal save the reader's viewing state, so back and forward restore
		/// it.
		/// </summary>
		public CustomContentState GetContentState()
		{
			return new Fb2ReaderContentState(this);
		}

		[Serializable]
		private sealed class Fb2ReaderContentState : CustomContentState
		{
			private readonly object _state;
			public Fb2ReaderContentState(Fb2Reader pageHost)
			{
				// Captured at construction, that is when the journal asks for it.
				_state = pageHost._saveMethod.Invoke(pageHost.reader, new object[] { 3 });
			}

			public override void Replay(NavigationService navigationService, NavigationMode mode)
			{
				// Restores onto whatever page the current NavigationTarget holds, not necessarily
				// the page that captured the state.
				NavigationTarget target = navigationService.Content as NavigationTarget;
				if (target != null)
				{
					Fb2Reader pageHost = target.Page as Fb2Reader;
					if (pageHost != null)
					{
						pageHost._loadMethod.Invoke(pageHost.reader, new object[] { _state });
					}
				}
			}
		}

		/// <summary>
		/// Disables the service before disposing its store. Calling it again changes nothing,
		/// because IsEnabled is checked and the store field is set to null.
		/// </summary>
		private void ResetAnnotations()
		{
			if (_annotationService.IsEnabled)
			{
				_annotationService.Disable();
			}
			if (_annotationStore != null)
			{
				_annotationStore.Dispose();
				_annotationStore = null;
			}
		}

		private void SetupAnnotations()
		{
			// Reset first, so the service never holds an old store while a new one is enabled. The
			// store is taken per book, so file-based books get no annotations.
			ResetAnnotations();
			if (_target.BookInfo != null)
			{
				_annotationStore = _dataStore.GetAnnotationStore(_target.BookInfo);
				_annotationService.Enable(_annotationStore);
			}
		}

		/// <summary>
		/// Runs on the worker thread. Library books come from storage and file books from the file
		/// manager. A missing file throws BookNotFoundException with its URI. The NotifyingStream
		/// wrapper tells BookFileContext when it is closed, so the file and its file system are
		/// closed with it. When the target has neither BookInfo nor BookFile, the result is null.
		/// </summary>
		private Stream GetStream(BookNavigationTarget2 target)
		{
			if (target.BookInfo != null)
			{
				return _provider.Storage.GetBookContent(target.BookInfo);
			}
			if (target.BookFile != null)
			{
				BookFileContext context = new BookFileContext();
				context.reader = this;
				context.bookFile = _manager.ResolveFile(target.BookFile);
				if (!context.bookFile.Exists)
				{
					throw new BookNotFoundException(context.bookFile.Name.URI);
				}
				NotifyingStream stream = new NotifyingStream(context.bookFile.Content.InputStream);
				stream.AddClosedHandler(new EventHandler(context.OnStreamClosed));
				return stream;
			}
			return null;
		}

		private bool TargetHasChanged(BookNavigationTarget2 target)
		{
			if (target.BookInfo != null)
			{
				// True when nothing from the library is loaded yet or the id differs. With book 5
				// shown, a new target for book 5 with a #fragment returns false, so only the
				// fragment is followed.
				return (target.BookInfo.BookId != _lastBookId) || !_lastBookId.HasValue;
			}
			// File targets compare the path string; a target with neither BookInfo nor BookFile
			// counts as unchanged.
			return (target.BookFile != null) && (target.BookFile != _lastBookFile);
		}

		private static string GetTitle(BookNavigationTarget2 target)
		{
			// Used as the title until the stylesheet reports the real one through
			// XPathTitleExtension.
			return (target.BookInfo != null) ? (target.BookInfo.BookTitle ?? Fb2Library.Properties.Strings.Fb2Reader_EmptyBookTitle) : Fb2Library.Properties.Strings.Fb2Reader_EmptyBookTitle;
		}

		private void TargetChanged()
		{
			if (_target != null)
			{
				Uri uri = new Uri(App.BaseUri, _target.Uri);
				if (TargetHasChanged(_target))
				{
					TitleLoadState state = new TitleLoadState();
					state.owner = this;
					state.target = _target;
					Title = GetTitle(_target);
					// The book is read and transformed off the UI thread; TitleLoadState carries
					// the page and target to both handlers.
					BackgroundWorker worker = new BackgroundWorker();
					state.workerTitle = null;
					worker.DoWork += state.OnDoWork;
					worker.RunWorkerCompleted += state.OnWorkCompleted;
					worker.RunWorkerAsync();
				}
				// The fragment, without its leading '#', names an element in the reader's current
				// document, which is brought into view while the reader takes focus.
				if (!String.IsNullOrEmpty(uri.Fragment) && reader.Document != null)
				{
					DependencyObject obj = LogicalTreeHelper.FindLogicalNode(reader.Document, uri.Fragment.Remove(0, 1));
					if (obj != null)
					{
						LogicalTreeHelper.BringIntoView(obj);

						FocusManager.SetFocusedElement(this, reader);
					}
				}
			}
			else
			{
				// Clearing the last ids makes the next target load again, even if it is the same
				// book.
				reader.Document = null;

				_lastBookId = null;
				_lastBookFile = null;
			}
		}

		private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			if (_hasPageOffset)
			{
				object documentPageView = _documentPageViewProperty.GetValue(reader, null);
				TextPointer textPointer = documentPageView == null ? null : _documentPageViewTextPointerProperty.GetValue(documentPageView, null) as TextPointer;
				if (textPointer != null)
				{
					int startPageCharOffset = (int)_textPointerCharOffsetProperty.GetValue(textPointer, null);
				}
			}

			// Links are resolved against the current book's address, so they stay inside the book.
			Uri href = new Uri(App.BaseUri, _target.Uri);
			if (e.Uri.IsAbsoluteUri)
			{
				if (String.Compare(e.Uri.Scheme, "fb2", true) == 0)
				{
					// An fb2: link becomes a fragment of the current book, and the navigation goes
					// through the frame so the journal records it.
					href = new Uri(href.PathAndQuery + "#" + e.Uri.LocalPath, UriKind.Relative);
					_service.Navigate(new BookNavigationTarget2(href, _target));
				}
				else if (IsWebUri(e.Uri))
				{
					// Web and mail links open in the system shell; a Win32Exception from a missing
					// handler is ignored.
					ProcessStartInfo info = new ProcessStartInfo();
					info.FileName = e.Uri.ToString();
					info.UseShellExecute = true;

					try
					{
						Process.Start(info);
					}
					catch (Win32Exception){}
				}
			}
			else
			{
				// A relative link such as "#n1" is appended to the current path and query, so it
				// navigates within the same book.
				href = new Uri(href.PathAndQuery + e.Uri.OriginalString, UriKind.Relative);
				_service.Navigate(new BookNavigationTarget2(href, _target));
			}

			// Marked handled for every link, so absolute links with other schemes do nothing.
			e.Handled = true;
		}

		private static bool IsWebUri(Uri uri)
		{
			string scheme = uri.Scheme;
			// Case-insensitive check for the http, https, ftp and mailto schemes.
			return String.Equals(scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
				|| String.Equals(scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
				|| String.Equals(scheme, Uri.UriSchemeFtp, StringComparison.OrdinalIgnoreCase)
				|| String.Equals(scheme, Uri.UriSchemeMailto, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Forwards changes of the zoom dependency properties to the matching IZoomableView events.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == CanIncreaseZoomProperty)
			{
				EventHandler handler = CanIncreaseZoomChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
			else if (e.Property == CanDecreaseZoomProperty)
			{
				EventHandler handler = CanDecreaseZoomChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
			else if (e.Property == ZoomProperty)
			{
				EventHandler handler = ZoomChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}			
			}
		}

		public void IncreaseZoom()
		{
			reader.IncreaseZoom();
		}

		public void DecreaseZoom()
		{
			reader.DecreaseZoom();
		}

		/// <summary>
		/// When nobody is signed in, CanExecute keeps its default of false. Otherwise the decision
		/// goes to the built-in annotation command for reader. Handled stops the query from routing
		/// further.
		/// </summary>
		private void CanCreateHighlight(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_usrInfoProvider.IsAuthorized)
			{
				e.CanExecute = AnnotationService.CreateHighlightCommand.CanExecute(null, reader);
			}
			e.Handled = true;
		}

		private void OnCreateHighlight(object sender, ExecutedRoutedEventArgs e)
		{
			// The highlight is authored under the current user name.
			AnnotationHelper.CreateHighlightForSelection(_annotationService, _usrInfoProvider.CurrentUserName, null);
			e.Handled = true;
		}

		private void CanCreateInkStickyNote(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_usrInfoProvider.IsAuthorized)
			{
				e.CanExecute = AnnotationService.CreateInkStickyNoteCommand.CanExecute(null, reader);
			}
			e.Handled = true;
		}

		private void OnCreateInkStickyNote(object sender, ExecutedRoutedEventArgs e)
		{
			AnnotationHelper.CreateInkStickyNoteForSelection(_annotationService, _usrInfoProvider.CurrentUserName);
			e.Handled = true;
		}

		private void CanCreateTextStickyNote(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_usrInfoProvider.IsAuthorized)
			{
				e.CanExecute = AnnotationService.CreateTextStickyNoteCommand.CanExecute(null, reader);
			}
			e.Handled = true;
		}

		private void OnCreateTextStickyNote(object sender, ExecutedRoutedEventArgs e)
		{
			AnnotationHelper.CreateTextStickyNoteForSelection(_annotationService, _usrInfoProvider.CurrentUserName);
			e.Handled = true;
		}

		protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);
			// The popup does not reopen while it is open, while the left button is held, or within
			// 2 seconds of closing.
			if (toolbarPopup.IsOpen || e.LeftButton == MouseButtonState.Pressed)
			{
				return;
			}
			if ((DateTime.Now - _lastMousePosition).TotalSeconds < 2.0d)
			{
				return;
			}
			Point position = e.GetPosition(this);
			Size popSize = new Size(356, 40);
			// Hot zone for the toolbar. At 1000 by 800 it starts at x = 322 and y = 710, is 1000
			// wide and 40 high, and is shifted by the popup's drag offsets. Inflate then grows it
			// to x 222 to 1422 and y 660 to 800.
			Rect popupZone = new Rect(ActualWidth / 2 - popSize.Width / 2, ActualHeight - 50 - popSize.Height, ActualWidth, popSize.Height);
			popupZone.Location = new Point(popupZone.Left + toolbarPopup.HorizontalOffset, popupZone.Top + toolbarPopup.VerticalOffset);
			popupZone.Inflate(100, 50);
			if (popupZone.Contains(position))
			{
				// The popup is placed in a strip 50 px above the page's bottom edge, spanning the
				// full width.
				toolbarPopup.PlacementRectangle = new Rect(0, ActualHeight - 50 - toolbarPopup.ActualHeight, ActualWidth, toolbarPopup.ActualHeight);
				toolbarPopup.IsOpen = true;
			}
		}

		private void OnPopupOpened(object sender, EventArgs e)
		{
			// Checks every 4 seconds on the UI context. The sequence stops once the popup is
			// closed, skips ticks while the mouse is over the toolbar or the page box has focus,
			// and closes the popup on the first tick where neither holds. If the mouse is over it
			// at 4 s but gone at 8 s, the popup closes at 8 s.
			Observable
				.Interval(TimeSpan.FromSeconds(4.0D))
				.ObserveOn(SynchronizationContext.Current)
				.TakeWhile(PopupIsOpen)
				.SkipWhile(ControlsHasFocus)
				.Take(1)
				.SubscribeOn(SynchronizationContext.Current)
				.Subscribe(ClosePopup);
		}

		private void OnPopupClosed(object sender, EventArgs e)
		{
			toolbarPopup.IsOpen = false;
			// Returns focus to the reader and stamps the close time for the 2-second guard in
			// OnPreviewMouseMove.
			FocusManager.SetFocusedElement(this, reader);
			_lastMousePosition = DateTime.Now;
			_lastPointPosition = null;
			_deltaScroll = 0.0;
		}

		protected override void OnPreviewStylusSystemGesture(StylusSystemGestureEventArgs e)
		{
			base.OnPreviewStylusSystemGesture(e);
			if (e.SystemGesture == SystemGesture.Tap)
			{
				Point position = e.GetPosition(this);
				// A tap within 100 px of the left edge turns back a page and one within 100 px of
				// the right edge turns forward; other taps pass through unhandled.
				if (position.X <= 100)
				{
					NavigationCommands.PreviousPage.Execute(null, reader);
					e.Handled = true;
				}
				else if (position.X >= ActualWidth - 100 && position.X < ActualWidth)
				{
					NavigationCommands.NextPage.Execute(null, reader);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Depth-first, pre-order search that returns the first element matching selector, or null
		/// when nothing matches or root is null.
		/// </summary>
		private static DependencyObject FindVisualChild(DependencyObject root, Predicate<DependencyObject> selector)
		{
			if (root != null)
			{
				if (selector(root))
				{
					return root;
				}
				for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
				{
					DependencyObject childRoot = FindVisualChild(VisualTreeHelper.GetChild(root, i), selector);
					if (childRoot != null)
					{
						return childRoot;
					}
				}
			}
			return null;
		}

		private static void OnInnerPageNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fb2Reader pageHost = d as Fb2Reader;
			if (pageHost != null)
			{
				// The following OnPageNumberChanged sees a value equal to reader.PageNumber and so
				// does not navigate.
				pageHost.SetValue(PageNumberProperty, e.NewValue);
			}
		}

		private static void OnPageNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Fb2Reader pageHost = d as Fb2Reader;
			if (pageHost != null)
			{
				// Acts only on a value the reader is not already showing, such as one typed into
				// the page box.
				if ((int)e.NewValue != pageHost.reader.PageNumber)
				{
					Border annotationBorder = (Border)FindVisualChild(pageHost.reader, CheckAnnotation);
					if (annotationBorder != null && annotationBorder.Child != null)
					{
						// GoToPage runs on the child of the Border named annotationContent in the
						// reader's visual tree; without that border nothing happens.
						NavigationCommands.GoToPage.Execute((int)e.NewValue, annotationBorder.Child);
					}
				}
			}
		}

		private void OnPageNumberKeyDown(object sender, KeyEventArgs e)
		{
			// Enter pushes the page box text to its binding source at once, without waiting for
			// the binding's usual update.
			if (e.Key == Key.Return || e.Key == Key.Return)
			{
				BindingExpression expression = BindingOperations.GetBindingExpression(pageNumberBox, TextBox.TextProperty);
				if (expression != null)
				{
					expression.UpdateSource();
				}
			}
		}

		private void OnDragDelta(object sender, DragDeltaEventArgs e)
		{
			// Dragging moves the popup, and OnPreviewMouseMove shifts its hot zone by the same
			// offsets.
			toolbarPopup.HorizontalOffset += e.HorizontalChange;
			toolbarPopup.VerticalOffset += e.VerticalChange;
		}

		private void OnNavigated(NavigatedEventArgs args)
		{
			// Reference check: binds the annotation commands to this page's handlers only when
			// this page's target is the frame's content.
			if (_service.Content == (object)_target)
			{
				DetachCommands();
				_window.CommandBindings.Add(new CommandBinding(CreateHighlightCommand, OnCreateHighlight, CanCreateHighlight));
				_window.CommandBindings.Add(new CommandBinding(CreateTextStickyNoteCommand, OnCreateTextStickyNote, CanCreateTextStickyNote));
				_window.CommandBindings.Add(new CommandBinding(CreateInkStickyNoteCommand, OnCreateInkStickyNote, CanCreateInkStickyNote));
			}
		}

		private void OnClosingConnection(EventArgs args)
		{
			// Arrives on the publisher's thread and closes the view of the current target.
			if (Target != null)
			{
				_viewManager.CloseView(Target.Uri);
			}
		}

		private void OnCurrentUserChanged(CurrentUserChangedEventArgs args)
		{
			try
			{
				// A previous user exists only when the id is non-zero and the name is set. Their
				// state is saved under their name, and annotations are dropped if nobody is signed
				// in now.
				if (args.OldUserId != 0 && !String.IsNullOrEmpty(args.OldUserName))
				{
					SaveAnnotations(args.OldUserName);
					if (!_usrInfoProvider.IsAuthorized)
					{
						ResetAnnotations();
					}
				}
				// The new user's state is loaded. Annotations are set up only when there was no
				// previous user; the store is per book, so switching directly between users keeps
				// it.
				if (_usrInfoProvider.IsAuthorized)
				{
					LoadAnnotations(_usrInfoProvider.CurrentUserName);
					if (args.OldUserId == 0 || args.OldUserName == null)
					{
						SetupAnnotations();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void OnConfigurationChanged(ConfigurationChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case "PreventScreensaver":
					// Outside Activate and Deactivate the setting is not applied; Activate reads
					// it again later.
					if (_isActive)
					{
						GeneralConfigSection generalConfig = _cfgManager.GetConfigSection<GeneralConfigSection>(GeneralConfigSection.SectionName);
						if (generalConfig.PreventScreensaver)
						{
							NativeMethods.SetThreadExecutionState(NativeMethods.EXECUTION_STATE.ES_DISPLAY_REQUIRED | NativeMethods.EXECUTION_STATE.ES_CONTINUOUS);
						}
						else
						{
							NativeMethods.SetThreadExecutionState(NativeMethods.EXECUTION_STATE.ES_CONTINUOUS);
						}
					}
					break;
				case "DefaultStyle":
					// Restyles the shown document; with no document nothing happens.
					ToFlowDocument(reader.Document);
					break;
			}
		}

		private void OnBookRemoved(BookRemovedEventArgs args)
		{
			// Compared with the book actually loaded, not with the target. The flag stops
			// OnViewClosed from saving state for the removed book.
			if (_target != null && _lastBookId == args.BookId)
			{
				ResetAnnotations();
				_isAnnotationDisabled = true;
				_viewManager.CloseView(_target.Uri);
			}
		}

		/// <summary>
		/// Predicates for the popup timer; the tick count is ignored.
		/// </summary>
		private bool PopupIsOpen(long x)
		{
			return toolbarPopup.IsOpen;
		}

		private bool ControlsHasFocus(long x)
		{
			return toolbarBorder.IsMouseOver || pageNumberBox.IsKeyboardFocused;
		}

		private void ClosePopup(long obj)
		{
			toolbarPopup.IsOpen = false;
		}

		/// <summary>
		/// Selects the Border named annotationContent for OnPageNumberChanged.
		/// </summary>
		private static bool CheckAnnotation(DependencyObject d)
		{
			Border border = d as Border;
			if (border != null)
			{
				if (border.Name == "annotationContent")
				{
					return true;
				}
			}
			return false;
		}

		private sealed partial class XPathTitleExtension
		{
			/// <summary>
			/// XSLT extension object registered under ExtensionNamespace; the stylesheet calls
			/// BookTitle while the worker thread transforms the book.
			/// </summary>
			private readonly Fb2Reader _owner;

			public XPathTitleExtension(Fb2Reader owner)
			{
				_owner = owner;
			}

			/// <summary>
			/// Takes the first node; if it is a text node, its value becomes the page Title through
			/// a synchronous Dispatcher.Invoke, so the worker waits for the UI thread. Other node
			/// types are skipped, and the iterator is returned either way.
			/// </summary>
			[ExpressionSource]
			public object BookTitle(XPathNodeIterator nodes)
			{
				if (nodes == null)
				{
					return nodes;
				}
				if (nodes.MoveNext())
				{
					XPathNavigator current = nodes.Current;
					if (current != null && current.NodeType == XPathNodeType.Text)
					{
						TextDispatchState state = new TextDispatchState();
						state.owner = this;
						state.text = (string)current.TypedValue;
						_owner.Dispatcher.Invoke(new Action(state.Dispatch), new object[0]);
					}
				}
				return nodes;
			}

			internal sealed partial class TextDispatchState
			{
				public string text;
				public XPathTitleExtension owner;

				/// <summary>
				/// Runs on the UI thread and sets the title there.
				/// </summary>
				public void Dispatch()
				{
					owner._owner.Title = text;
				}
			}
		}

		private sealed partial class ViewingModeCommand : ICheckable, ICommand
		{
			/// <summary>
			/// Shared by all instances; AddValueChanged reports every change of reader's
			/// ViewingMode, including those made by orientation changes, so IsChecked updates for
			/// each.
			/// </summary>
			private static readonly DependencyPropertyDescriptor ViewingModeDescriptor = DependencyPropertyDescriptor.FromProperty(FlowDocumentReader.ViewingModeProperty, typeof(FlowDocumentReader));

			private readonly FlowDocumentReader _reader;
			private readonly FlowDocumentReaderViewingMode _mode;

			public ViewingModeCommand(FlowDocumentReader reader, FlowDocumentReaderViewingMode mode)
			{
				_reader = reader;
				_mode = mode;
				ViewingModeDescriptor.AddValueChanged(reader, OnViewingModeChanged);
			}

			public event EventHandler CanExecuteChanged;

			public event EventHandler IsCheckedChanged;

			/// <summary>
			/// Raises IsCheckedChanged right after setting the mode, besides the notification the
			/// descriptor sends.
			/// </summary>
			public void Execute(object parameter)
			{
				_reader.ViewingMode = _mode;
				OnViewingModeChanged();
			}

			public bool CanExecute(object parameter)
			{
				// A mode can be chosen only while the reader allows it; an unknown mode is never
				// executable.
				switch (_mode)
				{
					case FlowDocumentReaderViewingMode.Page:
						return _reader.IsPageViewEnabled;
					case FlowDocumentReaderViewingMode.TwoPage:
						return _reader.IsTwoPageViewEnabled;
					case FlowDocumentReaderViewingMode.Scroll:
						return _reader.IsScrollViewEnabled;
				}
				return false;
			}

			public bool? IsChecked
			{
				get { return _mode == _reader.ViewingMode; }
			}

			private void OnViewingModeChanged(object sender, EventArgs e)
			{
				OnViewingModeChanged();
			}

			private void OnViewingModeChanged()
			{
				EventHandler handler = IsCheckedChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}

		private sealed partial class BookFileContext
		{
			public IFileObject bookFile;
			public Fb2Reader reader;

			/// <summary>
			/// Runs when the book stream closes: first the file, then the file system it was
			/// resolved from.
			/// </summary>
			public void OnStreamClosed(object sender, EventArgs e)
			{
				bookFile.Close();
				reader._manager.CloseFileSystem(bookFile.FileSystem);
			}
		}

		private sealed partial class TitleLoadState
		{
			/// <summary>
			/// State of one load: the page, the target taken when the load started, and a title
			/// field that is only reset.
			/// </summary>
			public string workerTitle;
			public Fb2Reader owner;
			public BookNavigationTarget2 target;

			/// <summary>
			/// Reads the book from storage on the worker thread and turns it into document markup
			/// through the reader's stylesheet; the book title found on the way is kept for the page.
			/// </summary>
			public void OnDoWork(object sender, DoWorkEventArgs e)
			{
				// Disposing the stream when the using block ends also triggers BookFileContext for
				// file books.
				using (Stream stream = owner.GetStream(target))
				{
					if (stream == null)
					{
						throw new BookNotFoundException();
					}
					XsltArgumentList arguments = new XsltArgumentList();
					arguments.AddExtensionObject(ExtensionNamespace, new XPathTitleExtension(owner));
					using (StringWriter writer = new StringWriter())
					{
						XmlReaderSettings settings = new XmlReaderSettings();
						// Ignore skips a DOCTYPE instead of throwing, which the default setting
						// would do.
						settings.DtdProcessing = DtdProcessing.Ignore;
						using (XmlReader book = XmlReader.Create(stream, settings))
						{
							owner._xslt.Transform(book, arguments, writer);
						}
						// The result is a XAML string describing a FlowDocument, parsed later on
						// the UI thread.
						e.Result = writer.ToString();
					}
				}
			}

			/// <summary>
			/// Back on the page's thread: builds the document, styles it, shows it and brings back the
			/// reading position and annotations of the current user.
			/// </summary>
			public void OnWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
			{
				CompletionState completion = new CompletionState();
				completion.parent = this;
				// Success needs both no error and a result. An error closes the view and is
				// rethrown wrapped on the UI thread; a null result with no error just returns.
				completion.succeeded = e.Error == null && e.Result != null;
				if (!completion.succeeded)
				{
					if (e.Error != null)
					{
						owner._viewManager.CloseView(target.Uri);
						throw new TargetInvocationException(e.Error);
					}
					return;
				}
				// Images are decoded and styles applied before the document is shown. The old
				// annotation store is dropped before the document is swapped, so it never attaches
				// to the new document.
				FlowDocument document = (FlowDocument)XamlReader.Parse((string)e.Result);
				LoadImages(document);
				owner.ToFlowDocument(document);
				owner.ResetAnnotations();
				owner.reader.Document = document;
				// Recorded only now, so a failed load leaves TargetHasChanged true and the next
				// navigation tries again.
				owner._lastBookId = target.BookInfo != null ? target.BookInfo.BookId : (int?)null;
				owner._lastBookFile = target.BookFile;
				owner._isAnnotationDisabled = false;
				if (owner._usrInfoProvider.IsAuthorized)
				{
					// The store is enabled before the saved state is restored.
					owner.SetupAnnotations();
					owner.LoadAnnotations(owner._usrInfoProvider.CurrentUserName);
				}
			}

			/// <summary>
			/// The stylesheet leaves each image's binary, base64, in its Tag.
			/// </summary>
			private static void LoadImages(DependencyObject parent)
			{
				// Walks the logical tree recursively but does not descend into images. OnLoad
				// caching reads the whole stream at EndInit. Bad data leaves the image without a
				// source, and the Tag is cleared either way.
				foreach (object child in LogicalTreeHelper.GetChildren(parent))
				{
					Image image = child as Image;
					if (image != null)
					{
						string data = image.Tag as string;
						if (!String.IsNullOrEmpty(data))
						{
							try
							{
								BitmapImage bitmap = new BitmapImage();
								bitmap.BeginInit();
								bitmap.CacheOption = BitmapCacheOption.OnLoad;
								bitmap.StreamSource = new MemoryStream(Convert.FromBase64String(data));
								bitmap.EndInit();
								image.Source = bitmap;
							}
							catch (Exception)
							{
								//DoNothing
							}
						}
						image.Tag = null;
					}
					else if (child is DependencyObject)
					{
						LoadImages((DependencyObject)child);
					}
				}
			}

			internal sealed class CompletionState
			{
				public TitleLoadState parent;
				public bool succeeded;
			}
		}
	}
}
