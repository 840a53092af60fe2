using System.Collections.Generic;
using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="BookAddedEvent"/>.
    /// </summary>
    public class BookAddedEventArgs : EventArgs {
        private readonly BookInfo book;
        private readonly IEnumerable<Author> authors;
        private readonly IEnumerable<SequenceInfo> sequences;

        public BookAddedEventArgs(BookInfo book, IEnumerable<Author> authors, IEnumerable<SequenceInfo> sequences) {
            this.book = book;
            this.authors = authors;
            this.sequences = sequences;
        }

        public BookInfo Book {
            get { return book; }
        }

        public IEnumerable<Author> Authors {
            get { return authors; }
        }

        public IEnumerable<SequenceInfo> Sequences {
            get { return sequences; }
        }
    }

    /// <summary>
    /// Публикуется перед добавлением новой книги в коллекцию.
    /// </summary>
    public class AddingBookEvent : CompositePresentationEvent<BookAddedEventArgs> { }

    /// <summary>
    /// Публикуется после добавления новой книги в коллекцию.
    /// </summary>
    public class BookAddedEvent : CompositePresentationEvent<BookAddedEventArgs> { }
}
