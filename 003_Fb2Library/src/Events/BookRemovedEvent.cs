using System.Collections.Generic;
using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="BookRemovedEvent"/>.
    /// </summary>
    public class BookRemovedEventArgs : EventArgs {
        private readonly int bookId;
        private readonly IEnumerable<int> authors;
        private readonly IEnumerable<int> sequences;

        /// <summary>
        /// authors and sequences hold the ids the removed book was counted under.
        /// </summary>
        public BookRemovedEventArgs(int bookId, IEnumerable<int> authors, IEnumerable<int> sequences) {
            this.bookId = bookId;
            this.authors = authors;
            this.sequences = sequences;
        }

        public int BookId {
            get { return bookId; }
        }

        public IEnumerable<int> Authors {
            get { return authors; }
        }

        public IEnumerable<int> Sequences {
            get { return sequences; }
        }
    }

    /// <summary>
    /// Событие публикуется после удаления книги из коллекции.
    /// </summary>
    public class BookRemovedEvent : CompositePresentationEvent<BookRemovedEventArgs> { }
}
