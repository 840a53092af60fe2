/*
 * Context-menu command that opens a single selected book, downloading it first when storage lacks
 * it. MEF injects its services, and OnImportsSatisfied then takes an ArchiveScanCommand from the
 * container for the external open paths. OnExecute fills a missing file path or extension from the
 * database and downloads through a dialog if needed. It then looks up the MIME type by extension
 * and picks an action from the MimeTypesSection config, or from defaults built from the MIME type.
 * Internal viewing navigates to a book URI; the other actions hand an ExportActionElement to the
 * scan command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BLToolkit.Data;
using EQATEC.Analytics.Monitor;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Models;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;

[ExportCommand("BookListControl.ContextMenu", LabelTitle = "BookListControl_ReadBookCommand", ResourceType = typeof(Strings))]
[Export(typeof(ReadBookCommand))]
internal sealed class ReadBookCommand : LibraryCommand, IPartImportsSatisfiedNotification
{
	[Import(typeof(Fb2Library.Providers.IServiceProvider))]
	protected Fb2Library.Providers.IServiceProvider Provider
	{
		set
		{
			this.provider = value;
		}
	}

	[Import(typeof(System.Windows.Navigation.NavigationService))]
	protected System.Windows.Navigation.NavigationService NavigationService
	{
		set
		{
			this.navigationService = value;
		}
	}

	[Import(typeof(IConnectionProvider))]
	protected IConnectionProvider ConnectionProvider
	{
		set
		{
			this.connectionProvider = value;
		}
	}

	[Import(typeof(IDownloadManager))]
	protected IDownloadManager DownloadManager
	{
		set
		{
			this.downloadManager = value;
		}
	}

	[Import(typeof(IAnalyticsMonitor))]
	public IAnalyticsMonitor AnalyticsMonitor
	{
		set
		{
			this.analyticsMonitor = value;
		}
	}

	[Import("MainWindow", typeof(Window))]
	protected Window MainWindow
	{
		set
		{
			this.mainWindow = value;
		}
	}

	[Import(typeof(CompositionContainer))]
	protected CompositionContainer Container
	{
		set
		{
			this.container = value;
		}
	}

	[Import(typeof(IMimeDatabase))]
	protected IMimeDatabase MimeDatabase
	{
		set
		{
			this.mimeDatabase = value;
		}
	}

	[Import(typeof(IConfigManager))]
	protected IConfigManager Manager
	{
		set
		{
			this.configManager = value;
		}
	}

	[Import(typeof(INetworkStatusProvider))]
	protected INetworkStatusProvider NetworkStatusProvider
	{
		set
		{
			this.networkStatusProvider = value;
		}
	}

	public void OnImportsSatisfied()
	{
		// This runs in OnImportsSatisfied because the container is only available after injection;
		// openCommand stays null until then.
		this.openCommand = this.container.GetExport<ArchiveScanCommand>().Value;
	}

	protected override bool OnCanExecute(object parameter)
	{
		ICollection items = parameter as ICollection;
		if (this.provider.Storage == null)
		{
			return false;
		}
		// Enabled only for exactly one selected item, where the first non-group BookViewModel
		// either exists locally or the network is online so it can be downloaded.
		if (items != null && items.Count == 1)
		{
			BookViewModel book = items.OfType<BookViewModel>().FirstOrDefault(x => !x.IsGroup);
			if (book != null)
			{
				if (book.IsExists || this.networkStatusProvider.NetworkStatus == NetworkStatus.Online)
				{
					return true;
				}
			}
		}
		return false;
	}

	protected override void OnExecute(object parameter)
	{
		if (this.provider.Storage == null)
		{
			return;
		}
		// Execute expects a BookInfo sequence, unlike OnCanExecute's ICollection of view models;
		// any other parameter returns silently. Only the first book is checked, but the whole
		// sequence is passed on to openCommand.
		IEnumerable<BookInfo> books = parameter as IEnumerable<BookInfo>;
		if (books == null)
		{
			return;
		}
		BookInfo book = books.FirstOrDefault();
		if (book == null)
		{
			return;
		}
		// Books loaded without location columns are completed from the database by BookId; if no
		// row matches, the fields stay null and a later check throws.
		if (book.FilePath == null || book.Extension == null)
		{
			using (DbManager db = new DbManager(this.connectionProvider.DataProvider, this.connectionProvider.ConnectionString))
			{
				var location = db.GetTable<BookInfo>()
					.Where(x => x.BookId == book.BookId)
					.Select(x => new { x.FilePath, x.Extension })
					.FirstOrDefault();
				if (location != null)
				{
					book.FilePath = location.FilePath;
					book.Extension = location.Extension;
				}
			}
		}
		// A book missing from storage can only be fetched when it has a file path; otherwise
		// BookNotFoundException is thrown.
		if (!this.provider.Storage.IsBookExists(book))
		{
			if (string.IsNullOrEmpty(book.FilePath))
			{
				throw new BookNotFoundException();
			}
			this.analyticsMonitor.TrackFeature("FN_BOOK_DOWNLOAD");
			IDownloadToken token = this.downloadManager.Download(book);
			DownloadStatusDialog dialog = new DownloadStatusDialog();
			// The dialog is composed into the container so its own imports are filled before its
			// properties are set and it is shown.
			CompositionBatch compositionBatch = new CompositionBatch();
			AttributedModelServices.AddPart(compositionBatch, dialog);
			this.container.Compose(compositionBatch);
			dialog.AllowDialogCancellation = true;
			dialog.AutoCloseOnError = false;
			dialog.Owner = this.mainWindow;
			dialog.DownloadToken = token;
			dialog.Show();
			// A cancelled or failed download ends the command without opening the book.
			if (((ITaskToken)token).CancellationPending)
			{
				return;
			}
			if (token.HasError)
			{
				token.DownloadQueue.First();
				return;
			}
		}
		this.analyticsMonitor.TrackFeature("FN_BOOK_READ");
		IMimeType mimeType = null;
		// An empty extension leaves mimeType null, so both that case and an unknown extension
		// throw InvalidOperationException.
		if (!string.IsNullOrEmpty(book.Extension))
		{
			mimeType = this.mimeDatabase.GetFileType(book.Extension);
		}
		if (mimeType == null)
		{
			throw new InvalidOperationException();
		}
		MimeTypesConfigSection mimeTypes = this.configManager.GetConfigSection<MimeTypesConfigSection>("MimeTypesSection");
		// A configured entry for this MIME type name takes precedence; without one, an element is
		// built from the MIME type itself.
		MimeTypeElement element = mimeTypes.ContentTypes[mimeType.Name];
		if (element == null)
		{
			element = MimeTypeElement.CreateFromMimeType(mimeType);
		}
		switch (element.Action)
		{
		case MimeTypeOpenAction.OpenInInternalViewer:
		{
			// For BookId 42, this builds the relative URI /Book/42, which is passed to the
			// navigation service together with the book.
			Uri uri = new Uri(string.Format("/Book/{0}", book.BookId), UriKind.Relative);
			this.navigationService.Navigate(new BookNavigationTarget2(uri, book));
			return;
		}
		case MimeTypeOpenAction.OpenUsingShellExecute:
		{
			ExportActionElement action = new ExportActionElement();
			action.UseShellExecute = true;
			action.Verb = element.Verb;
			// The opened copy is deleted on exit. IgnoreChanges is set false only for the verb
			// "open", in any case; other verbs keep the element's default.
			action.DeleteOnExit = true;
			if (string.Compare(element.Verb, "open", StringComparison.CurrentCultureIgnoreCase) == 0)
			{
				action.IgnoreChanges = false;
			}
			this.openCommand.Execute(new BookSelectionArgs(action, books));
			return;
		}
		case MimeTypeOpenAction.OpenUsingUserCommand:
		{
			UserMenuConfigSection userMenu = this.configManager.GetConfigSection<UserMenuConfigSection>("UserMenuSection");
			// A CommandId with no matching user menu item breaks out of the switch, and the method
			// ends without opening anything.
			ExportActionElement userAction = userMenu.Items[element.CommandId];
			if (userAction != null)
			{
				this.openCommand.Execute(new BookSelectionArgs(userAction, books));
				return;
			}
			break;
		}
		default:
			break;
		}
	}

	private Fb2Library.Providers.IServiceProvider provider;

	private System.Windows.Navigation.NavigationService navigationService;

	private IConnectionProvider connectionProvider;

	private IDownloadManager downloadManager;

	private Window mainWindow;

	private IAnalyticsMonitor analyticsMonitor;

	private CompositionContainer container;

	private IMimeDatabase mimeDatabase;

	private IConfigManager configManager;

	private ICommand openCommand;

	private INetworkStatusProvider networkStatusProvider;
}
