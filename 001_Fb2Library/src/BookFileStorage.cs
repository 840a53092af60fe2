/*
 * Stores book files and their metadata companion files in a directory tree under a mount point,
 * staging most file changes inside a System.Transactions transaction. MEF builds the part, fills
 * the setter-only imports, then calls OnImportsSatisfied, whose event handlers set the naming
 * pattern and the root directory; until a connection-string change arrives, root is empty and the
 * file-handling methods throw. The base class passes each write method a DbManager and a
 * Transaction. Each write builds a target path from the pattern, writes data to a randomly named
 * temporary file beside it, and enlists FileTransactionAction objects in a WorkQueueEnlistment, so
 * deletes and moves run at commit and temporary or placeholder files are removed on rollback.
 * ResolveFile maps a stored book name to the path of its metadata companion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fb2Library;
using Fb2Library.Entities;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using System.IO;
using System.Runtime.InteropServices;
using VirtualFileSystem;
using System.Transactions;
using Fb2Library.Providers;
using Fb2Library.BookFormats;
using Fb2Library.Services;
using VirtualFileSystem.SevenZip;
using Fb2Library.ObjectModel;
using System.ComponentModel.Composition;
using Fb2Library.Events;
using Fb2Library.EventBroker;

/// <summary>
/// CreationPolicy.Shared gives one instance per container, exported both as itself and as
/// IFileSystemStorage. Both contracts therefore see the same root and pattern state.
/// </summary>
[PartCreationPolicy(CreationPolicy.Shared)]
[Export(typeof(BookFileStorage))]
[Export(typeof(IFileSystemStorage))]
sealed class BookFileStorage: BookStorageBase, IFileSystemStorage, IPartImportsSatisfiedNotification {
    /// <summary>
    /// Kept here as well as in the base so the event handler and IsBookExists can open their own
    /// DbManager from its current ConnectionString.
    /// </summary>
    readonly IConnectionProvider dbProvider;
    SevenZipLibrary library;
    IFileSystemManager manager;
    IEventAggregator eventAggregator;
    INameCreationService namingService;
    IDatabaseInfoProvider databaseInfoProvider;
    /// <summary>
    /// Filled only by the MimeTypes import, not by the constructor argument of the same type;
    /// ResolveFile reads it to classify extensions.
    /// </summary>
    IMimeDatabase mimeTypes;

    /// <summary>
    /// Null until the first ConnectionStringChangedEvent with a non-empty connection string; the
    /// naming service receives it as is in every write path.
    /// </summary>
    IFileNamePattern pattern;
    /// <summary>
    /// Null or empty makes every storage method throw Storage_UnsetRoot; stored file names are kept
    /// relative to this directory.
    /// </summary>
    string root;

    [ImportingConstructor]
    public BookFileStorage(IConnectionProvider dbProvider, IMimeDatabase mimeTypes, IBookFormatFactory formatFactory)
        : base(dbProvider, mimeTypes, formatFactory) {
        this.dbProvider = dbProvider;
    }
    
    /// <summary>
    /// Setter-only imports: MEF assigns them after the constructor and before OnImportsSatisfied,
    /// so the fields are null inside the constructor.
    /// </summary>
    [Import(typeof(IFileSystemManager))]
    protected IFileSystemManager Manager {
        set { this.manager = value; }
    }

    [Import(typeof(IEventAggregator))]
    protected IEventAggregator EventAggregator {
        set { this.eventAggregator = value; }
    }
    
    [Import(typeof(INameCreationService))]
    protected INameCreationService NameCreationService {
        set { this.namingService = value; }
    }

    [Import(typeof(SevenZipLibrary))]
    protected SevenZipLibrary SevenZipLibrary {
        set { this.library = value; }
    }

    [Import(typeof(IDatabaseInfoProvider))]
    protected IDatabaseInfoProvider DatabaseInfoProvider {
        set { this.databaseInfoProvider = value; }
    }

    [Import(typeof(IMimeDatabase))]
    protected IMimeDatabase MimeTypes {
        set { this.mimeTypes = value; }
    }
    
    /// <summary>
    /// Relies on eventAggregator already being imported; the handlers run on the publishing thread
    /// and rewrite pattern and root in place.
    /// </summary>
    public void OnImportsSatisfied() {
        this.eventAggregator.GetEvent<ConnectionStringChangedEvent>().Subscribe(ThreadOption.PublisherThread, _ => {
            if(!string.IsNullOrEmpty(this.dbProvider.ConnectionString)) {
                // A fresh connection is opened and disposed per event, using the connection string
                // just published.
                using(DbManager manager = new(this.dbProvider.DataProvider, this.dbProvider.ConnectionString)) {
                    // First throws if the DatabaseInfo table is empty, so a database without that
                    // row fails the event handler.
                    DatabaseInfo info = manager.GetTable<DatabaseInfo>().First();
                    if(!string.IsNullOrEmpty(info.NamingPattern)) {
                        this.pattern = this.namingService.Parse(info.NamingPattern);
                    }
                    else {
                        // Fallback when the stored pattern is null or empty; backslashes separate
                        // directory levels of the generated path.
                        this.pattern = this.namingService.Parse("{Author}\\{Genre} - {Sequence}\\{Index} - {Title}");
                    }
                }
                // Root is refreshed only when the connection string is non-empty; an empty one
                // leaves the previous root and pattern untouched.
                this.root = this.databaseInfoProvider.MountPoint;
            }
        });
        
        this.eventAggregator.GetEvent<ConfigurationChangedEvent>().Subscribe(ThreadOption.PublisherThread, property => {
            // Any other configuration property is ignored; a MountPoint change updates root
            // without re-reading the naming pattern.
            if(property.PropertyName == "MountPoint") {
                this.root = this.databaseInfoProvider.MountPoint;
            }
        });
    }
    
    /// <summary>
    /// Books live in this storage's own directory tree rather than outside it.
    /// </summary>
    public bool IsExternal {
        get { return false; }
    }

    /// <summary>
    /// Checks only the book file itself, not its metadata companion; a book with no file name in
    /// the object or the database yields false rather than throwing.
    /// </summary>
    public bool IsBookExists(BookInfo book) {
        if(book == null) {
            throw new ArgumentNullException("book");
        }
        
        if(string.IsNullOrEmpty(this.root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        string fileName = book.FileName;
        if(string.IsNullOrEmpty(fileName)) {
            using(DbManager manager = new(this.dbProvider.DataProvider, this.dbProvider.ConnectionString)) {
                // FirstOrDefault returns null when no row matches BookId, which the next check
                // turns into false.
                fileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
                if(string.IsNullOrEmpty(fileName)) {
                    return false;
                }
            }
        }

        // The stored name is joined to root directly, with no ResolveFile mapping, because this is
        // the book file path.
        fileName = Path.Combine(this.root, fileName);
        if(File.Exists(fileName)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike IsBookExists, this writes the looked-up name back into book.FileName, so later calls
    /// on the same object skip the query.
    /// </summary>
    protected override bool IsMetadataExists(DbManager manager, BookInfo book, IMimeType mimeType) {
        if(string.IsNullOrEmpty(this.root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        if(string.IsNullOrEmpty(book.FileName)) {
            book.FileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
        }

        // Existence is tested at the companion path from ResolveFile, not at the book file.
        return !string.IsNullOrEmpty(book.FileName) && File.Exists(this.ResolveFile(book.FileName));
    }

    protected override Stream GetMetadataContent(DbManager manager, BookInfo book, IMimeType mimeType) {
        if(string.IsNullOrEmpty(this.root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        if(string.IsNullOrEmpty(book.FileName)) {
            book.FileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
        }

        // ResolveFile passes a null or empty name through unchanged, so the following check
        // catches a book whose name could not be found.
        string fileName = this.ResolveFile(book.FileName);
        if(string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) {
            throw new MissedMetadataException();
        }
        
        // FileShare.Read lets other readers open the companion while the caller holds the stream;
        // the caller owns and must dispose it.
        return File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    /// <summary>
    /// Reads the name into a local, so the passed book object is left unchanged. A missing name
    /// throws BookNotFoundException without a path, and a missing file throws it with the full
    /// path.
    /// </summary>
    protected override Stream GetBookContent(DbManager manager, BookInfo book, IMimeType mimeType) {
        if(string.IsNullOrEmpty(this.root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        string fileName = book.FileName;
        if(string.IsNullOrEmpty(fileName)) {
            fileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
        }

        if(string.IsNullOrEmpty(fileName)) {
            throw new BookNotFoundException();
        }
            
        fileName = Path.Combine(this.root, fileName);
        if(!File.Exists(fileName)) {
            throw new BookNotFoundException(fileName);
        }

        // The file may be an archive, so OpenArchive decides whether to return the raw file or an
        // entry inside it.
        return this.OpenArchive(fileName);
    }

    /// <summary>
    /// Resolves the path through the virtual file system. When it can be opened as an archive,
    /// returns the content of the first child entry; otherwise returns the file opened read-only
    /// with FileShare.Read.
    /// </summary>
    Stream OpenArchive(string fileName) {
        IFileObject file = this.manager.ResolveFile(fileName);
        if(this.manager.CanCreateFileSystem(file)) {
            file = this.manager.CreateFileSystem(file);
            IFileObject[] files = file.FindFiles(Selectors.SelectChildren);
            // A null child list is an error, but an empty array skips the loop and falls through
            // to opening the archive file itself.
            if(files == null) {
                throw new FileSystemException(string.Format("Архив {0} нельзя открыть или в нём нет файлов", file));
            }
            // Only the first child is used; the loop returns on its first iteration.
            foreach(IFileObject item in files) {
                NotifyingStream stream = new(item.Content.InputStream);
                // When the caller disposes the returned stream, Delete is called on that archive
                // entry object, so disposal is the caller's duty.
                stream.Disposed += delegate {
                    item.Delete();
                };

                return stream;
            }
        }

        // Reached for a file the manager cannot open as an archive, or an archive with no
        // children.
        return File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    /// <summary>
    /// Replaces a book's file: it names the new file from the pattern, writes new content to a
    /// temporary file, updates the FileName column, and enlists actions that delete the old file
    /// and move the temporary file into place on commit. Only DataException is wrapped; IO errors
    /// propagate as they are.
    /// </summary>
    protected override void UpdateBook(DbManager manager, Transaction transaction, BookInfo book, IFictionBook fictionBook, IFileName name, Stream content) {
        if(content == null) {
            throw new ArgumentNullException("content");
        }

        if(string.IsNullOrEmpty(this.root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        IMimeType mimeType = fictionBook.MimeType;
        if(mimeType == null) {
            throw new InvalidOperationException(SR.Storage_MissedMimeType);
        }

        // The old relative name is needed later to enlist deletion of the old file and to move its
        // companion.
        if(string.IsNullOrEmpty(book.FileName)) {
            book.FileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
        }

        // Тут нужны родительские каталоги для файла.
        WorkQueueEnlistment upgradeableResourceManager = new();

        // определяем имя файла на основе того, куда мы его положим
        string fileName = this.namingService.CreateFileName(this.pattern, fictionBook);
        // The pattern result is relative, e.g. "{Author}\{Genre} - {Sequence}\{Index} - {Title}"
        // gives Author\Genre - Seq\1 - Title under root.
        fileName = Path.Combine(this.root, fileName);

        // обрезаем расширения - мы будем их добавлять снова в зависимости от архивности
        string originalName = Path.GetFileName(fileName);
        // If the generated name already ends with the MIME default extension, for example "1 -
        // Title.fb2" with ".fb2", it becomes "1 - Title" so the extension is not doubled when
        // re-added below.
        if(string.Compare(Path.GetExtension(originalName), mimeType.DefaultExtension, StringComparison.OrdinalIgnoreCase) == 0) {
            originalName = Path.GetFileNameWithoutExtension(fileName);
        }

        // определяем, будем ли мы архивировать
        ISet<string> knownTypes = MimeUtils.KnownArchiveFormats;
        bool wrap = true;
        // Content whose MIME Name or SubClass is a known archive format is stored as is; anything
        // else is packed into an archive.
        if(knownTypes.Contains(mimeType.Name) || knownTypes.Contains(mimeType.SubClass)) {
            wrap = false;
        }

        // добавляем нужные расширения
        string extension = mimeType.DefaultExtension;
        if(wrap) {
            // A wrapped ".fb2" file gets ".fb2" followed by the archive extension, and the archive
            // holds a single entry.
            extension += this.library.ArchiveExtension;
        }
        // The fourth argument here is true, whereas InsertBook and UpdateMetadata pass false for
        // the same call.
        originalName = PathUtil.GetUniqueFilePath(Path.GetDirectoryName(fileName), originalName, extension, true, 0);
        
        // определяем родительский каталог
        string parentDirectory = Path.GetDirectoryName(originalName);
        // определяем имя файла без расширений
        string simpleName = wrap ? Path.GetFileNameWithoutExtension(originalName) : Path.GetFileName(originalName);

        // From here on the enlisted actions are bound to the ambient transaction's commit and
        // rollback.
        transaction.EnlistVolatile(upgradeableResourceManager, EnlistmentOptions.None);
        
        // симулируем родительский каталог
        if(!Directory.Exists(parentDirectory)) {
            // Directory creation happens immediately and no enlisted action removes it on
            // rollback.
            Directory.CreateDirectory(parentDirectory);
        }

        // если файл уже есть, то бэкапим его
        if(!string.IsNullOrEmpty(book.FileName)) {
            // On commit the old book file is deleted; Commit checks for existence first, so a
            // missing file is skipped.
            upgradeableResourceManager.Enlist(new BackupFileManager(Path.Combine(this.root, book.FileName)));
            // Path.Combine returns its second argument unchanged when that argument is rooted, so
            // with an absolute root the companion of the old file is resolved correctly here.
            string fileToDestroy = this.ResolveFile(Path.Combine(this.root, book.FileName));
            if(File.Exists(fileToDestroy)) {
                string outputFileName = this.ResolveFile(originalName);
                // The old companion is moved only when the new book name maps to a different
                // companion path; an identical path needs no move.
                if(string.Compare(fileToDestroy, outputFileName, StringComparison.OrdinalIgnoreCase) != 0) {
                    upgradeableResourceManager.Enlist(new FileMovementManager(fileToDestroy, outputFileName));
                }
            }
        }
        
        // если файла нет, то создаём "симулякр"
        if(!File.Exists(originalName)) {
            // A zero-length placeholder is created at the target name when the enlistment calls
            // BeginTransaction, and deleted again on rollback.
            upgradeableResourceManager.Enlist(new EmptyFileCreationManager(originalName));
        }

        // этот файл будет лежать до окончания транзакции.
        string originalFile = Path.Combine(parentDirectory, Path.GetRandomFileName());
        
        // The temporary file sits in the target directory, which keeps the commit-time move inside
        // one directory tree.
        try {
            // поочерёдно сохраняем данные в файл
            using(Stream output = File.Open(originalFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)) {
                if(wrap) {
                    // The wrapped form is always a Zip archive, whatever the book type; the
                    // archive object is disposed in finally even if packing throws.
                    IOutArchive outArchive = this.library.CreateOutArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip));
                    try {
                        OutStreamWrapper wrapper = new(output);
                        // The single entry is named simpleName. With wrap set, only the last
                        // extension is stripped, so an entry from "1 - Title.fb2" plus the archive
                        // extension keeps ".fb2", and its date is book.FileDate.
                        outArchive.UpdateItems(wrapper, 1, new SevenZipUpdateCallback(content, simpleName, book.FileDate));
                    }
                    finally {
                        // The archive object is released even if packing throws.
                        outArchive.Dispose();
                    }
                }
                else {
                    content.CopyTo(output);
                }
                
                // собственно обновляем путь к файлу
                book.FileName = PathUtil.GetRelativePath(this.root, originalName);
                // The database row is updated inside the same transaction, so a rollback restores
                // the old FileName column value.
                manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Set(item => item.FileName, book.FileName).Update();
            }

            // теперь нужно удалить бэкапы, которые были подготовлены ранее. Это будет сделано при commit транзакции
            if(!string.IsNullOrEmpty(book.FileName)) {
                upgradeableResourceManager.Enlist(new BackupFileManager(Path.Combine(this.root, book.FileName)));
            }
            // перемещаем файл в нужное место
            upgradeableResourceManager.Enlist(new FileMovementManager(originalFile, originalName));
            // удоляем все созданные здесь документы
            upgradeableResourceManager.Enlist(new PostActionManager(originalFile));
        }
        catch(DataException ex) {
            // Only data-layer failures are wrapped; exceptions from file access or packing leave
            // this method unchanged.
            throw new DatabaseException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Replaces only the companion metadata file. When the name generated from the current metadata
    /// differs from the stored one, it also schedules a move of the book file and records the new
    /// name in the database.
    /// </summary>
    protected override void UpdateMetadata(DbManager manager, Transaction transaction, BookInfo book, IFictionBook fictionBook, Stream content) {
        if(string.IsNullOrEmpty(root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        IMimeType mimeType = fictionBook.MimeType;
        if(mimeType == null) {
            throw new InvalidOperationException(SR.Storage_MissedMimeType);
        }

        if(string.IsNullOrEmpty(book.FileName)) {
            book.FileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
        }

        // Metadata cannot be written without a book file, because the companion path is derived
        // from the book's name.
        if(string.IsNullOrEmpty(book.FileName)) {
            throw new BookNotFoundException();
        }

        // определяем имя файла на основе того, куда мы его положим
        string fileName = this.namingService.CreateFileName(this.pattern, fictionBook);
        fileName = Path.Combine(this.root, fileName);

        // обрезаем расширения - мы будем их добавлять снова в зависимости от архивности
        string originalName = Path.GetFileName(fileName);
        if(string.Compare(Path.GetExtension(originalName), mimeType.DefaultExtension, StringComparison.OrdinalIgnoreCase) == 0) {
            originalName = Path.GetFileNameWithoutExtension(fileName);
        }

        // определяем, будем ли мы архивировать
        ISet<string> knownTypes = MimeUtils.KnownArchiveFormats;
        bool wrap = true;
        if(knownTypes.Contains(mimeType.Name) || knownTypes.Contains(mimeType.SubClass)) {
            wrap = false;
        }

        // добавляем нужные расширения
        string extension = mimeType.DefaultExtension;
        if(wrap) {
            extension += this.library.ArchiveExtension;
        }
        // The target name is computed exactly as in InsertBook, so a book whose metadata still
        // generates its stored name can compare equal below.
        originalName = PathUtil.GetUniqueFilePath(Path.GetDirectoryName(fileName), originalName, extension, false, 0);

        // Тут нужны родительские каталоги для файла.
        WorkQueueEnlistment upgradeableResourceManager = new();
        // The enlistment is registered before any action is added, so every action below takes
        // part in the transaction.
        transaction.EnlistVolatile(upgradeableResourceManager, EnlistmentOptions.None);

        // определяем родительский каталог
        string parentDirectory = Path.GetDirectoryName(originalName);

        // если существующий файл отличается по пути, то перемещаем его в новое место
        string currentFile = Path.Combine(this.root, book.FileName);
        // Path to the current companion; if it exists it is deleted at commit and replaced by the
        // newly written one.
        string currentOriginalName = this.ResolveFile(book.FileName);
        if(File.Exists(currentOriginalName)) {
            upgradeableResourceManager.Enlist(new BackupFileManager(currentOriginalName));
        }

        // Compares the current full book path with the newly generated one, ignoring case; only a
        // differing path triggers the move and database update.
        if(string.Compare(currentFile, originalName, StringComparison.OrdinalIgnoreCase) != 0) {
            if(!Directory.Exists(parentDirectory)) {
                Directory.CreateDirectory(parentDirectory);
            }

            // The move runs at commit; FileMovementManager deletes anything at the destination
            // before moving.
            upgradeableResourceManager.Enlist(new FileMovementManager(currentFile, originalName));
            
            // The new name is stored relative to root, so the database keeps relative paths.
            book.FileName = PathUtil.GetRelativePath(this.root, originalName);
            manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Set(item => item.FileName, book.FileName).Update();
        }

        // The companion target follows the book's new name, or its current name when nothing
        // moved.
        currentOriginalName = this.ResolveFile(originalName);

        // этот файл будет лежать до окончания транзакции.
        string originalFile = Path.Combine(parentDirectory, Path.GetRandomFileName());

        // поочерёдно сохраняем данные в файл
        using(Stream output = File.Open(originalFile, FileMode.Create, FileAccess.Write, FileShare.Read)) {
            // The content is written in full before anything is enlisted; a failure here leaves
            // only the temporary file on disk.
            content.CopyTo(output);
        }
        // At commit the temporary file replaces the companion; on rollback PostActionManager
        // deletes it.
        upgradeableResourceManager.Enlist(new FileMovementManager(originalFile, currentOriginalName));
        upgradeableResourceManager.Enlist(new PostActionManager(originalFile));
    }
    
    /// <summary>
    /// Schedules deletion of the book file and, if present, its companion at commit; rollback
    /// leaves both untouched. Nothing happens when no file name can be found.
    /// </summary>
    protected override void DeleteBook(DbManager manager, Transaction transaction, BookInfo book) {
        if(string.IsNullOrEmpty(root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        string fileName = book.FileName;
        if(string.IsNullOrEmpty(fileName)) {
            fileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
        }

        if(!string.IsNullOrEmpty(fileName)) {
            string translatedName = this.ResolveFile(fileName);
            fileName = Path.Combine(this.root, fileName);
            WorkQueueEnlistment upgradeableResourceManager = new();
            transaction.EnlistVolatile(upgradeableResourceManager, EnlistmentOptions.None);
            // Enlisted whether or not the book file exists, since Commit checks existence before
            // deleting.
            upgradeableResourceManager.Enlist(new BackupFileManager(fileName));
            if(File.Exists(translatedName)) {
                upgradeableResourceManager.Enlist(new BackupFileManager(translatedName));
            }
        }
    }

    /// <summary>
    /// Derives the companion metadata path from a book name. Given "A\Book.fb2" plus an archive
    /// extension, an archive-typed last extension is dropped, then the archive extension is set,
    /// giving root\A\Book plus the archive extension; a null or empty name is returned as is.
    /// </summary>
    string ResolveFile(string fileName) {
        if(!string.IsNullOrEmpty(fileName)) {
            string bookPath = Path.Combine(this.root, fileName);
            string extension = Path.GetExtension(fileName);
            if(!string.IsNullOrEmpty(extension)) {
                IMimeType mimeType = this.mimeTypes.GetFileType(extension);
                if(mimeType != null) {
                    ISet<string> knownTypes = MimeUtils.KnownArchiveFormats;
                    if(knownTypes.Contains(mimeType.Name)) {
                        // Only MIME Name is tested here, while the write methods also test
                        // SubClass.
                        fileName = Path.ChangeExtension(fileName, null);
                    }
                }
            }
            // Path.ChangeExtension replaces only the last remaining extension, or adds one when
            // the name has none.
            fileName = Path.Combine(this.root, Path.ChangeExtension(fileName, this.library.ArchiveExtension));
            // For a book stored unwrapped under the archive extension, e.g. "A\Book" plus that
            // extension, both steps give back the book path itself, so the check catches the
            // clash.
            if(string.Compare(fileName, bookPath, StringComparison.OrdinalIgnoreCase) == 0) {
                // The book itself is stored unwrapped under the archive extension, so the companion
                // takes a second archive extension to stay a separate file.
                fileName += this.library.ArchiveExtension;
            }
        }
        // A non-empty result is always a full path under root, even when the input was relative.
        return fileName;
    }

    /// <summary>
    /// Adds a metadata companion for a book that already has a file. It requires the stored name,
    /// an existing parent directory, and no file at the companion path at transaction start.
    /// </summary>
    protected override void InsertMetadata(DbManager manager, Transaction transaction, BookInfo book, IFictionBook fictionBook, Stream content) {
        if(string.IsNullOrEmpty(root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        string fileName = book.FileName;
        if(string.IsNullOrEmpty(fileName)) {
            fileName = manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Select(item => item.FileName).FirstOrDefault();
        }

        if(string.IsNullOrEmpty(fileName)) {
            // Raised with the empty or null name that failed, so the exception carries no usable
            // path.
            throw new BookNotFoundException(fileName);
        }

        fileName = this.ResolveFile(fileName);
        string parentDirectory = Path.GetDirectoryName(fileName);
        // A missing book directory means the stored name does not match the disk, so this throws
        // instead of creating the directory.
        if(!Directory.Exists(parentDirectory)) {
            throw new InvalidOperationException(SR.Storage_BadDataInDB);
        }

        WorkQueueEnlistment upgradeableResourceManager = new();
        transaction.EnlistVolatile(upgradeableResourceManager, EnlistmentOptions.None);
        // Its BeginTransaction opens with FileMode.CreateNew, which throws if a companion already
        // exists there.
        upgradeableResourceManager.Enlist(new EmptyFileCreationManager(fileName));

        // этот файл будет лежать до окончания транзакции.
        string tempFile = Path.Combine(parentDirectory, Path.GetRandomFileName());
        // The temporary name is random, so concurrent writes in the same directory do not clash.
        using(Stream output = File.Open(tempFile, FileMode.Create, FileAccess.Write, FileShare.Read)) {
            content.CopyTo(output);
        }

        // At commit the placeholder is deleted and replaced by the temporary file; on rollback
        // both placeholder and temporary file are removed.
        upgradeableResourceManager.Enlist(new FileMovementManager(tempFile, fileName));
        upgradeableResourceManager.Enlist(new PostActionManager(tempFile));
    }

    /// <summary>
    /// Stores a new book file. The naming, wrapping and temporary-file steps match UpdateBook, but
    /// there is no old file to back up and the placeholder is always enlisted.
    /// </summary>
    protected override void InsertBook(DbManager manager, Transaction transaction, BookInfo book, IFictionBook fictionBook, IFileName name, Stream content) {
        if(string.IsNullOrEmpty(this.root)) {
            throw new InvalidOperationException(SR.Storage_UnsetRoot);
        }

        IMimeType mimeType = fictionBook.MimeType;
        if(mimeType == null) {
            throw new InvalidOperationException(SR.Storage_MissedMimeType);
        }

        // определяем имя файла на основе того, куда мы его положим
        string fileName = this.namingService.CreateFileName(this.pattern, fictionBook);
        fileName = Path.Combine(this.root, fileName);

        // обрезаем расширения - мы будем их добавлять снова в зависимости от архивности
        string originalName = Path.GetFileName(fileName);
        if(string.Compare(Path.GetExtension(originalName), mimeType.DefaultExtension, StringComparison.OrdinalIgnoreCase) == 0) {
            originalName = Path.GetFileNameWithoutExtension(fileName);
        }

        // определяем, будем ли мы архивировать
        ISet<string> knownTypes = MimeUtils.KnownArchiveFormats;
        bool wrap = true;
        if(knownTypes.Contains(mimeType.Name) || knownTypes.Contains(mimeType.SubClass)) {
            wrap = false;
        }

        // добавляем нужные расширения
        string extension = mimeType.DefaultExtension;
        if(wrap) {
            extension += this.library.ArchiveExtension;
        }
        // Returns the full target path; its directory part is used below as the parent directory.
        originalName = PathUtil.GetUniqueFilePath(Path.GetDirectoryName(fileName), originalName, extension, false, 0);

        // определяем родительский каталог
        string parentDirectory = Path.GetDirectoryName(originalName);

        // определяем имя файла без расширений
        string simpleName = wrap ? Path.GetFileNameWithoutExtension(originalName) : Path.GetFileName(originalName);

        // симулируем родительский каталог
        if(!Directory.Exists(parentDirectory)) {
            Directory.CreateDirectory(parentDirectory);
        }

        // Registered before the placeholder so the placeholder's creation and its rollback cleanup
        // are tied to this transaction.
        WorkQueueEnlistment upgradeableResourceManager = new();
        transaction.EnlistVolatile(upgradeableResourceManager, EnlistmentOptions.None);

        // создаём "симулякр" файла
        upgradeableResourceManager.Enlist(new EmptyFileCreationManager(originalName));

        // этот файл будет лежать до окончания транзакции.
        string originalFile = Path.Combine(parentDirectory, Path.GetRandomFileName());

        // From here, failures from the database update are wrapped as DatabaseException; the
        // placeholder and temporary file are removed if the transaction rolls back.
        try {
            // поочерёдно сохраняем данные в файл
            using(Stream output = File.Open(originalFile, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)) {
                if(wrap) {
                    IOutArchive outArchive = this.library.CreateOutArchive(SevenZipLibrary.GetClassIdFromKnownFormat(KnownSevenZipFormat.Zip));
                    try {
                        OutStreamWrapper wrapper = new(output);
                        outArchive.UpdateItems(wrapper, 1, new SevenZipUpdateCallback(content, simpleName, book.FileDate));
                    }
                    finally {
                        // Releases the archive object even if UpdateItems throws.
                        outArchive.Dispose();
                    }
                }
                else {
                    content.CopyTo(output);
                }

                // собственно обновляем путь к файлу
                book.FileName = PathUtil.GetRelativePath(this.root, originalName);
                // Sets FileName on every row with this BookId, inside the caller's transaction.
                manager.GetTable<BookInfo>().Where(item => item.BookId == book.BookId).Set(item => item.FileName, book.FileName).Update();
            }

            // перемещаем файл в нужное место
            upgradeableResourceManager.Enlist(new FileMovementManager(originalFile, originalName));
            // Deletes the temporary file only on rollback; on commit it has already been moved to
            // originalName.
            upgradeableResourceManager.Enlist(new PostActionManager(originalFile));
        }
        catch(DataException ex) {
            throw new DatabaseException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Файловый менеджер для удаления файлов, которые нужны только до окончания транзакции.
    /// </summary>
    sealed class PostActionManager: FileTransactionAction {
        /// <summary>
        /// Holds the path of a temporary file. Its only effect is in Rollback: it deletes the file
        /// if it still exists, and commit leaves it alone because the paired move consumes it.
        /// </summary>
        readonly string original;

        public PostActionManager(string original) {
            this.original = original;
        }
        
        public void BeginTransaction() {
        }

        public void Commit() {
        }

        /// <summary>
        /// Checking existence first keeps rollback from throwing when the file was never written.
        /// </summary>
        public void Rollback() {
            if(File.Exists(this.original)) {
                File.Delete(this.original);
            }
        }
    }
    
    /// <summary>
    /// Файловый менеджер для создания файла.
    /// </summary>
    sealed class EmptyFileCreationManager: FileTransactionAction {
        /// <summary>
        /// Path reserved by a zero-length placeholder for the duration of the transaction.
        /// </summary>
        readonly string original;

        public EmptyFileCreationManager(string original) {
            this.original = original;
        }
        
        public void BeginTransaction() {
            // CreateNew fails with an IOException if the path exists, so two writers cannot take
            // the same name; the empty using body only creates and closes the file.
            using(File.Open(this.original, FileMode.CreateNew, FileAccess.Write, FileShare.None)) {
                // просто создаём mock.
            }
        }

        public void Commit() {
        }

        /// <summary>
        /// Removes the placeholder on rollback; on commit it stays until another action deletes or
        /// overwrites it.
        /// </summary>
        public void Rollback() {
            if(File.Exists(this.original)) {
                File.Delete(this.original);
            }
        }
    }

    /// <summary>
    /// Файловый менеджер для удаления файла при подтверждении транзакции.
    /// </summary>
    sealed class BackupFileManager: FileTransactionAction {
        /// <summary>
        /// Despite the class name, this keeps no copy: Commit deletes the file and Rollback does
        /// nothing, so the file survives only a rolled-back transaction.
        /// </summary>
        readonly string original;

        public BackupFileManager(string original) {
            this.original = original;
        }

        public void BeginTransaction() {
        }

        /// <summary>
        /// Skipped when the file is already gone, so the same path can be enlisted more than once.
        /// </summary>
        public void Commit() {
            if(File.Exists(this.original)) {
                File.Delete(this.original);
            }
        }

        public void Rollback() {
        }
    }

    /// <summary>
    /// Файловый менеджер для перемещения файла при подтверждении транзакции.
    /// </summary>
    sealed class FileMovementManager: FileTransactionAction {
        /// <summary>
        /// Source and destination are full paths; nothing happens until Commit.
        /// </summary>
        readonly string source;
        readonly string destination;

        public FileMovementManager(string source, string destination) {
            this.source = source;
            this.destination = destination;
        }

        public void BeginTransaction() {
        }

        /// <summary>
        /// The destination is deleted first because File.Move fails when the target exists; this
        /// also clears any placeholder left at the target.
        /// </summary>
        public void Commit() {
            if(File.Exists(this.destination)) {
                File.Delete(this.destination);
            }
            // Throws if the source does not exist at commit time.
            File.Move(this.source, this.destination);
        }

        /// <summary>
        /// Nothing to undo, since the move only happens at commit.
        /// </summary>
        public void Rollback() {
        }
    }
}
