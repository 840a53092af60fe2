/*
 * Book-list context command that finds the selected book's file and hands it to OpenInExplorer.
 * Its five services arrive through MEF property imports, so all of them must be injected before
 * OnCanExecute or OnExecute runs. The file name comes from the BookInfo, or from the database when
 * that name is empty. It is then made absolute according to the library's work mode.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using EQATEC.Analytics.Monitor;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Entities;
using Fb2Library.Models;
using Fb2Library.Providers;
using VirtualFileSystem;

[ExportCommand("BookListControl.ContextMenu",
    LabelTitle = "BookListControl_ShowInExplorerCommand",
    BeforeCommand = "OpenBookUrlCommand",
    AfterCommand = "SaveToDiskCommand",
    ResourceType = typeof(Fb2Library.Properties.Strings))]
internal sealed class ShowInExplorerCommand : BookFileCommandBase
{
    private Fb2Library.Providers.IServiceProvider _provider;
    private IDatabaseInfoProvider _databaseProvider;
    private IFileSystemManager _fileSystemManager;
    private IConnectionProvider _connectionProvider;
    private IAnalyticsMonitor _analyticsMonitor;

    [Import(typeof (Fb2Library.Providers.IServiceProvider))]
    protected Fb2Library.Providers.IServiceProvider Provider
    {
        set { _provider = value; }
    }

    [Import(typeof (IConnectionProvider))]
    protected IConnectionProvider ConnectionProvider
    {
        set { _connectionProvider = value; }
    }

    [Import(typeof (IDatabaseInfoProvider))]
    protected IDatabaseInfoProvider DatabaseInfoProvider
    {
        set { _databaseProvider = value; }
    }

    [Import(typeof (IFileSystemManager))]
    protected IFileSystemManager Manager
    {
        set
        {
            _fileSystemManager = value;
        }
    }

    [Import(typeof(IAnalyticsMonitor))]
    protected IAnalyticsMonitor AnalyticsMonitor
    {
        set { _analyticsMonitor = value; }
    }


    protected override bool OnCanExecute(object param)
    {
        // The command is disabled when there is no storage at all or when books come from
        // SevenZipBookStorage.
        if (_provider.Storage == null || _provider.Storage is SevenZipBookStorage)
        {
            return false;
        }

        var collection = param as ICollection;
        // The command is enabled only when the parameter is a collection holding at least one
        // BookViewModel that exists and is not a group.
        return collection != null && collection.OfType<BookViewModel>().Any(b=> !b.IsNotExists && !b.IsGroup);
    }

    protected override void OnExecute(object param)
    {
        ICollection collection = param as ICollection;
        if (collection != null)
        {
            // Only the first BookInfo in the selection is opened.
            var bookInfo = collection.OfType<BookInfo>().FirstOrDefault();
            if (bookInfo != null)
            {
                _analyticsMonitor.TrackFeature("Shell.Open");
                string file = bookInfo.FileName;
                if (string.IsNullOrEmpty(file))
                {
                    // The fallback looks up the file name by BookId; the connection is disposed as
                    // soon as the query finishes.
                    using (DbManager mng = new DbManager(_connectionProvider.DataProvider,
                                                        _connectionProvider.ConnectionString))
                    {
                        file = mng.GetTable<BookInfo>().
                            Where(b => b.BookId == bookInfo.BookId).
                            Select(b => b.FileName).
                            FirstOrDefault();
                    }
                }

                if (!string.IsNullOrEmpty(file))
                {
                    // In Folder mode the mount point is prefixed, so "D:\books" plus "x\y.fb2"
                    // gives "D:\books\x\y.fb2". In Archive mode ResolveLocalFilePath is used and
                    // may throw BookNotFoundException. Any other mode passes the name through
                    // unchanged.
                    switch (_databaseProvider.WorkMode)
                    {
                        case (byte)FileSystemMode.Folder:
                            file = Path.Combine(_databaseProvider.MountPoint, file);
                            break;
                        case (byte)FileSystemMode.Archive:
                            file = ResolveLocalFilePath(_fileSystemManager, _databaseProvider.MountPoint,
                                                               file);
                            break;
                    }

                    OpenInExplorer(file);
                }
            }
        }
    }
}
