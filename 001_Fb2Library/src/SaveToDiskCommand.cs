/*
 * Saves the selected books to disk as a MEF-exported command. OnCanExecute enables it only when
 * storage is open, the parameter is a non-empty collection without group rows, and, while offline,
 * at least one selected book is stored locally. OnExecute saves one book through a save-file
 * dialog, or several through a folder dialog; books missing from storage are first downloaded
 * under a status dialog, then a BackgroundWorker writes the files. SaveFile chooses between
 * copying stored bytes and calling SaveDocument, which generates XML through the metadata service.
 * ShowWorkerError reports any exception thrown on a worker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml;
using Fb2Library;
using Fb2Library.BookFormats;
using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Models;
using Fb2Library.ObjectModel;
using Fb2Library.Properties;
using Fb2Library.Providers;
using Fb2Library.Services;
using EQATEC.Analytics.Monitor;
using IServiceProvider = Fb2Library.Providers.IServiceProvider;

[Export(typeof(SaveToDiskCommand))]
internal sealed class SaveToDiskCommand : LibraryCommand
{
	#region Properties

	/// <summary>
	/// MEF fills each Import property below; the getters are private, so only this command reads
	/// them.
	/// </summary>
	[Import("MainWindow", typeof(Window))]
	protected Window MainWindow { private get; set; }

	[Import(typeof(IServiceProvider))]
	protected IServiceProvider Provider { private get; set; }

	[Import(typeof(INameCreationService))]
	protected INameCreationService NameCreationService { private get; set; }

	/// <summary>
	/// Recomposition lets the container swap in a different export service after this command is
	/// composed.
	/// </summary>
	[Import(global::ConfigManager.CurrentExportServiceContract, typeof(IExportService), AllowRecomposition = true)]
	protected IExportService ExportService { private get; set; }

	[Import(typeof(IConnectionProvider))]
	protected IConnectionProvider ConnectionProvider { private get; set; }

	[Import(typeof(IProgressMonitor))]
	protected IProgressMonitor ProgressMonitor { private get; set; }

	[Import(typeof(IConfigManager))]
	protected IConfigManager ConfigManager { private get; set; }

	[Import(typeof(IAnalyticsMonitor))]
	public IAnalyticsMonitor AnalyticsMonitor { private get; set; }

	[Import(typeof(CompositionContainer))]
	protected CompositionContainer Container { private get; set; }

	[Import(typeof(IDownloadManager))]
	protected IDownloadManager DownloadManager { private get; set; }

	[Import(typeof(IMimeDatabase))]
	protected IMimeDatabase MimeDatabase { private get; set; }

	[Import(typeof(IBookFormatFactory))]
	protected IBookFormatFactory FormatFactory { private get; set; }

	[Import(typeof(IBookMetadataService))]
	protected IBookMetadataService MetadataService { private get; set; }

	[Import(typeof(INetworkStatusProvider))]
	protected INetworkStatusProvider NetworkStatusProvider { private get; set; }

	#endregion

	#region

	protected override Boolean OnCanExecute(Object parameter)
	{
		// With no open storage nothing can be read or checked, so the command is disabled.
		if (Provider.Storage == null)
			return false;

		var container = parameter as ICollection;
		if (container == null || container.Count < 1)
			return false;

		// A selected group row disables the command even when books are selected with it.
		if (container.OfType<BookViewModel>().Any(x => x.IsGroup))
			return false;

		if (container.Count == 1)
		{
			BookViewModel model = container.OfType<BookViewModel>().FirstOrDefault();
			// A lone item must be a BookViewModel, and a book missing locally can't be saved
			// offline because it can't be downloaded.
			if (model == null || (model.IsNotExists && NetworkStatusProvider.NetworkStatus == NetworkStatus.Offline))
				return false;
		}
		else
		{
			// Если выбрано больше одной книги и работа в автономном режиме - разрешать только для скачанных книг
			if (NetworkStatusProvider.NetworkStatus == NetworkStatus.Offline
			    && container.OfType<BookViewModel>().All(x => x.IsNotExists))
				return false;
		}

		return true;
	}

	protected override void OnExecute(Object parameter)
	{
		if (Provider.Storage == null)
			return;

		// Export settings are read on every run, so the current naming pattern and metadata
		// options apply.
		var settings = ConfigManager.GetConfigSection<ExportsConfigSection>(ExportsConfigSection.SectionName);

		IFileNamePattern fileNamePattern;
		ICollection container = parameter as ICollection;
		if (container == null) return;

		fileNamePattern = NameCreationService.Parse(settings.NamingPattern);
		var books = new List<BookInfo>(container.Count);
		// Only BookInfo items are kept; any others in the collection are ignored, and an empty
		// result ends the command before analytics are recorded.
		books.AddRange(container.OfType<BookInfo>());

		if (books.Count == 0) return;

		AnalyticsMonitor.TrackFeature("ExportBooks");
		AnalyticsMonitor.TrackFeatureValue("ExportBooksCount", books.Count);

		if (books.Count == 1)
		{
			BookInfo currentBook = books.First();
			// The pattern output may include folders; only its file-name part becomes the dialog's
			// suggested name.
			String defaultFileName = NameCreationService.CreateFileName(fileNamePattern, new BookInfoAdapter(currentBook, ConnectionProvider));
			String directoryName = Path.GetDirectoryName(defaultFileName);
			IMimeType mimeType = null;
			// An empty or unknown extension falls back to the FictionBook type, which then drives
			// both the dialog filter and the choice of save method.
			if (!String.IsNullOrEmpty(currentBook.Extension))
				mimeType = MimeDatabase.GetFileType(currentBook.Extension);

			if (mimeType == null)
				mimeType = DefaultMimeTypes.FictionBook;

			var dlg = new VistaSaveFileDialog();
			dlg.Title = Strings.SaveToDiskCommand_SaveDialogTitle;
			// Two filter entries: one for the book's type and one matching all files.
			dlg.Filter = String.Join("|",
			                         new[]
			                         	{
			                         		DefaultMimeTypes.GetFilter(mimeType), // Fb
		                         			Strings.SaveToDiskCommand_AllFilesFilter + "|*.*" // All files
			                         	}
				);
			dlg.OverwritePrompt = true;
			dlg.FileName = Path.GetFileName(defaultFileName);

			if (dlg.ShowDialog(MainWindow) == true)
			{
				// A book not yet in storage is downloaded first; without a FilePath there is
				// nothing to download, so BookNotFoundException is thrown.
				if (Provider.Storage.IsBookExists(currentBook) == false)
				{
					if (currentBook.FilePath == null)
						throw new BookNotFoundException();

					IDownloadToken token = DownloadManager.Download(currentBook);
					ShowDownloadDialog(token);

					// Saving is abandoned if the download was cancelled or failed.
					if (token.CancellationPending)
						return;

					if (token.HasError)
					{
						IDownloadQueueItem currentDownloadQueueItem = token.DownloadQueue.First();
						return;
					}
				}


				var worker = new BackgroundWorker();
				worker.WorkerReportsProgress = false;
				worker.WorkerSupportsCancellation = false;
				// File work runs off the UI thread; the existing file is deleted first because the
				// dialog already confirmed overwriting it.
				worker.DoWork += (s, e) =>
				                 	{
				                 		if (File.Exists(dlg.FileName))
				                 			File.Delete(dlg.FileName);

				                 		// Preferable types go through SaveFile, which may copy
				                 		// stored bytes; other types are generated as XML by
				                 		// SaveDocument.
				                 		if (mimeType != null && mimeType.Preferable)
				                 			SaveFile(currentBook, mimeType, settings, dlg.FileName);
				                 		else
				                 			SaveDocument(currentBook, mimeType, dlg.FileName);
				                 	};
				// An exception in DoWork arrives in the completed event's Error and is shown by
				// ShowWorkerError.
				worker.RunWorkerCompleted += ShowWorkerError;
				worker.RunWorkerAsync();
			}

			return;
		}

		if (books.Count > 1)
		{
			var vistaFolderDialog = new VistaFolderBrowserDialog();
			vistaFolderDialog.ShowNewFolderButton = true;
			if (vistaFolderDialog.ShowDialog(MainWindow) == true)
			{
				var worker = new BackgroundWorker();
				worker.WorkerReportsProgress = true;
				worker.WorkerSupportsCancellation = true;

				IDownloadToken token = null;
				foreach (BookInfo book in books)
				{
					// Only books with a FilePath that are missing locally are queued, and only
					// while online; the first creates the token and the rest join it, so one
					// dialog tracks every download.
					if (book.FilePath != null && !Provider.Storage.IsBookExists(book) && NetworkStatusProvider.NetworkStatus == NetworkStatus.Online)
						if (token == null)
							token = DownloadManager.Download(book);
						else
							token = DownloadManager.Download(token, book);
				}

				if (token != null)
				{
					ShowDownloadDialog(token);

					if (token.CancellationPending)
						return;

					// Saving stops only when the single queued download failed; with several
					// queued, failures don't stop the batch, and books still missing are skipped
					// below.
					if (token.HasError && token.DownloadQueue.Count == 1)
					{
						IDownloadQueueItem currentDownloadQueueItem = token.DownloadQueue.First();
						return;
					}
				}

				// The task's total is the book count, and the counter advances once per book,
				// skipped ones included, so with 4 books of which 1 is missing progress still
				// reaches 4.
				ITaskToken taskToken = ProgressMonitor.BeginTask(Strings.SaveToDiskCommand_SaveTaskName, books.Count, true);
				worker.DoWork += (s, e) =>
				                 	{
				                 		Int64 counter = 0;
				                 		foreach (BookInfo book in books)
				                 		{
				                 			// A book that is still not in storage (offline, or its
				                 			// download failed) is skipped; only stored books are saved.
				                 			if (!Provider.Storage.IsBookExists(book))
				                 			{
				                 				taskToken.ReportProgress(++counter);
				                 				continue;
				                 			}

				                 			String defaultFileName = NameCreationService.CreateFileName(fileNamePattern,
				                 			                                                            new BookInfoAdapter(book, ConnectionProvider));

				                 			// Each file lands directly in the chosen folder; any
				                 			// folders produced by the naming pattern are dropped
				                 			// by Path.GetFileName.
				                 			String filePath = Path.Combine(vistaFolderDialog.SelectedPath, Path.GetFileName(defaultFileName));

				                 			if (filePath != null)
				                 			{
				                 				// In the folder case an existing file is replaced
				                 				// without asking.
				                 				if (File.Exists(filePath))
				                 					File.Delete(filePath);

				                 				IMimeType mimeType = null;
				                 				if (!String.IsNullOrEmpty(book.Extension))
				                 					mimeType = MimeDatabase.GetFileType(book.Extension);

				                 				if (mimeType == null)
				                 					mimeType = DefaultMimeTypes.FictionBook;

				                 				if (mimeType.Preferable)
				                 					SaveFile(book, mimeType, settings, filePath);
				                 				else
				                 					SaveDocument(book, mimeType, filePath);
				                 			}

				                 			taskToken.ReportProgress(++counter);
				                 		}
				                 	};
				worker.ProgressChanged += (s, e) => taskToken.ReportProgress(e.ProgressPercentage);
				// EndTask runs whether the worker succeeded or threw, so the progress task is
				// closed in both cases.
				worker.RunWorkerCompleted += (s, e) => taskToken.EndTask();
				worker.RunWorkerCompleted += ShowWorkerError;
				worker.RunWorkerAsync();
			}
		}
	}

	/// <summary>
	/// Stored metadata is copied byte for byte. If it turns out to be missing, a document is
	/// generated instead. Without stored metadata, a document is generated when the format has no
	/// provider, has no embedded metadata, or AlwaysExportBookMetadata is set; otherwise the book's
	/// own content, which carries its metadata, is copied.
	/// </summary>
	private void SaveFile(BookInfo book, IMimeType mimeType, ExportsConfigSection settings, String fileName)
	{
		if (Provider.Storage.IsMetadataExists(book))
		{
			try
			{
				using (Stream readStream = Provider.Storage.GetMetadataContent(book))
				{
					// FileMode.Create truncates any existing file, and FileShare.Read lets others
					// read it while it is written.
					using (FileStream writeStream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
					{
						readStream.CopyTo(writeStream);
					}
				}
			}
			catch (MissedMetadataException)
			{
				// Metadata reported present but missing when opened is regenerated instead of
				// failing the save.
				SaveDocument(book, mimeType, fileName);
			}
		}
		else
		{
			IBookFormatProvider formatProvider = FormatFactory.GetFormatProvider(mimeType);
			// Example: a provider with embedded metadata and AlwaysExportBookMetadata off copies
			// the raw book; a null provider, or the setting on, generates a document.
			if (formatProvider == null || (!formatProvider.HasEmbeddedMetadata || settings.AlwaysExportBookMetadata))
				SaveDocument(book, mimeType, fileName);
			else
				using (Stream readStream = Provider.Storage.GetBookContent(book))
				using (FileStream writeStream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
					readStream.CopyTo(writeStream);
		}
	}

	/// <summary>
	/// Wraps the book with its MIME type in a BookInfoAdapter and lets the metadata service write
	/// it as UTF-8, tab-indented XML with a declaration and no repeated namespace declarations.
	/// </summary>
	private void SaveDocument(BookInfo book, IMimeType mimeType, String fileName)
	{
		var document = new BookInfoAdapter(book, ConnectionProvider, mimeType);
		using (FileStream stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
		{
			var settings = new XmlWriterSettings();
			settings.Encoding = System.Text.Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "	";
			settings.OmitXmlDeclaration = false;
			settings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
			// The writer is disposed inside the stream's using, so its buffered output is flushed
			// before the file closes.
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				MetadataService.Write(document, writer);
			}
		}
	}

	/// <summary>
	/// A save's worker that failed tells the user why.
	/// </summary>
	private void ShowWorkerError(object sender, RunWorkerCompletedEventArgs e)
	{
		// A successful worker shows nothing; only a thrown exception produces a message box owned
		// by the main window.
		if (e.Error != null)
			MessageBox.Show(MainWindow, e.Error.Message);
	}

	/// <summary>
	/// Composes the status dialog through the container so its own imports are filled, then shows
	/// it modelessly over the main window; it can be cancelled and stays open on errors.
	/// </summary>
	private void ShowDownloadDialog(IDownloadToken token)
	{
		var dlg = new DownloadStatusDialog();

		var container = new CompositionBatch();
		container.AddPart(dlg);
		Container.Compose(container);

		dlg.AllowDialogCancellation = true;
		dlg.AutoCloseOnError = false;
		dlg.Owner = MainWindow;
		dlg.DownloadToken = token;
		dlg.Show();
	}

	#endregion
}
