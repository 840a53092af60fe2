using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Transactions;
using BLToolkit.Data;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.Import;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using Task=System.Threading.Tasks.Task;
using VirtualFileSystem;
using IServiceProvider = Fb2Library.Providers.IServiceProvider;

/// <summary>
/// Represents the service which provides method for manipulating book-specific information.
/// </summary>
[Export(typeof(IBookInfoService))]
internal sealed class BookInfoService : IBookInfoService, IPartImportsSatisfiedNotification
{
    /// <summary>
    /// Represents the event aggregator which is used to subscribe for any events from outside world.
    /// </summary>
    private IEventAggregator eventAggregator;

    /// <summary>
    /// Represents the the connection-related information provider.
    /// </summary>
    private IConnectionProvider connectionProvider;

    /// <summary>
    /// Represents a provider for all commoditories.
    /// </summary>
    private IServiceProvider serviceProvider;

    /// <summary>
    /// Represents the provider which used to get access into any data from the importing process.
    /// </summary>
    private IDatabaseAccessProvider databaseProvider;

    /// <summary>
    /// Sets the event aggregator.
    /// </summary>
    /// <value>
    /// The event aggregator.
    /// </value>
    [Import(typeof(IEventAggregator))]
    protected IEventAggregator EventAggregator
    {
        set { this.eventAggregator = value; }
    }

    /// <summary>
    /// Sets the service provider.
    /// </summary>
    /// <value>
    /// The service provider.
    /// </value>
    [Import(typeof(IServiceProvider))]
    protected IServiceProvider ServiceProvider
    {
        set { this.serviceProvider = value; }
    }

    /// <summary>
    /// Sets the connection provider.
    /// </summary>
    /// <value>
    /// The connection provider.
    /// </value>
    [Import(typeof(IConnectionProvider))]
    protected IConnectionProvider ConnectionProvider
    {
        set { this.connectionProvider = value; }
    }

    /// <summary>
    /// Called after all the imports specified in <see cref="T:System.ComponentModel.Composition.IPartImportsSatisfiedNotification"/> have been satisfied.
    /// </summary>
    /// <remarks>
    /// This method is guaranteed only to be called if all of this object's imports have been successfully satisfied.
    /// </remarks>
    public void OnImportsSatisfied()
    {
        // Whenever the connection string changes, the access provider is recreated on the
        // publishing thread. Calls that start after that use the new database.
        this.eventAggregator.GetEvent<ConnectionStringChangedEvent>()
            .Subscribe(ThreadOption.PublisherThread, args => this.databaseProvider = this.connectionProvider.CreateAccessProvider());
        // A provider is also created right away, so the service works before any change event
        // arrives. This relies on the connection provider having been imported.
        this.databaseProvider = this.connectionProvider.CreateAccessProvider();
    }

    /// <summary>
    /// Updates book-specific metadata into database based on version of current book.
    /// </summary>
    /// <param name="dbManager">Represent the database service which sould be use for import book to database.</param>
    /// <param name="book">Book-info which represent general information of current book.</param>
    /// <param name="fb2Document">The FictionBook document which will be used for formatting output paths.</param>
    /// <param name="updateFields">The fields which should be update in database.</param>
    /// <param name="bookFile">The book file.</param>
    /// <param name="stream">The book data stream.</param>
    /// <exception cref="ArgumentNullException">
    /// Thrown if <paramref name="dbManager"/> is <c>null</c> <br/>
    /// or <paramref name="book"/> is <c>null</c> <br/>
    /// or <paramref name="fb2Document"/> is <c>null</c>.
    /// </exception>
    public void UpdateBookMetadata(DbManager dbManager, BookInfo book, IFictionBook fb2Document, UpdateBookFields updateFields, IFileName bookFile, Stream stream)
    {
        if (dbManager == null)
            throw new ArgumentNullException(">" + 
                                            "\x58eb" +
                                            "\x58e7" +
                                            "\x58ee" +
                                            "\x58e5" +
                                            "\x58f2" +
                                            "\x58e8" +
                                            "\x58fb" +
                                            "\x58e1");
        if (book == null)
            throw new ArgumentNullException(">" + 
                                            "\x58eb" +
                                            "\x58e7" +
                                            "\x58ee" +
                                            "\x58e5" +
                                            "\x58f2" +
                                            "\x58e8");
        if (fb2Document == null)
            throw new ArgumentNullException(">" + 
                                            "\x58eb" +
                                            "\x58fb" +
                                            "\x58e2" +
                                            "\x58eb" +
                                            "\x58e7" +
                                            "\x58ee" +
                                            "\x58e5" +
                                            "\x58f2" +
                                            "\x58e8" +
                                            "\x58fb" +
                                            "\x58e1" +
                                            "\x58ef" +
                                            "\x58e2" +
                                            "\x58eb" +
                                            "\x58e7" +
                                            "\x58ed" +
                                            "\x58f6");

        // With no ambient transaction, the service opens its own scope with ReadUncommitted
        // isolation and commits it. Otherwise the work joins the caller's transaction, and the
        // outcome and the completion event depend on the caller committing.
        if (Transaction.Current == null)
        {
            using (var scope = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadUncommitted }))
            {
                // The DbManager has to be enlisted explicitly so its commands run inside the new
                // scope's transaction.
                dbManager.EnlistTransaction(Transaction.Current);

                this.UpdateBookMetadata(dbManager, Transaction.Current, book, fb2Document, updateFields, bookFile, stream);

                // If an exception escapes before Complete, disposing the scope rolls back, the
                // enlistment receives Rollback, and no event is published.
                scope.Complete();
            }
        }
        else
        {
            this.UpdateBookMetadata(dbManager, Transaction.Current, book, fb2Document, updateFields, bookFile, stream);
        }
    }

    /// <summary>
    /// Metadata for a book whose format the program can't read: made from what the library
    /// database holds on the book.
    /// </summary>
    public IFictionBook GetBookMetadata(BookInfo book, IMimeType mimeType)
    {
        return new BookInfoAdapter(book, this.connectionProvider, mimeType);
    }

    /// <summary>
    /// Updates the book metadata.
    /// </summary>
    /// <param name="dbManager">The database manager.</param>
    /// <param name="transaction">The transaction.</param>
    /// <param name="book">The book.</param>
    /// <param name="fb2Document">The fb2 document.</param>
    /// <param name="updateFields">The update fields.</param>
    /// <param name="bookFile">The book file.</param>
    /// <param name="stream">The book data stream.</param>
    private void UpdateBookMetadata(
        DbManager dbManager,
        Transaction transaction,
        BookInfo book,
        IFictionBook fb2Document,
        UpdateBookFields updateFields,
        IFileName bookFile,
        Stream stream)
    {
        // The enlistment is registered after the database update but before the storage update. If
        // the storage update throws and the transaction rolls back, no completion event is sent.
        var result = this.databaseProvider.UpdateFictionBook(dbManager, book, fb2Document, updateFields);
        // This is a volatile enlistment, so it is not recovered after a process failure and the
        // event can be lost in that case.
        transaction.EnlistVolatile(new TransactionEnlistment(this.eventAggregator, result), EnlistmentOptions.None);

        this.serviceProvider.Storage.UpdateBook(dbManager, result.BookInfo, fb2Document, bookFile, stream);
    }

    /// <summary>
    /// This class encapsulates volatile enlistment notifications for error handling.
    /// </summary>
    private sealed class TransactionEnlistment : IEnlistmentNotification
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IDataAccessResult result;

        public TransactionEnlistment(IEventAggregator eventAggregator, IDataAccessResult result)
        {
            this.eventAggregator = eventAggregator;
            this.result = result;
        }

        #region Implementation of IEnlistmentNotification

        /// <summary>
        /// Prepare always votes yes, so this enlistment never blocks a commit.
        /// </summary>
        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            preparingEnlistment.Prepared();
        }

        public void Commit(Enlistment enlistment)
        {
            // The event is published on a pool task, so subscribers run outside the commit
            // notification and only after a commit. Exceptions thrown by subscribers stay in that
            // task and do not reach the transaction.
            Task.Factory.StartNew(
                () => this.eventAggregator.GetEvent<UpdateBookMetadataCompleteEvent>()
                          .Publish(new UpdateMetadataCompleteEventArgs(this.result.FileName, this.result.BookProperties, this.result.BookInfo)));

            // Every notification must call Done; otherwise the transaction manager keeps waiting
            // on this enlistment.
            enlistment.Done();
        }

        public void Rollback(Enlistment enlistment)
        {
            // On rollback or an in-doubt outcome, nothing is published.
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            enlistment.Done();
        }

        #endregion
    }
}
