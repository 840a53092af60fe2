/*
 * Marks one or more books for the current user on a background thread. OnCanExecute requires a
 * writable database, a signed-in user, and either a non-empty collection or a BookInfo. OnExecute
 * turns that parameter into BookViewModels and records analytics. It then calls the derived
 * MarkAsRecord for each book and publishes BookMarkChanged with the affected ids. Dependencies
 * arrive through MEF property imports, so both methods rely on composition having finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BLToolkit.Data;
using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Models;
using Fb2Library.Providers;
using EQATEC.Analytics.Monitor;

internal abstract class MarkBookCommandBase : LibraryCommand
{
    private IUserInfoProvider _userInfoProvider;

    [Import(typeof(IUserInfoProvider))]
    protected IUserInfoProvider UserInfoProvider
    {
        set { _userInfoProvider = value; }
    }

    private IConnectionProvider _connectionProvider;

    [Import(typeof(IConnectionProvider))]
    protected IConnectionProvider ConnectionProvider
    {
        set { _connectionProvider = value; }
    }

    private IProgressMonitor _progressMonitor;

    [Import(typeof(IProgressMonitor))]
    protected IProgressMonitor ProgressMonitor
    {
        set { _progressMonitor = value; }
    }

    private IDatabaseInfoProvider _databaseInfoProvider;

    [Import(typeof(IDatabaseInfoProvider))]
    protected IDatabaseInfoProvider DatabaseInfoProvider
    {
        set { _databaseInfoProvider = value; }
    }

    private IAnalyticsMonitor _analyticsMonitor;

    [Import(typeof(IAnalyticsMonitor))]
    public IAnalyticsMonitor AnalyticsMonitor
    {
        set { _analyticsMonitor = value; }
    }

    private IEventAggregator _eventAggregator;

    [Import(typeof(IEventAggregator))]
    protected IEventAggregator EventAggregator
    {
        set { _eventAggregator = value; }
    }

    protected override bool OnCanExecute(object parameter)
    {

        if (_databaseInfoProvider.IsReadOnly)
        {
            return false;
        }

        // A user id of 0 or a missing user name counts as not signed in.
        if (_userInfoProvider.CurrentUserId == 0 || _userInfoProvider.CurrentUserName == null)
        {
            return false;
        }

        var lst = parameter as ICollection;
        // An empty collection falls through to the BookInfo test, which disables the command.
        if (lst != null && lst.Count > 0)
        {
            return true;
        }

        var model = parameter as BookInfo;
        return model != null;
    }

    /// <summary>
    /// The base version wraps the model unchanged; the read-marking subclass also sets the read and
    /// favourite flags.
    /// </summary>
    protected virtual BookUpdateEventArgs CreateBookViewModel(BookViewModel model)
    {
        return new BookUpdateEventArgs(model);
    }

    /// <summary>
    /// Called once per book, with a DbManager that the caller creates and disposes and with the
    /// current user's id.
    /// </summary>
    protected abstract void MarkAsRecord(DbManager db, BookInfo book, int userID);

    protected override void OnExecute(object parameter)
    {
        ICollection<BookViewModel> books = null;

        //Режим доступен как из основного списка книг, так и при просмотре книг коллекции через меню
        var collection = parameter as ICollection;
        if (collection != null)
        {
            books = new List<BookViewModel>(collection.Count);
            // Items that aren't BookViewModels are skipped, so the list can end up shorter than
            // the collection.
            foreach (var item in collection)
            {
                var book = item as BookViewModel;
                if (book != null)
                {
                    books.Add(book);
                }
            }
        }

        //Режим доступен при необходимости пометить как прочитанное из карточки!!
        var model = parameter as BookInfo;
        if (model != null)
        {
            var mdl = new BookViewModel
            {
                BookId = model.BookId
            };
            books = new List<BookViewModel> { mdl };
        }

        if (books != null)
        {
            _analyticsMonitor.TrackFeature("BookCommand." + Name);
            _analyticsMonitor.TrackFeatureValue("BookCommand.TasksCount", books.Count);

            // A single book skips the progress task, and the event names just that id.
            if (books.Count == 1)
            {
                var sw = new BackgroundWorker { WorkerReportsProgress = false, WorkerSupportsCancellation = false };
                var book = books.First();
                sw.DoWork += (sender, e) =>
                {
                    using (var db = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
                    {
                        MarkAsRecord(db, new BookInfo(book.BookId), _userInfoProvider.CurrentUserId);
                    }

                    // Published from the worker thread after the connection has been closed.
                    _eventAggregator.GetEvent<BookMarkChanged>().Publish(new BookActionEventArgs(book.BookId, ChangeKind.Update));
                };
                sw.RunWorkerAsync();
            }
            else
            {
                // Several books share one connection and report progress after each record, so the
                // task advances by the book count.
                var sw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
                var task = _progressMonitor.BeginTask(Fb2Library.Properties.Strings.MarkBookCommand_MarkBookAsTaskName, books.Count, true);
                sw.DoWork += (sender, e) =>
                {
                    int current = 0;
                    using (var db = new DbManager(_connectionProvider.DataProvider, _connectionProvider.ConnectionString))
                    {
                        foreach (var book in books)
                        {
                            MarkAsRecord(db, new BookInfo(book.BookId), _userInfoProvider.CurrentUserId);
                            ((BackgroundWorker)sender).ReportProgress(++current);
                        }
                    }

                    // Published once, after every book is marked, with the ids in list order.
                    _eventAggregator.GetEvent<BookMarkChanged>().Publish(new BookActionEventArgs(books.Select(b => b.BookId).ToList(), ChangeKind.Update));
                };

                // Ends the progress task and disposes the worker once DoWork returns or throws.
                sw.RunWorkerCompleted += (sender, e) =>
                {
                    task.EndTask();
                    sw.Dispose();
                };

                // Each report advances the task by one step whatever value was reported; for three
                // books, ReportProgress(1), (2) and (3) give the three steps that were begun.
                sw.ProgressChanged += (sender, e) => task.Step(1);

                sw.RunWorkerAsync();
            }
        }
    }
}
