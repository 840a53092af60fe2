/*
 * Builds the book list for a collection defined by a text filter expression. Setting Filter, Limit
 * or MaxCount stores the value, raises a change notification and calls OnQueryChanged. GetQuery
 * then parses Filter into a DevExpress criteria tree and hands it to the nested visitor. It
 * formats the tree as a Dynamic LINQ predicate string, applies it to the base query and projects
 * the rows into BookViewModel objects. The nested visitor walks the operands of that criteria
 * tree.
 */
using System.Linq;
using System.Linq.Dynamic;
using DevExpress.Data.Filtering;
using Fb2Library;
using Fb2Library.Models;

public sealed partial class FilteredBookCollectionViewModel : BookCollectionViewModel
{
    private string filter;
    private bool limit;
    private int maxCount;

    public FilteredBookCollectionViewModel(Fb2Library.Providers.IConnectionProvider connectionProvider, string filter, string name, int collectionId)
        : base(connectionProvider, name, collectionId)
    {
        this.filter = filter;
    }

    public string Filter
    {
        get { return this.filter; }
        set
        {
            // Equal values return early, so reassigning the same filter neither notifies nor
            // rebuilds the query. The field is set before notifying so listeners read the new
            // value.
            if (this.filter != value)
            {
                this.filter = value;
                this.NotifyPropertyChanged("Filter");
                this.OnQueryChanged();
            }
        }
    }

    public bool Limit
    {
        get { return this.limit; }
        set
        {
            if (this.limit != value)
            {
                this.limit = value;
                this.NotifyPropertyChanged("Limit");
                this.OnQueryChanged();
            }
        }
    }

    public int MaxCount
    {
        get { return this.maxCount; }
        set
        {
            if (this.maxCount != value)
            {
                this.maxCount = value;
                this.NotifyPropertyChanged("MaxCount");
                this.OnQueryChanged();
            }
        }
    }

    /// <summary>
    /// Subscribe and Unsubscribe are overridden to do nothing, because the filter expression alone
    /// decides membership.
    /// </summary>
    protected override void Subscribe()
    {
    }

    protected override void Unsubscribe()
    {
    }

    internal override IQueryable<BookViewModel> GetQuery(BLToolkit.Data.DbManager db, int limit)
    {
        // A null or empty filter skips the database entirely and yields an empty query, so a new
        // filtered collection shows no books until a filter is set.
        if (!string.IsNullOrEmpty(filter))
        {
            // The limit argument is passed only to the base query and is separate from the Limit
            // and MaxCount properties applied below.
            var query = GetBaseQuery(db, limit);
            var criteria = CriteriaOperator.Parse(Filter);
            CriteriaOperandCollector.Collect(criteria);
            var statement = CriteriaFormatter.ToFilterString(criteria);
            // With System.Linq.Dynamic the extra argument is a substitution value, so db is
            // available to the predicate string as @0.
            query = query.Where(statement, db);

            var books = query.Select(b => new BookViewModel
            {
                BookId = b.BookId,
                BookTitle = b.BookTitle,
                AuthorList = b.AuthorList,
                Genrelist = b.Genrelist,
                Sequence = b.Sequence,
                SequenceNumber = b.SequenceNumber,
                SequenceId = b.SequenceId,
                FileSize = b.FileSize,
                FilePath = b.FilePath,
                Extension = b.Extension,
                Lang = b.Lang,
                DateInserted = b.DateInserted,
                IsNotExists = b.IsNotExists,
                Readed = b.Readed,
                Favorite = b.Favorite,
                ToRead = b.ToRead,
                Rating = b.Rating
            });

            // The cap needs both flags: Limit true with MaxCount 5 takes five rows, while Limit
            // true with MaxCount 0 returns every match.
            if (this.limit && this.maxCount > 0)
            {
                books = books.Take(this.maxCount);
            }
            return books;
        }

        return Enumerable.Empty<BookViewModel>().AsQueryable();
    }

    private sealed partial class CriteriaOperandCollector : ICriteriaVisitor
    {
        readonly System.Collections.Generic.HashSet<string> names =
            new System.Collections.Generic.HashSet<string>();

        protected CriteriaOperandCollector() { }

        public object Visit(FunctionOperator theOperator)
        {
            for (int i = 0; i < theOperator.Operands.Count; i++)
            {
                VisitOperand(theOperator.Operands[i]);
            }
            return theOperator;
        }

        /// <summary>
        /// A constant operand has no children, so it is returned without further visiting.
        /// </summary>
        public object Visit(OperandValue theOperand)
        {
            return theOperand;
        }

        public object Visit(GroupOperator theOperator)
        {
            foreach (var operand in theOperator.Operands)
            {
                VisitOperand(operand);
            }
            return theOperator;
        }

        public object Visit(InOperator theOperator)
        {
            VisitOperand(theOperator.LeftOperand);
            foreach (var operand in theOperator.Operands)
            {
                VisitOperand(operand);
            }
            return theOperator;
        }

        public object Visit(UnaryOperator theOperator)
        {
            VisitOperand(theOperator.Operand);
            return theOperator;
        }

        public object Visit(BinaryOperator theOperator)
        {
            VisitOperand(theOperator.LeftOperand);
            VisitOperand(theOperator.RightOperand);
            return theOperator;
        }

        public object Visit(BetweenOperator theOperator)
        {
            var expression = theOperator.BeginExpression;
            var testExpression = theOperator.TestExpression;
            // The range test is rewritten as two comparisons, Begin <= Test and Test <= End,
            // joined with And. That combined operator is visited, so all three expressions are
            // reached, but the original operator is returned.
            CriteriaOperator op = CriteriaOperator.And(new BinaryOperator(expression, testExpression, BinaryOperatorType.LessOrEqual), new BinaryOperator(theOperator.TestExpression, theOperator.EndExpression, BinaryOperatorType.LessOrEqual));
            VisitOperand(op);
            return theOperator;
        }
    }
}
