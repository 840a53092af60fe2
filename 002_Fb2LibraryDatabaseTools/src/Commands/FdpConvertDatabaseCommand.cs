/*
 * Copies a Firebird library database into a new SQLite collection file that the user picks.
 * Execute creates the target file and runs its migrations. It estimates each table's row count
 * from the source's primary-key index statistics, then fills actions with an ordered list of
 * steps, each pairing a reader over the source with an insert into the target, and runs them one
 * after another on a background task. Table steps stream rows through a dataflow pipeline that
 * commits 500 rows per transaction, while blob and one-shot steps run one item per transaction.
 * Book text and covers are written into preallocated SQLite blobs, and a database error while
 * writing one adds the book to an error collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Linq.Mapping;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Windows;

using BLToolkit.Common;
using BLToolkit.Data;
using BLToolkit.DataAccess;
using BLToolkit.Data.Linq;
using BLToolkit.Mapping;

using Fb2Library.Commands;
using Fb2Library.Config;
using Fb2Library.Data;
using Fb2Library.Data.Migrations;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Providers;

using FbDataReader = FirebirdSql.Data.FirebirdClient.FbDataReader;
using FbConnectionStringBuilder = FirebirdSql.Data.FirebirdClient.FbConnectionStringBuilder;
using SQLiteBlob = Fb2Library.Data.SQLiteBlob;

namespace Fb2Library.DatabaseTools.Commands {

    internal partial class FdpConvertDatabaseCommand : CommandBase {
        private static readonly Guid BookErrorsCollectionId;
        private static readonly Guid CoverErrorsCollectionId;

        /// <summary>
        /// Ordered conversion steps. Convert&lt;T&gt; and BatchConvert&lt;T&gt; append closures,
        /// Execute clears and refills the list on each run, and Convert(parentTask, from, to) runs
        /// them in order. Each closure reads actions.Count only when it runs, so it must run after
        /// every step has been registered.
        /// </summary>
        private readonly List<Action<DbManager, IConnectionProvider>> actions = new List<Action<DbManager,IConnectionProvider>>();

        /// <summary>
        /// The source database; its connection string also supplies the default output file name
        /// and its SchemaVersion decides how collection info is read.
        /// </summary>
        private readonly IConnectionProvider connectionProvider;
        private readonly IConnectionFactoryProvider factoryProvider;
        private readonly IDatabaseInfoProvider infoProvider;
        private readonly Window mainWindow;
        private readonly IObjectFactory objectFactory;
        private readonly IConfigManager configManager;
        private readonly IUserInfoProvider userInfoProvider;

        /// <summary>
        /// Each insert below is compiled once into a static delegate and then reused for every row
        /// against the target DbManager. Most name and text columns pass through ToDbString, so
        /// empty source strings are stored as null.
        /// </summary>
        private static readonly Func<DbManager, UserInfo, int> insertUserQuery =
            CompiledQuery.Compile<DbManager, UserInfo, int>((db, userInfo) =>
                db.GetTable<UserInfo>()
                    .Insert(() => new UserInfo {
                        Name = ToDbString(userInfo.Name)
                    }));

        private static readonly Func<DbManager, SQLiteAuthor, int> insertAuthorQuery =
            CompiledQuery.Compile<DbManager, SQLiteAuthor, int>((db, author) =>
                db.GetTable<Author>()
                    .Insert(() => new Author {
                        FirstName = ToDbString(author.FirstName),
                        MiddleName = ToDbString(author.MiddleName),
                        LastName = ToDbString(author.LastName),
                        NickName = ToDbString(author.NickName),
                        Visible = author.Visible
                    }));

        private static readonly Func<DbManager, AuthorSynonym, int> insertAuthorSynonymQuery =
            CompiledQuery.Compile<DbManager, AuthorSynonym, int>((db, synonym) =>
                db.GetTable<AuthorSynonym>()
                    .Insert(() => new AuthorSynonym {
                        AuthorId = synonym.AuthorId,
                        Id = synonym.Id,
                        FirstName = ToDbString(synonym.FirstName),
                        MiddleName = ToDbString(synonym.MiddleName),
                        LastName = ToDbString(synonym.LastName),
                        NickName = ToDbString(synonym.NickName),
                        Visible = synonym.Visible
                    }));

        /// <summary>
        /// A document value that contains the word Экслибрис anywhere is stored as just that word;
        /// any other value is copied unchanged. CharIndex gives a 1-based position with 0 for
        /// absent, so a value ending in " Экслибрис" is stored as "Экслибрис".
        /// </summary>
        private static readonly Func<DbManager, DocumentAuthor, int> insertDocumentAuthorQuery =
            CompiledQuery.Compile<DbManager, DocumentAuthor, int>((db, author) =>
                db.GetTable<DocumentAuthor>()
                    .Insert(() => new DocumentAuthor {
                        AuthorId = author.AuthorId,
                        Document = 0 < Sql.CharIndex("Экслибрис", author.Document) ? "Экслибрис" : author.Document
                    }));

        private static readonly Func<DbManager, Translator, int> insertTranslatorQuery =
            CompiledQuery.Compile<DbManager, Translator, int>((db, translator) =>
                db.GetTable<Translator>()
                    .Insert(() => new Translator {
                        AuthorId = translator.AuthorId,
                        FirstName = ToDbString(translator.FirstName),
                        MiddleName = ToDbString(translator.MiddleName),
                        LastName = ToDbString(translator.LastName),
                        NickName = ToDbString(translator.NickName),
                        EMail = translator.EMail,
                        Homepage = translator.Homepage
                    }));

        /// <summary>
        /// Ids are trimmed on insert as well as on read, so a blank-padded id such as "sf   " lands
        /// as "sf" and matches the trimmed GroupId and GenreId values written by the genre and
        /// book-genre inserts.
        /// </summary>
        private static readonly Func<DbManager, GenreGroup, int> insertGenreGroupQuery =
            CompiledQuery.Compile<DbManager, GenreGroup, int>((db, group) =>
                db.GetTable<GenreGroup>()
                    .Insert(() => new GenreGroup {
                        Id = group.Id.Trim(),
                        EnName = group.EnName,
                        RuName = group.RuName
                    }));

        private static readonly Func<DbManager, GenreInfo, int> insertGenreQuery =
            CompiledQuery.Compile<DbManager, GenreInfo, int>((db, genre) =>
                db.GetTable<GenreInfo>()
                    .Insert(() => new GenreInfo {
                        Name = genre.Name.Trim(),
                        GroupId = genre.GroupId.Trim(),
                        RuDescription = genre.RuDescription,
                        EnDescription = genre.EnDescription
                    }));

        private static readonly Func<DbManager, SQLiteSequence, int> insertSequenceQuery =
            CompiledQuery.Compile<DbManager, SQLiteSequence, int>((db, sequence) =>
                db.GetTable<SequenceInfo>()
                    .Insert(() => new SequenceInfo {
                        Name = ToDbString(sequence.Name)
                    }));

        /// <summary>
        /// Inserts one book with InsertWithIdentity. Text and Coverpage are written as null here;
        /// the cover step later fills COVERPAGE in place, and book text goes into BOOK_STORAGE in
        /// the content step.
        /// </summary>
        private static readonly Func<DbManager, Book, object> insertBookQuery =
            CompiledQuery.Compile<DbManager, Book, object>((db, bookInfo) =>
                db.GetTable<Book>()
                    .InsertWithIdentity(() => new Book {
                        IsGenreChecked = bookInfo.IsGenreChecked,
                        Filename = ToDbString(bookInfo.Filename),
                        Path = ToDbString(bookInfo.Path),
                        Filesize = bookInfo.Filesize,
                        Title = ToDbString(bookInfo.Title),
                        SerName = ToDbString(bookInfo.SerName),
                        SerNo = bookInfo.SerNo,
                        Folder = ToDbString(bookInfo.Folder),
                        Date = bookInfo.Date,
                        Description = ToDbString(bookInfo.Description),
                        CodePage = bookInfo.CodePage,
                        Deleted = ToDbString(bookInfo.Deleted),
                        Local = bookInfo.Local,
                        LibId = bookInfo.LibId,
                        Lang = ToDbString(bookInfo.Lang),
                        ArchiveDate = bookInfo.ArchiveDate,
                        ArchiveFileName = ToDbString(bookInfo.ArchiveFileName),
                        Userid = bookInfo.Userid,
                        Grade = bookInfo.Grade,
                        MD5 = ToDbString(bookInfo.MD5),
                        Review = ToDbString(bookInfo.Review),
                        Text = null,
                        Annotations = ToDbString(bookInfo.Annotations),
                        FirstAuthorLastName = ToDbString(bookInfo.FirstAuthorLastName),
                        FirstAuthorFirstName = ToDbString(bookInfo.FirstAuthorFirstName),
                        FirstAuthorMiddleName = ToDbString(bookInfo.FirstAuthorMiddleName),
                        FirstSequenceName = ToDbString(bookInfo.FirstSequenceName),
                        KeyWords = ToDbString(bookInfo.KeyWords),
                        Coverpage = null,
                        FileType = bookInfo.FileType
                    }));

        /// <summary>
        /// The link-table inserts take the two ids as separate parameters instead of an entity, and
        /// the step wrappers below unpack BookId and AuthorId into them.
        /// </summary>
        private static readonly Func<DbManager, int, int, int> insertBookAuthorQuery =
            CompiledQuery.Compile<DbManager, int, int, int>((db, bookId, authorId) =>
                db.GetTable<BookAuthor>()
                    .Insert(() => new BookAuthor {
                        BookId = bookId,
                        AuthorId = authorId
                    }));

        private static readonly Func<DbManager, int, int, int> insertBookDocAuthorQuery =
            CompiledQuery.Compile<DbManager, int, int, int>((db, bookId, authorId) =>
                db.GetTable<BookDocAuthor>()
                    .Insert(() => new BookDocAuthor {
                        BookId = bookId,
                        AuthorId = authorId
                    }));

        private static readonly Func<DbManager, int, string, int> insertBookGenreQuery =
            CompiledQuery.Compile<DbManager, int, string, int>((db, bookId, genreId) =>
                db.GetTable<BookGenre>()
                    .Insert(() => new BookGenre {
                        BookId = bookId,
                        GenreId = genreId.Trim()
                    }));

        /// <summary>
        /// SequenceNumber is null when GetBookSequence runs in compatibility mode, because the
        /// number is not read there.
        /// </summary>
        private static readonly Func<DbManager, int, int, string, int> insertBookSequenceQuery =
            CompiledQuery.Compile<DbManager, int, int, string, int>((db, bookId, sequenceId, number) =>
                db.GetTable<BookSequence>()
                    .Insert(() => new BookSequence {
                        BookId = bookId,
                        SequenceId = sequenceId,
                        SequenceNumber = number
                    }));

        private static readonly Func<DbManager, int, int, int> insertBookTranslatorQuery =
            CompiledQuery.Compile<DbManager, int, int, int>((db, bookId, authorId) =>
                db.GetTable<BookTranslator>()
                    .Insert(() => new BookTranslator {
                        BookId = bookId,
                        AuthorId = authorId
                    }));

        private static readonly Func<DbManager, History, int> insertHistoryQuery =
            CompiledQuery.Compile<DbManager, History, int>((db, history) =>
                db.GetTable<History>()
                    .Insert(() => new History {
                        Date = history.Date
                    }));

        private static readonly Func<DbManager, ToRead, int> insertToReadQuery =
            CompiledQuery.Compile<DbManager, ToRead, int>((db, toRead) =>
                db.GetTable<ToRead>()
                    .Insert(() => new ToRead {
                        Date = toRead.Date
                    }));

        private static readonly Func<DbManager, Grade, int> insertGradeQuery =
            CompiledQuery.Compile<DbManager, Grade, int>((db, grade) =>
                db.GetTable<Grade>()
                    .Insert(() => new Grade {
                        Score = grade.Score,
                        UserId = grade.UserId
                    }));

        private static readonly Func<DbManager, Citation, int> insertCitationQuery =
            CompiledQuery.Compile<DbManager, Citation, int>((db, citation) =>
                db.GetTable<Citation>()
                    .Insert(() => new Citation {
                        BookId = citation.BookId,
                        UserId = citation.UserId,
                        Date = citation.Date,
                        Text = citation.Text
                    }));

        private static readonly Func<DbManager, Notes, int> insertNoteQuery =
            CompiledQuery.Compile<DbManager, Notes, int>((db, note) =>
                db.GetTable<Notes>()
                    .Insert(() => new Notes {
                        BookId = note.BookId,
                        UserId = note.UserId,
                        Date = note.Date,
                        Text = note.Text
                    }));

        /// <summary>
        /// Collection info keeps the source DatabaseId and CollectionId, which is separate from the
        /// new DatabaseId handed to CreateDatabase in Execute.
        /// </summary>
        private static readonly Func<DbManager, CollectionInfo, int> insertCollectionInfoQuery =
            CompiledQuery.Compile<DbManager, CollectionInfo, int>((db, info) =>
                db.GetTable<CollectionInfo>()
                    .Insert(() => new CollectionInfo {
                        DatabaseId = info.DatabaseId,
                        CollectionId = info.CollectionId,
                        UpdateUrl = info.UpdateUrl,
                        Version = info.Version
                    }));

        /// <summary>
        /// Id of the collection for books whose text failed to copy. It is looked up or created on
        /// the first failure and then cached on this instance.
        /// </summary>
        private int? bookErrorsCollection;
        /// <summary>
        /// Id of the collection for books whose cover failed to copy, resolved and cached the same
        /// way as bookErrorsCollection.
        /// </summary>
        private int? coverErrorsCollection;
        /// <summary>
        /// Serialises the lazy lookup of both error collection ids, so parallel callers cannot each
        /// create a collection.
        /// </summary>
        private readonly object bookCollectionLock = new object();

        /// <summary>
        /// Keeps the services the command needs. factoryProvider supplies the SQLite connection
        /// factory and later opens the result file; configManager sets how many batches may write
        /// in parallel.
        /// </summary>
        public FdpConvertDatabaseCommand(IConnectionProvider connectionProvider, IConnectionFactoryProvider factoryProvider,
            IDatabaseInfoProvider infoProvider, Window mainWindow, IObjectFactory objectFactory, IConfigManager configManager,
            IUserInfoProvider userInfoProvider) {
                this.connectionProvider = connectionProvider;
                this.factoryProvider = factoryProvider;
                this.infoProvider = infoProvider;
                this.mainWindow = mainWindow;
                this.objectFactory = objectFactory;
                this.configManager = configManager;
            this.userInfoProvider = userInfoProvider;
        }

        /// <summary>
        /// Streams dataset(source) through a buffer, a 500-item batch block and an action block
        /// that writes each batch into the target. It returns the action block's completion, which
        /// finishes once the last batch has committed or the pipeline faults or is cancelled.
        /// </summary>
        private Task BatchConvertTask<T>(ITaskToken taskToken, CancellationToken token, DbManager source,
            IConnectionProvider provider, Func<DbManager, IEnumerable<T>> dataset, Action<DbManager, T> action) {
            // Only MaxDegreeOfParallelism is taken from these options, and it caps how many
            // batches write at the same time.
            var options = configManager.CreateTaskParallelOptions(1);
            // The buffer has no bounded capacity, so the reader never waits for the writers and
            // unwritten rows can pile up in memory.
            BufferBlock<T> buffer = new BufferBlock<T>(new DataflowBlockOptions { CancellationToken = token });
            // When the buffer completes, the batch block still emits the last partial group, so
            // 1,234 rows become batches of 500, 500 and 234.
            BatchBlock<T> batchBlock = new BatchBlock<T>(500, new GroupingDataflowBlockOptions() { CancellationToken = token });
            // Each batch opens its own target connection and one transaction. With a parallelism
            // above 1, several batches write at once over separate connections.
            ActionBlock<T[]> actionBlock = new ActionBlock<T[]>(array => {
                                                                    using (DbManager db = new DbManager(provider.DataProvider, provider.ConnectionString))
                                                                    using (var tran = db.BeginTransaction()) {
                                                                        foreach (T item in array) {
                                                                            // A cancel stops this batch early, but the rows
                                                                            // already inserted in it are still committed below.
                                                                            if (token.IsCancellationRequested) break;
                                                                            
                                                                            try {
                                                                                action(db, item);
                                                                            } finally {
                                                                                // Progress advances for every item tried, including
                                                                                // one whose insert throws.
                                                                                taskToken.Step(1);
                                                                            }
                                                                        }
                                                                        // One commit covers the whole batch. If an insert
                                                                        // throws, the commit is skipped and the exception
                                                                        // faults the action block, which fails the step.
                                                                        tran.Commit();
                                                                    }
                                                                    },
                new ExecutionDataflowBlockOptions {
                    CancellationToken = token,
                    MaxDegreeOfParallelism = options.MaxDegreeOfParallelism
                });
            // The links do not propagate completion, so the two ContinueWith calls below forward
            // it by hand. They run whether the earlier block finished, faulted or was cancelled.
            buffer.LinkTo(batchBlock);
            batchBlock.LinkTo(actionBlock);
            buffer.Completion.ContinueWith(x => batchBlock.Complete());
            batchBlock.Completion.ContinueWith(x => actionBlock.Complete());

            // The source is read on its own task so the reader never blocks the writers. An
            // exception thrown while reading faults the action block, so the step fails with it.
            Task.Factory.StartNew(() => {
                                      try {
                                          foreach (T item in dataset(source)) {
                                              if (token.IsCancellationRequested) break;
                                              
                                              // With an unbounded buffer each item is accepted at
                                              // once, so the returned task is not awaited.
                                              buffer.SendAsync(item);
                                          }
                                      } catch (Exception ex) {
                                          ((IDataflowBlock)actionBlock).Fault(ex);
                                      } finally {
                                          // Completing the buffer in all cases starts the chain
                                          // that completes the batch and action blocks. Without
                                          // it, the returned completion would never finish and the
                                          // step's Wait would block.
                                          buffer.Complete();
                                      }
                                  });

            return actionBlock.Completion;
        }

        /// <summary>
        /// Runs a step on a single background task with one target connection and one transaction
        /// per item. It serves the one-shot steps and the blob copies, whose streams must be used
        /// before the reader moves on.
        /// </summary>
        private Task ConvertTask<T>(ITaskToken taskToken, CancellationToken token, DbManager source, IConnectionProvider provider, Func<DbManager, IEnumerable<T>> dataset, Action<DbManager, T> action) {
            return Task.Factory.StartNew(() => {
                                             
                                             using (DbManager db = new DbManager(provider.DataProvider, provider.ConnectionString)) {
                                                 // The enumeration and the insert run on the same
                                                 // thread, so each item, including an open blob
                                                 // stream, is fully handled before the next source
                                                 // row is read.
                                                 foreach (T item in dataset(source)) {
                                                     if (token.IsCancellationRequested) break;
                                                     
                                                     using (var tran = db.BeginTransaction()) {
                                                         try {
                                                             action(db, item);
                                                         } finally {
                                                             taskToken.Step(1);
                                                         }
                                                         // If the action throws, this commit is skipped, the
                                                         // exception ends the task as faulted, and the step's
                                                         // Wait rethrows it.
                                                         tran.Commit();
                                                     }
                                                 }
                                             }
                                         }, token);
        }

        /// <summary>
        /// Registers a batched table step without running it. The closure captures taskName,
        /// totalWork, dataset and action until Convert(parentTask, from, to) calls it with the
        /// source and target.
        /// </summary>
        private void BatchConvert<T>(ITaskToken parentTask, string taskName, int totalWork, Func<DbManager, IEnumerable<T>> dataset, Action<DbManager, T> action) {
            Action<DbManager, IConnectionProvider> transform = (source, distanation) => {
                                              CancellationTokenSource tokenSource = new CancellationTokenSource();
                                              // A count of 0, from a missing table or empty
                                              // statistics, becomes 100 so the step still gets a
                                              // nonzero range. The closure writes to the captured
                                              // totalWork, so the change persists for that step.
                                              if (totalWork == 0) totalWork = 100;
                                              // Each step's weight in the parent is 100 /
                                              // actions.Count, taken at run time. With 25
                                              // registered steps it is 4, and with 24 it is also 4
                                              // because of integer division.
                                              ITaskToken task = parentTask.BeginTask(taskName, totalWork,
                                                  100/actions.Count);
                                              // Cancelling this step from the progress UI cancels
                                              // the token that the pipeline blocks and the Wait
                                              // share.
                                              task.TaskCanceled += (sender, args) => { tokenSource.Cancel(); };
                                              try {
                                                  var processTask = BatchConvertTask(task, tokenSource.Token, source, distanation,
                                                                                dataset, action);
                                                  // A cancel ends the Wait with
                                                  // OperationCanceledException, which is swallowed so
                                                  // the conversion moves on. Any other failure arrives
                                                  // as an AggregateException that leaves the closure,
                                                  // stops the remaining steps and faults the outer
                                                  // task.
                                                  processTask.Wait(tokenSource.Token);
                                              } catch (OperationCanceledException) {
                                              } finally {
                                                  // The step is closed whether it finished, was
                                                  // cancelled or failed.
                                                  task.ReportProgress(100d);
                                                  task.EndTask();
                                              }
                                          };

            actions.Add(transform);
        }

        /// <summary>
        /// Registers a one-item-per-transaction step through ConvertTask. Apart from that, it
        /// handles the count, weight, cancel and cleanup the same way as BatchConvert&lt;T&gt;.
        /// </summary>
        private void Convert<T>(ITaskToken parentTask, string taskName, int totalWork, Func<DbManager, IEnumerable<T>> dataset, Action<DbManager, T> action) {
            Action<DbManager, IConnectionProvider> transform = (source, distanation) => {
                                              CancellationTokenSource tokenSource = new CancellationTokenSource();
                                              if (totalWork == 0) totalWork = 100;
                                              ITaskToken task = parentTask.BeginTask(taskName, totalWork,
                                                  100/actions.Count);
                                              task.TaskCanceled += (sender, args) => { tokenSource.Cancel(); };
                                              try {
                                                  var processTask = ConvertTask(task, tokenSource.Token, source, distanation,
                                                                                dataset, action);
                                                  processTask.Wait(tokenSource.Token);
                                              } catch (OperationCanceledException) {
                                              } finally {
                                                  task.ReportProgress(100d);
                                                  task.EndTask();
                                              }
                                          };

            actions.Add(transform);
        }

        /// <summary>
        /// Runs the registered steps in order against the open source and the target provider. The
        /// parent's cancel flag is checked only between steps, so a running step stops through its
        /// own token.
        /// </summary>
        private void Convert(ITaskToken parentTask, DbManager from, IConnectionProvider to) {
            foreach (var action in actions) {
                if(parentTask.CancellationPending)
                    break;
                action(from, to);
            }
        }

        /// <summary>
        /// Turns both null and "" into null and returns any other string unchanged, so "abc" stays
        /// "abc".
        /// </summary>
        public static string ToDbString(string value) {
            return string.IsNullOrEmpty(value) ? null : value;
        }

        [Localizable(false)]
        private static int GetRecordCount(IDictionary<string, int?> dict, string tableName) {
            int? result;
            if(!dict.TryGetValue(tableName, out result))
                result = 0;

            return result.GetValueOrDefault();
        }

        /// <summary>
        /// Yields exactly one placeholder, so one-shot steps such as table cleaning and ANALYZE run
        /// their action once through the same machinery.
        /// </summary>
        private IEnumerable<object> GetDummy(DbManager db) {
            yield return new object();
        }

        /// <summary>
        /// Runs against the target and deletes every user row there before the source users are
        /// copied in. The placeholder item is ignored.
        /// </summary>
        private void CleanUserTable(DbManager db, object item) {
            db.GetTable<UserInfo>().Delete();
        }

        /// <summary>
        /// Reads every user row from the source; InsertUser then writes only the name, through
        /// ToDbString.
        /// </summary>
        private IEnumerable<UserInfo> GetUser(DbManager db) {
            foreach (UserInfo userInfo in from user in db.GetTable<UserInfo>() select user) {
                    yield return userInfo;
                }
        }

        private void InsertUser(DbManager db, UserInfo userInfo) {
            insertUserQuery(db, userInfo);
        }

        [Table(Name = "AUTOR_MAPPING")]
        private class AuthorMapping {
            [Column(Name = "AUTORID")]
            public int AuthorId { get; set; }

            [Column(Name = "SOURCEID")]
            public int? SourceId { get; set; }
        }

        [Table(Name = "AUTOR")]
        private sealed class SQLiteAuthor : Author {
            [Column(Name = "SOURCEID", CanBeNull = true)]
            public int? SourceId { get; set; }
        }

        /// <summary>
        /// Inner-joins authors to AUTOR_MAPPING on author SOURCEID = mapping AUTORID, so authors
        /// without a mapping row are not copied. The yielded Id is the mapping's SOURCEID, or 0
        /// when that is null.
        /// </summary>
        private IEnumerable<SQLiteAuthor> GetAuthor(DbManager db) {
            var table = from author in db.GetTable<SQLiteAuthor>()
                        join map in db.GetTable<AuthorMapping>() on author.SourceId equals (int?)map.AuthorId
                        select new {
                            Author = author,
                            Id = map.SourceId
                        };
            foreach (var item in from r in table select r) {
                // The equality join never matches a null SOURCEID, so the assertion holds for
                // every joined row.
                Debug.Assert(item.Author.SourceId != null, "item.Author.SourceId != null");
                yield return new SQLiteAuthor {
                    Id = item.Id.GetValueOrDefault(),
                    SourceId = item.Author.SourceId.GetValueOrDefault(),
                    FirstName = ToDbString(item.Author.FirstName),
                    LastName = ToDbString(item.Author.LastName),
                    MiddleName = ToDbString(item.Author.MiddleName),
                    NickName = ToDbString(item.Author.NickName),
                    Visible = item.Author.Visible
                };
            }
        }

        private void InsertAuthor(DbManager db, SQLiteAuthor author) {
            insertAuthorQuery(db, author);
        }

        /// <summary>
        /// Copies synonyms with their own Id and AuthorId, and with empty name parts turned into
        /// null.
        /// </summary>
        private IEnumerable<AuthorSynonym> GetAuthorSynonym(DbManager db) {
            var table = from a in db.GetTable<AuthorSynonym>()
                        select new AuthorSynonym {
                            AuthorId = a.AuthorId,
                            Id = a.Id,
                            FirstName = ToDbString(a.FirstName),
                            MiddleName = ToDbString(a.MiddleName),
                            LastName = ToDbString(a.LastName),
                            NickName = ToDbString(a.NickName),
                            Visible = a.Visible
                        };
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertAuthorSynonym(DbManager db, AuthorSynonym synonym) {
            insertAuthorSynonymQuery(db, synonym);
        }

        /// <summary>
        /// Copies document-author rows unchanged; the Экслибрис rewrite happens in
        /// insertDocumentAuthorQuery on the way in.
        /// </summary>
        private IEnumerable<DocumentAuthor> GetDocumentAuthor(DbManager db) {
            var table = from author in db.GetTable<DocumentAuthor>()
                        select new DocumentAuthor { AuthorId = author.AuthorId, Document = author.Document };
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertDocumentAuthor(DbManager db, DocumentAuthor author) {
            insertDocumentAuthorQuery(db, author);
        }

        /// <summary>
        /// Copies translators with AuthorId, normalised name parts and unchanged EMail and
        /// Homepage.
        /// </summary>
        private IEnumerable<Translator> GetTranslator(DbManager db) {
            var table = from t in db.GetTable<Translator>()
                        select new Translator {
                            AuthorId = t.AuthorId,
                            FirstName = ToDbString(t.FirstName),
                            MiddleName = ToDbString(t.MiddleName),
                            LastName = ToDbString(t.LastName),
                            NickName = ToDbString(t.NickName),
                            EMail = t.EMail,
                            Homepage = t.Homepage
                        };
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertTranslator(DbManager db, Translator translator) {
            insertTranslatorQuery(db, translator);
        }

        /// <summary>
        /// Runs against the target and empties both genre tables before they are refilled. Genres
        /// are deleted first because each one points at a group through GroupId.
        /// </summary>
        private void CleanGenreTables(DbManager db, object dummy) {
            db.GetTable<GenreInfo>().Delete();
            db.GetTable<GenreGroup>().Delete();
        }

        /// <summary>
        /// Trims group ids on read, so padded source values match the trimmed ids used elsewhere.
        /// </summary>
        private IEnumerable<GenreGroup> GetGenreGroup(DbManager db) {
            foreach (GenreGroup group in from r in db.GetTable<GenreGroup>()
                                         select new GenreGroup {
                                             Id = r.Id.Trim(),
                                             EnName = r.EnName,
                                             RuName = r.RuName
                                         }) {
                    yield return group;
                }
        }

        private void InsertGenreGroup(DbManager db, GenreGroup group) {
            insertGenreGroupQuery(db, group);
        }

        /// <summary>
        /// Trims each genre's Name and GroupId, so a genre with group "sf   " links to the group
        /// stored as "sf".
        /// </summary>
        private IEnumerable<GenreInfo> GetGenre(DbManager db) {
            foreach (GenreInfo genre in from r in db.GetTable<GenreInfo>()
                                        select new GenreInfo {
                                            Name = r.Name.Trim(),
                                            GroupId = r.GroupId.Trim(),
                                            RuDescription = r.RuDescription,
                                            EnDescription = r.EnDescription
                                        }) {
                    yield return genre;
                }
        }

        private void InsertGenre(DbManager db, GenreInfo genre) {
            insertGenreQuery(db, genre);
        }

        [Table(Name = "SEQUENCES")]
        private sealed class SQLiteSequence : SequenceInfo {
            [Column(Name = "SOURCEID", CanBeNull = true)]
            public int? SourceId { get; set; }
        }

        [Table(Name = "SEQUENCES_MAPPING")]
        private class SequencesMapping {
            [Column(Name = "SEQUENCEID")]
            public int SequenceId { get; set; }

            [Column(Name = "SOURCEID")]
            public int? SourceId { get; set; }
        }

        /// <summary>
        /// Left-joins each sequence to SEQUENCES_MAPPING on SOURCEID. A mapped row takes the
        /// mapping's SequenceId and an unmapped row keeps its own SOURCEID, so SOURCEID 7 with
        /// mapping 12 gives Id 12, 7 with no mapping gives 7, and a null with no mapping gives 0.
        /// </summary>
        private IEnumerable<SQLiteSequence> GetSequence(DbManager db) {
            var table = from sequence in db.GetTable<SQLiteSequence>()
                        join map in db.GetTable<SequencesMapping>() on sequence.SourceId equals map.SourceId into seqMapping
                        from sm in seqMapping.DefaultIfEmpty()
                        select new { Sequence = sequence, Id = sm == null ? sequence.SourceId : sm.SequenceId } ;
            foreach (var item in from r in table select r) {
                yield return new SQLiteSequence {
                    Id = item.Id.GetValueOrDefault(),
                    SourceId = item.Sequence.SourceId,
                    Name = ToDbString(item.Sequence.Name)
                };
            }
        }

        private void InsertSequence(DbManager db, SQLiteSequence sequence) {
            insertSequenceQuery(db, sequence);
        }

        [Table(Name="BOOK_MAPPING")]
        private class BookMapping {
            [Column(Name = "BOOKID")]
            public int BookId { get; set; }

            [Column(Name = "SOURCEID")]
            public int? SourceId { get; set; }
        }

        /// <summary>
        /// The BOOK columns the conversion copies that the BookInfo entity does not map.
        /// </summary>
        private abstract class BookRecord : BookInfo {
            public bool IsGenreChecked { get; set; }
            public string Filename { get; set; }
            public long? Filesize { get; set; }
            public string Title { get; set; }
            public string SerName { get; set; }
            public int? SerNo { get; set; }
            public string Folder { get; set; }
            public string Description { get; set; }
            public int? CodePage { get; set; }
            public string Deleted { get; set; }
            public bool? Local { get; set; }
            public int? LibId { get; set; }
            public DateTime? ArchiveDate { get; set; }
            public string ArchiveFileName { get; set; }
            public int? Grade { get; set; }
            public string MD5 { get; set; }
            public string Review { get; set; }
            public string Annotations { get; set; }
            public string FirstAuthorLastName { get; set; }
            public string FirstAuthorFirstName { get; set; }
            public string FirstAuthorMiddleName { get; set; }
            public string FirstSequenceName { get; set; }
            public string KeyWords { get; set; }
            public int? FileType { get; set; }
        }

        [Table(Name = "BOOK")]
        private sealed class SQLiteBook : BookRecord {
            [Column(Name = "SOURCEID", CanBeNull = true)]
            public int? SourceId { get; set; }
        }

        [Table(Name = "BOOK")]
        private sealed class Book : BookRecord {
            [MapIgnore]
            public int? SourceId { get; set; }
        }

        /// <summary>
        /// Inner-joins source books to BOOK_MAPPING on SOURCEID and yields a Book whose BookId is
        /// the mapped id; books without a mapping row are skipped. Every string column goes through
        /// ToDbString.
        /// </summary>
        private IEnumerable<Book> GetBook(DbManager db) {
            var table = from book in db.GetTable<SQLiteBook>()
                        join map in db.GetTable<BookMapping>() on book.SourceId equals map.SourceId
                        select new { Book = book, Id = map.BookId };
            foreach (var item in from r in table select r) {
                yield return new Book {
                    BookId = item.Id,
                    SourceId = item.Book.SourceId,
                    IsGenreChecked = item.Book.IsGenreChecked,
                    Filename = ToDbString(item.Book.Filename),
                    Path = ToDbString(item.Book.Path),
                    Filesize = item.Book.Filesize,
                    Title = ToDbString(item.Book.Title),
                    SerName = ToDbString(item.Book.SerName),
                    SerNo = item.Book.SerNo,
                    Folder = ToDbString(item.Book.Folder),
                    Date = item.Book.Date,
                    Description = ToDbString(item.Book.Description),
                    CodePage = item.Book.CodePage,
                    Deleted = ToDbString(item.Book.Deleted),
                    Local = item.Book.Local,
                    LibId = item.Book.LibId,
                    Lang = ToDbString(item.Book.Lang),
                    ArchiveDate = item.Book.ArchiveDate,
                    ArchiveFileName = ToDbString(item.Book.ArchiveFileName),
                    Userid = item.Book.Userid,
                    Grade = item.Book.Grade,
                    MD5 = ToDbString(item.Book.MD5),
                    Review = ToDbString(item.Book.Review),
                    Text = item.Book.Text,
                    Annotations = ToDbString(item.Book.Annotations),
                    FirstAuthorLastName = ToDbString(item.Book.FirstAuthorLastName),
                    FirstAuthorFirstName = ToDbString(item.Book.FirstAuthorFirstName),
                    FirstAuthorMiddleName = ToDbString(item.Book.FirstAuthorMiddleName),
                    FirstSequenceName = ToDbString(item.Book.FirstSequenceName),
                    KeyWords = ToDbString(item.Book.KeyWords),
                    Coverpage = item.Book.Coverpage,
                    FileType = item.Book.FileType
                };
            }
        }

        private void InsertBook(DbManager db, Book bookInfo) {
            insertBookQuery(db, bookInfo);
        }

        /// <summary>
        /// Copies book-author pairs as they are; InsertBookAuthor passes the two ids to the
        /// compiled insert.
        /// </summary>
        private IEnumerable<BookAuthor> GetBookAuthor(DbManager db) {
            var table = from x in db.GetTable<BookAuthor>()
                        select new BookAuthor { AuthorId = x.AuthorId, BookId = x.BookId };
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertBookAuthor(DbManager db, BookAuthor bookAuthor) {
            insertBookAuthorQuery(db, bookAuthor.BookId, bookAuthor.AuthorId);
        }

        /// <summary>
        /// Trims GenreId so book-genre links match the trimmed genre names inserted earlier.
        /// </summary>
        private IEnumerable<BookGenre> GetBookGenre(DbManager db) {
            var table = from x in db.GetTable<BookGenre>()
                        select new BookGenre {
                            GenreId = x.GenreId.Trim(),
                            BookId = x.BookId
                        };
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertBookGenre(DbManager db, BookGenre bookGenre) {
            insertBookGenreQuery(db, bookGenre.BookId, bookGenre.GenreId);
        }

        /// <summary>
        /// Reads book-series links with their numbers. In compatibility mode the query is replaced
        /// by one that leaves SequenceNumber unset; the first query is never run because LINQ
        /// queries run only when enumerated.
        /// </summary>
        private IEnumerable<BookSequence> GetBookSequence(DbManager db) {
            var table = from x in db.GetTable<BookSequence>()
                        select new BookSequence {
                            SequenceId = x.SequenceId,
                            BookId = x.BookId,
                            SequenceNumber = x.SequenceNumber
                        };
            if(infoProvider.IsCompatibilityMode) {
                table = from x in db.GetTable<BookSequence>()
                        select new BookSequence {
                            SequenceId = x.SequenceId,
                            BookId = x.BookId
                        };
            }
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertBookSequence(DbManager db, BookSequence bookSequence) {
            insertBookSequenceQuery(db, bookSequence.BookId, bookSequence.SequenceId, bookSequence.SequenceNumber);
        }

        /// <summary>
        /// Copies book-document-author pairs unchanged.
        /// </summary>
        private IEnumerable<BookDocAuthor> GetBookDocAuthor(DbManager db) {
            var table = from x in db.GetTable<BookDocAuthor>()
                        select new BookDocAuthor {
                            AuthorId = x.AuthorId,
                            BookId = x.BookId
                        };
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertBookDocAuthor(DbManager db, BookDocAuthor author) {
            insertBookDocAuthorQuery(db, author.BookId, author.AuthorId);
        }

        /// <summary>
        /// Copies book-translator pairs unchanged.
        /// </summary>
        private IEnumerable<BookTranslator> GetBookTranslator(DbManager db) {
            var table = from x in db.GetTable<BookTranslator>()
                        select new BookTranslator {
                            AuthorId = x.AuthorId,
                            BookId = x.BookId
                        };
            foreach (var item in table) {
                yield return item;
            }
        }

        private void InsertBookTranslator(DbManager db, BookTranslator translator) {
            insertBookTranslatorQuery(db, translator.BookId, translator.AuthorId);
        }

        /// <summary>
        /// Reads whole source history rows; insertHistoryQuery writes only their Date.
        /// </summary>
        private IEnumerable<History> GetHistory(DbManager db) {
            foreach (var item in from history in db.GetTable<History>()
                                 select history) {
                yield return item;
            }
        }

        private void InsertHistory(DbManager db, History history) {
            insertHistoryQuery(db, history);
        }

        /// <summary>
        /// Reads whole to-read rows; insertToReadQuery writes only their Date.
        /// </summary>
        private IEnumerable<ToRead> GetToRead(DbManager db) {
            foreach (var item in from toRead in db.GetTable<ToRead>()
                                 select toRead) {
                yield return item;
            }
        }

        private void InsertToRead(DbManager db, ToRead toRead) {
            insertToReadQuery(db, toRead);
        }

        /// <summary>
        /// Reads grades as they are. In compatibility mode each grade takes its UserId from the
        /// owning book's Userid through an inner join, so a grade whose book is missing is dropped.
        /// </summary>
        private IEnumerable<Grade> GetGrade(DbManager db) {
            var table = db.GetTable<Grade>().Select(x => x);
            if(infoProvider.IsCompatibilityMode) {
                table = from grade in db.GetTable<Grade>()
                        join book in db.GetTable<Book>() on grade.BookId equals book.BookId
                        select new Grade {
                            BookId = grade.BookId,
                            Score = grade.Score,
                            UserId = (int)book.Userid
                        };
            }
            foreach (var item in from grade in table
                                 select grade) {
                yield return item;
            }
        }

        private void InsertGrade(DbManager db, Grade grade) {
            insertGradeQuery(db, grade);
        }

        /// <summary>
        /// Copies citations with book, user, date and text.
        /// </summary>
        private IEnumerable<Citation> GetCitation(DbManager db) {
            foreach (var item in from citation in db.GetTable<Citation>()
                                 select new Citation {
                                     BookId = citation.BookId,
                                     UserId = citation.UserId,
                                     Date = citation.Date,
                                     Text = citation.Text
                                 }) {
                yield return item;
            }
        }

        private void InsertCitation(DbManager db, Citation citation) {
            insertCitationQuery(db, citation);
        }

        /// <summary>
        /// Copies notes with book, user, date and text.
        /// </summary>
        private IEnumerable<Notes> GetNote(DbManager db) {
            foreach (var item in from note in db.GetTable<Notes>()
                                 select new Notes {
                                     BookId = note.BookId,
                                     UserId = note.UserId,
                                     Date = note.Date,
                                     Text = note.Text
                                 }) {
                yield return item;
            }
        }

        private void InsertNote(DbManager db, Notes note) {
            insertNoteQuery(db, note);
        }

        /// <summary>
        /// Yields nothing when the source schema has no collection info table. When it lacks the
        /// last-book-id column, it projects only the four columns that exist, so the generated
        /// SELECT does not name the missing one.
        /// </summary>
        private IEnumerable<CollectionInfo> GetCollectionInfo(DbManager db) {
            var schemaVersion = connectionProvider.SchemaVersion;
            if (schemaVersion.HasCollectionInfoTable) {
                var table = from info in db.GetTable<CollectionInfo>()
                            select info;
                if (!schemaVersion.HasLastBookIdColumn) {
                    table = from info in db.GetTable<CollectionInfo>()
                            select new CollectionInfo {
                                DatabaseId = info.DatabaseId,
                                CollectionId = info.CollectionId,
                                UpdateUrl = info.UpdateUrl,
                                Version = info.Version
                            };
                }
                foreach (CollectionInfo item in from info in table
                                                select info) {
                    yield return item;
                }
            }
        }

        private void InsertCollectionInfo(DbManager db, CollectionInfo info) {
            insertCollectionInfoQuery(db, info);
        }

        /// <summary>
        /// Carries one source blob to the insert step: the book id, the file extension (empty for
        /// covers), the open source stream and its byte length, which sizes the preallocated target
        /// blob.
        /// </summary>
        private struct BookContent {
            private readonly int bookId;
            private readonly string extension;
            private readonly Stream content;
            private readonly int blobSize;

            public BookContent(int bookId, string extension, Stream content, int blobSize) {
                this.bookId = bookId;
                this.extension = extension;
                this.content = content;
                this.blobSize = blobSize;
            }

            public int BookId {
                get { return bookId; }
            }

            public string Extension {
                get { return extension; }
            }

            public Stream Content {
                get { return content; }
            }

            public int BlobSize {
                get { return blobSize; }
            }
        }

        /// <summary>
        /// Reads book text with a raw Firebird command so each TEXT blob can be taken as a stream.
        /// Columns are 0 BOOKID, 1 byte length from OCTET_LENGTH, 2 TEXT and 3 EXT.
        /// </summary>
        private IEnumerable<BookContent> GetBookContent(DbManager db) {
            using(var command = db.Connection.CreateCommand()) {
                command.CommandText = "SELECT BOOKID, OCTET_LENGTH(TEXT), TEXT, EXT FROM BOOK";
                command.CommandType = CommandType.Text;

                using(FbDataReader reader = (FbDataReader)command.ExecuteReader()) {
                    while(reader.Read()) {
                        // Rows with no text or no extension are skipped.
                        if(!reader.IsDBNull(2) && !reader.IsDBNull(3)) {
                            int bookId = reader.GetInt32(0);
                            int blobSize = reader.GetInt32(1);
                            string extension = reader.GetString(3);

                            // Zero-length blobs are skipped as well, so every yielded item has a
                            // positive size for zeroblob.
                            if(blobSize > 0) {
                                Stream blob = reader.GetStream(2);
                                yield return new BookContent(bookId, extension, blob, blobSize);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stands for SQLite's zeroblob(n) inside LINQ expressions and is translated to SQL with
        /// its one argument. Called directly in .NET code, it only throws.
        /// </summary>
        [CLSCompliant(false), SqlFunction("zeroblob", ServerSideOnly = true, ArgIndices = new[] { 0 })]
        private static byte[] ZeroBlob(int length) {
            throw new LinqException("The 'ZeroBlob' can be used on server side only.");
        }

        /// <summary>
        /// Stores one book's text in BOOK_STORAGE. It first inserts a row holding a zero-filled
        /// blob of the exact size, then streams the source bytes into it, because SQLite
        /// incremental blob I/O cannot change a blob's length. A database error while writing
        /// removes the row and files the book under "Books with import errors".
        /// </summary>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        private void InsertBookContent(DbManager db, BookContent content) {
            // An empty extension returns at once, before the try, so no storage row is written for
            // it.
            if (string.IsNullOrEmpty(content.Extension)) return;
            
            Stream blob = content.Content;
            try {
                // The new row's identity becomes the rowid for the blob handle opened below.
                object id = db.GetTable<BookStorage>()
                    .InsertWithIdentity(() => new BookStorage {
                        BookId = content.BookId,
                        Ext = content.Extension,
                        Text = ZeroBlob(content.BlobSize)
                    });
                
                try {
                    // Opens BOOK_STORAGE.TEXT of the new row for read-write incremental I/O on the
                    // same target connection and transaction.
                    using (SQLiteBlob sqlBlob = new SQLiteBlob((SQLiteConnection) db.Connection, "BOOK_STORAGE", "TEXT", System.Convert.ToInt64(id),
                        SQLiteBlobAccess.ReadWrite)) {
                            // Copies in 32 KB chunks, so a 100,000-byte book is written as three
                            // 32,768-byte chunks followed by 1,696 bytes.
                            byte[] data = new byte[32768];
                            int count;
                            while ((count = blob.Read(data, 0, data.Length)) > 0) {
                                sqlBlob.Write(data, 0, count);
                            }
                        }
                } catch (DbException) {
                    // delete storage info
                    db.GetTable<BookStorage>()
                        .Where(x => (x.BookId == content.BookId && x.Ext == content.Extension))
                        .Delete();

                    // add the book to the error collection
                    if(!bookErrorsCollection.HasValue) {
                        // Double-checked lazy lookup: the outer test skips the lock once the id is
                        // known, and the inner test keeps a second caller from creating a
                        // duplicate collection.
                        lock(bookCollectionLock) {
                            if(!bookErrorsCollection.HasValue) {
                                // Reuses a collection of that name if one exists, otherwise
                                // appends one through GetBookCollectionId.
                                bookErrorsCollection = GetBookCollectionId(db, "Books with import errors");
                            }
                        }
                    }
                    // Links the failed book into the error collection for the current user, after
                    // the partly written storage row has been deleted.
                    db.GetTable<BookCollectionsTable>()
                        .Insert(() => new BookCollectionsTable {
                            CollectionId = bookErrorsCollection.GetValueOrDefault(),
                            BookId = content.BookId,
                            UserId = userInfoProvider.CurrentUserId
                        });
                }
            } finally {
                // The source stream is closed after every insert attempt, successful or not.
                blob.Close();
            }
        }

        /// <summary>
        /// Reads cover images with a raw Firebird command, skipping null and zero-length COVERPAGE
        /// values. Columns are 0 BOOKID, 1 byte length and 2 COVERPAGE, and the extension is passed
        /// as empty.
        /// </summary>
        private IEnumerable<BookContent> GetBookCoverpage(DbManager db) {
            using(var command = db.Connection.CreateCommand()) {
                command.CommandText = "SELECT BOOKID, OCTET_LENGTH(COVERPAGE), COVERPAGE FROM BOOK";
                command.CommandType = CommandType.Text;

                using(FbDataReader reader = (FbDataReader)command.ExecuteReader()) {
                    while(reader.Read()) {
                        if(!reader.IsDBNull(2)) {
                            int bookId = reader.GetInt32(0);
                            int blobSize = reader.GetInt32(1);

                            if(blobSize > 0) {
                                Stream blob = reader.GetStream(2);
                                yield return new BookContent(bookId, string.Empty, blob, blobSize);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one cover into the target book row. COVERPAGE is first set to a zero-filled blob
        /// of the right size and then filled through incremental I/O. A database error resets
        /// COVERPAGE to null and files the book under "Books with book cover errors".
        /// </summary>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        private void InsertBookCoverpage(DbManager db, BookContent content) {
            Stream blob = content.Content;

            try {
                // Sizes the target COVERPAGE by the source byte length; the number of updated rows
                // is not checked.
                var table = (from book in db.GetTable<Book>()
                             where book.BookId == content.BookId
                             select book).Update(x => new Book { Coverpage = ZeroBlob(content.BlobSize) });

                try {
                    // Opens BOOK.COVERPAGE by rowid, using the book id as that rowid.
                    using(SQLiteBlob sqlBlob = new SQLiteBlob((SQLiteConnection)db.Connection, "BOOK", "COVERPAGE", content.BookId,
                        SQLiteBlobAccess.ReadWrite)) {
                        // Same 32 KB chunked copy as for book text.
                        byte[] data = new byte[32768];
                        int count;
                        while((count = blob.Read(data, 0, data.Length)) > 0) {
                            sqlBlob.Write(data, 0, count);
                        }
                    }
                } catch (DbException) {
                    // clear coverpage content

                    (from book in db.GetTable<Book>()
                     where book.BookId == content.BookId
                     select book).Update(x => new Book { Coverpage = null });

                    // add the book to the error collection
                    if(!coverErrorsCollection.HasValue) {
                        // Same double-checked lazy lookup as for book errors, under the same lock.
                        lock(bookCollectionLock) {
                            if(!coverErrorsCollection.HasValue) {
                                coverErrorsCollection = GetBookCollectionId(db, "Books with book cover errors");
                            }
                        }
                    }
                    // Links the book whose cover failed into the cover error collection for the
                    // current user.
                    db.GetTable<BookCollectionsTable>()
                        .Insert(() => new BookCollectionsTable {
                            CollectionId = coverErrorsCollection.GetValueOrDefault(),
                            BookId = content.BookId,
                            UserId = userInfoProvider.CurrentUserId
                        });
                }

            } finally {
                // The source cover stream is closed on every path once the update has been tried.
                blob.Close();
            }
        }

        /// <summary>
        /// Runs SQLite's ANALYZE on the finished target so its query planner has fresh statistics.
        /// </summary>
        private void UpdateStatistics(DbManager db, object dummy) {
            db.SetCommand("ANALYZE").ExecuteNonQuery();
        }

        [Table(Name = "COLLECTION")]
        private sealed class BookCollectionTable {
            [Column(Name = "COLLECTIONID"), PrimaryKey] public int CollectionId { get; set; }
            [Column(Name = "PARENTID")] public int? ParentId { get; set; }
            [Column(Name = "NAME")] public string Name { get; set; }
            [Column(Name = "TYPE")] public int Type { get; set; }
            [Column(Name = "FILTER")] public string Filter { get; set; }
            [Column(Name = "LFT")] public int Left { get; set; }
            [Column(Name = "RGT")] public int Right { get; set; }
            [Column(Name = "UID")] public Guid? UId { get; set; }
        }

        [Table(Name = "BOOK_COLLECTION")]
        internal class BookCollectionsTable {
            [Column(Name = "COLLECTIONID")] public int CollectionId { get; set; }
            [Column(Name = "BOOKID")] public int BookId { get; set; }
            [Column(Name = "USERID")] public int UserId { get; set; }
        }

        /// <summary>
        /// The id of the collection with this name; one is added after the top-level collections
        /// when there is none.
        /// </summary>
        private static int GetBookCollectionId(DbManager db, string name) {
            // An existing collection with the exact name is reused, so repeated failures share one
            // collection.
            BookCollectionTable collection = db.GetTable<BookCollectionTable>().FirstOrDefault(x => x.Name == name);
            if (collection != null) return collection.CollectionId;

            // The new collection goes after the largest RGT. With a maximum RGT of 10 it gets LFT
            // 11 and RGT 12, and on an empty table the missing maximum counts as 0, giving 1 and
            // 2.
            int right = db.GetTable<BookCollectionTable>().Max(x => (int?)x.Right).GetValueOrDefault();
            return System.Convert.ToInt32(db.GetTable<BookCollectionTable>()
                .InsertWithIdentity(() => new BookCollectionTable { Name = name, Type = 1, Left = right + 1, Right = right + 2 }));
        }

        /// <summary>
        /// Returns the file name part of the source Firebird connection's Database setting, so a
        /// database path ending in lib.fdb gives "lib.fdb". It returns "" when there is no
        /// connection string or no Database value.
        /// </summary>
        private static string GetDatabaseFileName(IConnectionProvider connectionProvider) {
            if(!string.IsNullOrEmpty(connectionProvider.ConnectionString)) {
                FbConnectionStringBuilder connectionString = new FbConnectionStringBuilder(connectionProvider.ConnectionString);

                if(!string.IsNullOrEmpty(connectionString.Database)) {
                    return Path.GetFileName(connectionString.Database);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Settings passed to CreateDatabase for the new file, filled in Execute from the source's
        /// database info.
        /// </summary>
        private class CreateOptions : ICreateDbOptions {
            public string MountPoint { get; set; }

            public string NamingPattern { get; set; }

            public int WorkMode { get; set; }

            public string DatabaseId { get; set; }
        }

        /// <summary>
        /// Asks for the output file, then runs the whole conversion on a background task while the
        /// progress dialog is shown. A continuation on the UI thread reports failure, or offers to
        /// open the new file after a completed, uncancelled run.
        /// </summary>
        public override void Execute(object parameter) {
            VistaSaveFileDialog fileDialog = new VistaSaveFileDialog {
                Title = "Collection file",
                Filter = "Fb2Library Files (*.fbl)|*.fbl|All Files|*.*",
                OverwritePrompt = true,
                DefaultExt = ".fbl"
            };

            // The dialog starts with the source name and an .fbl extension, so "lib.fdb" is
            // offered as "lib.fbl".
            string currentDbFileName = GetDatabaseFileName(connectionProvider);

            if(! string.IsNullOrEmpty(currentDbFileName)) {
                fileDialog.FileName = Path.ChangeExtension(currentDbFileName, ".fbl");
            }

            // A dismissed dialog gives null or false, and nothing is converted.
            if(fileDialog.ShowDialog(mainWindow).GetValueOrDefault()) {
                IProgressMonitorDialog progressMonitorDialog = objectFactory.Create<IProgressMonitorDialog>();
                // The parent task spans 100 units, which the registered steps share through their
                // 100 / actions.Count weights.
                ITaskToken token = progressMonitorDialog.BeginTask("Convert database", 100, true);
                // Captured here on the UI thread so the continuation can close the progress dialog
                // and show result dialogs.
                TaskScheduler taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                CancellationTokenSource tokenSource = new CancellationTokenSource();
                // Cancelling from the progress dialog cancels the outer task if it has not started
                // yet.
                token.TaskCanceled += (o, args) => { tokenSource.Cancel(); };
                
                IConnectionFactory connectionFactory = factoryProvider.GetConnectionFactory("SQLite");

                // All database work runs off the UI thread. The source connection stays open for
                // the whole run, and the steps run one after another inside it.
                Task task = Task.Factory.StartNew(() => {

                    using (DbManager db = new DbManager(connectionProvider.DataProvider, connectionProvider.ConnectionString)) {
                        // Needs at least one DatabaseInfo row; First throws on an empty table,
                        // which faults the task and leads to the error box.
                        DatabaseInfo dbInfo = db.GetTable<DatabaseInfo>().First();
                        // The new file gets a fresh database id, with the naming pattern, mount
                        // point and work mode copied from the source.
                        CreateOptions options = new CreateOptions {
                            DatabaseId = Guid.NewGuid().ToString(),
                            NamingPattern = dbInfo.NamingPattern,
                            MountPoint = dbInfo.MountPoint,
                            WorkMode = dbInfo.WorkMode
                        };
                        connectionFactory.CreateDatabase(fileDialog.FileName, options);

                        // Opens a provider on the created file; every target connection used by
                        // the steps is built from it.
                        IConnectionProviderFactory providerFactory = connectionFactory.CreateFactory(fileDialog.FileName);
                        IConnectionProvider provider = providerFactory.CreateProvider();

                        AbstractMigrator migrator = provider.CreateMigrator();
                        // The freshly created file is upgraded to the current schema before
                        // anything is written into it.
                        if (migrator.GetPendingMigrations().Any())
                            migrator.Upgrade();

                        // Resets the stored statistics of every source index before they are read
                        // back below.
                        db.SetCommand("UPDATE RDB$INDICES SET RDB$STATISTICS = -1").ExecuteNonQuery();

                        // Lists each user table (relation id 128 or more, not a view) with an
                        // estimated row count taken from its primary-key index selectivity.
                        // Firebird stores selectivity as the reciprocal of the distinct key count,
                        // so 0.0001 gives 10,000. A table without a primary key gets null, and a
                        // selectivity of 0 gives 0.
                        string query = @"
                            SELECT TRIM(RDB$RELATIONS.RDB$RELATION_NAME),
                            CASE 
                            WHEN RDB$INDICES.RDB$STATISTICS = 0 THEN 0 
                            ELSE CAST(1 / RDB$INDICES.RDB$STATISTICS AS INTEGER) 
                            END 
                            FROM RDB$RELATIONS 
                            LEFT JOIN RDB$RELATION_CONSTRAINTS ON RDB$RELATIONS.RDB$RELATION_NAME = RDB$RELATION_CONSTRAINTS.RDB$RELATION_NAME AND RDB$CONSTRAINT_TYPE = 'PRIMARY KEY'
                            LEFT JOIN RDB$INDICES ON RDB$RELATION_CONSTRAINTS.RDB$INDEX_NAME = RDB$INDICES.RDB$INDEX_NAME 
                            WHERE RDB$VIEW_BLR IS NULL AND RDB$RELATION_ID >= 128 
                            ORDER BY 1;";

                        // Keys are the trimmed table names from column 0, values the counts from
                        // column 1; GetRecordCount reads them by name.
                        var dict = db.SetCommand(query).ExecuteScalarDictionary<string, int?>(0, 1);
                        // Clears steps left from an earlier run of this command before the new
                        // list is registered.
                        actions.Clear();
                        // Registration order is run order: each table is cleaned before it is
                        // refilled, authors, genres and sequences go in before books, books before
                        // covers, and covers before the link tables.
                        Convert(token, "Clean the user table", 1,
                            GetDummy, CleanUserTable);
                        BatchConvert(token, "Convert the user table", GetRecordCount(dict, "USER"), GetUser, InsertUser);
                        BatchConvert(token, "Convert the author table", GetRecordCount(dict, "AUTOR"), GetAuthor, InsertAuthor);
                        BatchConvert(token, "Convert the author synonym table", GetRecordCount(dict, "AUTOR_SYNONIMS"), GetAuthorSynonym,
                            InsertAuthorSynonym);
                        BatchConvert(token, "Convert the document author table", GetRecordCount(dict, "DOCAUTHOR"), GetDocumentAuthor,
                            InsertDocumentAuthor);
                        BatchConvert(token, "Convert the translator table", GetRecordCount(dict, "TRANSLATE"), GetTranslator,
                            InsertTranslator);
                        Convert(token, "Clean the genre tables", 1,
                            GetDummy, CleanGenreTables);
                        BatchConvert(token, "Convert the genre group table", GetRecordCount(dict, "GRGENRE"), GetGenreGroup, InsertGenreGroup);
                        BatchConvert(token, "Convert the genre table", GetRecordCount(dict, "GENRE"), GetGenre, InsertGenre);
                        BatchConvert(token, "Convert the sequence table", GetRecordCount(dict, "SEQUENCES"), GetSequence, InsertSequence);
                        BatchConvert(token, "Convert the book table", GetRecordCount(dict, "BOOK"), GetBook, InsertBook);
                        // Runs after the book table step because it updates book rows that must
                        // already exist in the target.
                        Convert(token, "Copy book covers", GetRecordCount(dict, "BOOK"), GetBookCoverpage, InsertBookCoverpage);
                        BatchConvert(token, "Convert the book authors table", GetRecordCount(dict, "BOOK_AUTOR"), GetBookAuthor, InsertBookAuthor);
                        BatchConvert(token, "Convert the book genres table", GetRecordCount(dict, "BOOK_GENRE"), GetBookGenre, InsertBookGenre);
                        BatchConvert(token, "Convert the book series table", GetRecordCount(dict, "BOOK_SEQUENCE"), GetBookSequence, InsertBookSequence);
                        BatchConvert(token, "Convert the book document author table", GetRecordCount(dict, "BOOK_DOCAUTOR"), GetBookDocAuthor, InsertBookDocAuthor);
                        BatchConvert(token, "Convert the book translator table", GetRecordCount(dict, "BOOK_TRANSLATE"), GetBookTranslator, InsertBookTranslator);
                        BatchConvert(token, "Convert the history table", GetRecordCount(dict, "HISTORY"), GetHistory, InsertHistory);
                        BatchConvert(token, "Convert the to read table", GetRecordCount(dict, "TOREAD"), GetToRead, InsertToRead);
                        BatchConvert(token, "Convert the grade table", GetRecordCount(dict, "GRADE"), GetGrade, InsertGrade);
                        BatchConvert(token, "Convert the citation table", GetRecordCount(dict, "CITATE"), GetCitation, InsertCitation);
                        BatchConvert(token, "Convert the note table", GetRecordCount(dict, "NOTES"), GetNote, InsertNote);
                        BatchConvert(token, "Convert the collection info table", GetRecordCount(dict, "COLLECTIONINFO"), GetCollectionInfo, InsertCollectionInfo);
                        // Work mode 0 keeps the book files in the database (WorkModeToTextConverter).
                        if (infoProvider.WorkMode == 0) {
                            Convert(token, "Copy the book content table", GetRecordCount(dict, "BOOK"), GetBookContent, InsertBookContent);
                        }
                        // ANALYZE is registered last, so it runs after every table and blob has
                        // been written.
                        Convert(token, "Update statistics", 1,
                            GetDummy, UpdateStatistics);

                        // Runs every registered step; a failing step throws out of here and faults
                        // the task.
                        Convert(token, db, provider);
                    }

                }, tokenSource.Token);
                // Runs on the captured UI scheduler whatever the outcome: completed, faulted or
                // cancelled.
                task.ContinueWith(x => {
                    TimeSpan elapsed = TimeSpan.Zero;
                    // Elapsed time is shown only when the token exposes it; otherwise it stays
                    // zero.
                    var status = token as IProgessStatus;
                    if (status != null) {
                        elapsed = status.TimeElapsed;
                    }
                    // The progress token is ended and the dialog closed before any result dialog
                    // appears.
                    token.EndTask();
                    progressMonitorDialog.Close();

                    // Every inner exception is flattened into the expandable details of the error
                    // box.
                    if(x.IsFaulted && x.Exception != null) {
                        new ErrorBox {
                            Title = "Fb2Library",
                            Header = "Database conversion failed",
                            Content = "The database conversion failed due to an unexpected error.",
                            Owner = mainWindow,
                            ExpansionContent = x.Exception.Flatten().ToString()
                        }.Show();
                    } else {
                        // A cancelled run, whether the task itself was cancelled or a step
                        // cancelled it, shows no dialog.
                        if(x.Status == TaskStatus.RanToCompletion && !token.CancellationPending) {
                            TaskDialog dialog = new TaskDialog {
                                Title = "Fb2Library",
                                Header = "Conversion successfully completed",
                                Content = string.Format(
                                    "The database conversion has been successfully completed.\n\nElapsed time: {0}\n\nWould you like to open the result file now?", elapsed),
                                MainIcon = TaskDialogIconConverter.ConvertFrom(TaskDialogIcon.Information),
                                Owner = mainWindow,
                                Buttons = {
                                    new TaskDialogButtonData(TaskDialogButtons.Yes, true),
                                    new TaskDialogButtonData(TaskDialogButtons.No)
                                }
                            };
                        
                            dialog.Show();

                            if(dialog.Result.StandardButton == TaskDialogButtons.Yes) {
                                // Opening the result goes through the same SQLite factory that
                                // created the file.
                                factoryProvider.OpenDatabaseFile(connectionFactory, fileDialog.FileName);
                            }
                        }

                    }
                }, taskScheduler);
                // The progress dialog is shown only after the task and its continuation are in
                // place.
                progressMonitorDialog.Show();
            }
        }

        /// <summary>
        /// The command can run at any time; the state of the source is not checked here.
        /// </summary>
        public override bool CanExecute(object parameter) {
            return true;
        }
    }
}
