using System.Collections.Generic;
using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="BookUpdatedEvent"/>.
    /// </summary>
    public class BookUpdatedEventArgs : EventArgs {
        private readonly BookInfo book;
        private readonly IEnumerable<int> authors;
        private readonly IEnumerable<int> updatedAuthors;
        private readonly IEnumerable<int> sequences;
        private readonly IEnumerable<int> updatedSequences;

        /// <summary>
        /// authors and sequences hold the ids the book left, updatedAuthors and updatedSequences
        /// the ids it joined.
        /// </summary>
        public BookUpdatedEventArgs(BookInfo book, IEnumerable<int> authors, IEnumerable<int> updatedAuthors, IEnumerable<int> sequences, IEnumerable<int> updatedSequences) {
            this.book = book;
            this.authors = authors;
            this.updatedAuthors = updatedAuthors;
            this.sequences = sequences;
            this.updatedSequences = updatedSequences;
        }

        public BookInfo Book {
            get { return book; }
        }

        public IEnumerable<int> Authors {
            get { return authors; }
        }

        public IEnumerable<int> UpdatedAuthors {
            get { return updatedAuthors; }
        }

        public IEnumerable<int> Sequences {
            get { return sequences; }
        }

        public IEnumerable<int> UpdatedSequences {
            get { return updatedSequences; }
        }
    }

    /// <summary>
    /// Событие публикуется после обновления данных в коллекции книг.
    /// </summary>
    public class BookUpdatedEvent : CompositePresentationEvent<BookUpdatedEventArgs> { }
}
