using System.ComponentModel;
using System.Linq;
using System.Linq.Dynamic;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using Xunit;

namespace Fb2Library.Tests
{
    public class FilterTests
    {
        // Shaped like the rows of a smart collection's base query (BookId, BookTitle, AuthorList, Rating).
        public class BookRow
        {
            public int BookId { get; set; }
            public string BookTitle { get; set; }
            public string AuthorList { get; set; }
            public int? Rating { get; set; }
        }

        // A smart collection's filter as the program stores it: Like, author equality and rating, with And/Or/Not.
        const string StoredFilter = "[BookTitle] Like '%War%' And [AuthorList] = 'Tolstoy' Or Not [Rating] < 3";

        static readonly BookRow[] Books =
        {
            new BookRow { BookId = 1, BookTitle = "War and Peace", AuthorList = "Tolstoy", Rating = 5 },
            new BookRow { BookId = 2, BookTitle = "Anna Karenina", AuthorList = "Tolstoy", Rating = 2 },
            new BookRow { BookId = 3, BookTitle = "The War of the Worlds", AuthorList = "Wells", Rating = 4 },
            new BookRow { BookId = 4, BookTitle = "Dune", AuthorList = "Herbert", Rating = 1 },
        };

        [Fact]
        public void StoredFilterBecomesWhereTextThatSelectsTheBooks()
        {
            // As FilteredBookCollectionViewModel.GetQuery does, over in-memory rows instead of a library database.
            CriteriaOperator criteria = CriteriaOperator.Parse(StoredFilter);
            string statement = CriteriaFormatter.ToFilterString(criteria);

            int[] ids = Books.AsQueryable().Where(statement).Select(b => b.BookId).ToArray();

            Assert.Equal(new[] { 1, 3 }, ids);
        }

        [Fact]
        public void StoredFilterEvaluatedInMemoryFitsTheSameBooks()
        {
            CriteriaOperator criteria = CriteriaOperator.Parse(StoredFilter);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(BookRow));
            var evaluator = new ExpressionEvaluator(properties, criteria, false);
            var visitor = new CriteriaEvaluatorVisitor(new EvaluatorContextDescriptorDefault(properties), criteria);

            Assert.Equal(new[] { 1, 3 }, Books.Where(evaluator.Fit).Select(b => b.BookId).ToArray());
            Assert.Equal(new[] { 1, 3 }, Books.Where(visitor.Evaluate).Select(b => b.BookId).ToArray());
        }

        [Fact]
        public void LikePatternsBetweenAndInBecomeWhereText()
        {
            // Like 'x%' starts with, Like '%x' ends with, Between is inclusive at both ends, In lists values.
            CriteriaOperator criteria = CriteriaOperator.Parse("[BookTitle] Like 'War%' Or [BookTitle] Like '%Worlds' Or [Rating] Between(2, 2) Or [BookId] In (4, 9)");
            string statement = CriteriaFormatter.ToFilterString(criteria);

            int[] ids = Books.AsQueryable().Where(statement).Select(b => b.BookId).ToArray();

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

            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] = 'Chekhov'")).Evaluate(row));
            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] Like 'Tol%'")).Evaluate(row));
            // The filter box's form: "#text#" holds text anywhere.
            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] Like '#hekh#'")).Evaluate(row));
            Assert.True(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Rating] = '5'")).Evaluate(row));
            Assert.False(new CriteriaEvaluatorVisitor(descriptor, CriteriaOperator.Parse("[Authors] = 'Gogol'")).Evaluate(row));
        }
    }
}
