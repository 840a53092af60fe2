/*
 * Checks that a smart collection's stored DevExpress criteria filter selects the same books in two
 * ways. One is as dynamic LINQ where text run against SQLite through BLToolkit; the other is in
 * memory through two evaluators. A helper builds a temporary library file, stores the filter in a
 * collection row, reads it back and runs it, so every database test goes through the stored text.
 * Further tests cover list and text comparisons in CriteriaEvaluatorVisitor and DistanceTree's
 * distance search.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Linq.Dynamic;
using BLToolkit.Data;
using BLToolkit.Data.DataProvider;
using BLToolkit.Data.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Xunit;

namespace Fb2Library.Tests
{
    public class FilterTests
    {
        // Shaped like the rows of a smart collection's base query (BookId, BookTitle, AuthorList, Rating).
        [Table(Name = "BOOK_ROWS")]
        public class BookRow
        {
            /// <summary>
            /// Column names differ from property names, so the where text names properties while
            /// the SQL uses the mapped columns.
            /// </summary>
            [Column(Name = "BOOKID")] public int BookId { get; set; }
            [Column(Name = "TITLE")] public string BookTitle { get; set; }
            [Column(Name = "AUTHORS")] public string AuthorList { get; set; }
            [Column(Name = "RATING")] public int? Rating { get; set; }
        }

        // A smart collection's filter as the program stores it: Like, author equality and rating, with And/Or/Not.
        const string StoredFilter = "[BookTitle] Like '%War%' And [AuthorList] = 'Tolstoy' Or Not [Rating] < 3";

        /// <summary>
        /// Against StoredFilter, book 1 fits the title-and-author part and book 3 (rating 4) fits
        /// the negated rating test. Books 2 and 4 have no War in their titles and ratings under 3,
        /// so the expected ids are 1 and 3.
        /// </summary>
        static readonly BookRow[] Books =
        {
            new BookRow { BookId = 1, BookTitle = "War and Peace", AuthorList = "Tolstoy", Rating = 5 },
            new BookRow { BookId = 2, BookTitle = "Anna Karenina", AuthorList = "Tolstoy", Rating = 2 },
            new BookRow { BookId = 3, BookTitle = "The War of the Worlds", AuthorList = "Wells", Rating = 4 },
            new BookRow { BookId = 4, BookTitle = "Dune", AuthorList = "Herbert", Rating = 1 },
        };

        /// <summary>
        /// A library database holding the books and a smart collection whose stored filter is given; the filter is read
        /// back from the collection row and applied as FilteredBookCollectionViewModel.GetQuery does.
        /// </summary>
        static int[] SelectThroughSmartCollection(string filter)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            try
            {
                using (var connection = new SQLiteConnection("Data Source=" + file))
                using (var command = connection.CreateCommand())
                {
                    connection.Open();
                    // Both tables are created by one command, with COLLECTION shaped for
                    // BookCollectionTable rows.
                    command.CommandText = "CREATE TABLE COLLECTION (COLLECTIONID INTEGER PRIMARY KEY, PARENTID INTEGER, NAME TEXT, TYPE INTEGER, FILTER TEXT, " +
                                          "LFT INTEGER, RGT INTEGER, UID TEXT, LIMITED INTEGER, MAX_LIMIT INTEGER);" +
                                          "CREATE TABLE BOOK_ROWS (BOOKID INTEGER PRIMARY KEY, TITLE TEXT, AUTHORS TEXT, RATING INTEGER)";
                    command.ExecuteNonQuery();
                }
                using (var db = new DbManager(new SqliteDataProvider(), "Data Source=" + file))
                {
                    foreach (BookRow book in Books)
                        db.GetTable<BookRow>().Insert(() => new BookRow { BookId = book.BookId, BookTitle = book.BookTitle, AuthorList = book.AuthorList, Rating = book.Rating });
                    // Only the collection's id, name, type and filter are set; its other columns
                    // are left null.
                    db.GetTable<BookCollectionTable>().Insert(() => new BookCollectionTable { CollectionId = 1, Name = "Smart", Type = 1, Filter = filter });

                    // Reading the filter back from the row, rather than using the argument, makes
                    // the test run what storage returns.
                    string stored = db.GetTable<BookCollectionTable>().Single(c => c.CollectionId == 1).Filter;
                    CriteriaOperator criteria = CriteriaOperator.Parse(stored);
                    // The parsed criteria tree is formatted as where text for
                    // System.Linq.Dynamic's string Where; ordering by BookId fixes the order the
                    // arrays are compared in.
                    string statement = CriteriaFormatter.ToFilterString(criteria);
                    return db.GetTable<BookRow>().Where(statement, db).OrderBy(b => b.BookId).Select(b => b.BookId).ToArray();
                }
            }
            finally
            {
                // Pooled connections can keep the file open, so pools are cleared before it is
                // deleted.
                SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }

        [Fact]
        public void StoredFilterBecomesWhereTextThatSelectsTheBooks()
        {
            Assert.Equal(new[] { 1, 3 }, SelectThroughSmartCollection(StoredFilter));
        }

        [Fact]
        public void StoredFilterEvaluatedInMemoryFitsTheSameBooks()
        {
            CriteriaOperator criteria = CriteriaOperator.Parse(StoredFilter);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(BookRow));
            // Both in-memory evaluators read the rows through the same property descriptors and
            // must agree with the database result.
            var evaluator = new ExpressionEvaluator(properties, criteria, false);
            var visitor = new CriteriaEvaluatorVisitor(new EvaluatorContextDescriptorDefault(properties), criteria);

            Assert.Equal(new[] { 1, 3 }, Books.Where(evaluator.Fit).Select(b => b.BookId).ToArray());
            Assert.Equal(new[] { 1, 3 }, Books.Where(visitor.Evaluate).Select(b => b.BookId).ToArray());
        }

        [Fact]
        public void LikePatternsBetweenAndInBecomeWhereText()
        {
            // Like 'x%' starts with, Like '%x' ends with, Between is inclusive at both ends, In lists values.
            int[] ids = SelectThroughSmartCollection("[BookTitle] Like 'War%' Or [BookTitle] Like '%Worlds' Or [Rating] Between(2, 2) Or [BookId] In (4, 9)");

            // 'War%' takes book 1 only, since book 3 begins with The; '%Worlds' takes book 3;
            // Between(2, 2) takes book 2, rated exactly 2; In (4, 9) takes book 4, and no book has
            // id 9.
            Assert.Equal(new[] { 1, 2, 3, 4 }, ids);
        }

        public class AuthorRow
        {
            public System.Collections.Generic.List<string> Authors { get; set; }
            public int Rating { get; set; }
        }

        [Fact]
        public void CriteriaEvaluatorVisitorMatchesListItemsAndComparesTextWithText()
        {
            // A list matches Equal and Like when any item does; a text operand makes the comparison textual.
            var row = new AuthorRow { Authors = new System.Collections.Generic.List<string> { "Tolstoy", "Chekhov" }, Rating = 5 };
            var descriptor = new EvaluatorContextDescriptorDefault(TypeDescriptor.GetProperties(typeof(AuthorRow)));

            // Chekhov is the list's second item, so equality holds through any item; Gogol is in
            // no item, so that filter gives false.
            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] = 'Chekhov'")).Evaluate(row));
            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] Like 'Tol%'")).Evaluate(row));
            // The filter box's form: "#text#" holds text anywhere.
            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] Like '#hekh#'")).Evaluate(row));
            // Rating is the integer 5, and against the text '5' it is compared as text and
            // matches.
            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Rating] = '5'")).Evaluate(row));
            Assert.False(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] = 'Gogol'")).Evaluate(row));
        }

        private sealed class Number : IMetricItem<Number>
        {
            public int Value;
            /// <summary>
            /// Distance is the absolute difference of the values, e.g. 10 to 12 is 2.
            /// </summary>
            public int DistanceTo(Number other) { return Math.Abs(Value - other.Value); }
        }

        [Fact]
        public void DistanceTreeFindsItemsUnderANodeLyingJustAtTheThreshold()
        {
            var tree = new DistanceTree<Number>();
            foreach (int value in new[] { 10, 12, 11 })
            {
                tree.Add(new Number { Value = value });
            }

            // 10 lies at the threshold; 12 and 11 hang under it.
            var found = tree.FindWithin(new Number { Value = 12 }, 2);
            // Distances from 12 are 2, 0 and 1, all within 2, so the boundary value 10 must be
            // found; values are sorted because the result's order is not asserted.
            Assert.Equal(new[] { 10, 11, 12 }, found.Keys.Select(n => n.Value).OrderBy(v => v));
        }
    }
}
