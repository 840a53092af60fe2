namespace Fb2Library
{
    using System.Collections.Generic;
    using System.Linq;
    using Fb2Library.Models;

    public partial class BookListControl
    {
        /// <summary>
        /// Lazy, so Books is read when enumeration starts. A null lookup or an absent key yields
        /// nothing.
        /// </summary>
        private IEnumerable<BookViewModel> GetGroupBooks(int groupKey)
        {
            ILookup<int, BookViewModel> bookLookup = this.Books;
            if (bookLookup != null)
            {
                foreach (var book in bookLookup[groupKey])
                {
					yield return book;
                }
            }
        }
    }
}
