using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Resources;
using Fb2Library.Services;
using VirtualFileSystem;
using FileExtension = System.String;

[Export (typeof (IDownloadManager))]
internal sealed partial class DownloadManager : IDownloadManager, IPartImportsSatisfiedNotification
{
	private IConfigManager _configManager;
	private IVariableManager _variableManager;
	private IMimeDatabase _mimeDatabase;
	private IBookFormatFactory _formatFactory;
	private IFileSystemManager _fileSystemFactory;
	private Fb2Library.Providers.IServiceProvider _serviceProvider;
	private FileTypeLocator _fileTypeLocator;

	[Import(typeof(IConfigManager))]
	private IConfigManager ConfigManager { set { _configManager = value; } }

	[Import(typeof(IVariableManager))]
	private IVariableManager VariableManager { set { _variableManager = value; } }

	[Import(typeof(IMimeDatabase))]
	private IMimeDatabase MimeDatabase { set { _mimeDatabase = value; } }

	[Import(typeof(IBookFormatFactory))]
	private IBookFormatFactory FormatFactory { set { _formatFactory = value; } }

	[Import(typeof(IFileSystemManager))]
	private IFileSystemManager FileSystemFactory { set { _fileSystemFactory = value; } }

	[Import(typeof(Fb2Library.Providers.IServiceProvider))]
	private Fb2Library.Providers.IServiceProvider ServiceProvider { set { _serviceProvider = value; } }

	/// <summary>
	/// The online libraries by the host they serve; an address of any other host goes to the
	/// plain <see cref="OnlineLibrary"/>.
	/// </summary>
	[ImportMany(typeof(IOnlineLibrary))]
	private Lazy<IOnlineLibrary, IOnlineLibraryMetadata>[] Libraries { get; set; }

	[Import(typeof(OnlineLibrary))]
	private IOnlineLibrary DefaultLibrary { get; set; }

	public void OnImportsSatisfied()
	{
		_fileTypeLocator = new FileTypeLocator(_mimeDatabase);
	}

	public IDownloadToken Download(BookInfo bookInfo)
	{
		return new DownloadTaskToken(this, bookInfo);
	}

	public IDownloadToken Download(IDownloadToken token, BookInfo bookInfo)
	{
		token.DownloadQueue.Add(new DownloadItem(bookInfo));
		return token;
	}

	public IDownloadToken BeginDownload(BookInfo bookInfo)
	{
		IDownloadToken token = Download(bookInfo);
		BeginDownload(token);
		return token;
	}

	/// <summary>
	/// Downloads the waiting items of the token one after another on a pool thread, then ends the
	/// token on the thread that began the download where it has a synchronization context (the
	/// dialog's), else on the pool thread.
	/// </summary>
	public void BeginDownload(IDownloadToken token)
	{
		SynchronizationContext context = SynchronizationContext.Current;
		Task.Factory.StartNew(() =>
		{
			foreach (DownloadItem item in token.DownloadQueue.OfType<DownloadItem>().Where(x => x.DownloadStatus == DownloadQueueItemStatus.Waiting).ToList())
			{
				if (token.CancellationPending)
				{
					item.DownloadStatus = DownloadQueueItemStatus.Canceled;
					continue;
				}
				DownloadBook(item);
				token.Step(1);
			}
			if (context != null)
				context.Post(state => token.EndTask(), null);
			else
				token.EndTask();
		});
	}

	public void CancelDownload(IDownloadToken downloadToken)
	{
		downloadToken.Cancel();
	}

	public IOnlineLibrary GetLibraryHandler(Uri uri)
	{
		Lazy<IOnlineLibrary, IOnlineLibraryMetadata> library = Libraries.FirstOrDefault(x => new Uri(x.Metadata.HostUri).Host == uri.Host);
		return library != null ? library.Value : DefaultLibrary;
	}

	/// <summary>
	/// Tries the book's mirrors in turn; the file the first one gives is stored in the library.
	/// A failure of every mirror leaves the item in error with the last failure.
	/// </summary>
	private void DownloadBook(DownloadItem item)
	{
		item.DownloadStatus = DownloadQueueItemStatus.Downloading;
		try
		{
			IOnlineLibrary library = GetLibraryHandler(item.Uri);
			WebException error = null;
			foreach (Uri mirror in library.GetBookMirrors(item.Uri))
			{
				try
				{
					StoreBook(item.Book, DownloadFile(library, mirror, item));
					item.DownloadStatus = DownloadQueueItemStatus.Downloaded;
					return;
				}
				catch (WebException ex)
				{
					error = ex;
				}
			}
			throw error;
		}
		catch (Exception ex)
		{
			WebException webException = ex as WebException;
			item.ErrorCode = webException != null ? webException.Status : WebExceptionStatus.UnknownError;
			item.ErrorText = ex.Message;
			item.DownloadStatus = DownloadQueueItemStatus.Error;
		}
	}

	/// <summary>
	/// Saves the response in the downloads folder under the name the server gives (else the last
	/// segment of the address) and returns the file's path.
	/// </summary>
	private string DownloadFile(IOnlineLibrary library, Uri uri, DownloadItem item)
	{
		WebRequest request = library.CreateWebRequest(uri);
		using (WebResponse response = request.GetResponse())
		{
			string fileName = Path.GetFileName(response.ResponseUri.AbsolutePath);
			string disposition = response.Headers["Content-Disposition"];
			if (!string.IsNullOrEmpty(disposition))
			{
				fileName = new ContentDisposition(disposition).FileName;
			}
			NetworkConfigSection section = _configManager.GetConfigSection<NetworkConfigSection>(NetworkConfigSection.Name);
			string folder = _variableManager.Substitute(section.DownloadsPath.Path);
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, fileName);
			item.Size = response.ContentLength;
			item.Remaining = response.ContentLength;
			using (Stream input = response.GetResponseStream())
			using (Stream output = File.Create(path))
			{
				byte[] buffer = new byte[81920];
				int count;
				while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, count);
					item.Remaining = Math.Max(0, item.Remaining - count);
				}
			}
			return path;
		}
	}

	/// <summary>
	/// Stores the book's file, found as the downloaded file itself or inside it, in the library.
	/// </summary>
	private void StoreBook(BookInfo book, string path)
	{
		// The file is stored while the archive it may stand in is still open.
		foreach (IFileObject file in EnumerateAutoUpdates(path, _fileTypeLocator.GetFileType(book.Extension), _fileTypeLocator.GetFileType(path)))
		{
			IMimeType mimeType = _mimeDatabase.GetFileType(file.Name.BaseName);
			IFictionBook metadata = _formatFactory.ReadMetadata(file, mimeType);
			using (Stream content = file.Content.InputStream)
			{
				_serviceProvider.Storage.UpdateBook(book, metadata, file.Name, content);
			}
			return;
		}
		throw new FileNotFoundException(null, path);
	}

	/// <summary>
	/// Names a file's type by the MIME type of its name or extension.
	/// </summary>
	private sealed class FileTypeLocator
	{
		private readonly IMimeDatabase mimeDatabase;

		public FileTypeLocator(IMimeDatabase mimeDatabase)
		{
			this.mimeDatabase = mimeDatabase;
		}

		public FileExtension GetFileType(string fileName)
		{
			IMimeType mimeType = mimeDatabase.GetFileType(fileName);
			return mimeType != null ? mimeType.Name : null;
		}
	}

	/// <summary>
	/// Yields the package itself when its type matches, then the first child of the wanted type; a
	/// null fileExtension takes the first child.
	/// </summary>
	IEnumerable<IFileObject> EnumerateAutoUpdates (string path, FileExtension fileExtension, FileExtension packageExtension)
	{
		if (packageExtension == null)
			yield break;

		var fileObject = _fileSystemFactory.ResolveFile (path);
		if (!fileObject.Exists)
			yield break;

		// The package may already be the wanted file but is still searched inside, so up to two
		// results come back.
		if (fileExtension != null && fileExtension.Equals (packageExtension))
			yield return fileObject;

		if (!_fileSystemFactory.CanCreateFileSystem (fileObject))
			yield break;

		fileObject = _fileSystemFactory.CreateFileSystem (fileObject);
		var childFileObjects = fileObject.FindFiles (Selectors.SelectChildren);
		if (childFileObjects == null)
			throw new FileSystemException (string.Format (MessageResources.CannotListChildFiles, fileObject));

		try
		{
			foreach (var childFileObject in childFileObjects)
			{
				var childFileExtension = _fileTypeLocator.GetFileType (childFileObject.Name.Extension);
				if (fileExtension == null || fileExtension.Equals (childFileExtension))
				{
					// Stopping after the first match runs the finally block and closes the file
					// system.
					yield return childFileObject;
					yield break;
				}
			}
		}
		finally
		{
			fileObject.Close ();
			_fileSystemFactory.CloseFileSystem (fileObject.FileSystem);
		}
	}
}
