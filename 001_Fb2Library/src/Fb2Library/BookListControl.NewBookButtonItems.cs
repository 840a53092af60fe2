namespace Fb2Library
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Fb2Library.Models;

    /// <summary>
    /// Логика взаимодействия для BookListControl.xaml
    /// </summary>
    public partial class BookListControl : IPartImportsSatisfiedNotification
    {
        #region Private Methods

        /// <summary>
        /// Returns the books stored under the given key
        /// </summary>
        private IEnumerable<BookViewModel> GetNewBookButtonItems( int key )
        {
            // The lookup is read into a local once, so the whole enumeration uses the same source
            // even if the property changes midway.
            ILookup<int, BookViewModel> booksSource = this.Books;

            if ( booksSource != null )
            {
                // An ILookup returns an empty sequence for an absent key, so an unknown key yields
                // nothing instead of throwing.
                foreach ( BookViewModel book in booksSource[ key ] )
                {
                    yield return book;
                }
            }
        }

        #endregion
    }
}
