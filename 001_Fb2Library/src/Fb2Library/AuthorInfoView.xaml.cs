/*
 * Provides the page for viewing and editing one author's record: names, library id, e-mail,
 * homepage, photo, and the biography and bibliography rich text. MEF composes the page, and once
 * its imports are set it subscribes to aggregator events and derives read-only mode from the
 * current user. Setting Target loads the author's row, or builds an unsaved one from the target's
 * names, into a nested view model. That model's setters start a lazy change tracker, and tracker
 * changes and text edits drive IsModified. Saving pulls edited RTF into the model and lets the
 * user resolve a name clash with another author by merging, making a synonym or saving anyway. It
 * then writes the row and can rewrite the author lists in the author's book files on a background
 * task, while static composite commands shared by all pages get this page's handlers on activation
 * or focus.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using Fb2Library.Views;
#pragma warning disable CS1591

namespace Fb2Library
{
	[PageMetadata(@"/AuthorInfoView.xaml", ShowOnStartup=false, IsClosable=true), Export(typeof(Page))]
	public partial class AuthorInfoView : Page, INavigableView, IPartImportsSatisfiedNotification, INotifyPropertyChanged
	{
		/// <summary>
		/// Property name raised by the view model's Photo setter; OnChange and the photo visibility
		/// binding both key on it.
		/// </summary>
		const string PhotoPropertyName = "Photo";
		const string AUTHORS_ROOT_URI = "/AuthorInfoView.xaml";
		/// <summary>
		/// Values carried by the conflict dialog's command links; ResolveAuthorConflict maps a
		/// clicked link's value back to a ConflictChoice through these four numbers.
		/// </summary>
		const int MergeAuthorsCommandLink = 1;
		const int MergeAndMakeSynonymCommandLink = 2;
		const int MakeSynonymCommandLink = 3;
		const int SaveAsCopyCommandLink = 4;

		/// <summary>
		/// Mirrored into the page title's modified marker by OnPropertyChanged; set by text edits
		/// and photo changes, cleared by ResetChangeNotification.
		/// </summary>
		public static readonly DependencyProperty IsModifiedProperty = DependencyProperty.Register("IsModified", typeof(bool), typeof(AuthorInfoView), new UIPropertyMetadata(false));
		private static readonly DependencyPropertyKey SilhouettePropertyKey =
			DependencyProperty.RegisterReadOnly("Silhouette", typeof(ImageSource), typeof(AuthorInfoView), new UIPropertyMetadata(null));
		/// <summary>
		/// Defaults to true, so editing stays off until OnImportsSatisfied has checked the current
		/// user.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(AuthorInfoView), new UIPropertyMetadata(true));
		public static DependencyProperty SilhouetteProperty = SilhouettePropertyKey.DependencyProperty;
		/// <summary>
		/// Static, so one instance of each command is shared by every author page; a page's own
		/// handlers are attached with RegisterCommand and removed with UnregisterCommand.
		/// </summary>
		public static CompositeCommand SaveChangesCommand = new CompositeCommand();
		public static CompositeCommand PasteCommand = new CompositeCommand();
		public static CompositeCommand CutCommand = new CompositeCommand();
		public static CompositeCommand CopyCommand = new CompositeCommand();
		public static CompositeCommand DeleteCommand = new CompositeCommand();
		public static CompositeCommand ToggleBoldCommand = new CompositeCommand();
		public static CompositeCommand ToggleItalicCommand = new CompositeCommand();
		public static CompositeCommand ToggleUnderlineCommand = new CompositeCommand();
		public static CompositeCommand AlignLeftCommand = new CompositeCommand();
		public static CompositeCommand AlignCenterCommand = new CompositeCommand();
		public static CompositeCommand AlignRightCommand = new CompositeCommand();
		public static CompositeCommand AlignJustifyCommand = new CompositeCommand();
		public static CompositeCommand ToggleBulletsCommand = new CompositeCommand();
		public static CompositeCommand ToggleNumberingCommand = new CompositeCommand();
		public static CompositeCommand ToggleSubscriptCommand = new CompositeCommand();
		public static CompositeCommand ToggleSuperscriptCommand = new CompositeCommand();
		public static CompositeCommand SetFontFamilyCommand = new CompositeCommand();
		public static CompositeCommand SetFontSizeCommand = new CompositeCommand();
		public static CompositeCommand LoadPhotoCommand = new CompositeCommand();
		public static CompositeCommand SavePhotoCommand = new CompositeCommand();
		public static CompositeCommand ClearPhotoCommand = new CompositeCommand();
		readonly PageTitleContent pageTitle = new PageTitleContent();

		Providers.IServiceProvider serviceProvider;
		IConnectionProvider connectionProvider;
		IDatabaseInfoProvider databaseInfoProvider;
		IConfigManager configManager;
		Window mainWindow;
		CompositionContainer compositionContainer;
		IProgressMonitor progressMonitor;
		IEventAggregator eventAggregator;
		IViewManager viewManager;
		IAuthorInfoService authorInfoService;
		IUserInfoProvider userInfoProvider;
		/// <summary>
		/// The page's current target; null until Target is set with an AuthorInfoNavigationTarget,
		/// and any other target type also leaves it null.
		/// </summary>
		AuthorInfoNavigationTarget navigationTarget;
		bool isBusy;
		/// <summary>
		/// Once set, ConfirmSaveChanges no longer prompts, because the author behind the page has
		/// been merged away or deleted.
		/// </summary>
		bool isAuthorRemoved;
		readonly ICommand saveChangesCommand;
		readonly ICommand loadPhotoCommand;
		readonly ICommand clearPhotoCommand;
		readonly ICommand savePhotoCommand;
		/// <summary>
		/// Per-box handler maps: each shared editing command maps to a handler bound to one rich
		/// text box, registered only while that box has keyboard focus.
		/// </summary>
		readonly IDictionary<CompositeCommand, ICommand> biographyRichTextBoxEditingCommands;
		readonly IDictionary<CompositeCommand, ICommand> bibliographyRichTextBoxEditingCommands;
		/// <summary>
		/// Tokens kept so OnViewClosed can unsubscribe exactly the six handlers added in
		/// OnImportsSatisfied.
		/// </summary>
		SubscriptionToken viewClosedSubscriptionToken;
		SubscriptionToken viewClosingSubscriptionToken;
		SubscriptionToken connectionChangingSubscriptionToken;
		SubscriptionToken connectionChangedSubscriptionToken;
		SubscriptionToken authorRemovedSubscriptionToken;
		SubscriptionToken currentUserChangedSubscriptionToken;
		/// <summary>
		/// Backing field of AuthorViewModel; always assign through that property so change
		/// notification is moved to the new model.
		/// </summary>
		AuthorNodeViewModel viewModel;

		public event PropertyChangedEventHandler PropertyChanged;

		public AuthorInfoView()
		{
			InitializeComponent();

			// Add special UI handling for author photo
			Binding converterBinding = new Binding(PhotoPropertyName)
			{
				Converter = new AuthorPhotoToVisibilityConverter()
			};
			// Photo visibility follows the bound model's Photo value through the converter, so the
			// image collapses when no photo bytes are present.
			photoImage.SetBinding(VisibilityProperty, converterBinding);

			// Save photo reuses the clear photo can-execute rule, so both are enabled only when a
			// photo is present.
			saveChangesCommand = new DelegateCommand(OnSaveExecuted, OnCanSaveExecuted);
			loadPhotoCommand = new DelegateCommand(OnLoadPhotoExecuted, OnCanLoadPhotoExecuted);
			clearPhotoCommand = new DelegateCommand(OnClearPhotoExecuted, OnCanClearPhotoExecuted);
			savePhotoCommand = new DelegateCommand(OnSavePhotoExecuted, OnCanClearPhotoExecuted);

			// Two parallel tables with the same seventeen command keys, one bound to biographyBox
			// and one to bibliographyBox, so the toolbar acts on whichever box is focused.
			Dictionary<CompositeCommand, ICommand> bic_bio = new Dictionary<CompositeCommand, ICommand>
			            	{
			            		{PasteCommand, new PasteCommandHandler(biographyBox)}, 
			            		{CutCommand, new CutCommand(biographyBox)}, 
			            		{CopyCommand, new CopyCommandHandler(biographyBox)}, 
			            		{DeleteCommand, new DeleteCommandBinding(biographyBox)}, 
			            		{ToggleBoldCommand, new ToggleBoldCommand(biographyBox)}, 
			            		{ToggleItalicCommand, new ItalicToggleCommand(biographyBox)}, 
			            		{ToggleUnderlineCommand, new UnderlineToggleCommand(biographyBox)}, 
			            		{AlignLeftCommand, new AlignLeftCommand(biographyBox)}, 
			            		{AlignCenterCommand, new AlignCenterCommand(biographyBox)}, 
			            		{AlignRightCommand, new AlignRightCommandHandler(biographyBox)}, 
			            		{AlignJustifyCommand, new AlignJustifyCommandHandler(biographyBox)}, 
			            		{ToggleBulletsCommand, new ToggleBulletsCommand(biographyBox)}, 
			            		{ToggleNumberingCommand, new ListNumberingToggleCommand(biographyBox)}, 
			            		{ToggleSubscriptCommand, new SubscriptToggleCommand(biographyBox)}, 
			            		{ToggleSuperscriptCommand, new SuperscriptToggleCommand(biographyBox)}, 
			            		{SetFontFamilyCommand, new FontFamilyBindable(biographyBox)}, 
			            		{SetFontSizeCommand, new RichTextFontSizeBindable(biographyBox)}
			            	}, bic_bib = new Dictionary<CompositeCommand, ICommand>
			            	{
			            		{PasteCommand, new PasteCommandHandler(bibliographyBox)}, 
			            		{CutCommand, new CutCommand(bibliographyBox)}, 
			            		{CopyCommand, new CopyCommandHandler(bibliographyBox)}, 
			            		{DeleteCommand, new DeleteCommandBinding(bibliographyBox)}, 
			            		{ToggleBoldCommand, new ToggleBoldCommand(bibliographyBox)}, 
			            		{ToggleItalicCommand, new ItalicToggleCommand(bibliographyBox)}, 
			            		{ToggleUnderlineCommand, new UnderlineToggleCommand(bibliographyBox)}, 
			            		{AlignLeftCommand, new AlignLeftCommand(bibliographyBox)}, 
			            		{AlignCenterCommand, new AlignCenterCommand(bibliographyBox)}, 
			            		{AlignRightCommand, new AlignRightCommandHandler(bibliographyBox)}, 
			            		{AlignJustifyCommand, new AlignJustifyCommandHandler(bibliographyBox)}, 
			            		{ToggleBulletsCommand, new ToggleBulletsCommand(bibliographyBox)}, 
			            		{ToggleNumberingCommand, new ListNumberingToggleCommand(bibliographyBox)}, 
			            		{ToggleSubscriptCommand, new SubscriptToggleCommand(bibliographyBox)}, 
			            		{ToggleSuperscriptCommand, new SuperscriptToggleCommand(bibliographyBox)}, 
			            		{SetFontFamilyCommand, new FontFamilyBindable(bibliographyBox)}, 
			            		{SetFontSizeCommand, new RichTextFontSizeBindable(bibliographyBox)}
			            	};

			biographyRichTextBoxEditingCommands = bic_bio;
			bibliographyRichTextBoxEditingCommands = bic_bib;
		}

		#region Imports

		/// <summary>
		/// The import setters only store the parts; OnImportsSatisfied runs after all of them are
		/// set and is the first place the fields can be used together.
		/// </summary>
		[Import(typeof(Providers.IServiceProvider))]
		protected Providers.IServiceProvider Provider
		{
			set { serviceProvider = value; }
		}

		[Import(typeof(IConnectionProvider))]
		protected IConnectionProvider ConnectionProvider
		{
			set { connectionProvider = value; }
		}

		[Import("MainWindow")]
		protected Window MainWindow
		{
			set { mainWindow = value; }
		}

		[Import(typeof(IDatabaseInfoProvider))]
		protected IDatabaseInfoProvider DatabaseInfoProvider
		{
			set { databaseInfoProvider = value; }
		}

		[Import(typeof(IConfigManager))]
		protected IConfigManager ConfigManager
		{
			set { configManager = value; }
		}

		[Import(typeof(CompositionContainer))]
		protected CompositionContainer Container
		{
			set { compositionContainer = value; }
		}

		[Import(typeof(IProgressMonitor))]
		protected IProgressMonitor ProgressMonitor
		{
			set { progressMonitor = value; }
		}

		[Import(typeof(IEventAggregator))]
		protected IEventAggregator EventAggregator
		{
			set { eventAggregator = value; }
		}

		[Import(typeof(IViewManager))]
		protected IViewManager ViewManager
		{
			set { viewManager = value; }
		}

		[Import(typeof(IAuthorInfoService))]
		protected IAuthorInfoService AuthorInfoService
		{
			set { authorInfoService = value; }
		}

		[Import(typeof(IUserInfoProvider))]
		protected IUserInfoProvider UserInfoProvider
		{
			set { userInfoProvider = value; }
		}

		#endregion

		#region IPartImportsSatisfiedNotification Members

		/// <summary>
		/// Called by MEF once every import above is set; every subscription asks for UIThread
		/// delivery, so the handlers may touch controls directly.
		/// </summary>
		public void OnImportsSatisfied()
		{
			viewClosingSubscriptionToken = eventAggregator.GetEvent<ViewClosingEvent>().Subscribe(ThreadOption.UIThread, OnViewClosing);
			viewClosedSubscriptionToken = eventAggregator.GetEvent<ViewClosedEvent>().Subscribe(ThreadOption.UIThread, OnViewClosed);
			connectionChangingSubscriptionToken = eventAggregator.GetEvent<ConnectionStringChangingEvent>().Subscribe(ThreadOption.UIThread, OnConnectionStringChanging);
			connectionChangedSubscriptionToken = eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.UIThread, OnConnectionStringChanged);
			authorRemovedSubscriptionToken = eventAggregator.GetEvent<AuthorRemovedEvent>().Subscribe(ThreadOption.UIThread, OnAuthorRemoved);
			// Editing needs both an authorized user and edit rights; either one missing makes the
			// page read-only.
			IsReadOnly = !userInfoProvider.IsAuthorized || !userInfoProvider.CanEdit;
			currentUserChangedSubscriptionToken = eventAggregator.GetEvent<CurrentUserChangedEvent>().Subscribe(ThreadOption.UIThread, OnCurrentUserChanged);
		}

		#endregion

		#region Event handler

		/// <summary>
		/// Every open view receives this event, so only a close aimed at this page's path and
		/// query, compared case-insensitively, triggers the save prompt.
		/// </summary>
		void OnViewClosing(ViewClosingEventArgs e)
		{
			if (Uri.Compare(e.ViewUri, PageUri, UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				try
				{
					ConfirmSaveChanges();
				}
				catch (UserCanceledException)
				{
					// A cancelled prompt vetoes the close by setting Cancel on the shared event
					// args.
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Asks whether to save unsaved edits; throws UserCanceledException on Cancel or Close so
		/// callers can veto a close or connection change, and returns normally on Yes or No.
		/// </summary>
		void ConfirmSaveChanges()
		{
			// No prompt when nothing changed, or when the author no longer exists and saving would
			// target a removed row.
			if (IsModified && !isAuthorRemoved)
			{
				// Bring attention to this view
				viewManager.ActivateView(PageUri);

				TaskDialog dialog = new TaskDialog
				{
					Title = "FBEditor",
					Header = Properties.Strings.AuthorInfoView_SaveChangesDialogHeader,
					Content = Properties.Strings.AuthorInfoView_SaveChangesDialogContent,
					ShowVerification = false,
					Owner = mainWindow,
					MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information),
					Buttons =
					{
						new TaskDialogButtonData(TaskDialogButtons.Yes),
						new TaskDialogButtonData(TaskDialogButtons.No),
						new TaskDialogButtonData(TaskDialogButtons.Cancel)
					}
				};
				dialog.Show();
				switch (dialog.Result.StandardButton)
				{
					// Closing the dialog without choosing counts the same as Cancel.
					case TaskDialogButtons.Cancel:
					case TaskDialogButtons.Close:
						throw new UserCanceledException();
					case TaskDialogButtons.Yes:
						{
							// ExecuteSaveChanges can itself throw UserCanceledException from its
							// own dialogs, and that propagates out of this method and cancels the
							// caller too.
							var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
							var continueWithSaveChanges = ExecuteSaveChanges();

							// A nested dispatcher loop keeps the UI responsive while blocking this
							// call until the save task's UI-thread continuation runs, so the view
							// closes only after saving finishes.
							var frame = new DispatcherFrame();
							continueWithSaveChanges.ContinueWith(_ => frame.Continue = false, scheduler);
							Dispatcher.PushFrame(frame);
							break;
						}
					// Discarding accepts the current state as unchanged, so later prompts don't
					// fire for the same edits.
					case TaskDialogButtons.No:
						ResetChangeNotification();
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Unsubscribes this page's aggregator handlers once its own view is closed, so a closed
		/// page no longer reacts to events.
		/// </summary>
		void OnViewClosed(ViewClosedEventArgs e)
		{
			if (Uri.Compare(e.ViewUri, PageUri, UriComponents.PathAndQuery, UriFormat.Unescaped, StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				eventAggregator.GetEvent<ViewClosingEvent>().Unsubscribe(viewClosingSubscriptionToken);
				eventAggregator.GetEvent<ViewClosedEvent>().Unsubscribe(viewClosedSubscriptionToken);
				eventAggregator.GetEvent<ConnectionStringChangingEvent>().Unsubscribe(connectionChangingSubscriptionToken);
				eventAggregator.GetEvent<ConnectionStringChangedEvent>().Unsubscribe(connectionChangedSubscriptionToken);
				eventAggregator.GetEvent<AuthorRemovedEvent>().Unsubscribe(authorRemovedSubscriptionToken);
				eventAggregator.GetEvent<CurrentUserChangedEvent>().Unsubscribe(currentUserChangedSubscriptionToken);
			}
		}

		void OnAuthorRemoved(AuthorRemovedEventArgs e)
		{
			// Acts only when the page shows a stored author and the removed author's id matches
			// it; unsaved authors with no id are never closed this way.
			if (navigationTarget != null && navigationTarget.AuthorInfo.HasAuthorId && navigationTarget.AuthorInfo.AuthorId == e.Author.Id)
			{
				// Set before closing so the closing handler skips the save prompt for an author
				// that no longer exists.
				isAuthorRemoved = true;
				viewManager.CloseView(navigationTarget.Uri);
			}
		}

		/// <summary>
		/// Selector for FindVisualAncestor; the match is any TabControl.
		/// </summary>
		static bool IsTabOrAccordion(DependencyObject target)
		{
			return target is TabControl;
		}

		/// <summary>
		/// Before the connection switches, unsaved edits are offered for saving; cancelling the
		/// prompt vetoes the switch.
		/// </summary>
		void OnConnectionStringChanging(CancelEventArgs e)
		{
			try
			{
				ConfirmSaveChanges();
			}
			catch (UserCanceledException)
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// The page's data belongs to the previous database, so the page is closed after the
		/// connection changes.
		/// </summary>
		void OnConnectionStringChanged(EventArgs e)
		{
			if (navigationTarget != null)
			{
				viewManager.CloseView(navigationTarget.Uri);
			}
		}

		/// <summary>
		/// Recomputes read-only mode for the new user and asks WPF to requery CanExecute so toolbar
		/// buttons update.
		/// </summary>
		void OnCurrentUserChanged(CurrentUserChangedEventArgs e)
		{
			IsReadOnly = !userInfoProvider.IsAuthorized || !userInfoProvider.CanEdit;
			CommandManager.InvalidateRequerySuggested();
		}

		#endregion

		/// <summary>
		/// Set by OnTextChanged; ExecuteSaveChanges serialises a box's RTF back into the model only
		/// when its flag is set. Both are cleared by ResetChangeNotification.
		/// </summary>
		bool hasBiographyChange;
		bool hasBibliographyChange;

		#region Property changed event handling

		void RaisePropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public bool IsModified
		{
			get { return (bool) GetValue(IsModifiedProperty); }
			set { SetValue(IsModifiedProperty, value); }
		}

		/// <summary>
		/// Swapping the model unhooks the old one, hooks and displays the new one, resets change
		/// state and refreshes CanSaveOrRevert; assigning the same instance does nothing.
		/// </summary>
		AuthorNodeViewModel AuthorViewModel
		{
			get { return viewModel; }
			set
			{
				if (!ReferenceEquals(viewModel, value))
				{
					UnregisterChangeNotification();
					viewModel = value;
					RegisterChangeNotification();
					RaisePropertyChanged("CanSaveOrRevert");
				}
			}
		}

		/// <summary>
		/// Turning busy on or off re-evaluates the save and photo commands, since every can-execute
		/// rule here requires the page not to be busy.
		/// </summary>
		public bool IsBusy
		{
			get { return isBusy; }
			set
			{
				if (isBusy != value)
				{
					isBusy = value;

					RaisePropertyChanged("CanSaveOrRevert");
					CommandManager.InvalidateRequerySuggested();
					SaveChangesCommand.Invalidate();
					LoadPhotoCommand.Invalidate();
					ClearPhotoCommand.Invalidate();
					SavePhotoCommand.Invalidate();
				}
			}
		}

		public ImageSource Silhouette
		{
			get { return (ImageSource) GetValue(SilhouetteProperty); }
		}

		public bool IsReadOnly
		{
			get { return (bool) GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		#endregion

		#region INavigableView Members

		public PageTitleContent PageTitle
		{
			get { return pageTitle; }
		}

		/// <summary>
		/// Any target not of type AuthorInfoNavigationTarget is stored as null, which clears the
		/// view model; a new target reloads the author from the database.
		/// </summary>
		public NavigationTarget Target
		{
			get { return navigationTarget; }
			set
			{
				AuthorInfoNavigationTarget v = value as AuthorInfoNavigationTarget;
				if (!ReferenceEquals(navigationTarget, v))
				{
					navigationTarget = v;
					UpdateAuthorViewModel();
				}
			}
		}

		/// <summary>
		/// Relative path of this page: the bare root path when there is no target, otherwise the
		/// target URI resolved against App.BaseUri with only its path and query kept, for
		/// comparison with view event URIs.
		/// </summary>
		Uri PageUri
		{
			get { return navigationTarget == null ? new Uri(AUTHORS_ROOT_URI, UriKind.Relative) : new Uri(new Uri(App.BaseUri, navigationTarget.Uri).PathAndQuery, UriKind.Relative); }
		}

		public void Refresh() {}

		/// <summary>
		/// Activation attaches this page's save and photo handlers to the shared commands;
		/// Deactivate removes them, so only the active page handles those commands.
		/// </summary>
		public void Activate()
		{
			SaveChangesCommand.RegisterCommand(saveChangesCommand);
			LoadPhotoCommand.RegisterCommand(loadPhotoCommand);
			ClearPhotoCommand.RegisterCommand(clearPhotoCommand);
			SavePhotoCommand.RegisterCommand(savePhotoCommand);
		}

		public void Deactivate()
		{
			SaveChangesCommand.UnregisterCommand(saveChangesCommand);
			LoadPhotoCommand.UnregisterCommand(loadPhotoCommand);
			ClearPhotoCommand.UnregisterCommand(clearPhotoCommand);
			SavePhotoCommand.UnregisterCommand(savePhotoCommand);
		}

		#endregion

		#region Action helper methods

		/// <summary>
		/// Keeps the PageTitleContent used by the navigation host in step with this page's Title
		/// and IsModified.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == TitleProperty)
			{
				// Mirror the page's title
				pageTitle.Title = (string)e.NewValue;
			}
			if (e.Property == IsModifiedProperty)
			{
                pageTitle.IsModified = (bool)e.NewValue;
            }
		}

		/// <summary>
		/// Replaces the document's content with the given RTF; null or empty text just empties the
		/// document. Any load failure is rethrown as InvalidDataException.
		/// </summary>
		static void ReplaceRtfDocument(FlowDocument document, string rtf)
		{
			try
			{
				// Clearing blocks directly skips loading an empty stream as RTF.
				if (string.IsNullOrEmpty(rtf))
				{
					document.Blocks.Clear();
					return;
				}

				// The RTF string is turned into ASCII bytes and loaded over the document's whole
				// range, replacing what was there.
				TextRange range = new TextRange(document.ContentStart, document.ContentEnd);

				using (MemoryStream rtfMemoryStream = new MemoryStream(Encoding.ASCII.GetBytes(rtf)))
				{
					range.Load(rtfMemoryStream, DataFormats.Rtf);
				}
			}
			catch
			{
				throw new InvalidDataException("The RTF document could not be loaded.");
			}
		}

		/// <summary>
		/// Display variant of ReplaceRtfDocument: a stored value that isn't valid RTF is ignored,
		/// so the page still opens with whatever the document held.
		/// </summary>
		static void PresentRtfDocument(FlowDocument document, string rtf)
		{
			try
			{
				ReplaceRtfDocument(document, rtf);
			}
			catch (InvalidDataException)
			{
				// Ignore exception
			}
		}

		/// <summary>
		/// Serialises the whole document to RTF and decodes the bytes with the system default
		/// encoding; used to copy edited text back into the model before saving.
		/// </summary>
		static string GetRtfDocument(FlowDocument document)
		{
			TextRange range = new TextRange(document.ContentStart, document.ContentEnd);

			using (MemoryStream rtfMemoryStream = new MemoryStream())
			{
				range.Save(rtfMemoryStream, DataFormats.Rtf);

				return Encoding.Default.GetString(rtfMemoryStream.ToArray());
			}
		}

		/// <summary>
		/// Walks visual parents starting with target itself and returns the first object the
		/// selector accepts, or null when the root is passed without a match.
		/// </summary>
		static DependencyObject FindVisualAncestor(DependencyObject target, Predicate<DependencyObject> selector)
		{
			while (target != null)
			{
				if (selector(target))
				{
					break;
				}
				target = VisualTreeHelper.GetParent(target);
			}
			return target;
		}

		/// <summary>
		/// When the page sits inside a TabControl, the selected tab's solid background is copied to
		/// the photo control's backdrop; other brush types leave it unchanged.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		    if (FindVisualAncestor(this, IsTabOrAccordion) is TabControl container && container.SelectedItem is TabItem item)
		    {
		        if (item.Background is SolidColorBrush backgroundColor)
		        {
		            photoImage.ImageBackground = backgroundColor;
		        }
		    }
        }

		#region Change tracking mechanism

		/// <summary>
		/// Marks the current state as the baseline: the tracker's changed fields are cleared, so
		/// IsModified ends false, and both text flags are reset.
		/// </summary>
		void ResetChangeNotification()
		{
			if (viewModel != null)
			{
				viewModel.AcceptChanges2();
				IsModified = viewModel.IsChanged;
			}
			else
			{
				IsModified = false;
			}
			hasBiographyChange = false;
			hasBibliographyChange = false;
		}

		/// <summary>
		/// Detaches OnChange from the outgoing model; with no model there is nothing to detach.
		/// </summary>
		void UnregisterChangeNotification()
		{
			INotifyPropertyChanged inpc = viewModel;
			if (inpc != null)
			{
				inpc.PropertyChanged -= OnChange;
			}
		}

		/// <summary>
		/// Shows the new model: sets the title, loads both RTF fields into their boxes, then
		/// subscribes to its changes.
		/// </summary>
		void RegisterChangeNotification()
		{
			if (viewModel != null)
			{
				Title = viewModel.DisplayName;
				PresentRtfDocument(biographyBox.Document, viewModel.Biography);
				PresentRtfDocument(bibliographyBox.Document, viewModel.Bibliography);
				viewModel.PropertyChanged += OnChange;
			}
            // Runs after the RTF is loaded, so any modification flags raised while filling the
            // boxes are cleared before the user edits anything.
            ResetChangeNotification();
			DataContext = viewModel;
		}

		/// <summary>
		/// Name edits refresh the page title from the model's DisplayName; a photo change marks the
		/// page modified, because photos have no text box to raise TextChanged.
		/// </summary>
		void OnChange(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "FirstName":
				case "MiddleName":
				case "LastName":
				case "NickName":
					Title = viewModel.DisplayName;
					break;
				case PhotoPropertyName:
					// Raised only on a change; a first change's tracker hears it after this handler,
					// so IsChanged would still read false here.
					IsModified = true;
					break;
			}
		}
		#endregion
		#endregion

		#region Ado helper methods
		/// <summary>
		/// Opens the stored book for the given id, replaces its title-info author list with one
		/// entry per given author, and saves the file.
		/// </summary>
		void UpdateBookArtefact(DbManager dbManager, BookInfo book, IList<Author> authors, AuthorChangeSet changeSet, IAuthorInfoNode authorInfo)
		{
			var tagFb2 = serviceProvider.Storage.OpenBook(dbManager, book);
			var isDirty = false;

			var persons = tagFb2.TitleInfo.Authors;
			// The list is rebuilt from the database's current authors for the book, so the file
			// ends up matching the book's author rows.
			persons.Clear();
			foreach (var author in authors)
			{
				persons.Add(new EditableAuthorNode(new AuthorInfoAdapter(author)));
			}
			isDirty = true;

			if (isDirty)
			{
				tagFb2.SaveChanges();
			}
		}

		/// <summary>
		/// Runs the database write and optional file rewrite on a thread-pool task; the caller
		/// continues on the UI thread.
		/// </summary>
		Task UpdateSourceFilesAsync(ITaskToken taskToken, AuthorChangeSet changeSet, bool updateSourceFiles)
		{
			return Task.Factory.StartNew(() => UpdateSourceFiles(taskToken, changeSet, updateSourceFiles));
		}

		/// <summary>
		/// Writes the author's row; with updateSourceFiles each of the author's books gets its
		/// author list written into its stored file as well.
		/// </summary>
		void UpdateSourceFiles(ITaskToken taskToken, AuthorChangeSet changeSet, bool updateSourceFiles)
		{
			using (var dbManager = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
			{
				// The author row is written first and reported as the first 10 percent; the book
				// files take the remaining 90.
				changeSet.Persist(dbManager);
				taskToken.ReportProgress(10d);
				if (updateSourceFiles)
				{
					int authorId = viewModel.AuthorId;
					// Ids of every book linked to the author, read after the row was written, so
					// the joins below see the new names.
					List<int> books = dbManager.GetTable<BookAuthor>().Where(ba => ba.AuthorId == authorId).Select(ba => ba.BookId).ToList();
					for (int i = 0; i < books.Count; i++)
					{
						// Cancellation is checked before each book; the row update and any files
						// already rewritten stay in place.
						if (taskToken.CancellationPending)
						{
							return;
						}
						int bookId = books[i];
						List<Author> authors = (from ba in dbManager.GetTable<BookAuthor>()
						                        join a in dbManager.GetTable<Author>() on ba.AuthorId equals a.AuthorId
						                        where ba.BookId == bookId
						                        select a).ToList();
						UpdateBookArtefact(dbManager, new BookInfo(bookId), authors, changeSet, viewModel);
						// Progress for book i of n is 10 + 90·(i+1)/n; for three books it reports
						// 40, 70 and 100. With no books the loop never runs, so there is no
						// division by zero.
						taskToken.ReportProgress(10d + 90d * (i + 1) / books.Count);
					}
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread via the scheduler passed to ContinueWith; it ends the progress
		/// task, clears busy and takes the saved state as the new baseline.
		/// </summary>
		void OnSaveChangesCompleted(ITaskToken taskToken)
		{
			taskToken.EndTask();
			IsBusy = false;
			ResetChangeNotification();
		}

		/// <summary>
		/// The edited author went into the other one, so its page is closed.
		/// </summary>
		void OnMergeAuthorsCompleted(ITaskToken taskToken)
		{
			taskToken.EndTask();
			IsBusy = false;
			// Set before closing so the closing handler won't offer to save an author that was
			// merged into another one.
			isAuthorRemoved = true;
			viewManager.CloseView(navigationTarget.Uri);
		}

		/// <summary>
		/// Making a synonym ends the same way as a merge: the progress task ends and the page
		/// closes.
		/// </summary>
		void OnSynonymCreated(ITaskToken taskToken)
		{
			OnMergeAuthorsCompleted(taskToken);
		}

		/// <summary>
		/// Shows the author the page was opened for: its row when it has one, otherwise the names
		/// it was opened with.
		/// </summary>
		void UpdateAuthorViewModel()
		{
			// With no target the model is cleared, which also resets change state and the data
			// context.
			if (navigationTarget == null)
			{
				AuthorViewModel = null;
				return;
			}
			AuthorInfoDataAdapter authorInfo = navigationTarget.AuthorInfo;
			AuthorInfo author = null;
			if (authorInfo.HasAuthorId)
			{
				int authorId = authorInfo.AuthorId;
				using (var dbManager = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
				{
					author = dbManager.GetTable<AuthorInfo>().FirstOrDefault(a => a.AuthorId == authorId);
				}
			}
			// Covers both a target without an id and an id whose row no longer exists: an unsaved
			// entity carrying only the four name parts.
			if (author == null)
			{
				author = new AuthorInfo { FirstName = authorInfo.FirstName, MiddleName = authorInfo.MiddleName, LastName = authorInfo.LastName, NickName = authorInfo.NickName };
			}
			AuthorViewModel = new AuthorNodeViewModel(author);
		}

		/// <summary>
		/// Searches the database for an author matching the edited name through a repository chosen
		/// by database type.
		/// </summary>
		Author FindMatchingAuthor(DbManager dbManager, IAuthorInfoNode authorInfo)
		{
			// Unicode databases get the AuthorRepository implementation; others use the base data
			// access class.
			DataAccessBase repository = databaseInfoProvider.IsUnicode ? new AuthorRepository() : new DataAccessBase();
			var batch = new CompositionBatch();
			batch.AddPart(repository);
			// The repository is composed into the container so its own imports are set before
			// FindAuthor runs.
			compositionContainer.Compose(batch);

			return repository.FindAuthor(authorInfo, dbManager);
		}

		/// <summary>
		/// Decides what saving should do when the edited name matches a stored author. No match, or
		/// a match with the edited author's own id, means NoConflict and shows no dialog.
		/// </summary>
		ConflictChoice ResolveAuthorConflict(Author existingAuthor)
		{
			if (existingAuthor != null && existingAuthor.Id != viewModel.AuthorId)
			{
				TaskDialog dialog = new TaskDialog
                {   
                    Title = "FBEditor",
					Header = Properties.Strings.AuthorInfoView_ConflictResolutionDialogHeader,
					Content = Properties.Strings.AuthorInfoView_ConflictResolutionDialogContent,
					MaxWidth = 450,
					Owner = mainWindow,
					MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Exclamation)
				};

                // Only owners see the merge and synonym options; any other user can only save as a
                // copy or cancel.
                if (userInfoProvider.IsOwner)
				{
				    dialog.CommandLinks.Add(new TaskDialogButtonData(
				        MergeAuthorsCommandLink,
				        Properties.Strings.AuthorInfoView_ConflictResolution_MergeAuthorsHeader,
				        string.Format(CultureInfo.CurrentCulture, Properties.Strings.AuthorInfoView_ConflictResolution_MergeAuthorsDescription, existingAuthor.DisplayName, this.navigationTarget.AuthorInfo.DisplayName)));
				    dialog.CommandLinks.Add(new TaskDialogButtonData(
				        MergeAndMakeSynonymCommandLink,
				        Properties.Strings.AuthorInfoView_ConflictResolution_MergeAndMakeSynonymHeader,
				        string.Format(CultureInfo.CurrentCulture, Properties.Strings.AuthorInfoView_ConflictResolution_MergeAndMakeSynonymDescription, existingAuthor.DisplayName, this.navigationTarget.AuthorInfo.DisplayName),
				        true));
				    dialog.CommandLinks.Add(new TaskDialogButtonData(
				        MakeSynonymCommandLink,
				        Properties.Strings.AuthorInfoView_ConflictResolution_MakeSynonymHeader,
				        string.Format(CultureInfo.CurrentCulture, Properties.Strings.AuthorInfoView_ConflictResolution_MakeSynonymDescription, existingAuthor.DisplayName, this.navigationTarget.AuthorInfo.DisplayName)));
				}

			    // Save as copy has no description text and is offered to every user.
			    dialog.CommandLinks.Add(new TaskDialogButtonData(
			        SaveAsCopyCommandLink,
			        Properties.Strings.AuthorInfoView_ConflictResolution_SaveAsCopyHeader,
			        null));
			    dialog.Buttons.Add(new TaskDialogButtonData(TaskDialogButtons.Cancel));
			    dialog.Show();
			    // StandardButton is None when a command link was clicked; the link's value then
			    // selects the choice.
			    switch (dialog.Result.StandardButton)
			    {
			        case TaskDialogButtons.None:
			            switch (dialog.Result.ButtonData.Value)
			            {
			                case MergeAuthorsCommandLink:
			                    return ConflictChoice.MergeAuthors;
			                case MergeAndMakeSynonymCommandLink:
			                    return ConflictChoice.MergeAndMakeSynonym;
			                case MakeSynonymCommandLink:
			                    return ConflictChoice.MakeSynonym;
			                case SaveAsCopyCommandLink:
			                    return ConflictChoice.SaveAsCopy;
			            }
			            // A link value outside the four known ids yields Fail, which the caller
			            // treats like a cancel.
			            return ConflictChoice.Fail;
			        case TaskDialogButtons.Cancel:
			        case TaskDialogButtons.Close:
			            return ConflictChoice.Cancel;
			    }
			}
			// Also returned when the dialog closes with any other standard button.
			return ConflictChoice.NoConflict;
		}

		/// <summary>
		/// Saves the edited author and returns a task that completes after the UI-thread follow-up
		/// has run; throws UserCanceledException when the user cancels one of its dialogs.
		/// </summary>
		Task ExecuteSaveChanges()
		{
			// The boxes' RTF is copied back only if it was edited, so an untouched document isn't
			// re-serialised, which could alter the stored text.
			if (hasBiographyChange)
			{
				viewModel.Biography = GetRtfDocument(biographyBox.Document);
			}
			if (hasBibliographyChange)
			{
				viewModel.Bibliography = GetRtfDocument(bibliographyBox.Document);
			}

			// No tracker or no tracked change means nothing to write; an empty task is returned so
			// callers still have something to wait on.
			var changeSet = viewModel.ChangeSet;
			if (changeSet == null || !viewModel.IsChanged)
			{
				return Task.Factory.StartNew(() => { });
			}

			// Stored authors go through conflict checks and the database; unsaved ones only have
			// their names copied back to the navigation target.
			if (viewModel.HasAuthorId)
			{
				using (var dbManager = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString))
				{
					var existingAuthor = FindMatchingAuthor(dbManager, viewModel);
                    var authorAction = ResolveAuthorConflict(existingAuthor);
					if (authorAction == ConflictChoice.Cancel || authorAction == ConflictChoice.Fail)
					{
						throw new UserCanceledException();
					}
					// MakeSynonym isn't in the list below, so choosing it never asks about or
					// rewrites book files.
					bool updateSourceFiles = false;
				    if (authorAction == ConflictChoice.MergeAuthors ||
				        authorAction == ConflictChoice.MergeAndMakeSynonym ||
				        authorAction == ConflictChoice.NoConflict ||
				        authorAction == ConflictChoice.SaveAsCopy)
				    {
				        // Book files hold author names only, so rewriting them is considered only
				        // when a name part changed; edits to photo or text alone skip the
				        // question.
				        if (changeSet.IsFieldChanged("FirstName") ||
				            changeSet.IsFieldChanged("MiddleName") ||
				            changeSet.IsFieldChanged("LastName") ||
				            changeSet.IsFieldChanged("NickName"))
				        {
				            var confirmations = configManager.GetConfigSection<ConfirmationsConfigSection>(ConfigFile.ConfirmationsSectionName);
				            // Ask shows the dialog; AlwaysYes rewrites the files without asking;
				            // any other stored mode leaves updateSourceFiles false.
				            if (confirmations.AuthorUpdateSourceFiles == ShowConfirmationMode.Ask)
				            {
				                var dialog = new TaskDialog
				                {
				                    Title = "FBEditor",
				                    Header = Properties.Strings.AuthorInfoView_UpdateSourceFilesHeader,
				                    Content = Properties.Strings.AuthorInfoView_UpdateSourceFilesContent,
				                    ShowVerification = true,
				                    Verification = Properties.Strings.DontShowThisMessageAgain,
				                    Owner = mainWindow,
				                    MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Exclamation),
				                    Buttons =
				                    {
				                        new TaskDialogButtonData(TaskDialogButtons.Yes),
				                        new TaskDialogButtonData(TaskDialogButtons.No),
				                        new TaskDialogButtonData(TaskDialogButtons.Cancel)
				                    }
				                };
                                dialog.Show();
                                switch (dialog.Result.StandardButton)
                                {
                                    case TaskDialogButtons.None:
                                    case TaskDialogButtons.Cancel:
                                    case TaskDialogButtons.Close:
                                        throw new UserCanceledException();
                                    case TaskDialogButtons.Yes:
                                        updateSourceFiles = true;
                                        // With the "don't show again" box ticked, the answer is
                                        // stored as AlwaysYes or AlwaysNo; otherwise the mode
                                        // stays Ask. The config is saved in both cases.
                                        confirmations.AuthorUpdateSourceFiles = dialog.Result.IsVerified ? ShowConfirmationMode.AlwaysYes : ShowConfirmationMode.Ask;
                                        configManager.SaveChanges();
                                        break;
                                    case TaskDialogButtons.No:
                                        confirmations.AuthorUpdateSourceFiles = dialog.Result.IsVerified ? ShowConfirmationMode.AlwaysNo : ShowConfirmationMode.Ask;
                                        configManager.SaveChanges();
                                        break;
                                }
				            }
				            else if (confirmations.AuthorUpdateSourceFiles == ShowConfirmationMode.AlwaysYes)
				            {
				                updateSourceFiles = true;
				            }
				        }
				    }
				    // Captured on the UI thread so each continuation below runs back on it and can
				    // touch the page.
				    var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
					// Each branch marks the page busy, starts a progress task of 100 units and
					// returns the continuation. A merge or synonym with no matching author breaks
					// out and returns the empty task below.
					switch (authorAction)
					{
					    case ConflictChoice.NoConflict:
					    case ConflictChoice.SaveAsCopy:
					    {
					        IsBusy = true;
					        var taskToken = progressMonitor.BeginTask(Properties.Strings.AuthorInfoView_SaveChangesTaskName, 100, false);
					        var saveTask = UpdateSourceFilesAsync(taskToken, changeSet, updateSourceFiles);
					        return saveTask.ContinueWith(_ => OnSaveChangesCompleted(taskToken), scheduler);
					    }
					    case ConflictChoice.MergeAuthors:
					    case ConflictChoice.MergeAndMakeSynonym:
					    {
					        if (existingAuthor != null)
					        {
					            IsBusy = true;
					            var taskToken = progressMonitor.BeginTask(Properties.Strings.MergeAuthorsTaskName, 100, false);
					            // The final flag picks merge-and-make-synonym over a plain merge;
					            // updateSourceFiles carries the user's answer about rewriting book
					            // files.
					            var mergeTask = authorInfoService.MergeAuthors(taskToken, viewModel.AuthorId, existingAuthor.Id, updateSourceFiles, authorAction == ConflictChoice.MergeAndMakeSynonym);
					            return mergeTask.ContinueWith(_ => OnMergeAuthorsCompleted(taskToken), scheduler);
					        }
					        break;
					    }
					    case ConflictChoice.MakeSynonym:
					    {
					        if (existingAuthor != null)
					        {
					            IsBusy = true;
					            var taskToken = progressMonitor.BeginTask(Properties.Strings.AuthorInfoView_MakeSynonymTaskName, 100, false);
					            var createSynonymTask = authorInfoService.MakeSynonym(taskToken, viewModel.AuthorId, existingAuthor.Id);
					            return createSynonymTask.ContinueWith(_ => OnSynonymCreated(taskToken), scheduler);
					        }
					        break;
					    }
					}
				}
			}
		    else
		    {
		        // For an author without a row, the change set copies the edited names onto the
		        // target's author info, and the edits become the new baseline.
		        changeSet.ApplyTo(navigationTarget.AuthorInfo);
		        ResetChangeNotification();
		    }
		    return Task.Factory.StartNew(() => { });
		}
		#endregion

		#region Input-binding members
		/// <summary>
		/// Save needs an editable page, no running save and a loaded model; the same three
		/// conditions gate loading a photo.
		/// </summary>
		bool OnCanSaveExecuted(object parameter)
		{
			return !IsReadOnly
			       && !IsBusy
			       && AuthorViewModel != null;
		}

		/// <summary>
		/// Rights are checked again at execution time; a cancelled dialog ends the save silently.
		/// The returned task isn't waited on here.
		/// </summary>
		void OnSaveExecuted(object parameter)
		{
			if (userInfoProvider.IsAuthorized && userInfoProvider.CanEdit)
			{
				try
				{
					ExecuteSaveChanges();
				}
				catch (UserCanceledException) {}
			}
		}

		/// <summary>
		/// Records which box changed so ExecuteSaveChanges serialises only that box; any text
		/// change marks the page modified.
		/// </summary>
		void OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (ReferenceEquals(e.OriginalSource, biographyBox))
			{
				hasBiographyChange = true;
			}
			else if (ReferenceEquals(e.OriginalSource, bibliographyBox))
			{
				hasBibliographyChange = true;
			}
			IsModified = true;
		}

		/// <summary>
		/// While the biography box has focus, its handlers are attached to the shared editing
		/// commands; losing focus detaches them again.
		/// </summary>
		void OnKeyboardFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
		{
			foreach (var pair in biographyRichTextBoxEditingCommands)
			{
				pair.Key.RegisterCommand(pair.Value);
			}
		}

		void OnKeyboardLostFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			foreach (var pair in biographyRichTextBoxEditingCommands)
			{
				pair.Key.UnregisterCommand(pair.Value);
			}
		}

		/// <summary>
		/// Bibliography counterpart of the two handlers above, attaching and detaching the
		/// bibliography box's handlers.
		/// </summary>
		void OnKeyboardFocusChangedBibliography(object sender, KeyboardFocusChangedEventArgs e)
		{
			foreach (var pair in bibliographyRichTextBoxEditingCommands)
			{
				pair.Key.RegisterCommand(pair.Value);
			}
		}

		void OnKeyboardLostFocusBibliography(object sender, KeyboardFocusChangedEventArgs e)
		{
			foreach (var pair in bibliographyRichTextBoxEditingCommands)
			{
				pair.Key.UnregisterCommand(pair.Value);
			}
		}

		bool OnCanLoadPhotoExecuted(object parameter)
		{
			return !IsReadOnly
			       && !IsBusy
			       && AuthorViewModel != null;
		}

		/// <summary>
		/// Reads the chosen file completely, checks that it decodes as an image and only then
		/// stores the bytes as the photo; a file that fails to decode leaves the current photo
		/// unchanged and shows a warning.
		/// </summary>
		void OnLoadPhotoExecuted(object parameter)
		{
			if (AuthorViewModel != null)
			{
				var openFileDialog = new VistaOpenFileDialog
				{
					Title = Properties.Strings.AuthorInfoView_OpenPhotoDialogTitle,
					Filter = "Bitmap|*.bmp|GIF|*.gif|JPEG|*.jpg|PNG|*.png|TIFF|*.tif|Alle Dateien|*.*",
					CheckFileExists = true,
					CheckPathExists = true,
					DefaultExt = "jpg"
				};
				if (openFileDialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault())
				{
					using (Stream stream = File.Open(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						// The buffer is sized to the whole file and filled with a single Read
						// call.
						byte[] imageBuffer = new byte[stream.Length];
						stream.Read(imageBuffer, 0, imageBuffer.Length);
						// Ensure that the file is an image
						try
						{
							using (var imageMemoryStream = new MemoryStream(imageBuffer, false))
							{
								// OnLoad decodes the whole image now, while the stream is open, so
								// a corrupt or non-image file throws here instead of later.
								BitmapFrame.Create(imageMemoryStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
							}
							// The raw file bytes are stored unchanged; the decode above was only a
							// check.
							AuthorViewModel.Photo = imageBuffer;
							ClearPhotoCommand.Invalidate();
							SavePhotoCommand.Invalidate();
						}
						catch (Exception)
						{
							TaskDialog dialog = new TaskDialog
                            {
                                Title = "FBEditor",
                                Header = Properties.Strings.AuthorInfoView_LoadPhotoErrorHeader,
                                Content = Properties.Strings.AuthorInfoView_LoadPhotoErrorContent,
                                Owner = Window.GetWindow(this),
                                MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Warning),
                                Buttons =
                                {
                                    new TaskDialogButtonData(TaskDialogButtons.OK)
                                }
                            };
                            dialog.Show();
                        }
					}
				}
			}
		}

		/// <summary>
		/// The model's Photo getter returns DependencyProperty.UnsetValue rather than null when
		/// there is no photo, so the UnsetValue test is the one that detects a missing photo.
		/// </summary>
		bool OnCanClearPhotoExecuted(object parameter)
		{
			return !IsReadOnly
			       && !IsBusy
			       && AuthorViewModel != null
			       && AuthorViewModel.Photo != null
			       && AuthorViewModel.Photo != DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Clearing stores null in the entity; the commands are invalidated so Clear and Save photo
		/// disable at once.
		/// </summary>
		void OnClearPhotoExecuted(object parameter)
		{
			if (AuthorViewModel != null)
			{
				AuthorViewModel.Photo = null;
				ClearPhotoCommand.Invalidate();
				SavePhotoCommand.Invalidate();
			}
		}

		/// <summary>
		/// Decodes the stored photo bytes and re-encodes them with an encoder created from the
		/// chosen output file name, writing over any existing file.
		/// </summary>
		void OnSavePhotoExecuted(object parameter)
		{
			if (AuthorViewModel != null)
			{
				// Photo is either the stored bytes or the unset marker; only bytes can be saved.
				if (AuthorViewModel.Photo is byte[] image)
				{
					var saveFileDialog = new VistaSaveFileDialog
					{
						Title = Properties.Strings.AuthorInfoView_SavePhotoCommandDialogTitle,
						Filter = "Bitmap|*.bmp|GIF|*.gif|JPEG|*.jpg|PNG|*.png|TIFF|*.tif|Alle Dateien|*.*",
						OverwritePrompt = true,
						CheckPathExists = true,
						DefaultExt = "jpg"
					};
					if (saveFileDialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault())
					{
						string outFileName = saveFileDialog.FileName;
						using (Stream outStream = File.Open(outFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
						{
							using (MemoryStream inMemoryStream = new MemoryStream(image, false))
							{
								BitmapFrame source = BitmapFrame.Create(inMemoryStream);
								BitmapEncoder encoder = BitmapEncoderFactory.CreateEncoder(outFileName);
								encoder.Frames.Add(source);
								encoder.Save(outStream);
							}
						}
					}
				}
			}
		}
		#endregion

		#region Conflict resolution
		/// <summary>
		/// Outcome of ResolveAuthorConflict; ExecuteSaveChanges throws on Cancel and Fail and picks
		/// the save path for the others.
		/// </summary>
		enum ConflictChoice
		{
			Fail,
			NoConflict,
			MergeAuthors,
			MergeAndMakeSynonym,
			MakeSynonym,
			SaveAsCopy,
			Cancel
		}
		#endregion

		#region Change set
		/// <summary>
		/// Change set contract used by the save path: which fields changed, how to write the row,
		/// and how to copy names to a target.
		/// </summary>
		abstract class AuthorChangeSet : ChangeTrackingBase
		{
			public abstract bool IsFieldChanged(string fieldName);

			public abstract void Persist(DbManager dbManager);

			public abstract bool ApplyTo(IAuthorInfoNode target);
		}
		#endregion

		#region AuthorsById
		/// <summary>
		/// Dictionary of authors keyed by their Id; AddByIdentity throws on a duplicate id, as
		/// Dictionary.Add does.
		/// </summary>
		sealed class AuthorsById : Dictionary<int, Author>
		{
			public void AddByIdentity(Author author)
			{
				Add(author.Id, author);
			}
		}
		#endregion

		#region Author view model
		sealed partial class AuthorNodeViewModel : IAuthorInfoNode, IEditableAuthorNode, INotifyPropertyChanged
		{
			/// <summary>
			/// Entity wrapped by the model; every setter writes straight into it, so Persist reads
			/// the edited values from here.
			/// </summary>
			readonly AuthorInfoView.AuthorInfo author;
			/// <summary>
			/// Null until the first real change; created by BeginChangeTracking and then kept for
			/// the model's lifetime.
			/// </summary>
			AuthorChangeTracker changeTracker;

			public AuthorNodeViewModel(AuthorInfoView.AuthorInfo author)
			{
				if (author == null)
				{
					throw new ArgumentNullException("author");
				}
				this.author = author;
			}

			public event PropertyChangedEventHandler PropertyChanged;

			void RaisePropertyChanged(string propertyName)
			{
				var handler = PropertyChanged;
				if (handler != null)
				{
					handler(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			/// <summary>
			/// Creates the tracker on the first change. Its constructor subscribes to
			/// PropertyChanged, so the change that created it is still recorded when the setter
			/// raises the event.
			/// </summary>
			void BeginChangeTracking()
			{
				if (changeTracker == null)
				{
					changeTracker = new AuthorChangeTracker(this);
				}
			}

			/// <summary>
			/// False both before any change and after AcceptChanges.
			/// </summary>
			public bool IsChanged
			{
				get { return changeTracker != null && changeTracker.IsChanged; }
			}

			/// <summary>
			/// Null until the first change, which ExecuteSaveChanges treats as nothing to save.
			/// </summary>
			public AuthorChangeSet ChangeSet
			{
				get { return changeTracker; }
			}

			public Author Author
			{
				get { return author; }
			}

			public string DisplayName
			{
				get { return author.DisplayName; }
			}

			public int AuthorId
			{
				get { return author.Id; }
				set { author.Id = value; }
			}

			public bool HasAuthorId
			{
				get { return author.HasAuthorId; }
			}

			/// <summary>
			/// Exposed as invariant-culture text; the row stores a nullable int.
			/// </summary>
			public string LibraryId
			{
				get { return author.LibraryId == null ? null : author.LibraryId.Value.ToString(CultureInfo.InvariantCulture); }
				set
				{
					// The row keeps the id as a number.
					int? libraryId = string.IsNullOrEmpty(value) ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture);
					// Empty text clears the id; non-numeric text makes int.Parse throw before
					// anything changes. Setting "42" when the row holds 42 raises no change.
					if (author.LibraryId != libraryId)
					{
						BeginChangeTracking();
						author.LibraryId = libraryId;
						RaisePropertyChanged("LibraryId");
					}
				}
			}

			/// <summary>
			/// IAuthorInfoNode's Id is this library id text, not the database AuthorId.
			/// </summary>
			string IAuthorInfoNode.Id
			{
				get { return LibraryId; }
				set { LibraryId = value; }
			}

			/// <summary>
			/// Each name setter ignores writes of the current value, so only real edits start
			/// tracking and raise PropertyChanged.
			/// </summary>
			public string FirstName
			{
				get { return author.FirstName; }
				set
				{
					if (author.FirstName != value)
					{
						BeginChangeTracking();
						author.FirstName = value;
						RaisePropertyChanged("FirstName");
					}
				}
			}

			public string MiddleName
			{
				get { return author.MiddleName; }
				set
				{
					if (author.MiddleName != value)
					{
						BeginChangeTracking();
						author.MiddleName = value;
						RaisePropertyChanged("MiddleName");
					}
				}
			}

			public string LastName
			{
				get { return author.LastName; }
				set
				{
					if (author.LastName != value)
					{
						BeginChangeTracking();
						author.LastName = value;
						RaisePropertyChanged("LastName");
					}
				}
			}

			public string NickName
			{
				get { return author.NickName; }
				set
				{
					if (author.NickName != value)
					{
						BeginChangeTracking();
						author.NickName = value;
						RaisePropertyChanged("NickName");
					}
				}
			}

			public string EMail
			{
				get { return author.EMail; }
				set
				{
					if (author.EMail != value)
					{
						BeginChangeTracking();
						author.EMail = value;
						RaisePropertyChanged("EMail");
					}
				}
			}

			/// <summary>
			/// IAuthorInfoNode's list view of the single e-mail: one element, or empty when none is
			/// set.
			/// </summary>
			public IList<string> Email
			{
				get
				{
					if (author.EMail != null)
					{
						return new[] { author.EMail };
					}
					return new string[0];
				}
			}

			public string Homepage
			{
				get { return author.Homepage; }
				set
				{
					if (author.Homepage != value)
					{
						BeginChangeTracking();
						author.Homepage = value;
						RaisePropertyChanged("Homepage");
					}
				}
			}

			/// <summary>
			/// List form of the single homepage: one element, or empty when none is set.
			/// </summary>
			IList<string> IAuthorInfoNode.Homepage
			{
				get
				{
					if (author.Homepage != null)
					{
						return new[] { author.Homepage };
					}
					return new string[0];
				}
			}

			public string Biography
			{
				get { return author.Info; }
				set
				{
					if (author.Info != value)
					{
						BeginChangeTracking();
						author.Info = value;
						RaisePropertyChanged("Biography");
					}
				}
			}

			/// <summary>
			/// Alias of Biography; both read and write the entity's Info column.
			/// </summary>
			public string AuthorInfo
			{
				get { return Biography; }
				set { Biography = value; }
			}

			public string Bibliography
			{
				get { return author.Bibliography; }
				set
				{
					if (author.Bibliography != value)
					{
						BeginChangeTracking();
						author.Bibliography = value;
						RaisePropertyChanged("Bibliography");
					}
				}
			}

			public object Photo
			{
				// A missing photo is reported as DependencyProperty.UnsetValue, which the
				// visibility converter and the can-clear rule both treat as no photo.
				get { return (object)author.Photo ?? DependencyProperty.UnsetValue; }
				set
				{
					// Any value other than a byte array is stored as null, clearing the photo.
					// Arrays are compared by reference, so assigning a different array with the
					// same bytes still counts as a change.
					byte[] photo = value as byte[];
					if (author.Photo != photo)
					{
						BeginChangeTracking();
						author.Photo = photo;
						RaisePropertyChanged(PhotoPropertyName);
					}
				}
			}

			/// <summary>
			/// Clears the tracker's record; with no tracker there is nothing to accept.
			/// </summary>
			public void AcceptChanges2()
			{
				if (changeTracker != null)
				{
					changeTracker.AcceptChanges();
				}
			}

			internal sealed partial class AuthorChangeTracker : AuthorChangeSet
			{
				readonly AuthorNodeViewModel owner;
				/// <summary>
				/// Names of the properties raised since the last AcceptChanges; a repeated change
				/// of one field is kept once.
				/// </summary>
				readonly HashSet<string> changedFields;

				public AuthorChangeTracker(AuthorNodeViewModel owner)
				{
					this.owner = owner;
					changedFields = new HashSet<string>();
					// Subscribes after the page's OnChange handler, so every later PropertyChanged
					// is recorded here as well.
					owner.PropertyChanged += OnOwnerPropertyChanged;
				}

				public override void AcceptChanges()
				{
					changedFields.Clear();
					IsChanged = false;
				}

				/// <summary>
				/// Every PropertyChanged of the owner counts as a change; the setters raise it only
				/// when a value actually differs.
				/// </summary>
				void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
				{
					changedFields.Add(e.PropertyName);
					IsChanged = true;
				}

				public override bool IsFieldChanged(string fieldName)
				{
					return changedFields.Contains(fieldName);
				}

				/// <summary>
				/// Writes the author's row as the view model holds it.
				/// </summary>
				public override void Persist(DbManager dbManager)
				{
					AuthorInfo author = owner.author;
					int authorId = author.AuthorId;
					// Updates the single row with this AuthorId, setting all ten editable columns
					// from the entity whether or not each one changed.
					dbManager.GetTable<AuthorInfo>().Where(a => a.AuthorId == authorId)
						.Set(a => a.FirstName, author.FirstName)
						.Set(a => a.MiddleName, author.MiddleName)
						.Set(a => a.LastName, author.LastName)
						.Set(a => a.NickName, author.NickName)
						.Set(a => a.LibraryId, author.LibraryId)
						.Set(a => a.EMail, author.EMail)
						.Set(a => a.Homepage, author.Homepage)
						.Set(a => a.Info, author.Info)
						.Set(a => a.Bibliography, author.Bibliography)
						.Set(a => a.Photo, author.Photo)
						.Update();
				}

				/// <summary>
				/// Copies the changed name parts to the author the page was opened for; false when
				/// none of them changed.
				/// </summary>
				public override bool ApplyTo(IAuthorInfoNode target)
				{
					// Targets of any other type are left untouched and reported as not applied.
					AuthorInfoDataAdapter author = target as AuthorInfoDataAdapter;
					if (author == null)
					{
						return false;
					}
					// Only first, middle and last name are copied, each only if recorded as
					// changed.
					bool applied = false;
					if (IsFieldChanged("FirstName"))
					{
						author.FirstName = owner.FirstName;
						applied = true;
					}
					if (IsFieldChanged("MiddleName"))
					{
						author.MiddleName = owner.MiddleName;
						applied = true;
					}
					if (IsFieldChanged("LastName"))
					{
						author.LastName = owner.LastName;
						applied = true;
					}
					return applied;
				}
			}
		}
		#endregion

		#region AuthorInfo database entity
		/// <summary>
		/// Author entity extended with the photo and bibliography columns of the same table, which
		/// this page loads and writes along with the rest of the row.
		/// </summary>
		[System.Data.Linq.Mapping.Table(Name = "AUTOR")]
		sealed class AuthorInfo : Author
        {
            [Column(Name = "PHOTO")]
            public byte[] Photo { get; set; }

		    [Column(Name = "BIBLIOGRAPHI")]
            public string Bibliography { get; set; }
		}
		#endregion

		#region AuthorPhotoToVisibilityConverter
		sealed partial class AuthorPhotoToVisibilityConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				// Photo bytes show the photo control; the unset marker or null collapses it.
				return value is byte[]
				       	? Visibility.Visible
				       	: Visibility.Collapsed;
			}

			/// <summary>
			/// Used one-way only; converting visibility back to a photo is rejected.
			/// </summary>
			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
        #endregion
    }
}
