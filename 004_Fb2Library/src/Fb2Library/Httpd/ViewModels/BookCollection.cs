/*
 * Book view models keyed by BookId. TryGetValue reports a missing key as false with a null value
 * instead of throwing. As with any KeyedCollection, adding a second item with an existing BookId
 * throws.
 */
using System.Collections.ObjectModel;

using Fb2Library.Entities;

namespace Fb2Library.Httpd.ViewModels
{
    class BookCollection : KeyedCollection<int, BookViewModel>
    {
        protected override int GetKeyForItem(BookViewModel item)
        {
            return item.BookId;
        }

        public bool TryGetValue(int key, out BookViewModel value)
        {
            if (Contains(key))
            {
                value = this[key];
                return true;
            }
            value = null;
            return false;
        }
    }
}
