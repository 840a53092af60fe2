/*
 * Finds, merges and deletes authors in the library database, and each call opens its own DbManager
 * from the imported connection provider. Similarity is computed in memory: GetName builds an
 * upper-cased full name and Distance takes the edit distance between two such names. MergeAuthors
 * and MakeSynonym both hand off to Merge on a background task, which moves book links and synonyms
 * to the target in one transaction. DeleteAuthor can first delete the author's books through
 * storage, and it also checks the token for cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Events;
using Fb2Library.ObjectModel;
using Fb2Library.Providers;
using Fb2Library.Services;
using IServiceProvider = Fb2Library.Providers.IServiceProvider;

/// <summary>
/// Author maintenance on the open library: similar names, merging two authors (the books and
/// synonyms of one pass to the other), synonyms and deleting an author. An author that goes is announced by
/// AuthorRemovedEvent once its removal is committed.
/// </summary>
[Export(typeof(IAuthorInfoService))]
internal sealed class AuthorInfoService : IAuthorInfoService
{
    /// <summary>
    /// Names at most this many edits apart count as similar.
    /// </summary>
    private const int SimilarDistance = 3;

    /// <summary>
    /// Set by MEF through the write-only import properties below; every method uses them without a
    /// check, so they must be set before the first call.
    /// </summary>
    private IConnectionProvider connectionProvider;
    private IServiceProvider serviceProvider;
    private IEventAggregator eventAggregator;

    [Import(typeof(IConnectionProvider))]
    protected IConnectionProvider ConnectionProvider
    {
        set { connectionProvider = value; }
    }

    [Import(typeof(IServiceProvider))]
    protected IServiceProvider ServiceProvider
    {
        set { serviceProvider = value; }
    }

    [Import(typeof(IEventAggregator))]
    protected IEventAggregator EventAggregator
    {
        set { eventAggregator = value; }
    }

    public IEnumerable<Author> FindSimularAuthors(IAuthorInfoNode info)
    {
        // The whole Author table is loaded and filtered in memory, because GetName and Distance
        // run as .NET code rather than SQL. info.Id is compared as text with each AuthorId to
        // leave the author itself out. For IVANOV IVAN against IVANOVA IVAN the distance is 1, so
        // that author is returned.
        using (DbManager db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
        {
            string name = GetName(info.LastName, info.FirstName, info.MiddleName, info.NickName);
            return db.GetTable<Author>().ToList()
                .Where(a => a.AuthorId.ToString() != info.Id && Distance(name, GetName(a.LastName, a.FirstName, a.MiddleName, a.NickName)) <= SimilarDistance)
                .ToList();
        }
    }

    /// <summary>
    /// The number of single-letter edits (case ignored) between the two full names.
    /// </summary>
    public int CalculateDistance(IAuthorInfoNode x, IAuthorInfoNode y)
    {
        return Distance(GetName(x.LastName, x.FirstName, x.MiddleName, x.NickName), GetName(y.LastName, y.FirstName, y.MiddleName, y.NickName));
    }

    public Task MergeAuthors(ITaskToken token, int sourceAuthorId, int targetAuthorId, bool updateSource, bool makeSynonym)
    {
        // Runs Merge on a thread-pool task, so a MergeAuthorsException or a database error becomes
        // the task's fault rather than being thrown here.
        return Task.Factory.StartNew(() => Merge(token, sourceAuthorId, targetAuthorId, makeSynonym));
    }

    /// <summary>
    /// The source author's name stays on its books' files and becomes a synonym of the target,
    /// which takes over the books.
    /// </summary>
    public Task MakeSynonym(ITaskToken token, int sourceAuthorId, int targetAuthorId)
    {
        return Task.Factory.StartNew(() => Merge(token, sourceAuthorId, targetAuthorId, true));
    }

    /// <summary>
    /// Removes the author, its book links and synonyms; with deleteAllBooks its books go first,
    /// through the storage (their rows and stored files).
    /// </summary>
    public Task DeleteAuthor(ITaskToken token, int authorId, bool deleteExternalFiles, bool deleteAllBooks)
    {
        return Task.Factory.StartNew(() =>
        {
            using (DbManager db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
            {
                if (deleteAllBooks)
                {
                    // The ids are read into a list first because each book is deleted while the
                    // loop runs.
                    List<int> books = db.GetTable<BookAuthor>().Where(ba => ba.AuthorId == authorId).Select(ba => ba.BookId).ToList();
                    for (int i = 0; i < books.Count; i++)
                    {
                        // Cancelling stops before the author's own rows are touched; books deleted
                        // so far stay deleted.
                        if (token.CancellationPending)
                        {
                            return;
                        }
                        int bookId = books[i];
                        // First throws if the book row is already gone; only the id, file name,
                        // path and extension are read.
                        BookInfo book = db.GetTable<BookInfo>()
                            .Where(b => b.BookId == bookId)
                            .Select(b => new BookInfo { BookId = b.BookId, FileName = b.FileName, FilePath = b.FilePath, Extension = b.Extension })
                            .First();
                        serviceProvider.Storage.DeleteBook(db, book);
                        // A file outside the library is removed only with deleteExternalFiles, an
                        // external storage and a path that still exists.
                        if (deleteExternalFiles && serviceProvider.Storage.IsExternal && book.FilePath != null && System.IO.File.Exists(book.FilePath))
                        {
                            System.IO.File.Delete(book.FilePath);
                        }
                        // Books take the first 90 percent: with 4 books, progress goes 22.5, 45,
                        // 67.5, 90, and 100 follows once the author is gone.
                        token.ReportProgress(90d * (i + 1) / books.Count);
                    }
                }

                // Read before the deletes so that the event can carry it; for an unknown id the
                // deletes match nothing and no event is sent.
                Author author = db.GetTable<Author>().FirstOrDefault(a => a.AuthorId == authorId);
                // Links, synonyms and the author row go in one transaction, so an error before
                // Commit leaves none of the three deletes committed.
                using (var transaction = db.BeginTransaction())
                {
                    db.GetTable<BookAuthor>().Where(ba => ba.AuthorId == authorId).Delete();
                    db.GetTable<AuthorSynonym>().Where(s => s.AuthorId == authorId).Delete();
                    db.GetTable<Author>().Where(a => a.AuthorId == authorId).Delete();
                    transaction.Commit();
                }
                if (author != null)
                {
                    eventAggregator.GetEvent<AuthorRemovedEvent>().Publish(new AuthorRemovedEventArgs(author));
                }
                token.ReportProgress(100d);
            }
        });
    }

    private void Merge(ITaskToken token, int sourceAuthorId, int targetAuthorId, bool makeSynonym)
    {
        using (DbManager db = connectionProvider.CreateDbManager(connectionProvider.ConnectionString))
        using (var transaction = db.BeginTransaction())
        {
            Author source = db.GetTable<Author>().FirstOrDefault(a => a.AuthorId == sourceAuthorId);
            // Merging fails for a missing source or target, or when both ids are the same; nothing
            // is committed then.
            if (source == null || sourceAuthorId == targetAuthorId || !db.GetTable<Author>().Any(a => a.AuthorId == targetAuthorId))
            {
                throw new MergeAuthorsException();
            }

            // A book the target already has keeps one link; the source's other books pass to it.
            IQueryable<int> targetBooks = db.GetTable<BookAuthor>().Where(ba => ba.AuthorId == targetAuthorId).Select(ba => ba.BookId);
            // This must run before the update below. With source books {1,2} and target books
            // {2,3}, the source's link to 2 is dropped, then book 1 moves, and the target ends
            // with 1, 2 and 3 once each.
            db.GetTable<BookAuthor>().Where(ba => ba.AuthorId == sourceAuthorId && targetBooks.Contains(ba.BookId)).Delete();
            db.GetTable<BookAuthor>().Where(ba => ba.AuthorId == sourceAuthorId).Set(ba => ba.AuthorId, targetAuthorId).Update();
            token.ReportProgress(50d);

            db.GetTable<AuthorSynonym>().Where(s => s.AuthorId == sourceAuthorId).Set(s => s.AuthorId, targetAuthorId).Update();
            if (makeSynonym)
            {
                // With makeSynonym, the source's name parts are kept as a visible synonym of the
                // target.
                db.Into(db.GetTable<AuthorSynonym>())
                    .Value(s => s.AuthorId, targetAuthorId)
                    .Value(s => s.FirstName, source.FirstName)
                    .Value(s => s.MiddleName, source.MiddleName)
                    .Value(s => s.LastName, source.LastName)
                    .Value(s => s.NickName, source.NickName)
                    .Value(s => s.Visible, true)
                    .Insert();
            }
            db.GetTable<Author>().Where(a => a.AuthorId == sourceAuthorId).Delete();

            transaction.Commit();
            // Published after Commit, using the source row that was read before its deletion.
            eventAggregator.GetEvent<AuthorRemovedEvent>().Publish(new AuthorRemovedEventArgs(source));
            token.ReportProgress(100d);
        }
    }

    private static string GetName(string lastName, string firstName, string middleName, string nickName)
    {
        // Empty parts are dropped before the join, so ("Ivanov", null, "", "Vanya") gives IVANOV
        // VANYA; upper-casing makes the comparison ignore case.
        return string.Join(" ", new[] { lastName, firstName, middleName, nickName }.Where(s => !string.IsNullOrEmpty(s))).ToUpperInvariant();
    }

    private static int Distance(string x, string y)
    {
        // Levenshtein distance kept in two rows: previous starts as 0..y.Length, the cost of
        // building each prefix of y from nothing.
        int[] previous = Enumerable.Range(0, y.Length + 1).ToArray();
        for (int i = 1; i <= x.Length; i++)
        {
            int[] current = new int[y.Length + 1];
            current[0] = i;
            for (int j = 1; j <= y.Length; j++)
            {
                // Takes the cheapest of insert, delete and substitute, where a substitution is
                // free when the letters match; AB against AC gives 1.
                current[j] = Math.Min(Math.Min(current[j - 1], previous[j]) + 1, previous[j - 1] + (x[i - 1] == y[j - 1] ? 0 : 1));
            }
            previous = current;
        }
        return previous[y.Length];
    }
}
