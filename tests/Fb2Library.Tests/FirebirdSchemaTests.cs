using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using BLToolkit.Data;
using BLToolkit.Data.Linq;
using Fb2Library.Data.Migrations;
using Fb2Library.Dialogs;
using Fb2Library.Entities;
using Fb2Library.Httpd.ViewModels;
using Fb2Library.Providers;
using Xunit;

namespace Fb2Library.Tests
{
    /// <summary>
    /// The schema a Firebird library gets when the program creates it (001_Fb2Library/sql/fbSchema_v1_2.sql) against
    /// what the jobs read and write in it.
    /// </summary>
    public class FirebirdSchemaTests
    {
        /// <summary>A new library as LegacyDatabaseFactory creates it, opened as MainWindow.OpenFile opens a file.</summary>
        internal static IConnectionProvider CreateLibrary(string file, FdpCreateDbOptions options)
        {
            CompositionContainer factories = LibraryDatabaseTests.Compose(typeof(LegacyDatabaseFactory), typeof(FirebirdInitialSchema), typeof(DefaultCollectionMigration));
            factories.GetExportedValue<LegacyDatabaseFactory>().CreateDatabase(file, options);
            return LibraryDatabaseTests.FirebirdProvider(factories, file);
        }

        /// <summary>Rows put into the library as they are written (Firebird takes one row an INSERT).</summary>
        internal static void Execute(IConnectionProvider library, params string[] statements)
        {
            using (DbManager db = library.CreateDbManager(library.ConnectionString))
            {
                foreach (string sql in statements)
                    db.SetCommand(sql).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A type of the program's by name: those nested in its pages come only from the types Mono could load (the
        /// pages themselves derive from WPF's).
        /// </summary>
        private static Type ProgramType(string name)
        {
            Type[] types;
            try
            {
                types = typeof(LegacyDatabaseFactory).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }
            return types.Single(t => t != null && t.FullName == name);
        }

        /// <summary>
        /// What the jobs read whole or write on a Firebird library: the book, author, series, genre, mark, label,
        /// user, header and collection entities, editing an author (AUTOR with its photo), the HTTP module's
        /// authors and series catalogs. The README names the mapped entities left out and why.
        /// </summary>
        private static readonly Type[] Entities =
        {
            typeof(BookInfo), typeof(Author), typeof(AuthorSynonym), typeof(Translator), typeof(DocumentAuthor), typeof(Entities.SequenceInfo),
            typeof(BookAuthor), typeof(BookTranslator), typeof(BookDocAuthor), typeof(BookGenre), typeof(BookSequence), typeof(BookStorage),
            typeof(GenreGroup), typeof(GenreInfo), typeof(History), typeof(ToRead), typeof(Grade), typeof(BookLabelInfo), typeof(BookLibFlagInfo),
            typeof(UserInfo), typeof(DatabaseInfo), typeof(SchemaInfo), typeof(CollectionInfo), typeof(BookCollectionTable), typeof(BookCollection2),
            ProgramType("Fb2Library.AuthorInfoView+AuthorInfo"),
            ProgramType("Fb2Library.Models.AuthorInfoViewModel+AuthorInfo"),
            typeof(AuthorViewModel), typeof(BookSerieViewModel),
        };

        /// <summary>
        /// The browse pages' link records, which the pages read by these members only (grouped, joined, asked for a
        /// book); their OnlineBookCount and GROUPID stand in no query.
        /// </summary>
        private static readonly Dictionary<string, string[]> LinkRecords = new Dictionary<string, string[]>
        {
            { "Fb2Library.BooksByAuthors+BookAuthorLink", new[] { "AuthorId", "BookId" } },
            { "Fb2Library.BooksBySeries+BookSequence", new[] { "BookId", "SequenceId" } },
            { "Fb2Library.BooksByGenres+BookGenreRecord", new[] { "BookId", "GenreId" } },
        };

        private static void Read(IQueryable rows)
        {
            foreach (object row in rows)
                break;
        }

        [Fact]
        public void ACreatedLibraryHoldsWhatTheJobsReadAndWrite()
        {
            string file = LibraryDatabaseTests.FirebirdData + "fb2library-test-" + Guid.NewGuid().ToString("N") + ".fdb";
            try
            {
                IConnectionProvider library = CreateLibrary(file, LibraryDatabaseTests.NewLibrary(Guid.NewGuid().ToString()));
                var refused = new List<string>();
                using (DbManager db = library.CreateDbManager(library.ConnectionString))
                {
                    Func<Type, IQueryable> table = t => (IQueryable)typeof(DbManager).GetMethod("GetTable", Type.EmptyTypes).MakeGenericMethod(t).Invoke(db, null);
                    var reads = Entities.ToDictionary(t => t, t => table(t));
                    foreach (KeyValuePair<string, string[]> link in LinkRecords)
                    {
                        Type t = ProgramType(link.Key);
                        ParameterExpression x = Expression.Parameter(t);
                        IQueryable rows = table(t);
                        reads.Add(t, rows.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Select", new[] { t, typeof(object[]) }, rows.Expression,
                            Expression.Quote(Expression.Lambda(Expression.NewArrayInit(typeof(object), link.Value.Select(m => Expression.Convert(Expression.Property(x, m), typeof(object)))), x)))));
                    }
                    foreach (KeyValuePair<Type, IQueryable> read in reads)
                    {
                        try
                        {
                            Read(read.Value);
                        }
                        catch (Exception e)
                        {
                            refused.Add(read.Key.FullName + ": " + e.GetBaseException().Message);
                        }
                    }
                }
                Assert.Empty(refused);
            }
            finally
            {
                LibraryDatabaseTests.DropFirebird(file);
            }
        }

        /// <summary>
        /// The book lists' base query over a created library gives each book the user's marks as the mark commands
        /// write them (MarkAsReadCommand, MarkToReadCommand: their statements are made here, since the commands derive
        /// from WPF's RoutedCommand): a read book, a queued one, one with neither.
        /// </summary>
        [Fact]
        public void TheBookListsShowTheMarksAsTheCommandsWriteThem()
        {
            string file = LibraryDatabaseTests.FirebirdData + "fb2library-test-" + Guid.NewGuid().ToString("N") + ".fdb";
            try
            {
                IConnectionProvider library = CreateLibrary(file, LibraryDatabaseTests.NewLibrary(Guid.NewGuid().ToString()));
                Execute(library, "INSERT INTO Books (BookId, BookTitle) VALUES (1, 'Solaris')", "INSERT INTO Books (BookId, BookTitle) VALUES (2, 'Fiasco')",
                    "INSERT INTO Books (BookId, BookTitle) VALUES (3, 'Eden')");
                using (DbManager db = library.CreateDbManager(library.ConnectionString))
                {
                    db.Into(db.GetTable<History>()).Value(h => h.BookId, 1).Value(h => h.UserId, 3).Value(h => h.Read, true).Value(h => h.DateRead, () => Sql.CurrentTimestamp).Insert();
                    db.Into(db.GetTable<ToRead>()).Value(t => t.BookId, 2).Value(t => t.UserId, 3).Value(t => t.Read, false).Value(t => t.Date, () => Sql.CurrentTimestamp).Insert();

                    List<Models.BookViewModel> books = VirtualFolderViewModel.GetBaseQuery(db, 3).OrderBy(b => b.BookId).ToList();
                    Assert.Equal(new[] { true, false, false }, books.Select(b => b.Readed));
                    Assert.Equal(new[] { false, true, false }, books.Select(b => b.ToRead));
                    Assert.Equal(new[] { 1 }, VirtualFolderViewModel.GetBaseQuery(db, 3).Where(b => b.Readed).Select(b => b.BookId));
                }
            }
            finally
            {
                LibraryDatabaseTests.DropFirebird(file);
            }
        }
    }
}
